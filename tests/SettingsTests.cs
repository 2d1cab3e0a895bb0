/*
 * Checks that a cached settings JSON is laid over the defaults, that an absent, broken or mistyped
 * cache leaves the defaults in place, and how the game chooses and shows a language. A language
 * can come from the settings menu with a confirmation, from the debug dropdown, or from the order
 * player choice, then device, then English. A second Start on the same data folder shows that the
 * chosen language is saved.
 */
using System.Linq;
using ArabicSupport;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void CachedSettingsOverrideTheDefaults()
	{
		// The JSON key GachaBoxesWithCoinPurchase lands in CoinGachaMultiplier, so cache names and
		// field names can differ. PayDayTime is not cached and keeps its default of 604800 s,
		// which is 7 × 86400. Listing only "SA" in XPromotedApps shows that promotion and hides
		// "BA".
		CacheSettings("{\"XPromotedApps\":[\"SA\"],\"RainDuration\":60,\"GachaBoxesWithCoinPurchase\":5}");
		Start();
		Assert.Equal(60f, Game.settings.RainDuration);
		Assert.Equal(5, Game.settings.CoinGachaMultiplier);
		Assert.Equal(604800f, Game.settings.PayDayTime);
		Assert.True(Host.Find("HUD/XPromoManager/SA").activeSelf);
		Assert.False(Host.Find("HUD/XPromoManager/BA").activeSelf);
	}

	[Theory]
	[InlineData(null, 14400f)]                    // nothing cached
	[InlineData("{not json", 14400f)]             // broken JSON
	[InlineData("{\"RainDuration\":\"x\"}", 14400f)] // a value of the wrong type
	[InlineData("{\"RainDuration\":7}", 7f)]
	public void SettingsFallBackToTheDefaults(string json, float rain)
	{
		// A null row writes no cache file at all, unlike the broken and mistyped rows.
		if (json != null) CacheSettings(json);
		Start();
		Assert.Equal(rain, Game.settings.RainDuration);
		// SunBonusX is not in any row, so it shows that the other defaults survive each kind of
		// cache.
		Assert.Equal(2f, Game.settings.SunBonusX);
	}

	[Fact]
	public void SelectingAndConfirmingALanguageReloadsMainInIt()
	{
		Start();
		Assert.Equal("Unlock the carrots", TextAt("HUD/TutorialGoal/TutorialGoalText"));
		Run("tap HUD UIManager.OpenSettingsMenu",
			"tap HUD/SettingsMenu/LanguageButtonParent/LanguageGerman UILanguageButton.OnSelectLanguage");
		Assert.True(Find<UIManager>().LanguageConfirmation.activeSelf);
		// Picking a language only opens the confirmation. Player.Language stays null until the
		// choice is confirmed.
		Assert.Null(Player.Language);
		Run("tap HUD/LanguageConfirmation UIConfirmLanguageButton.OnConfirmLanguage", "wait 2");
		Assert.Equal("Schalte die Karotten frei", TextAt("HUD/TutorialGoal/TutorialGoalText"));
		Assert.Equal("Deutsch", TextAt("HUD/SettingsMenu/LanguageButtonParent/LanguageGerman/language"));

		// The second Start reuses DataPath, so the saved player data, including the confirmed
		// language, is loaded again.
		Start();
		Assert.Equal("German", Player.Language);
		Assert.Equal("Schalte die Karotten frei", TextAt("HUD/TutorialGoal/TutorialGoalText"));
	}

	[Fact]
	public void TheDebugDropdownSwitchesToShapedArabic()
	{
		Start();
		Run("tap HUD UIManager.OpenDebugMenu");
		// Dropdown index 2 chooses Arabic, and index 3 clears the choice, which brings back
		// English on this English device.
		Run("tap menus/debugMenu/LanguageDropdown Dropdown.set_value 2", "wait 1");
		Assert.Equal("Arabic", Player.Language);
		var text = TextAt("HUD/TutorialGoal/TutorialGoalText");
		Assert.Equal(ArabicFixer.Fix("افتح الجزر", true, true), text);
		// Shaped Arabic uses presentation-form characters from U+FE70 up, so every character other
		// than a space must be in that range.
		Assert.True(text.All(c => c == ' ' || c >= '\uFE70'));

		Run("tap HUD UIManager.OpenDebugMenu");
		Run("tap menus/debugMenu/LanguageDropdown Dropdown.set_value 3", "wait 1");
		Assert.Null(Player.Language);
		Assert.Equal("Unlock the carrots", TextAt("HUD/TutorialGoal/TutorialGoalText"));
	}

	[Theory]
	[InlineData("German", SystemLanguage.Arabic, "Schalte die Karotten frei")]  // the player's choice first
	[InlineData(null, SystemLanguage.German, "Schalte die Karotten frei")]      // then the device's
	[InlineData("Klingon", SystemLanguage.French, "Unlock the carrots")]        // then English
	public void LanguageChoiceOrder(string chosen, SystemLanguage device, string goal)
	{
		Start();
		Player.Language = chosen;
		Run("pause", "resume");
		// The device language is changed only after Start, so only the reload of Main sees it.
		Engine.SystemLanguage = device;
		FarmAway.SceneManager.LoadLevel("Main");
		Run("wait 1");
		Assert.Equal(goal, TextAt("HUD/TutorialGoal/TutorialGoalText"));
	}
}
