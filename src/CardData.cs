using UniRx;

/// <summary>
/// A crop's mastery card: its level, the puzzle pieces found on that level and, at Platinum, how
/// often the card was completed again.
/// </summary>
public class CardData
{
    public string IngredientName;
    public ReactiveProperty<CardLevel> CardLevels = new ReactiveProperty<CardLevel>(CardLevel.Locked);
    public ReactiveCollection<int> UnlockedPieces = new ReactiveCollection<int>();
    public ReactiveProperty<int> PlatinumLevels = new ReactiveProperty<int>(0);
}
