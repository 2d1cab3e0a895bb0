/*
 * Boots the game session and keeps it going. Start fits the camera, loads state, finishes any
 * pending harvest-end event, then tries a cloud sync. OnApplicationPause saves locally, and to the
 * cloud when connected, on pause; on resume it reloads state and tries a sync again. TryCloudSync
 * passes the player and the parsed XP levels to the cloud save manager, then reacts to the result
 * by reloading the main scene or raising a conflict flag. The remaining public methods each
 * forward one call to the game or ad service.
 */
using UnityEngine;

using Zenject;
using System;
using Debug = UnityEngine.Debug;
using Facebook.Unity;
using UniRx;
using System.Collections.Generic;

/// <summary>
/// Game initializer
/// </summary>
public class GameManager : MonoBehaviour {

    [Inject] protected readonly GameInstantiator instantiator;  

    [Inject] public GameService game;
    [Inject] private GameSettings settings;
    [Inject] private SaveLoad m_IO;
    [Inject] private NotificationService notifications;
    [Inject] private AdService Ads;
    [Inject] private CloudSaveManager cloudSaveManager;
    

    public GameObject m_camera;

	// Cutting
	public HarvestManager HarvestManager;


    [Inject] public PlayerData Player;
    [Inject] private FacebookService facebook;

	void Start() {
        this.debug("Start");

        Application.targetFrameRate = 60;

        //xcalculate camera size from worldspace cordinates
        Vector3 topLeft                 = new Vector3(-4.0f, 0, 4.0f);
        float worldSpaceOffsetBuffer    = 0.45f;

        // Orthographic size is the corner's distance from the origin divided by the aspect ratio,
        // so narrower screens get a larger view. Example: topLeft has magnitude about 5.657, and a
        // 9:16 portrait screen has aspect 0.5625, giving 10.06; times 0.95 that is about 9.55.
        Camera.main.orthographicSize = (0.5f + worldSpaceOffsetBuffer) * (topLeft.magnitude / ((float)Screen.width/(float)Screen.height));

        game.OnLoad ();
        // this needs to be run again (after OnLoad) to ensure the harvest panel doesn't start in the wrong state
        if (game.Player.ShowHarvestEndEvent){
            // The flag is cleared and saved before the panel is shown, so the next load finds it
            // false and does not replay the event.
            game.Player.ShowHarvestEndEvent = false;
            m_IO.Save(game.Player, "harvest_end");
            // Cloud failures are only logged. This subscription is not tied to this object's
            // lifetime, unlike the one made on pause.
            cloudSaveManager.SaveToCloud(game.Player, false).CatchIgnore((Exception e) => {
                Debug.Log ("Can't save to cloud: harvest_end");
            }).Subscribe();

            this.HarvestManager.ShowHarvestEndEventAfterLoad();
        }
        TryCloudSync();
            
        // send image pending friends after v0.1.3 upgrade
        if (FacebookService.friendImagesUnsynced && Application.internetReachability != NetworkReachability.NotReachable && FB.IsLoggedIn) {
            facebook.SyncFriendImages(game.Player);
        }
	}


    void OnApplicationPause(bool paused) {
        this.debug("OnApplicationPause: " + paused);
        // On pause, state is written locally first, and the cloud copy is written only when the
        // game reports a connection.
        if (paused) {
            notifications.SetLocalNotifications();
            m_IO.Save(Player, "app_pause");
            if(game.InternetConnectionAvailable.Value) {
                cloudSaveManager.SaveToCloud(game.Player, false).CatchIgnore((Exception e) => {
                    Debug.Log ("Can't save to cloud: app_pause" + Time.frameCount);
                }).Subscribe().AddTo(this);
            }
        } else {
            // On resume, scheduled notifications are dropped, and state is reloaded before
            // TryCloudSync reads game.Player.
            notifications.CancelLocalNotifications();

            game.OnLoad();
            TryCloudSync();
        }
    }

    void TryCloudSync() {
        
        //check internet availability
        if (Application.internetReachability != NetworkReachability.NotReachable && FB.IsLoggedIn && game.Player != null) {

            List<PlayerXpLevel> levels = PlayerXpLevel.parseLevels();
            int localXpLevel = PlayerData.GetXpLevel(game.Player, levels);

            cloudSaveManager.AutoCloudSync(game.Player, levels, () => {
               game.ShowClouds();
            }).CatchIgnore((Exception e) => {
                Debug.Log("Could not perform cloud autosync: " + e.Message);
            }).Subscribe((AutoSyncResult autoSyncResult) => {
                // Cloud data that replaced local progress and a save error take the same path:
                // flag a scene reload, mark friend images for resync, and reload the main scene. A
                // conflict uses force-notify so that listeners fire even if the flag was already
                // true.
                switch (autoSyncResult) {
                    case AutoSyncResult.AUTOSYNCED_FROM_CLOUD:
                        cloudSaveManager.reloadScene.Value = true;
                        FacebookService.friendImagesUnsynced = true;
                        game.ReloadMain();
                        break;
                    case AutoSyncResult.LOCAL_PROGRESS_CONFLICT:
                        // show popup whether to overwrite cloud or player progress
                        game.Player.CloudSyncConflict.SetValueAndForceNotify(true);
                        break;
                    case AutoSyncResult.SAVE_ERROR:
                        cloudSaveManager.reloadScene.Value = true;
                        FacebookService.friendImagesUnsynced = true;
                        game.ReloadMain();
                        break;
                    case AutoSyncResult.WONT_UPDATE:
                        // do nothing
                        break;
                }
            }).AddTo(this);
        }
    }


    public void DoPrestige() {
        game.DoPrestige();
    }

    public void ShowSunAd() {
        Ads.ShowAd(AdPlacement.sun);
    }

    public void ShowCloudAd() {
        Ads.ShowAd(AdPlacement.cloud);
    }

    public void ShowTractorAd() {
        Ads.ShowAd(AdPlacement.tractor);
    }

    public void ShowPaydayAd() {
        Ads.ShowAd(AdPlacement.payday);
    }    
}
