/// <summary>
/// One ad the player watched to its end: where it was offered and when (device ticks).
/// </summary>
public class AdHistory
{
    public AdPlacement placement;
    public long time;
}
