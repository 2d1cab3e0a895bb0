/*
 * Debug menu actions: adding currencies and boxes, advancing plot time, unlocking and levelling
 * cards, resetting or hand-editing the save, switching language and toggling gacha settings.
 * Reset, language change and manual save all reload the Main scene afterwards. The toggles flip
 * the shared game settings and mirror the new value into their UI toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using FarmAway;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class DebugMenuManager : MonoBehaviour
{
    [Inject]
    private GameService game;
    [Inject]
    private SaveLoad m_IO;
    [Inject]
    private AchievementService achis;
    [Inject]
    private AdService Ads;
    [Inject]
    private FacebookService facebook;

    public Image ProfilePic;

    public InputField ManualSaveText;
    public Toggle AlwaysGiveUniqueToggle;
    public Toggle SkipGachaSequenceToggle;
    public Dropdown LanguageDropdown;

    void Start()
    {
        // A null or empty language selects the last option. Otherwise the index comes from the
        // option whose text equals the language, and FindIndex gives -1 when none does.
        var defaultOption = LanguageDropdown.options.Count - 1;
        var langOption = game.Player.Language == null || game.Player.Language == String.Empty ?
            defaultOption : LanguageDropdown.options.FindIndex( od => od.text == game.Player.Language);
        LanguageDropdown.value = langOption;
        SkipGachaSequenceToggle.isOn = game.settings.SkipGachaBoxSequence;
        AlwaysGiveUniqueToggle.isOn = game.settings.GachaAlwaysFits;
    }
    
    public void LanguageDropDownChanged()
    {
        // triggered when selected value changed
        var lang = LanguageDropdown.captionText.text == "Default" ? null : LanguageDropdown.captionText.text;
        // A "Default" caption becomes null, the same unset value Start maps to the last option.
        ChangeLanguage(lang);
    }

    public void debugAddMoney()
    {
        // Adds 890 times the current money, so a balance of 0 stays 0.
        game.GainFunds (game.Player.Money.Value * 890, GameService.CurrencyType.coin, "not specified", "not specified");
    }

    public void debugAddGems()
    {
		game.GainFunds (new BigDouble (150), GameService.CurrencyType.gem, "Cheat", "Debug Menu");
    }

    public void debugAddSeeds()
    {
        // Triples the points but never goes below 10; for example, 2 gives 10 and 4 gives 12.
        game.Player.PrestigePoints.Value = BigDouble.Max (10, game.Player.PrestigePoints.Value * 3);
    }

    public void debugAddBoxes()
    {
        game.Player.UnopenedNormalGachaBoxes.Value += 50;
    }

    public void debugAdd30s()
    {
        // Advances plots by 30 seconds; the 2h and 1w variants pass 7200 and 604800 seconds.
        game.AdvancePlots (30, 0);
    }

    public void debugAdd2h()
    {
        game.AdvancePlots (7200, 0);
    }

	public void debugAdd1w()
	{
		game.AdvancePlots (604800, 0);
	}
	
	public void ResetSave()
	{
		ResetSaveGame ();
		FarmAway.SceneManager.LoadLevel ("Main");
	}

    public void UnlockAll()
    {
        // Locked cards move up one level. The plot managers are then collected into a list, so
        // each activation, using the plot's own name as its crop, runs outside the dictionary
        // enumeration.
        foreach (var card in game.Player.CardDatas)
        {
            if (card.CardLevels.Value == CardLevel.Locked)
            {
                card.CardLevels.Value = card.CardLevels.Value.Next();
            }
        }
        
        var plots = new List<PlotManager>();
        foreach (var plotIter in game.Plots) 
        {
            var plot = plotIter.Value.GetComponent<PlotManager> ();
            plots.Add(plot);
        }
        
        foreach (var plot in plots) {
            game.ActivateAndUnlockPlotWithCrop (plot, plot.Data.Name);
        }
    }

    public void LevelPlots()
    {
        // Every card moves up one level, and a card whose new level is Platinum also gains one
        // platinum level.
        foreach (var card in game.Player.CardDatas)
        {
            card.CardLevels.Value = card.CardLevels.Value.Next();
            if (card.CardLevels.Value == CardLevel.Platinum)
            {
                card.PlatinumLevels.Value = card.PlatinumLevels.Value + 1;
            }
        }
    }

    public void ResetSaveGame()
    {
        try
        {
            // Both deletes share one try, so an exception on the main file skips the backup.
            // Errors are logged and swallowed.
            System.IO.File.Delete(SaveLoad.GetPersistentDataPath() + "/saveGame.idl");
            System.IO.File.Delete(SaveLoad.GetPersistentDataPath() + "/saveGameBak.idl");
            Debuggable.debug(this, "Save resetted.");
        }
        catch (Exception e)
        {
            Debuggable.debug(this, "Caught exception: " + e.Message + " while removing save game.");
        }
    }

    public void ChangeLanguage(string lang)
    {
		// The same language does nothing; a new one is saved before Main reloads.
		if ( lang != game.Player.Language )
		{
			game.Player.Language = lang;
			Save ();
			FarmAway.SceneManager.LoadLevel ("Main");
		}
    }

    public void ManualLoad()
    {
        ManualSaveText.text = m_IO.BaseDataToJSON (game.Player).ToString();
    }

    public void ManualSave()
    {
        // Parses the text field back into the player, the reverse of ManualLoad, then saves and
        // reloads Main.
        game.Player = (PlayerData) m_IO.JSONToBaseData (JSONObject.Create (ManualSaveText.text));
        Save ();
		FarmAway.SceneManager.LoadLevel ("Main");
    }

    public void Save()
    {
        m_IO.Save(game.Player, "debug");
    }

    public void toggleFPS()
    {
        var fpsGraph = Camera.main.GetComponent<FPSGraphC>();
        fpsGraph.enabled = !fpsGraph.enabled;
    }

    public void toggleSkipGachaSequence()
    {
        game.settings.SkipGachaBoxSequence = !game.settings.SkipGachaBoxSequence;
        SkipGachaSequenceToggle.isOn = game.settings.SkipGachaBoxSequence;
    }

	public void toggleAlwaysGiveUnique()
	{
		game.settings.GachaAlwaysFits = !game.settings.GachaAlwaysFits;
		AlwaysGiveUniqueToggle.isOn = game.settings.GachaAlwaysFits;
    }
    
	public void ResetAchis()
	{
		achis.ResetAchievements ();
	}
	
	/// <summary>
	/// Incremented before use, so the first debug friend gets id 1235.
	/// </summary>
	int counter = 1234;
	
	public void DBGAddFriendFarmer()
	{
		counter ++;
		FriendFarmer ff = new FriendFarmer(counter.ToString(), "Ärde " + counter.ToString(), true);
		game.AddFriendFarmer (ff, game.Plots ["Carrots"].GetComponent<PlotManager> (), false);
	}

	public void DBGLogout()
	{
		facebook.OnLogOut ();
	}
}
