/// <summary>
/// Whether a held button was pressed down or let go.
/// </summary>
public enum ButtonHoldType
{
    Down,
    Up
}
