/*
 * Runs the cloud-save conflict popup. On enable it hides every panel and raises the session's
 * conflict flag. It then shows the not-connected panel, or tries an unforced upload of the local
 * save. A "409" reply to that upload starts a download of the cloud save, and the level, crops and
 * play time of both saves are shown side by side. Choosing a side goes through a confirmation
 * panel: local saves and force-uploads the local data, while cloud merges the download into local
 * data, saves it, force-uploads it and reloads the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Net;
using FarmAway;
using Zenject;
using UniRx;
using System.Linq;
using System;

public class CloudSyncPopupManager : MonoBehaviour 
{
	[Inject]
	private GameService game;
	[Inject]
	private CloudSaveManager cloudSaveManager;
	[Inject]
	private SaveLoad saveLoad;
	[Inject]
	private FacebookService facebookService;
	[Inject]
	private SessionStartService sessionStartService;
	[Inject]
	private LocalizationService localization;
	
	public UIManager ui;
	
	public GameObject NotConnected;
	public GameObject ReadyToSync;
	public GameObject ConfirmSelectionLocal;
	public GameObject ConfirmSelectionCloud;
	public GameObject SuccessfullySynced;
	public GameObject SyncFailed;
	public GameObject LoadingPopup;
	
	public Text LocalCrops;
	public Text LocalXp;
	public Text LocalTime;
	public Text CloudCrops;
	public Text CloudXp;
	public Text CloudTime;
	
	public PlayerData CloudGame;
	List<PlayerXpLevel> xpLevels;
	
	/// <summary>
	/// Zenject calls this after injection. Only true values on the conflict flag open the sync
	/// menu, and the subscription is disposed with this component.
	/// </summary>
	[Inject]
	public void Init ()
	{
		xpLevels = PlayerXpLevel.parseLevels();
		
		sessionStartService.ShowCloudSyncConflict.Where (c=>c).Subscribe (_=>{
			ui.OpenCloudSyncMenu ();
		}).AddTo(this);
	}
	
	private void OnEnable()
	{
		ClosePanels ();
		// A ReactiveProperty notifies only when its value changes, so this reaches the Init
		// subscription only if the flag was false before.
		sessionStartService.ShowCloudSyncConflict.Value = true;
		if ( facebookService.IsLoggedToFacebook.Value )
		{
			LoadingPopup.SetActive (true);
			SetupSyncDialog ();
		}
		else
		{
			NotConnected.SetActive (true);
		}
	}
	
	private void OnDisable ()
	{
		// Forces a notification even when the flag is already false; the Init subscription filters
		// false out, so only other subscribers react.
		sessionStartService.ShowCloudSyncConflict.SetValueAndForceNotify (false);
	}
	
	private void SetupSyncDialog()
	{
		// The second argument false makes this an unforced upload, and success means there was no
		// conflict. A WWWErrorException whose response text starts with "409" leads to the
		// download. Any other error shows the failure panel. CatchIgnore ends the chain without a
		// value, so Subscribe runs only on success.
		cloudSaveManager.SaveToCloud (game.Player, false).CatchIgnore ((WWWErrorException e) => {
			if( e.WWW != null && e.WWW.text.StartsWith("409"))
			{
				// The handlers are chained, so a version mismatch opens the force-update dialog,
				// and only other exceptions reach the failure panel.
				cloudSaveManager.GetCloudSavedGame (game.Player, PlayerData.CloudSaveOffsetAdjuster).CatchIgnore((SaveFileVersionException dve) => {
					cloudSaveManager.ShowForceUpdateDialog ();
					game.ShowClouds();
				}).CatchIgnore((Exception e2) => {
					ClosePanels ();
					SyncFailed.SetActive (true);
				}).Subscribe ((BaseData cloudSave) => {
					CloudGame = cloudSave as PlayerData;
					PopulateSaveGameTexts (game.Player, LocalXp, LocalCrops, LocalTime );
					PopulateSaveGameTexts (CloudGame, CloudXp, CloudCrops, CloudTime );
					
					ClosePanels ();
					ReadyToSync.SetActive (true);
				}).AddTo(this);
			} else {
				ClosePanels ();
				SyncFailed.SetActive (true);
			}
		}).CatchIgnore((Exception e) => {
			
			ClosePanels ();
			SyncFailed.SetActive (true);
		}).Subscribe ((HttpStatusCode _) => {
			ClosePanels ();
			SuccessfullySynced.SetActive (true);
		}).AddTo(this);
	}
	
	/// <summary>
	/// Does nothing if already logged in. The one-shot listener is attached before login starts so
	/// the first true value is not missed.
	/// </summary>
	public void ConnectToFacebookAndSetupSync ()
	{
		if (!facebookService.IsLoggedToFacebook.Value)
		{
			facebookService.IsLoggedToFacebook.Where(s=>s).Take(1).Subscribe(_=>{
				NotConnected.SetActive (false);
				LoadingPopup.SetActive (true);
				SetupSyncDialog ();
			}).AddTo(this);
			facebookService.LoginToFacebook ("CloudSyncDialog");
		}
	}
	
	/// <summary>
	/// Only swaps panels; no save data changes until ConfirmLocalProgress.
	/// </summary>
	public void UseLocalProgress()
	{
		ConfirmSelectionLocal.SetActive (true);
		ReadyToSync.SetActive (false);
	}
	
	public void UseCloudProgress()
	{
		ConfirmSelectionCloud.SetActive (true);
		ReadyToSync.SetActive (false);
	}
	
	public void ConfirmLocalProgress ()
	{
		ConfirmSelectionLocal.SetActive (false);
		LoadingPopup.SetActive (true);

		// Writes the local save to disk before force-uploading it. The cloud level reported
		// afterwards comes from the CloudGame fetched during conflict detection.
		saveLoad.Save(game.Player, "select_local_progress");
		cloudSaveManager.SaveToCloud (game.Player, true).CatchIgnore((Exception e) => {
			ClosePanels ();
			SyncFailed.SetActive (true);		
		}).Subscribe ((HttpStatusCode _) => {
			LoadingPopup.SetActive (false);
			SuccessfullySynced.SetActive (true);
			bool localMatchesCloud = CloudGame.DeviceName == game.Player.DeviceName;
			cloudSaveManager.SyncConflictResolved (SyncSource.LOCAL, game.PlayerXp.PlayerLevel.Value,
				new PlayerXp (CloudGame, game.PlayerXp.levels).PlayerLevel.Value, localMatchesCloud); 
		}).AddTo(this);
	}
	
	public void ConfirmCloudProgress()
	{
		ConfirmSelectionCloud.SetActive (false);
		LoadingPopup.SetActive (true);
		
		// Downloads the cloud save again rather than reusing CloudGame. If the later upload fails,
		// its chain completes without a value, so neither the resolution report nor the scene
		// reload runs, although the merged data is already saved locally.
		cloudSaveManager.GetCloudSavedGame (game.Player, PlayerData.CloudSaveOffsetAdjuster).CatchIgnore((SaveFileVersionException dve) => {
			cloudSaveManager.ShowForceUpdateDialog ();
			game.ShowClouds();
		}).CatchIgnore((Exception e) => {
			
			ClosePanels ();
			SyncFailed.SetActive (true);
		}).Subscribe ((BaseData cloudSave) => {
			bool localMatchesCloud = cloudSave.DeviceName == game.Player.DeviceName;
			
			var modified = cloudSaveManager.FillInLocalBaseData(game.Player, cloudSave);
			
			saveLoad.SaveWithPreadjustedTime (modified, "select_cloud_progress");
			
			(cloudSaveManager.SaveToCloud (modified, true).CatchIgnore ((Exception e) => {
				ClosePanels ();
				SyncFailed.SetActive (true);
			}).Do( _ =>
				cloudSaveManager.SyncConflictResolved (SyncSource.CLOUD, game.PlayerXp.PlayerLevel.Value, 
						new PlayerXp(CloudGame, game.PlayerXp.levels).PlayerLevel.Value, localMatchesCloud)).
			          Subscribe(_=>
			          { 
				FacebookService.friendImagesUnsynced = true;
				game.ReloadMain(); }
				)).AddTo(this);
		}).AddTo(this);
	}
	
	public void OnClose ()
	{
		ClosePanels ();
	}
	
	/// <summary>
	/// Hides all seven panels; every result path calls it before showing its own panel.
	/// </summary>
	public void ClosePanels ()
	{
		NotConnected.SetActive (false);
		ReadyToSync.SetActive (false);
		ConfirmSelectionLocal.SetActive (false);
		ConfirmSelectionCloud.SetActive (false);
		SuccessfullySynced.SetActive (false);
		SyncFailed.SetActive (false);
		LoadingPopup.SetActive (false);
	}
	
	private void PopulateSaveGameTexts (PlayerData player, Text xpText, Text cropsText, Text timePlayedText)
	{
		// TakeWhile stops at the first threshold above the experience, so this expects ascending
		// thresholds. For example, thresholds 0, 100 and 250 with 120 xp give level 2, shown as
		// "02".
		var xp = game.PlayerXp.levels.TakeWhile( xpLevel => xpLevel.level <= player.Experience.Value).ToArray().Length;
		xpText.text = localization.Text("sync.Popup.Ready.Level", xp.ToString("D2"));
		
		// Below 9 unlocked plots the plot count is shown. From 9 on, cards with a level above zero
		// are counted instead. The total is the number of plot names.
		var crops = player.MostPlotsUnlocked.Value < 9 ? player.MostPlotsUnlocked.Value : player.CardDatas.Where(cd => (int) cd.CardLevels.Value > 0 ).Count();
		cropsText.text = crops + " / " + game.PlotData.NameToData.Keys.Count;
		
		
		// The difference of LastSaved and LastSessionStart is used as ticks, and a negative
		// duration adds nothing to MinutesInGame.
		var durationInSession = (new TimeSpan(player.LastSaved - player.LastSessionStart.Value)).TotalMinutes;
		var played = TimeSpan.FromMinutes(player.MinutesInGame + (durationInSession > 0 ? durationInSession : 0.0 ));
		// Days are folded into hours, so 1 day 3 h 20 min shows as "27h 20m".
		timePlayedText.text = played.Days * 24 + played.Hours + "h " + played.Minutes + "m";
	}
}
