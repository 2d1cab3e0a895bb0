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
    
    /// <summary>
    /// Channel request carrying the build's API key and the player id.
    /// </summary>
    protected IObservable<WWW> omniataChannel(int id) {
        var url = Omniata.engagerUrl
                  + "api_key=" + getOmniataAPIKey() 
                  + "&channel_id=" + id
                  + "&uid=" + Data.playerId;
        return UniRx.ObservableWWW.GetWWW(url);
    }

    public IObservable<WWW> configChannel() {
        return omniataChannel(settings.OmniataChannelConfigId);
    }
    
    public void Initialize () {
        // Launch is skipped when Omniata.analyzerUrl is already set.
        if (Omniata.analyzerUrl == null) {
            var logLevel = settings.DebugBuild ? Omniata.LogLevel.LOG_LEVEL_VERBOSE : Omniata.LogLevel.LOG_LEVEL_ERROR;
            Debuggable.debug (this, "Initialising Omniata with API key:" + getOmniataAPIKey ());
            Omniata.Instance.appDidLaunch (getOmniataAPIKey (), Data.playerId, settings.Omniata.Org, logLevel);
        }
    }

    /// <summary>
    /// Debug builds use the Android dev key and others the Android live key, on every platform.
    /// </summary>
    public string getOmniataAPIKey(){
        return settings.DebugBuild ? settings.Omniata.ApiKeyAndroidDev : settings.Omniata.ApiKeyAndroidLive;
    }
}
