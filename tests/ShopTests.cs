/*
 * Drives the shop and rewards through host commands: ads and their effects, gem packs with unpaid
 * and paid purchases, gem items, coin boxes and their opening, duplicate pieces, timed offers,
 * each IAP reward type, durable bundles, and piece rerolls. Purchases go through the store flag
 * NextPurchasePaid, which Start clears. As a result, a purchase fails unless a test sets the flag
 * just before buying. Boxes are opened by tapping the box manager and then skipping its opening
 * sequence to the end state.
 */
using System.Linq;
using UnityEngine.Purchasing;
using UniRx;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Scene paths of the box manager and its opening sequence, joined into tap commands.
	/// </summary>
	const string Box = "GachaBoxManager", Sequence = "GachaBoxManager/OpeningSequence";

	void UnlockCarrots()
	{
		// Plants carrots on plot 0. The waits give the crop menu time to open and the planting
		// time to settle.
		Run("tap Farm/Plots/0 PlotManager.OnMouseDown", "wait 0.2",
			"tap HUD/ChooseCropMenu/cardContainer/CardCarrots Button.OnPointerClick", "wait 2");
	}

	/// <summary>Opens a box and lets its opening sequence reach the end state.</summary>
	void OpenBox() { Run("tap " + Box + " GachaBoxManager.OpenGachaBox", "wait 0.2", "tap " + Sequence + " GachaOpeningSequence.ShowEndState", "wait 0.2"); }

	[Fact]
	public void AdsGiveSunProfitRainHarvestEventAndPayDay()
	{
		Start();
		UnlockCarrots();
		// The sun ad plus a swipe on the carrots plot starts the sun event. While it runs, money
		// stays at 0 and the profit is held in SunEventProfit.
		Run("tap GameManager GameManager.ShowSunAd", "wait 2", "tap HUD UIManager.PlotSwiped Carrots", "wait 1");
		Assert.True(Game.SunEventOn.Value);
		Assert.Equal(0, Player.Money.Value.ToInt());
		// 20 s is enough for the sun event to end. Its profit reaches Money only when the popup's
		// claim button is tapped.
		Run("wait 20");
		Assert.False(Game.SunEventOn.Value);
		var profit = Game.SunEventProfit.ToInt();
		Assert.True(profit > 0);
		Assert.Equal(profit.ToString(), TextAt("HUD/SunProfitsPopup/SunProfitsText"));
		Run("tap HUD/SunProfitsPopup/ClaimButton Button.OnPointerClick", "wait 0.2");
		Assert.Equal(profit, Player.Money.Value.ToInt());

		// Both timers are read about 1 s after their ads. Rain runs 14400 s, which is 4h, so it
		// shows 3h59m. Pay day runs 604800 s, which is 168h, so it shows 167h59m.
		Run("tap GameManager GameManager.ShowCloudAd", "wait 1", "tap GameManager GameManager.ShowPaydayAd", "wait 1");
		Assert.StartsWith("3h59m", TextAt("HUD/RainTimerText"));
		Assert.StartsWith("167h59m", TextAt("HUD/PayDayTimerText"));
		Run("tap GameManager GameManager.ShowTractorAd", "wait 1");
		Assert.True(Find<HarvestManager>().HarvestEventOnGoing.Value);
		// Sun, cloud, payday and tractor make four ads watched.
		Assert.Equal(4, Player.AdsWatched.Count);
	}

	[Fact]
	public void GemPackIsNotCompletedUnpaidAndGivesGemsWhenPaid()
	{
		Start();
		var iaps = Service<IAPService>();
		IAPNotCompleted failed = null;
		// Keeps the last notice that a purchase did not complete.
		iaps.IAPNotCompleted.Subscribe(n => failed = n);
		Run("tap HUD UIManager.OpenGemShop", "tap HUD/GemShop/IAPItems/GemPack01 IAPMenuItem.Buy", "wait 0.5");
		Assert.Equal("Failed", failed.Status);
		Assert.False(iaps.PurchaseInProgress.Value);
		Assert.Equal(0, Player.Gems.Value.ToInt());

		StandInStore.NextPurchasePaid = true;
		Run("tap HUD/GemShop/IAPItems/GemPack01 IAPMenuItem.Buy", "wait 0.5");
		// A paid GemPack01 gives 100 gems and counts as one purchase.
		Assert.Equal(100, Player.Gems.Value.ToInt());
		Assert.Equal(1, Player.PurchasesMade.Value);
		Assert.Equal("100", TextAt("HUD/GemsText"));
	}

	[Fact]
	public void GemsBuyGoldenItemGemBonusAndBoxes()
	{
		Start();
		// With 660 gems, gemPack02 costs 100 (660 → 560) and swaps the normal doghouse for the
		// golden one. Buying it a second time charges nothing.
		Player.Gems.Value = 660;
		Assert.False(Host.Find("Farm/m_goldenDoghouse").activeSelf);
		Run("tap HUD UIManager.OpenGemShop", "tap HUD/GemShop/GemItems/gemPack02 GemMenuItem.Buy", "wait 0.2");
		Assert.True(Host.Find("Farm/m_goldenDoghouse").activeSelf);
		Assert.False(Host.Find("Farm/m_normalDoghouse").activeSelf);
		Assert.False(Host.Find("HUD/GemShop/GemItems/gemPack02/Badge").activeSelf);
		Assert.Equal(560, Player.Gems.Value.ToInt());
		Run("tap HUD/GemShop/GemItems/gemPack02 GemMenuItem.Buy");
		Assert.Equal(560, Player.Gems.Value.ToInt());

		// The gem bonus asks first; its confirm buys it, then a paid gem pack pays half again.
		Run("tap HUD/GemShop/GemItems/gemPack01 GemMenuItem.Buy");
		// The gem bonus only opens a confirmation popup, so no gems are spent yet.
		Assert.Equal(560, Player.Gems.Value.ToInt());
		Run("tap HUD/DangerousSeedsPopup DangerousSeedsPopupMgr.confirm", "wait 0.2");
		Assert.Equal(150, Player.gemBonusMultiplier.Value);
		Assert.Equal("150% gems on every gem purchase", TextAt("HUD/GemShop/GemItems/gemPack01/RewardText"));
		StandInStore.NextPurchasePaid = true;
		Run("tap HUD/GemShop/IAPItems/GemPack01 IAPMenuItem.Buy", "wait 0.5");
		// Worked: confirming the bonus leaves 60 gems, since 210 − 150 = 60. The paid pack then
		// gives 100 × 150% = 150, for a total of 210.
		Assert.Equal("210", TextAt("HUD/GemsText"));

		Run("tap HUD/GemShop/GemItems/gemPack06 GemMenuItem.Buy", "wait 0.2");
		// gemPack06 costs 60 gems (210 → 150) and adds 3 unopened boxes.
		Assert.Equal("150", TextAt("HUD/GemsText"));
		Assert.Equal(3, Player.UnopenedNormalGachaBoxes.Value);
	}

	[Fact]
	public void BoxesGivePiecesAndDuplicatesPayGems()
	{
		Start();
		var price = Player.CoinGachaPrice.Value;
		Player.Money.Value = price;
		Run("tap " + Box + " GachaBoxManager.NewPurchaseWithCoins", "wait 0.2");
		Assert.Equal(1, Player.UnopenedNormalGachaBoxes.Value);
		// Buying a box with coins triples the coin price of the next box.
		Assert.True(Player.CoinGachaPrice.Value == price * 3);
		OpenBox();
		Assert.Equal(0, Player.UnopenedNormalGachaBoxes.Value);
		Assert.Equal(1, Player.LifetimeShoeboxes.Value);
		var card = Player.CardDatas.Single(c => c.UnlockedPieces.Count == 1);
		// Screen lists elements as "path: text". The name of the card that got its first piece
		// must appear on it.
		Assert.Contains("PuzzleTransform/Card(Clone)/NameText: " + card.IngredientName, Screen);

		// A preview of the card with a piece more leaves the player's card as it is.
		var preview = Find<MasteryCardImageManager>().GetOriginalPlotGameObjectWithPiecesAdded(card.IngredientName, 1);
		// The preview has two pieces while the player's card keeps one, so the preview works on a
		// copy.
		Assert.Equal(2, preview.GetComponent<CardManager>().data.UnlockedPieces.Count);
		Assert.Equal(1, card.UnlockedPieces.Count);

		// Every grid three quarters full: a duplicate comes soon and pays gems.
		foreach (var c in Player.CardDatas) { c.UnlockedPieces.Clear(); for (int i = 0; i < 3; i++) c.UnlockedPieces.Add(i); }
		// With pieces 0–2 on every card, boxes are opened one after another, up to 20, until the
		// first duplicate is published.
		int duplicates = 0;
		Service<GachaService>().DuplicatePieces.Subscribe(_ => duplicates++);
		Player.UnopenedNormalGachaBoxes.Value = 20;
		while (duplicates == 0 && Player.UnopenedNormalGachaBoxes.Value > 0) OpenBox();
		Assert.Equal(1, duplicates);
		// The loop stops at the first duplicate. That single duplicate pays 3 gems, and the amount
		// is shown on screen.
		Assert.Equal(3, Player.Gems.Value.ToInt());
		Assert.Contains("gemAmount: +3", Screen);
	}

	[Fact]
	public void OfferAfterFirstSunClaimShowsCountdownAndIsBought()
	{
		Start();
		UnlockCarrots();
		// After claiming, the offer is still off at 29 s and on by 31 s. The sun event fits inside
		// the 21 s wait.
		Run("tap GameManager GameManager.ShowSunAd", "wait 2", "tap HUD UIManager.PlotSwiped Carrots", "wait 21",
			"tap HUD/SunProfitsPopup/ClaimButton Button.OnPointerClick", "wait 29");
		Assert.False(Game.OfferOn.Value);
		Run("wait 2");
		Assert.True(Game.OfferOn.Value);
		Assert.True(Host.Find("HUD/OfferUIManager/SunPopUpOfferEntryPoint").activeSelf);
		Run("tap HUD UIManager.OpenOfferMenu", "wait 1");
		// A fresh offer counts down from 24h, so it already reads 23h59m.
		Assert.Contains("HUD/OfferMenu/OfferCountDownText: 23h59m", Screen);
		Assert.Contains("OfferMainTransform/SunMainOfferObject(Clone)/DescText", Screen);

		// An unpaid buy keeps the offer running. The paid buy ends it and gives the bundle: sun
		// ×3, 50 gems, 3 boxes, and the bundle recorded as owned.
		Run("tap HUD/OfferUIManager OfferUIManager.Buy", "wait 0.5");
		Assert.True(Game.OfferOn.Value);
		StandInStore.NextPurchasePaid = true;
		Run("tap HUD/OfferUIManager OfferUIManager.Buy", "wait 0.5");
		Assert.False(Game.OfferOn.Value);
		Assert.Equal(3f, Player.DurableSunBonusMultiplier.Value);
		Assert.Equal(50, Player.Gems.Value.ToInt());
		Assert.Equal(3, Player.UnopenedNormalGachaBoxes.Value);
		Assert.Contains("com.selnevan.boots.bundle1", Player.OwnedDurableBundleIDs);
		Assert.False(Host.Find("HUD/OfferMenu").activeSelf);
		Assert.False(Host.Find("HUD/OfferUIManager/SunPopUpOfferEntryPoint").activeSelf);
	}

	[Fact]
	public void OfferEndsWhenItsTimeRunsOut()
	{
		Start();
		// Setting a bundle ID and 100 s on the offer timer turns the offer on without any sun
		// claim.
		Player.OfferTimer.Value = 100;
		Player.CurrentOfferBundleID.Value = "com.selnevan.boots.bundle1";
		Run("wait 1");
		Assert.True(Host.Find("HUD/OfferUIManager/SunPopUpOfferEntryPoint").activeSelf);
		// The 200 s pause is longer than the 100 s timer, so after resuming the offer is off and
		// the bundle ID reads "none".
		Run("pause", "wait 200", "resume", "wait 1");
		Assert.False(Game.OfferOn.Value);
		Assert.Equal("none", Player.CurrentOfferBundleID.Value);
		Assert.False(Host.Find("HUD/OfferUIManager/SunPopUpOfferEntryPoint").activeSelf);
	}

	[Theory]
	[InlineData("addToGemsX100", 100)]
	[InlineData("multiplySunX3", 3)]
	[InlineData("multiplyCloudX2", 2)]
	[InlineData("addToShoeboxesX5", 5)]
	[InlineData("shoeboxFromAdChanceToX1", 1)]
	[InlineData("multiplySeedsX2", 220)]
	[InlineData("multiplyCoinsX2", 150000020)]
	[InlineData("addToTimeX2", 1)]
	[InlineData("noneX0", 0)]
	public void EachIAPRewardTypeGivesItsReward(string reward, double expected)
	{
		Start();
		UnlockCarrots();
		Run("tap HUD UIManager.PlotSwiped Carrots");
		// Both balances start at 10, and the coin and seed rows expect results that include that
		// start. The last branch of the check subtracts it again, so "none" must add nothing to
		// gems, boxes or coins.
		Player.Money.Value = 10;
		Player.PrestigePoints.Value = 10;
		// IAPBought is called directly, without the store, and must still count one purchase.
		Game.IAPBought(new IAPItem("test", IAPType.Consumable, "Test", IAPReward.parseIAPReward(reward), new System.Collections.Generic.List<IAPReward>()));
		var type = IAPReward.parseIAPReward(reward).RewardType;
		double got = type == IAPRewardType.addToGems ? Player.Gems.Value.ToInt()
			: type == IAPRewardType.multiplySun ? (double)Player.DurableSunBonusMultiplier.Value
			: type == IAPRewardType.multiplyCloud ? (double)Player.DurableCloudBonusMultiplier.Value
			: type == IAPRewardType.addToShoeboxes ? Player.UnopenedNormalGachaBoxes.Value
			: type == IAPRewardType.shoeboxFromAdChanceTo ? (double)Player.DurableShoeboxFromAdChance
			: type == IAPRewardType.multiplySeeds ? Player.PrestigePoints.Value.ToInt()
			: type == IAPRewardType.multiplyCoins ? Player.Money.Value.ToInt()
			: type == IAPRewardType.addToTime ? (double)Game.Plots["Carrots"].GetComponent<PlotManager>().State.AccumulatedCrop.Value
			: Player.Gems.Value.ToInt() + Player.UnopenedNormalGachaBoxes.Value + Player.Money.Value.ToInt() - 10;
		Assert.Equal(expected, got);
		Assert.Equal(1, Player.PurchasesMade.Value);
	}

	[Fact]
	public void DurableBundleBoughtTwiceRewardsOnce()
	{
		Start();
		var iaps = Service<IAPService>();
		var bundle = IAPService.Items["com.selnevan.boots.bundle3"];
		// The flag is set again before each buy because each purchase goes through it.
		for (int i = 0; i < 2; i++)
		{
			StandInStore.NextPurchasePaid = true;
			iaps.BuyIAP(bundle, "store");
			Run("wait 0.5");
		}
		// Both purchases count, but the durable bundle's 200 gems and 5 boxes are given only once,
		// and it is owned only once.
		Assert.Equal(2, Player.PurchasesMade.Value);
		Assert.Equal(200, Player.Gems.Value.ToInt());
		Assert.Equal(5, Player.UnopenedNormalGachaBoxes.Value);
		Assert.Single(Player.OwnedDurableBundleIDs);
	}

	[Theory]
	[InlineData(0, false, true)]
	[InlineData(60, false, false)]
	[InlineData(0, true, false)]
	public void ShoeboxRerollsAPieceTheCardHas(int retries, bool alwaysFits, bool duplicates)
	{
		// With 0 retries and no guaranteed fit, duplicates of the pieces 0–2 that every card
		// already holds must show up. With 60 retries, or with GachaAlwaysFits, none must.
		CacheSettings("{\"NonUniquePieceCollisionRetries\":" + retries + ",\"GachaAlwaysFits\":" + alwaysFits.ToString().ToLower() + "}");
		Start();
		foreach (var c in Player.CardDatas) { c.UnlockedPieces.Clear(); for (int i = 0; i < 3; i++) c.UnlockedPieces.Add(i); }
		int found = 0;
		Service<GachaService>().DuplicatePieces.Subscribe(_ => found++);
		Player.UnopenedNormalGachaBoxes.Value = 10;
		for (int i = 0; i < 10; i++) OpenBox();
		Assert.Equal(duplicates, found > 0);
		// Duplicates or not, each of the 10 boxes is opened.
		Assert.Equal(0, Player.UnopenedNormalGachaBoxes.Value);
	}
}
