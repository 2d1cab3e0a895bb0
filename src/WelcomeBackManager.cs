/*
 * Runs the welcome-back popup. It opens that popup or the payday popup when the session start
 * flags are set, and shows the total profit not yet collected from plots. When an ad is ready and
 * allowed, it offers a double button instead of the farm-away button. Watching the welcome ad
 * doubles each unlocked plot's accumulated crop and counts the shown gold up in Update.
 */
using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class WelcomeBackManager : MonoBehaviour {
    [Inject] GameService game;
    [Inject] AdService Ads;
    [Inject] LocalizationService localization;
    [Inject] FrequencyCaps AdCaps;
    [Inject] SessionStartService sessionStart;

    public GameObject WelcomeBackPopup;
    public Text GoldEarnedText;

    bool m_rollText = false;
    ReactiveProperty<BigDouble> m_profitRollValue;
    BigDouble m_textRollSpeed = new BigDouble(1);
    BigDouble m_maxProfitRollValue = (BigDouble)0;

    public GameObject DoubleButton;
    public GameObject FarmAwayButton;
    public HarvestManager m_HM;

    ReactiveProperty<bool> DailyAdReady;

    ReactiveProperty<BigDouble> m_notCollected;        

    void Start ()
    {
        this.Ads.AdsWatched.Where(adWatched => adWatched.placement == AdPlacement.welcome).Subscribe(_ => DoubleEarningsAdWatched()).AddTo(this);
        // True only when an ad is ready and frequency capping allows the welcome placement.
        this.DailyAdReady = this.Ads.AdReady.CombineLatest(this.AdCaps.placementEnabledByCapping(AdPlacement.welcome), (l, r) => l && r).ToReactiveProperty<bool>();
        // Each change in the unlocked plot count, plus once at start, combines every plot
        // manager's accumulated profit anew. Switch drops the old combination, and the values are
        // summed into one total.
        this.m_notCollected = game.UnlockedPlots.ObserveCountChanged(true).Select(_ => game.PlotManagers().Select(pm => pm.accumulatedProfit).CombineLatest()).Switch().Select(vals => vals.Aggregate(new BigDouble(0), (a, b) => a + b)).ToReactiveProperty();
        this.m_profitRollValue = new ReactiveProperty<BigDouble>((BigDouble)0);

        // While the roll value is 0 or less the text shows the live total; otherwise it shows the
        // rolling value. DistinctUntilChanged switches only when that condition flips, not on
        // every frame's change.
        m_profitRollValue.Select(r => r <= (BigDouble)0).DistinctUntilChanged().Select<bool, IObservable<BigDouble>>(regular => regular ? this.m_notCollected : this.m_profitRollValue)
         .Switch().Select(value => value.ToString(2)).SubscribeToText(GoldEarnedText).AddTo(this);

        this.sessionStart.ShowWelcomeBack.Where(show => show).Subscribe(_ => ShowWelcomePopUp()).AddTo(this);
        this.sessionStart.ShowPayday.Where(show => show).Subscribe(_ => ShowPaydayPopup()).AddTo(this);

        DailyAdReady.Subscribe(showAd => {
            this.DoubleButton.SetActive(showAd);
            this.FarmAwayButton.SetActive(!showAd);
        }).AddTo(this);
    }

    void Update ()
    {
        if (m_rollText) {

            m_profitRollValue.Value += m_textRollSpeed * (BigDouble)Time.deltaTime;
            
            // When the roll reaches its target, it resets to 0, which flips the text back to the
            // live total.
            if (m_profitRollValue.Value >= m_maxProfitRollValue) {
                m_rollText = false;
                m_profitRollValue.Value = (BigDouble)0;
            }
        }
    }

    public void DoubleButtonClicked()
    {
        Ads.ShowAd(AdPlacement.welcome);
    }

    public void FarmAwayButtonClicked ()
    {
        game.UI.CloseWelcomeBackPopup("FarmAwayButton");
        m_profitRollValue.Value = (BigDouble)0;
    }

    public void DoubleEarningsAdWatched()
    {
        RollEarnings(2);
        // RollEarnings takes the total before the crops are doubled, so the count-up runs from the
        // old amount to twice that.
        game.UnlockedPlots.ToList().ForEach(pm=>pm.State.AccumulatedCrop.Value *= 2f);
    }

    public void RollEarnings (float multiplier = 1)
    {      
        m_profitRollValue.Value = m_notCollected.Value;                
        // With 100 uncollected and multiplier 2, the target is 200 and speed is 200 / 4 = 50 per
        // second, so it reaches 200 in 2 seconds. Speed is always half the starting value, so the
        // roll takes 2 × (multiplier − 1) seconds.
        m_maxProfitRollValue = (BigDouble)multiplier * m_profitRollValue.Value;
        m_textRollSpeed = m_maxProfitRollValue / (BigDouble)(2 * multiplier);
        m_rollText = true;
    } 

    void ShowWelcomePopUp(){
        Debug.Log("Showing welcomeback popup");
        game.UI.OpenWelcomeBackPopUp();
    }

    void ShowPaydayPopup() {
        Debug.Log("Pay day timer went to zero while being away.");
        game.UI.OpenPayDayImminentMenuFromStartUp();
    }
}
