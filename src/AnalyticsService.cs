/*
 * Sends analytics to Flurry, Omniata and Facebook. On initialization it starts a Flurry session
 * and logs every validated in-app purchase as Omniata revenue. trackEvent sends one event to all
 * three services, and each service gets its own global parameters. logEvent only writes a readable
 * line to the debug log.
 */
using UnityEngine;
using Analytics;
using System.Collections.Generic;
using Facebook.Unity;
using OmniataSDK;
using Zenject;
using UniRx;
using Big;

public class AnalyticsService : IInitializable{
    [Inject]
    GameAnalyticsParameters globalParameters;

    [Inject]
    BaseData baseData;
    
    [Inject]
    GameSettings settings;
    
    [Inject]
    IAPService IAPs;

    [Inject(Id="Root")]
    GameObject root;

    /// <summary>
    /// Static, so the Flurry session is set up at most once per process, even if this service is
    /// created again.
    /// </summary>
    public static bool flurryInitialized = false;
 
    public void Initialize () {
        if (!flurryInitialized) {
            Flurry.Instance.LogUserID (this.baseData.playerId);
            Flurry.Instance.LogAppVersion (Application.version);
            Flurry.Instance.StartSession (this.settings.Flurry.FlurryIosApiKey,
                this.settings.Flurry.FlurryAndroidApiKey);
        }
        flurryInitialized = true;
        
        var iaps = IAPs.IAPValidated;
        // The subscription is tied to the root object and ends when that object is destroyed.
        iaps.Subscribe (iapValidated => { logPurchaseEvent (iapValidated); }).AddTo(root);
    }

    void logPurchaseEvent(IAPTransactionState iapValidated) {
        baseData.PurchasesMade.Value++;

        var iapParameterDictionary = iapValidated.asDictionary();
        // If the price is missing or won't parse, it counts as 0, because TryParse sets price to 0
        // on failure.
        var priceString = iapParameterDictionary.ContainsKey("Price") ? iapParameterDictionary ["Price"] : "0.0";
        double price = 0;
        double.TryParse(priceString, out price);
        var currencyCode = iapParameterDictionary.ContainsKey("CurrencyCode") ? iapParameterDictionary["CurrencyCode"] : "NA";
              
        // Dictionary.Add throws if asDictionary already returned any of these keys.
        iapParameterDictionary.Add("om_platform", Application.platform.ToString());
        iapParameterDictionary.Add("om_device", SystemInfo.deviceModel);
        iapParameterDictionary.Add("om_os_version", SystemInfo.operatingSystem);

        Omniata.Instance.TrackOmRevenue (price, currencyCode, iapParameterDictionary);
    }

    public void trackEvent(string key, Dictionary<string, string> parameters=null, float FBParam=0)
    {
        if (parameters == null) {
            parameters = new Dictionary<string, string> ();
        }
        // The same dictionary is filled in turn, so Omniata also gets the Flurry parameters added
        // here, and the caller's dictionary is changed too.
        globalParameters.AddFlurryParameters(parameters);

        Flurry.Instance.LogEvent(key, parameters);

        globalParameters.AddOmniataParameters(parameters);
        Omniata.Instance.TrackOm(key, parameters);

        if (FB.IsInitialized) {
            // Facebook gets only its global parameters, not the caller's, and FBParam is its value
            // to sum.
            Dictionary<string, object> parametersObj = new Dictionary<string,object>();
            globalParameters.AddFacebookParameters (parametersObj);

            FB.LogAppEvent (key, FBParam, parametersObj);
        }
    }

    public void logEvent(string key, Dictionary<string, string> parameters)
    {
        string message = key;
        foreach (KeyValuePair<string, string> p in parameters) {
            // Keys "buy" with {item=seed} become "buy[item=seed]".
            message = message + "[" + p.Key + "=" + p.Value + "]";
        }
        Debuggable.debug (this, " --- TRACK EVENT: " + message);
    }
}
