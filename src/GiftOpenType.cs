/// <summary>
/// How a gift was opened: by the open-all button, or by tapping its own list item.
/// </summary>
public enum GiftOpenType
{
    OpenAll,
    Single
}
