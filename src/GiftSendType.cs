/// <summary>
/// How a gift was sent: to every friend on the send list at once, or to one friend from their list
/// item.
/// </summary>
public enum GiftSendType
{
    SendToAll,
    Single
}
