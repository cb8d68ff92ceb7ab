/// <summary>
/// An edge lock earned at a score: Row alone shuts that row's side exits, Column alone the top
/// exit of that column.
/// </summary>
public class LockedOutputs
{
    public int Points;
    public int? Row;
    public int? Column;
}
