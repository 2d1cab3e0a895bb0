/// <summary>
/// Who a received gift comes from: the game itself, the developer (mailbox gifts) or a Facebook
/// friend (app requests).
/// </summary>
public enum GiftSenderType
{
    GameService,
    Dev,
    FBFriend
}
