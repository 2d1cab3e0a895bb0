/*
 * Checks how ads are allotted and capped. A seeded run of 400 weighted draws checks that entries
 * with zero weight are dropped and that heavier entries come first in proportion to their weight.
 * A full game session then shows that the welcome-back double ad is allowed once a day, while the
 * sun ad can be watched twice and stays enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest
{
	[Fact]
	public void AllotQueueLeavesOutWeightsOfZeroOrLessAndDrawsHeavierFirst()
	{
		Engine.SetRandomSeed(3);
		var weights = new List<WeightedObject<string>> {
			new WeightedObject<string> { weight = 3, value = "heavy" },
			new WeightedObject<string> { weight = 0, value = "left out" },
			new WeightedObject<string> { weight = 1, value = "light" } };
		int heavyFirst = 0;
		for (int i = 0; i < 400; i++)
		{
			var queue = weights.AllotQueue();
			Assert.Equal(new[] { "heavy", "light" }, queue.OrderBy(v => v));
			if (queue[0] == "heavy") heavyFirst++;
		}
		// With weights 3 and 1, a first draw in proportion to weight picks "heavy" 3 times in 4,
		// which is 300 of 400 runs; the range allows 40 either way for the seeded randomness.
		Assert.InRange(heavyFirst, 260, 340);
	}

	[Fact]
	public void WelcomeDoubleIsCappedToOneAdADayOtherPlacementsAreNot()
	{
		Start();
		Run("wait 2", "tap HUD UIManager.OpenWelcomeBackPopUp");
		var welcome = Find<WelcomeBackManager>();
		var caps = Service<FrequencyCaps>();
		Assert.True(welcome.DoubleButton.activeSelf);
		Assert.False(welcome.FarmAwayButton.activeSelf);

		Run("tap HUD/WelcomeBackPopup/DoubleButton Button.OnPointerClick", "wait 2");
		Assert.False(welcome.DoubleButton.activeSelf);
		Assert.True(welcome.FarmAwayButton.activeSelf);
		// The button is already hidden, so this tap must neither show a second ad nor add one to
		// the watched list.
		Run("tap HUD/WelcomeBackPopup/DoubleButton Button.OnPointerClick", "wait 2");   // hidden: no second welcome ad

		Run("tap GameManager GameManager.ShowSunAd", "wait 2", "tap GameManager GameManager.ShowSunAd", "wait 2");
		bool sunEnabled = false;
		caps.placementEnabledByCapping(AdPlacement.sun).Subscribe(e => sunEnabled = e);
		Assert.True(sunEnabled);
		// One welcome double and two sun ads make 3; the repeated welcome tap added nothing.
		Assert.Equal(3, Player.AdsWatched.Count);

		// 86401 s is one second more than a day, so the daily cap on the welcome ad has run out by
		// the resume.
		Run("pause", "wait 86401", "resume", "wait 2");
		Assert.True(welcome.DoubleButton.activeSelf);
		Assert.False(welcome.FarmAwayButton.activeSelf);
	}
}
