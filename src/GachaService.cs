using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

/// <summary>
/// Opens shoeboxes: each gives a puzzle piece of a crop's mastery card. A card whose grid is full
/// goes up a level and starts an empty grid; at Platinum it counts platinum levels instead. The
/// collection level is the lowest level of all cards.
/// </summary>
public class GachaService
{
	[Inject] private PlayerData player;
	[Inject] private PlotDatas plotDatas;
	[Inject] private GameSettings settings;
	[Inject(Id = "Root")] private GameObject root;

	public Subject<UnlockPiece> AddedPieces = new Subject<UnlockPiece> ();
	public Subject<UnlockPiece> DuplicatePieces = new Subject<UnlockPiece> ();

	public ReactiveProperty<CardLevel> CurrentCollectionLevel = new ReactiveProperty<CardLevel> (CardLevel.Locked);
	/// <summary>
	/// The lowest platinum level of all cards once the whole collection is Platinum, else 0.
	/// </summary>
	public ReactiveProperty<int> CurrentPlatinumLevel = new ReactiveProperty<int> (0);
	/// <summary>
	/// How many crops are already past the current collection (or platinum) level.
	/// </summary>
	public ReactiveProperty<int> CurrentLevelIngredients = new ReactiveProperty<int> (0);
	/// <summary>
	/// How many crops are discovered.
	/// </summary>
	public ReactiveProperty<int> UnlockedIngredients = new ReactiveProperty<int> (0);

	private Dictionary<string, string> rarities;

	[Inject]
	private void Init ()
	{
		rarities = TSVParser.parser.parseResource ("mastery").Skip (1)
			.ToDictionary (parts => parts [0], parts => parts [1]);

		addMissingCards ();
		updateCollectionLevels ();

		Observable.Merge (player.CardDatas
				.Select (card => card.CardLevels.Select (_ => Unit.Default).Merge (card.PlatinumLevels.Select (_ => Unit.Default)))
				.ToArray ())
			.Subscribe (_ => updateCollectionLevels ())
			.AddTo (root);
	}

	/// <summary>
	/// Every crop gets a card. The crops the farm starts with are discovered (Bronze), the others
	/// locked.
	/// </summary>
	private void addMissingCards ()
	{
		foreach (PlotData plot in plotDatas.NameToData.Values) {
			if (!player.CardDatas.Any (card => card.IngredientName == plot.Name)) {
				var card = new CardData { IngredientName = plot.Name };
				card.CardLevels.Value = plot.IsDefault ? CardLevel.Bronze : CardLevel.Locked;
				player.CardDatas.Add (card);
			}
		}
	}

	private void updateCollectionLevels ()
	{
		var cards = player.CardDatas;
		CardLevel level = cards.Min (card => card.CardLevels.Value);
		int platinum = level == CardLevel.Platinum ? cards.Min (card => card.PlatinumLevels.Value) : 0;

		CurrentCollectionLevel.Value = level;
		CurrentPlatinumLevel.Value = platinum;
		CurrentLevelIngredients.Value = level == CardLevel.Platinum
			? cards.Count (card => card.PlatinumLevels.Value > platinum)
			: cards.Count (card => card.CardLevels.Value > level);
		UnlockedIngredients.Value = cards.Count (card => card.CardLevels.Value != CardLevel.Locked);
	}

	/// <summary>
	/// Opens one unopened box, or gives a free piece for a seasonal gift. The crop is drawn by its
	/// rarity's piece weight, the position at random in its grid; a position the card already has
	/// is drawn again NonUniquePieceCollisionRetries times and then is a duplicate.
	/// </summary>
	public void OpenGachaBox (bool fromSeasonalGift = false)
	{
		if (!fromSeasonalGift) {
			if (player.UnopenedNormalGachaBoxes.Value <= 0) {
				this.debug ("No unopened boxes");
				return;
			}
			player.UnopenedNormalGachaBoxes.Value--;
			player.LifetimeShoeboxes.Value++;
		}

		CardData card = player.CardDatas
			.Select (c => new WeightedObject<CardData> { weight = pieceWeight (c.IngredientName), value = c })
			.ToList ()
			.AllotQueue ()
			.First ();

		var piece = new UnlockPiece {
			IngredientName = card.IngredientName,
			Position = drawPosition (card),
			PreviousLevel = card.CardLevels.Value,
			PreviouslyUnlocked = card.UnlockedPieces.ToList (),
			PreviousPlatinumLevel = card.PlatinumLevels.Value,
			FromSeasonalGift = fromSeasonalGift
		};

		if (card.UnlockedPieces.Contains (piece.Position)) {
			this.debug ("Duplicate piece " + piece.Position + " of " + card.IngredientName);
			DuplicatePieces.OnNext (piece);
			return;
		}

		card.UnlockedPieces.Add (piece.Position);
		UpdateCardLevels (card);

		// A crop found this season may take its position on the farm after the next harvest.
		if (piece.PreviousLevel == CardLevel.Locked && card.CardLevels.Value != CardLevel.Locked
			&& !player.NonDefaultPlotsDiscoveredThisSeason.Contains (card.IngredientName)) {
			player.NonDefaultPlotsDiscoveredThisSeason.Add (card.IngredientName);
		}
		this.debug ("Piece " + piece.Position + " of " + card.IngredientName + " added");
		AddedPieces.OnNext (piece);
	}

	private int drawPosition (CardData card)
	{
		int max = cardGridMaxAmount (card.CardLevels.Value);
		if (settings.GachaAlwaysFits) {
			var free = Enumerable.Range (0, max).Where (i => !card.UnlockedPieces.Contains (i)).ToList ();
			return free [RandomNumber (0, free.Count)];
		}
		int position = RandomNumber (0, max);
		for (int retry = 0; retry < settings.NonUniquePieceCollisionRetries && card.UnlockedPieces.Contains (position); retry++) {
			position = RandomNumber (0, max);
		}
		return position;
	}

	/// <summary>
	/// Rarities of the "mastery" data; a crop not listed there is common.
	/// </summary>
	private int pieceWeight (string ingredient)
	{
		string rarity;
		rarities.TryGetValue (ingredient, out rarity);
		switch (rarity) {
		case "Legendary":
			return settings.PieceWeightLegendary;
		case "Rare":
			return settings.PieceWeightRare;
		case "Uncommon":
			return settings.PieceWeightUncommon;
		default:
			return settings.PieceWeightCommon;
		}
	}

	/// <summary>
	/// A full grid moves the card up a level (or a platinum level) with an empty grid.
	/// </summary>
	public void UpdateCardLevels (CardData cd)
	{
		if (cd.UnlockedPieces.Count < cardGridMaxAmount (cd.CardLevels.Value)) {
			return;
		}
		cd.UnlockedPieces.Clear ();
		if (cd.CardLevels.Value == CardLevel.Platinum) {
			cd.PlatinumLevels.Value++;
		} else {
			cd.CardLevels.Value = cd.CardLevels.Value.Next ();
		}
	}

	/// <summary>
	/// The card's grid is this many pieces wide and high on the given level.
	/// </summary>
	public int cardGridSize (CardLevel level)
	{
		switch (level) {
		case CardLevel.Bronze:
			return settings.PuzzleWidthBronze;
		case CardLevel.Silver:
			return settings.PuzzleWidthSilver;
		case CardLevel.Gold:
			return settings.PuzzleWidthGold;
		case CardLevel.Platinum:
			return settings.PuzzleWidthPlatinum;
		default:
			return settings.PuzzleWidthUnlock;
		}
	}

	public int cardGridMaxAmount (CardLevel level)
	{
		return cardGridSize (level) * cardGridSize (level);
	}

	/// <summary>
	/// From min up to but not including max.
	/// </summary>
	public static int RandomNumber (int min, int max)
	{
		return Random.Range (min, max);
	}

	public static double RandomDouble (double min, double max)
	{
		return min + (max - min) * Random.value;
	}
}
