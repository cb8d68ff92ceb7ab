/// <summary>
/// A bool wrapped in an object so JsonUtility can store it.
/// </summary>
[System.Serializable]
public class SerializeBool
{
    public bool sbool;
}
