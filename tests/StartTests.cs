/*
 * Runs the game through whole start-ups to check saving and loading. Each test calls Start,
 * changes the player, and gets a save written by pausing, quitting or writing a file. It then
 * calls Start again and checks what the next session loaded. Saves are files under DataPath,
 * encrypted by the Encryptor service, with saveGame.idl as the main file and saveGameBak.idl as
 * the backup. A start that reads a save raises SessionNumber by one, so the session asserts show
 * whether a save was read.
 */
using System.IO;
using System.Linq;
using Big;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerStartsSavesOnPauseAndQuitAndLoadsOnNextStart()
	{
		// A first start with no save file makes a new player at session 1 with nine plots.
		Start();
		Assert.Equal(9, Game.Plots.Count);
		Assert.Equal(1, Player.SessionNumber.Value);
		Player.Gems.Value = 42;
		// Pausing alone must write the save. The quit writes it again after UnlockAll, which is
		// why Carrots is unlocked on the next start.
		Run("pause");
		Assert.True(File.Exists(Path.Combine(DataPath, "saveGame.idl")));
		Run("resume", "tap HUD UIManager.OpenDebugMenu", "tap menus/debugMenu DebugMenuManager.UnlockAll", "wait 1", "quit");

		Start();
		Assert.Equal(42, Player.Gems.Value.ToInt());
		Assert.Equal(2, Player.SessionNumber.Value);
		Assert.False(Player.FarmState["Carrots"].Locked.Value);
		Assert.Contains("Unlock the cows", Screen);
	}

	/// <summary>Writes a save as the game's bound Encryptor does.</summary>
	void WriteSave(string file, string json)
	{
		File.WriteAllText(Path.Combine(DataPath, file), Service<Encryptor>().Encrypt(json));
	}

	[Fact]
	public void AnOlderSaveVersionIsConvertedAtStart()
	{
		Start();
		Engine.Reset();
		// A version 1 save keeps counts as strings and gems as mantissa-e-exponent text, so "77e0"
		// loads as 77. Session "6" becomes 7 once the start counts a new session.
		WriteSave("saveGame.idl", "{\"SaveFileVersion\":1,\"SessionNumber\":\"6\",\"InstallTime\":\"5000\",\"PurchasesMade\":\"3\",\"AdsInLifetime\":4,\"Gems\":\"77e0\"}");

		Start();
		Assert.Equal(7, Player.SessionNumber.Value);
		Assert.Equal(5000, Player.InstallTime);
		Assert.Equal(3, Player.PurchasesMade.Value);
		Assert.Equal(4, Player.AdsInLifetime);
		Assert.Equal(77, Player.Gems.Value.ToInt());
		Assert.Equal(BaseData.CurrentSaveFileVersion, Player.SaveFileVersion);
	}

	[Theory]
	[InlineData(1L, -1, 0)]   // older version: a missing session count becomes -1, missing counters 0
	[InlineData(2L, 0, 0)]    // current version: a missing field keeps the new player's default
	public void MissingFieldsOfASaveVersion(long version, int session, int purchases)
	{
		Start();
		var json = "{\"SaveFileVersion\":" + version + ",\"Money\":\"5e3\",\"LastSaved\":\"99\"}";
		// JSONToBaseData is called directly, so no start raises the session and the -1 or 0
		// defaults are seen as loaded. "5e3" parses to 5000 in both versions.
		var loaded = (PlayerData)Service<SaveLoad>().JSONToBaseData(JSONObject.Create(json));
		Assert.Equal(session, loaded.SessionNumber.Value);
		Assert.Equal(purchases, loaded.PurchasesMade.Value);
		Assert.Equal(5000, loaded.Money.Value.ToInt());
		// LastSaved is read from version 1 saves only. At version 2 the stored 99 is dropped and
		// the value stays 0.
		Assert.Equal(version == 1 ? 99 : 0, loaded.LastSaved);
	}

	[Fact]
	public void EveryFieldRoundTripsThroughTheSaveFile()
	{
		Start();
		Run("tap HUD UIManager.OpenDebugMenu", "tap menus/debugMenu DebugMenuManager.UnlockAll", "tap menus/debugMenu DebugMenuManager.LevelPlots");
		var p = Player;
		p.DeviceName = "Phone"; p.InstallTime = 11; p.OriginatorLastSaveCloud = 12; p.MinutesInGame = 13;
		p.SumOfPreviousSessionTimes.Value = 14; p.DaysRetained.Value = 15; p.PurchasesMade.Value = 16;
		p.AdsInSession = 17; p.AdsInLifetime = 18; p.AdsWatched.Add(new AdHistory { placement = AdPlacement.welcome, time = 19 });
		p.ReviewState.Value = BaseData.ReviewStates.Pending; p.HasReviewed.Value = true; p.NotificationDecision.Value = false;
		p.FBId.Value = "fb1"; p.Language = "German"; p.SoundsOn.Value = false; p.MusicOn.Value = false;
		p.Money.Value = BigDouble.create(1.5, 40); p.Gems.Value = 21; p.PayDayTimer.Value = 22.5f;
		p.FriendFarmers["f1"] = new FriendFarmer("f1", "Ann", true) { GiftTimeStamp = 23 };
		p.FarmState["Carrots"].FriendFarmers.Add("f1");
		p.CashUpgradeItems.Add(Game.CashUpgrades.levels[0]);
		p.MoleGiftsOpened.Add("mole_1");
		var saveLoad = Service<SaveLoad>();
		saveLoad.Save(p, "test");

		var loaded = saveLoad.Load();
		// Comparing the whole JSON of saved and loaded data catches any field that is written but
		// not read back.
		Assert.Equal(saveLoad.BaseDataToJSON(p).ToString(), saveLoad.BaseDataToJSON(loaded).ToString());
		Assert.Equal("Phone", loaded.DeviceName);
		Assert.Equal(p.playerId, loaded.playerId);
		Assert.Equal(CardLevel.Silver, ((PlayerData)loaded).CardDatas.First(c => c.IngredientName == "Carrots").CardLevels.Value);
	}

	[Theory]
	[InlineData(true)]    // a broken save falls back to the backup
	[InlineData(false)]   // with no readable backup either, a new player starts
	public void ABrokenSaveLoadsTheBackupOrStartsANewPlayer(bool backup)
	{
		Start();
		Player.Gems.Value = 9;
		Run("pause");
		// The overwrite flag lets the copy replace any earlier backup, so the backup holds the
		// 9-gem save.
		File.Copy(Path.Combine(DataPath, "saveGame.idl"), Path.Combine(DataPath, "saveGameBak.idl"), true);
		if (!backup) File.WriteAllText(Path.Combine(DataPath, "saveGameBak.idl"), "garbage");
		File.WriteAllText(Path.Combine(DataPath, "saveGame.idl"), "garbage");

		Start();
		Assert.Equal(backup ? 9 : 0, Player.Gems.Value.ToInt());
		// With a readable backup the player resumes with 9 gems at session 2. Otherwise a fresh
		// player starts with 0 gems at session 1.
		Assert.Equal(backup ? 2 : 1, Player.SessionNumber.Value);
	}

	[Theory]
	[InlineData("WelcomeBackPopup")]
	[InlineData("PayDayImminentMenu")]
	[InlineData("CloudSyncMenu")]
	[InlineData("MoleMenu")]
	public void StartPopupsComeWhenDue(string popup)
	{
		Start();
		var ui = Find<UIManager>();
		if (popup != "MoleMenu") Run("tap HUD UIManager.OpenDebugMenu", "tap menus/debugMenu DebugMenuManager.UnlockAll", "tap HUD UIManager.CloseDebugMenu");
		if (popup == "PayDayImminentMenu") Player.PayDayTimer.Value = 100;
		if (popup == "CloudSyncMenu") Player.CloudSyncConflict.Value = true;
		if (popup == "MoleMenu") Player.FriendFarmers["f1"] = new FriendFarmer("f1", "Ann", true);
		Run("wait 1");
		Assert.False(ui.WelcomeBackPopup.activeSelf);

		// A ten-minute pause and resume brings the start popups. Exactly the popup prepared above
		// must be active, and the other three hidden.
		Run("pause", "wait 600", "resume", "wait 1");
		foreach (var menu in new[] { "WelcomeBackPopup", "PayDayImminentMenu", "CloudSyncMenu", "MoleMenu" })
			Assert.Equal(menu == popup, Host.Find("HUD/" + menu).activeSelf);
		if (popup == "MoleMenu") Assert.True(ui.MoleSendTab.activeSelf);
	}
}
