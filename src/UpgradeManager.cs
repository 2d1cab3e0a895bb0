/*
 * Controls the upgrade panel for one plot. SetupPanel must give the plot manager before Start
 * runs, because Start uses it to load the particle material and plant image and to bind the price,
 * production amount, milestone slider and visibility. The buy button can be pressed only while the
 * plot is unlocked and money covers the stack price. Holding it buys stacks over and over, raising
 * the sound pitch each time, and releasing it sets the pitch back.
 */
using System;
using Big;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Zenject;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Linq;

public class UpgradeManager : MonoBehaviour {
    [Inject]
    GameService game;
    [Inject]
    protected readonly GameInstantiator instantiator;
    public Slider m_milestoneSlider;
    public Button m_addStackButton;
    public Text m_addToStackPrice;
    public Text m_growingAmountText;
    public ParticleSystem AddToProductionParticles;
    public Transform PlantUIImageTransform;
    public ParticleSystem HeartParticles;

    /// <summary>
    /// Curve from 2 at time 0 to 30 at time 1. It goes to the button hold observable that fires
    /// ButtonHeld again and again.
    /// </summary>
    public AnimationCurve BuyingCurve = AnimationCurve.Linear (0, 2, 1, 30);
    private PlotManager m_plotManager;
    /// <summary>
    /// Pitch goes from 1 in steps of 0.15 and is capped at 0.15 × 15 = 2.25.
    /// </summary>
    private int m_startingPitch = 1;
    private float m_pitchIncrement = 0.15f;
    private int m_maxPitchIncrements = 15;
    public DynamicAudioSource m_Audio;
    void Start ()
    {
        AddToProductionParticles.GetComponent <Renderer>().material = Resources.Load ("Materials/" + m_plotManager.Data.Name + "_particle") as Material;

        var plantItem = instantiator.Instantiate("PlantItems/plantUi" + m_plotManager.Data.Name);
        plantItem.transform.SetParent (PlantUIImageTransform, false);
        m_milestoneSlider.value = 0;
        m_plotManager.StackPrice.Select(price => price.ToString(2)).SubscribeToText (m_addToStackPrice).AddTo (this);

        m_plotManager.State.ProductionAmount.Select(amount => amount.ToString()).SubscribeToText(m_growingAmountText).AddTo(this);

        // Money is followed only after Locked sends false. Then each new money or price value sets
        // interactable to money >= stackPrice.
        m_plotManager.State.Locked
            .Where(locked => !locked)
            .SelectMany(_=> game.Player.Money)
            .CombineLatest (m_plotManager.StackPrice, (money, stackPrice) => money >= stackPrice)
            .SubscribeToInteractable(m_addStackButton).AddTo (this);
        
        // The slider value is the count of crops left until the next milestone.
        m_plotManager.NextMileStoneObs().Subscribe(cropsLeft => m_milestoneSlider.value = cropsLeft).AddTo(this);
        var nextBoosterSprite = m_plotManager.NextMileStone().Select(milestone => milestone.Booster.BoosterType);
        
        //Play particles when adding a stack
        m_plotManager.State.ProductionAmount.Skip(1).Subscribe(_ => {
            AddToProductionParticles.Emit (1);
        }).AddTo(this);
                 
        // The whole panel is hidden while the plot is locked.
        m_plotManager.State.Locked.Select(l=>!l).Subscribe(enabled=>gameObject.SetActive(enabled)).AddTo(this);
        
        // Accelerate additional stacks when holding down the button
        m_addStackButton.OnButtonHeldEventsAsObservable()
            .Where(e => e.Type == ButtonHoldType.Up)
            .Subscribe(_ => m_Audio.source.pitch = m_startingPitch).AddTo(this);
        m_addStackButton.OnButtonHeldAsObservable(BuyingCurve).Subscribe(_ => ButtonHeld()).AddTo(this);
    }

    string formatSeconds(float seconds)
    {
        // 3725 s gives "1h2m5s", 65 s gives "1m5s", and 5 s gives "5s". Minutes show as "0m" when
        // hours are shown.
        var timeSpan = TimeSpan.FromSeconds(seconds);
        var hs = (int) timeSpan.TotalHours;
        var hours = hs > 0 ? String.Format("{0}h", hs) : String.Empty;
        var minutes = hs > 0 || timeSpan.Minutes > 0 ? String.Format("{0}m", timeSpan.Minutes) : String.Empty;
        var secondsText = Math.Max (0, timeSpan.Seconds) + "s";
        return hours + minutes + secondsText;
    }

    public void SetupPanel(PlotManager pm)
    {
        m_plotManager = pm;
    }         
    
    public void EmitHeartParticles()
    {
        HeartParticles.Play ();
    }

    public void ButtonHeld()
    {
        //Adjust pitch of sound as per length of button being held, cap at max
        m_Audio.source.pitch = Math.Min (m_Audio.source.pitch + m_pitchIncrement, m_pitchIncrement * m_maxPitchIncrements);
        AddToStack ();
    }

    public void AddToStack()
    {
        // The interactable state from the money binding also guards purchases, so held-button
        // calls do nothing when the player can't afford a stack.
        if (m_addStackButton.interactable) {    
            m_Audio.Play ();                
            game.BuyProductionStack (m_plotManager);
        }       
    }
}
