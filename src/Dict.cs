/// <summary>
/// One counter of the stats: how many times Key happened.
/// </summary>
[System.Serializable]
public class Dict
{
    public int Key;
    public int Value;
}
