using System.Collections.Generic;

/// <summary>
/// A piece that an opened box gave, with the card as it was before the piece.
/// </summary>
public class UnlockPiece
{
    public string IngredientName;
    public int Position;
    public CardLevel PreviousLevel;
    public List<int> PreviouslyUnlocked;
    public int PreviousPlatinumLevel;
    public bool FromSeasonalGift;

    public Dictionary<string, string> asDictionary()
    {
        return new Dictionary<string, string>() {
            {"Ingredient", IngredientName},
            {"Position", Position.ToString()},
            {"Level", PreviousLevel.ToString()},
            {"Previous_Platinum_Level", PreviousPlatinumLevel.ToString()},
            {"Seasonal_Gift", FromSeasonalGift.ToString()},
        };
    }
}
