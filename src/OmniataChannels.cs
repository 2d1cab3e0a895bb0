/*
 * Starts Omniata with a key picked for editor or platform and build type, and builds engager
 * channel requests for this player. configChannel fetches the channel whose ID comes from settings
 * as a UniRx WWW observable. Since the request only runs when subscribed, the caller controls when
 * it is sent.
 */
using System;
using OmniataSDK;
using UnityEngine;
using Zenject;
using UniRx;

public class OmniataChannels : IInitializable {

    [Inject]
    BaseData Data;
    
    [Inject]
    GameSettings settings;
    
    protected IObservable<WWW> omniataChannel(int id) {
        // With engagerUrl E, key K, channel 7 and player P, the URL is "E" +
        // "api_key=K&channel_id=7&uid=P", so E must end ready for a query string.
        var url = Omniata.engagerUrl
                  + "api_key=" + getOmniataAPIKey() 
                  + "&channel_id=" + id
                  + "&uid=" + Data.playerId;
        return ObservableWWW.GetWWW(url);
    }

    public IObservable<WWW> configChannel() {
        return omniataChannel(settings.OmniataChannelConfigId);
    }
    
    public void Initialize () {
        // Omniata is launched only while analyzerUrl is still null; verbose logging is used only
        // in debug builds.
        if (Omniata.analyzerUrl == null) {
            var logLevel = settings.DebugBuild ? Omniata.LogLevel.LOG_LEVEL_VERBOSE : Omniata.LogLevel.LOG_LEVEL_ERROR;
            Debuggable.debug (this, "Initialising Omniata with API key:" + getOmniataAPIKey ());
            Omniata.Instance.appDidLaunch (getOmniataAPIKey (), Data.playerId, settings.Omniata.Org, logLevel);
        }
    }

    /// <summary>
    /// Debug builds use the platform's dev key and others its live key.
    /// </summary>
    public string getOmniataAPIKey(){
        // The editor check comes first, so the editor always uses editor keys. Any player that is
        // not iPhone gets the Android keys.
        if (Application.isEditor) {
            return settings.DebugBuild ? settings.Omniata.ApiKeyEditorDev : settings.Omniata.ApiKeyEditorLive;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return settings.DebugBuild ? settings.Omniata.ApiKeyiOSDev : settings.Omniata.ApiKeyiOSLive;
        }
        return settings.DebugBuild ? settings.Omniata.ApiKeyAndroidDev : settings.Omniata.ApiKeyAndroidLive;
    }
}
