/// <summary>
/// Levels of a crop's mastery card, lowest first. Locked is 0: the crop is not discovered yet.
/// </summary>
public enum CardLevel
{
    Locked,
    Bronze,
    Silver,
    Gold,
    Platinum
}
