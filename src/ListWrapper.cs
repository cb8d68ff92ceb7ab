using System.Collections.Generic;

/// <summary>
/// A list of side numbers, wrapped so a list of them can be serialized.
/// </summary>
[System.Serializable]
public class ListWrapper
{
    public List<int> List;
}
