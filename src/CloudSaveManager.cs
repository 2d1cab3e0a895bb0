/*
 * Syncs game progress with a cloud save server for the logged-in Facebook user. AutoCloudSync
 * loads the cloud save through GetCloudSavedGame, which rejects too-new save versions and shifts
 * cloud timestamps by an estimated clock offset. MaybeSelectCloudProgress then decides whether to
 * adopt it. Adopting saves the cloud game locally, uploads it with forceSave and publishes a
 * SyncConflictResolved on cloudSyncEvents. Without a Facebook access token, loads complete empty
 * and saves return PreconditionFailed.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text;
using Zenject;
using UniRx;
using UnityEngine;

/// <summary>
/// Thrown inside GetCloudSavedGame when the cloud save's version is above
/// BaseData.CurrentSaveFileVersion; AutoCloudSync catches it by type.
/// </summary>
public class SaveFileVersionException : Exception {
	public SaveFileVersionException(string message) : base(message) {}
}

public class CloudSaveManager {

	/// <summary>
	/// Timeout for each single GET or POST; AutoCloudSync puts a separate 10-second limit over the
	/// whole load.
	/// </summary>
	public const int CLOUD_TIMEOUT_S = 15;
	/// <summary>
	/// Last path segment of the saved-game URL.
	/// </summary>
	public const string PLATFORM = "android";

	[Inject]
	SaveLoad saveLoad;

	[Inject]
	LocalizationService loc;

	[Inject]
	TimeService timeService;

	[Inject]
	private GameSettings settings;

	[Inject]
	void Init() {
		// Created only when injection runs Init, so cloudSyncEvents is null and
		// SyncConflictResolved would throw before that.
		cloudSyncEvents = new Subject<SyncConflictResolved>();
	}

	public ReactiveProperty<bool> reloadScene = new ReactiveProperty<bool>(false);
	public Subject<SyncConflictResolved> cloudSyncEvents;

	/// <summary>
	/// A SaveFileVersionException shows the force-update dialog, runs versionConflictCallback and
	/// ends the stream with no result. Other errors, including the 10-second timeout, reach the
	/// subscriber.
	/// </summary>
	public IObservable<AutoSyncResult> AutoCloudSync(PlayerData localGame, List<PlayerXpLevel> xpLevels, Action versionConflictCallback) {
		
		// Local level is computed once, before the cloud request starts.
		int localPlayerXp = PlayerData.GetXpLevel(localGame, xpLevels);
		
		return GetCloudSavedGame(localGame, PlayerData.CloudSaveOffsetAdjuster)
			.Timeout(TimeSpan.FromSeconds(10))
			.CatchIgnore((SaveFileVersionException dve) => {
				ShowForceUpdateDialog();
				versionConflictCallback();
			})
			.SelectMany(cloudGame => {
				// The cast gives null when the cloud object is not a PlayerData, and that null
				// goes to GetXpLevel.
				return MaybeSelectCloudProgress(localGame, cloudGame, localPlayerXp, PlayerData.GetXpLevel(cloudGame as PlayerData, xpLevels));
			});
	}

	/// <summary>
	/// Same originatorId keeps local progress. No local progress since the originator's last cloud
	/// save adopts the cloud game. Otherwise a conflict is reported and nothing is changed.
	/// </summary>
	public IObservable<AutoSyncResult> MaybeSelectCloudProgress(BaseData localGame, BaseData cloudGame, int localPlayerXpLevel, int cloudPlayerXpLevel) {

		// Compares device names only; the result is used just in the published event.
		bool localMatchesCloud = (cloudGame.DeviceName == localGame.DeviceName);
		if (cloudGame.originatorId == localGame.originatorId) {
			Debug.Log("Will not autosync from cloud, continuing with local progress");
			return Observable.Return(AutoSyncResult.WONT_UPDATE);

		} else if (!HasLocalProgress(localGame, cloudGame)) {

			// The cloud object itself takes the local identity fields and is saved locally before
			// the upload is attempted.
			PlayerData filledGame = FillInLocalBaseData(localGame, cloudGame) as PlayerData;
			saveLoad.SaveWithPreadjustedTime(filledGame, "select_cloud_progress_auto_init");
			
			// The event fires only after the upload succeeds. An upload error becomes SAVE_ERROR,
			// but the local save above has already happened.
			return SaveToCloud(filledGame, true)
				.Do(_ => {
					SyncConflictResolved(SyncSource.CLOUD, localPlayerXpLevel, cloudPlayerXpLevel, localMatchesCloud);
				})
				.Select(save => AutoSyncResult.AUTOSYNCED_FROM_CLOUD)
				.Catch((Exception e) => {
					return Observable.Return(AutoSyncResult.SAVE_ERROR);
				});

		} else {
			Debug.Log("Cloud autosync local progress conflict");
			return Observable.Return(AutoSyncResult.LOCAL_PROGRESS_CONFLICT);
		}
	}

	// ---------------------------------------------------------------- SAVING -------

	public IObservable<HttpStatusCode> SaveToCloud(BaseData player, bool forceSave = false) {
        if (Facebook.Unity.AccessToken.CurrentAccessToken != null) {
			// With forceSave, "&forceSave=true" is appended after the access_token and t query
			// parameters.
			string forceSaveFlag = forceSave? "&forceSave=true" : string.Empty;
			player.LastSaved = timeService.NowTicks();
			JSONObject json = BaseDataToCloudJSON(player);
			string url = GetSavedGameURL() + forceSaveFlag;
			return ObservableWWW.PostWWW(url, UTF8Encoding.UTF8.GetBytes(json.ToString()), new Dictionary<string, string>() {
                    { "Content-Type", "application/json" }
                })
                .Timeout(TimeSpan.FromSeconds(CLOUD_TIMEOUT_S))
				.Select(www => {
					Debug.Log("Saved to cloud for player " + player.LastSaved);
					return HttpStatusCode.OK;
				});

        } else {
            Debug.Log("Can't save to cloud, not logged on to facebook");
            return Observable.Return(HttpStatusCode.PreconditionFailed);
        }
    }

	/// convert to json that will be stored remotely
	public JSONObject BaseDataToCloudJSON(BaseData baseData) {
		JSONObject bodyJSON = saveLoad.BaseDataToJSON(baseData);
		JSONObject savePayload = new JSONObject(JSONObject.Type.OBJECT);
		savePayload.AddField("Body", bodyJSON);
		savePayload.AddField("OriginatorId", baseData.originatorId);
		savePayload.AddField("SaveDeviceTicks", timeService.NowTicks());
		savePayload.AddField("SaveFileVersion", baseData.SaveFileVersion);
		return savePayload; 
	}

	/// Cloud games are from different devices, but we need to retain a local deviceId and local originatorID
	public BaseData FillInLocalBaseData(BaseData localData, BaseData cloudData) {
		cloudData.originatorId = localData.originatorId;
		cloudData.DeviceName = localData.DeviceName;
		cloudData.NotificationDecision = localData.NotificationDecision;
		return cloudData;
	}

	// ------------------------------------------------------------ GETTING SAVE -------

	public delegate BaseData TimeOffsetAdjuster(long offset, BaseData baseData);

	/// <summary>
	/// Emits at most one game per subscription. An exception thrown inside Select reaches
	/// subscribers as OnError, which is how the version check stops the load.
	/// </summary>
	public IObservable<BaseData> GetCloudSavedGame(BaseData localData, TimeOffsetAdjuster adjuster) {
		if (Facebook.Unity.AccessToken.CurrentAccessToken != null) {
			// Used only for the load-duration log line.
			var startTime = Time.time;
            string url = GetSavedGameURL();
            return ObservableWWW.GetWWW(url)
                .Timeout(TimeSpan.FromSeconds(CLOUD_TIMEOUT_S))
				.Select(www => {
					JSONObject bodyJson = JSONObject.Create(www.text);
					long cloudSaveFileVersion = SaveFileVersionFromJSON(bodyJson.asJSONObject("Body"));
					Debug.Log("LOADED GAME WITH VERSION:" + cloudSaveFileVersion);
					if (cloudSaveFileVersion > BaseData.CurrentSaveFileVersion) {
						throw new SaveFileVersionException("Received too new version: " + cloudSaveFileVersion + ", only support up to " + BaseData.CurrentSaveFileVersion);
					}

					// The whole envelope is passed, not just Body, because the conversion reads
					// timing fields kept beside Body.
					BaseData game = CloudJSONToBaseData(bodyJson, localData, adjuster);
					Debug.Log("Loaded cloud save in " + (Time.time - startTime));
					return game;
				});

        } else {
            Debug.Log("Can't load from cloud, not logged on to facebook");
            return Observable.Empty<BaseData>();
        }
	}

	public long SaveFileVersionFromJSON(JSONObject BaseDataJSON) {
		// A save without the field counts as version 0.
		return BaseDataJSON.asLong("SaveFileVersion",()=>0l);
	}

	// time is bound to originatorId, which makes these non simple.
	// Context: since each device can have a different clock, I need to adjust for local device clock offset before comparing date fields
	public BaseData CloudJSONToBaseData(JSONObject envelope, BaseData localData, TimeOffsetAdjuster offsetAdjuster) {
		// Context: envelope keeps track of the last time the originating device saved FS, used in conflict resolving
		long originatorLastLocalSaveTicks = envelope.asLong("OriginatorDeviceTicks-"+localData.originatorId, () => 0l);					
		// Game state from cloud.
		BaseData cloudData = saveLoad.JSONToBaseData(envelope.asJSONObject("Body"));
		// Set from the envelope, so a missing entry leaves it 0, which makes HasLocalProgress
		// compare against zero.
		cloudData.OriginatorLastSaveCloud = originatorLastLocalSaveTicks;

		// Estimate clock offset
		long now = timeService.NowTicks();
		// A missing ServerTimestamp defaults to now, making rtt 0.
		long serverTimestamp = envelope.asLong("ServerTimestamp", () => now);
		long savingDeviceOffset = envelope.asLong("SaveDeviceOffset", () => 0);
		long rtt = now - serverTimestamp;
		// Example: now 1000, serverTimestamp 900, savingDeviceOffset 300 give rtt 100 and offset
		// 200. A LastSaved of 5000 becomes 4800, and 150 stays 150.
		long loadingDeviceOffsetFromZero = savingDeviceOffset - rtt;

		// Adjust dates. If this device is ahead of the  saving device, we need to take this into account
		if (cloudData.LastSaved > loadingDeviceOffsetFromZero) cloudData.LastSaved -= loadingDeviceOffsetFromZero;
		if (cloudData.LastSessionStart.Value > loadingDeviceOffsetFromZero) cloudData.LastSessionStart.Value -= loadingDeviceOffsetFromZero;
		if (cloudData.InstallTime > loadingDeviceOffsetFromZero) cloudData.InstallTime -= loadingDeviceOffsetFromZero;
		foreach (AdHistory history in cloudData.AdsWatched) {
			if (history.time > loadingDeviceOffsetFromZero) history.time -= loadingDeviceOffsetFromZero;
		}

		// The caller's adjuster gets the same offset to shift fields this method leaves alone;
		// AutoCloudSync passes PlayerData.CloudSaveOffsetAdjuster.
		return offsetAdjuster.Invoke(loadingDeviceOffsetFromZero, cloudData);
	}

	/// <summary>
	/// justConnected defaults to false, which is what the autosync path sends.
	/// </summary>
	public void SyncConflictResolved(SyncSource loadedFrom, int localLevel, int cloudLevel, bool localMatchesCloud, bool justConnected = false) {
		cloudSyncEvents.OnNext(new SyncConflictResolved(loadedFrom, localLevel, cloudLevel, localMatchesCloud, justConnected));
	}

	// URL containing access token to download the save game from the cloud sync server
	private string GetSavedGameURL() {
		// Needs a current access token; both callers check for one first. The t parameter makes
		// each request URL distinct.
		return settings.CloudSyncUrl + "saved-game/" + settings.FacebookAppId + "/" + Facebook.Unity.AccessToken.CurrentAccessToken.UserId + "/" + PLATFORM + "?access_token=" + Facebook.Unity.AccessToken.CurrentAccessToken.TokenString + "&t=" + timeService.NowTicks().ToString(); 
	}

	// atm only used to determine if autosync will override local progress. Store the originatorId that will consider to refer to "local" (have to compare cloud)
	public bool HasLocalProgress(BaseData local, BaseData cloud) {
		// Example: LastSaved 500,000,000 against OriginatorLastSaveCloud 350,000,000 gives
		// 150,000,000, above the threshold, so local progress counts and autosync reports a
		// conflict.
		return local.LastSaved - cloud.OriginatorLastSaveCloud > 100000000L;
	}

	/// <summary>
	/// The message lives on a new GameObject kept across scene loads.
	/// </summary>
	public void ShowForceUpdateDialog() {
		var msg = new MobileNativeMessage(loc.Text("ForceUpdate.Title"), loc.Text("ForceUpdate.Body"), loc.Text("ForceUpdate.Button"));
		msg.OnComplete += OnForceUpdateDialogClose;
		GameObject go = new GameObject("ForceUpdateDialog");
		go.AddComponent<NativeMessageHolder>();
		go.GetComponent<NativeMessageHolder> ().msg = msg; 
		GameObject.DontDestroyOnLoad(go);
	}

	/// <summary>
	/// After opening the update URL it shows the dialog again, so closing it never returns to the
	/// game.
	/// </summary>
	private void OnForceUpdateDialogClose() {
		this.debug ("Update button was pressed. Sending player to " + settings.AndroidUpdateUrl);
		Application.OpenURL (settings.AndroidUpdateUrl);
		ShowForceUpdateDialog ();
	}

}

/// <summary>
/// Payload published on cloudSyncEvents; asDictionary gives the same fields as strings.
/// </summary>
public class SyncConflictResolved {
	public SyncSource loadedFrom;
	public int localLevel;
	public int cloudLevel;
	public bool localMatchesCloud;
	public bool justConnected;

	public SyncConflictResolved(SyncSource loadedFrom, int localLevel, int cloudLevel, bool localMatchesCloud, bool justConnected) {
		this.loadedFrom = loadedFrom;
		this.localLevel = localLevel;
		this.cloudLevel = cloudLevel;
		this.localMatchesCloud = localMatchesCloud;
		this.justConnected = justConnected;
	}
	public Dictionary<string, string> asDictionary() {
		return new Dictionary<string, string> {
			{ "LoadedFrom", loadedFrom.ToString()},
			{ "LocalLevel", localLevel.ToString()},
			{ "CloudLevel", cloudLevel.ToString()},
			{ "LocalMatchesCloud", localMatchesCloud.ToString()},
			{ "JustConnected", justConnected.ToString()}
		};
	}
}

/// <summary>
/// Holds the message on a GameObject created by ShowForceUpdateDialog.
/// </summary>
public class NativeMessageHolder : MonoBehaviour{
	public MobileNativeMessage msg;
}
