/*
 * Turns player activity into shoebox rewards and drives the shoebox UI and the animation that
 * reveals a puzzle piece. Ad views, collection swipes and harvest swipes each roll against a
 * chance, and gem or coin purchases grant boxes outright. Every box is pushed through the
 * NewGachaBoxes property, whose subscribers in Start raise the unopened count, show a banner and,
 * for swipes, fly a box from the plot to the HUD. When the gacha service reports an added or
 * duplicate piece, a frame and card are built for that piece. One-shot subscriptions on the
 * opening animation then play the matching sound and show the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using UniRx;
using Zenject;
using Big;

/// <summary>
/// A scene component whose [Inject] fields must be filled before Start runs, because Start reads
/// every one of them.
/// </summary>
public class GachaBoxManager : MonoBehaviour
{
    /// <summary>
    /// Only normal boxes raise the unopened count in Start; the other box types pass through
    /// NewGachaBoxes without changing it.
    /// </summary>
    public enum eBoxType { none, normal, rare, christmas };
    /// <summary>
    /// The gain type picks the reactions in Start: gemPurchase shows no shoebox banner, and only
    /// the two swipe types spawn the box animation at a plot.
    /// </summary>
    public enum eGainType { none, ad, harvestSwipe, gemPurchase, coinPurchase, collectionSwipe };
    
    [Inject] private GameInstantiator inst;
    [Inject] private GameService g;
    [Inject] private AdService ads;
    [Inject] private GachaService gacha;
    [Inject] private LocalizationService localization;

    /// <summary>
    /// Supplies the box animation objects spawned at a plot; if it returns null, no animation is
    /// shown.
    /// </summary>
    [Inject(Id = "ShoeBoxAnimPool")] private PoolManager shoeBoxAnimPool;
    [Inject(Id = "ShoeBoxCollectablesPool")] private PoolManager shoeBoxCollectablesPool;

    /// <summary>
    /// Central event stream for gained boxes. Built from a never-emitting source, so subscribers in
    /// Start get nothing until a value is assigned, and each assignment is one gained box.
    /// </summary>
    public ReactiveProperty<BoxGained> NewGachaBoxes = Observable.Never<BoxGained>().ToReactiveProperty();

    //GachaBoxUI
    public Text UnopenedBoxesText;
    public Text UnopenedBoxesBeforeMasteryUnlockedText;
    public Text UnopenedBoxes_OfficeButtonText;
    public Text NextCoinPurchasePriceText;
    public Selectable NextCoinPurchaseButton;
    public GameObject NoMoreBoxesButton, BoxesToOpenButton, BoxesToOpenBeforeMasteryUnlockedButton;
    public GameObject UnopenedBoxes_OfficeButton;
    public GameObject GachaOpenContainer;
    public GameObject MasteryContentPane, MasteryUnlockPane, BuyContentPane, BuyUnlockPane;

    //GachaStatus
    public GameObject FramePlatinum, FrameGold, FrameSilver, FrameBronze, FrameNormal;
    public Transform FrameTransform;
    public Transform PuzzleTransform;
    public GameObject CardPrefab;
    public Transform DiscoverySetupTransform;
    public GameObject PuzzleLevelUpEffect, PuzzlePlotDiscoveredEffect, PuzzleUnknownPieceDiscoveredEffect, PuzzleKnownPieceDiscoveredEffect, PuzzleDuplicatePieceDiscoveredEffect;
    public GameObject PuzzleRudolfDecemberPieceEffect;

    //AnimStuff
    public GameObject ShoeBoxAnim;
    public SlerpManager ShoeBoxSlerp;
    public Animator GachaOpeningSequenceAnimator, PuzzleSetupAnimator;
    public GachaOpeningSequence openingAnimScript;

    /// <summary>
    /// The card, piece frame and crop picture of the sequence being shown; each is destroyed and
    /// replaced when the next piece is set up.
    /// </summary>
    private GameObject m_currentPuzzleCard, m_currentPieceFrame, m_currentPlotPicture;
    private ReactiveProperty<int> AmountOfCurrentLevelPlots = new ReactiveProperty<int>();
    /// <summary>
    /// Number of plot types in the plot data, used as the denominator of the "n/total" texts and
    /// the office slider.
    /// </summary>
    private int m_totalPlots;
    /// <summary>
    /// Playback speed shared by the three sequence animators; reset to 1 for each piece and raised
    /// by FasterAnimation.
    /// </summary>
    private float m_animationSpeed = 1f;

    private GameObject m_currentHUDicon, m_currentOfficeStatus;
    public Text CurrentLevelPlotsAmount_HUD;
    public GameObject CurrentLevelPlotsAmountHUD_Locked,
                        CurrentLevelPlotsAmountHUD_Bronze,
                        CurrentLevelPlotsAmountHUD_Silver,
                        CurrentLevelPlotsAmountHUD_Gold,
                        CurrentLevelPlotsAmountHUD_Platinum,
                        CurrentLevelPlotsAmountHUD_PlatinumLevel;

    public Text CurrentLevelPlotsAmount_Office;
    public Slider CurrentLevelPlotsAmount_OfficeSlider;
    public GameObject CurrentLevelPlotsAmountOffice_Locked,
                        CurrentLevelPlotsAmountOffice_Bronze,
                        CurrentLevelPlotsAmountOffice_Silver,
                        CurrentLevelPlotsAmountOffice_Gold,
                        CurrentLevelPlotsAmountOffice_Platinum,
                        CurrentLevelPlotsAmountOffice_PlatinumLevel;

    public Text CurrentPlatinumLevelText;

    public DynamicClip NormalPieceFound, BronzePieceFound, SilverPieceFound, GoldPieceFound, PlatinumPieceFound;
    
    public RudolfManager GiftManager;

    /// <summary>
    /// Animator of the current piece frame, assigned in SetupPuzzlePieceForSequence;
    /// FasterAnimation reads it, so a piece must have been set up first.
    /// </summary>
    private Animator m_frameAnimator;
    /// <summary>
    /// Level of the piece being revealed, read when the sound trigger fires to pick the clip.
    /// </summary>
    private CardLevel m_pieceLevel;
    /// <summary>
    /// Discovery effect of the previous piece, destroyed by ResetOpeningSequenceStates before the
    /// next one is built.
    /// </summary>
    private GameObject m_currentDiscSetup;

    private void Start()
    {
        g.Player.CoinGachaPrice
            .Subscribe(price =>
            {
                                
                NextCoinPurchasePriceText.text = BigString.ToString(price);
            })
            .AddTo(this);

        // Ads count toward boxes only once the player has unlocked the configured minimum of
        // plots; the same gate applies to both swipe streams below.
        ads.AdsWatched
            .Where(_ => g.Player.MostPlotsUnlocked.Value >= g.minPlotsUnlockedForBoxes)
            .Subscribe(ad =>
            {
                NewAdWatched(ad.placement.ToString());
            })
            .AddTo(this);

        g.UI.CollectSwipes
        .Skip(1)
        .Where(_ => g.Player.MostPlotsUnlocked.Value >= g.minPlotsUnlockedForBoxes)
        .Subscribe(plot =>
        {
            NewCollectionSwipe(plot);        
        }).AddTo(this);

        g.UI.HarvestSwipes
            .Skip(1)
            .Where(_ => g.Player.MostPlotsUnlocked.Value >= g.minPlotsUnlockedForBoxes)
            .Subscribe(plot =>
            {
                NewHarvestSwipe(plot);
            })
            .AddTo(this);

        // NewGachaBoxes is the only place the unopened count rises, so purchases and random gains
        // all go through it.
        this.NewGachaBoxes
            .Where(box => box.BoxType == eBoxType.normal)
            .Subscribe(box =>
            {
                g.Player.UnopenedNormalGachaBoxes.Value++;
            })
            .AddTo(this);

        // Gem purchases already show their own thank-you banner in NewPurchaseWithGems, so the
        // generic banner is suppressed for them.
        this.NewGachaBoxes
            .Where(box => box.GainType != eGainType.gemPurchase)
            .Subscribe(box =>
            {
                g.UI.MakeShoeboxNotificationBannerObject(localization.Text("CODE.ShoeboxFound.Text"));
            })
            .AddTo(this);
        
        // Swipe gains carry the plot ID in GainDetail, which InstantiateBoxToPlot uses to place
        // the animation.
        this.NewGachaBoxes.Where(box => box.GainType == eGainType.collectionSwipe || box.GainType == eGainType.harvestSwipe)
            .Subscribe(box =>
            {
                InstantiateBoxToPlot(box);
            })
            .AddTo(this);

        // CombineLatest fires when either the plot count or the box count changes, once both have
        // a value; only the box count is passed on, and the plot count is read directly inside.
        g.Player.MostPlotsUnlocked
            .CombineLatest(
                g.Player.UnopenedNormalGachaBoxes,
                (_, boxes) => boxes
            )
            .Select(boxes => boxes > 0)
            .Subscribe(boxesAvailable =>
            {
                // With 9 or more plots, either the "boxes to open" or the "no more boxes" button
                // shows. Below 9, the early button shows only when boxes exist, and the container
                // stays hidden without boxes.
                UnopenedBoxes_OfficeButton.SetActive(g.Player.MostPlotsUnlocked.Value >= 9 && boxesAvailable);
                GachaOpenContainer.SetActive(g.Player.MostPlotsUnlocked.Value >= 9 || boxesAvailable);
                g.UI.ShowPlotDiscStateOffice.Value = g.Player.MostPlotsUnlocked.Value >= 9 || boxesAvailable;
                NoMoreBoxesButton.SetActive(!boxesAvailable && g.Player.MostPlotsUnlocked.Value >= 9);
                BoxesToOpenButton.SetActive(boxesAvailable && g.Player.MostPlotsUnlocked.Value >= 9);
                BoxesToOpenBeforeMasteryUnlockedButton.SetActive(boxesAvailable && g.Player.MostPlotsUnlocked.Value < 9);

            })
            .AddTo(this);

        g.Player.UnopenedNormalGachaBoxes.SubscribeToText(UnopenedBoxesText)
            .AddTo(this);

        g.Player.UnopenedNormalGachaBoxes.SubscribeToText(UnopenedBoxesBeforeMasteryUnlockedText)
            .AddTo(this);

        g.Player.UnopenedNormalGachaBoxes.SubscribeToText(UnopenedBoxes_OfficeButtonText)
            .AddTo(this);

        // At 9 or more unlocked plots, the mastery and buy content replace their unlock panes.
        g.Player.MostPlotsUnlocked
            .Select(unlocked => unlocked >= 9)
            .Subscribe(showMastery =>
            {
                MasteryContentPane.SetActive(showMastery);
                MasteryUnlockPane.SetActive(!showMastery);
                BuyContentPane.SetActive(showMastery);
                BuyUnlockPane.SetActive(!showMastery);
            })
            .AddTo(this);

        // Make sure the cost of coincash can never go below minimum
        var minCoinPrice = BigDouble.create(1f, g.settings.MinimumExponentForCashGachaPurchase);
        // Clamps the stored price once at startup. For example, if the saved price is below 1 at
        // the minimum exponent, it is raised to that value before the buy button is bound.
        g.Player.CoinGachaPrice.Value = BigDouble.Max(g.Player.CoinGachaPrice.Value, minCoinPrice);
        
        // The coin buy button is interactable only while money is at least the current price, and
        // it updates when either value changes.
        g.Player.Money
        .CombineLatest(
            g.Player.CoinGachaPrice,
            (money, price) => money >= price
        )
        .Subscribe(buyable =>
        {
            NextCoinPurchaseButton.interactable = buyable;
        })
        .AddTo(this);

        // Added and duplicate pieces share the same setup; the flag only changes the end state
        // shown in ShowEndStateofPuzzleOpening.
        gacha.AddedPieces
        .Subscribe(p =>
        {
            SetupPuzzlePieceForSequence(p);
        })
        .AddTo(this);

        gacha.DuplicatePieces
        .Subscribe(p =>
        {
            SetupPuzzlePieceForSequence(p, true);
        })
        .AddTo(this);

        //GachaMastery
        m_totalPlots = g.PlotData.NameToData.Keys.Count();

        bindMonitorCurrentCardLevel();
    }

    /// <summary>
    /// Binds one level's office and HUD status icons: visible only while it is the current
    /// collection level and the platinum level is 0. DistinctUntilChanged skips repeated SetActive
    /// calls with the same value.
    /// </summary>
    void bindCurrentLevelStatusVisibility(CardLevel level)
    {
        gacha.CurrentCollectionLevel
            .Select(cur => cur == level)
            .CombineLatest(
                gacha.CurrentPlatinumLevel,
                (isCurrent, platinumLevel) => platinumLevel == 0 && isCurrent
            )
            .DistinctUntilChanged()
            .Subscribe(visible =>
            {
                this.getOfficeStatusGameObject(level).SetActive(visible);
                getPlotStatusIconGameObject(level).SetActive(visible);
            }).AddTo(this);
    }

    /// <summary>
    /// Above platinum level 0, every per-level icon hides, and the platinum-level objects and the
    /// level number take their place.
    /// </summary>
    void bindMonitorCurrentCardLevel()
    {

        (CardLevelExt.AllLevels.ToList()).ForEach(level =>
        {
            bindCurrentLevelStatusVisibility(level);
        });

        gacha.CurrentPlatinumLevel
            .Select(plat => plat > 0)
            .DistinctUntilChanged()
            .Subscribe(visible =>
            {
                CurrentLevelPlotsAmountOffice_PlatinumLevel.SetActive(visible);
                CurrentLevelPlotsAmountHUD_PlatinumLevel.SetActive(visible);

            }).AddTo(this);


        gacha.CurrentPlatinumLevel
            .Subscribe(l =>
            {
                CurrentPlatinumLevelText.text = l.ToString();
            })
            .AddTo(this);

        // Below 9 plots the text counts unlocked plots; from 9 on, Switch moves to the
        // current-level ingredient stream and drops the earlier inner source. For example, 5
        // unlocked of 40 shows "5/40".
        IObservable<string> txt = g.Player.MostPlotsUnlocked
            .Select(c => c < 9 ? Observable.Return(c) : this.gacha.CurrentLevelIngredients)
            .Switch()
            .Select(amount => amount + "/" + m_totalPlots);

        txt.SubscribeToText(CurrentLevelPlotsAmount_HUD)
            .AddTo(this);
        txt.SubscribeToText(CurrentLevelPlotsAmount_Office)
            .AddTo(this);

        // Fill ratio for the office slider, for example 20 of 40 gives 0.5. With m_totalPlots at
        // 0, the float division gives NaN or infinity instead of throwing.
        gacha.CurrentLevelIngredients
            .Select(amount => amount / (float) m_totalPlots)
            .Subscribe(normalizedAmount =>
            {
                this.CurrentLevelPlotsAmount_OfficeSlider.value = normalizedAmount;
            })
            .AddTo(this);
    }

    /// <summary>
    /// Maps a level to its office status object; levels not listed fall back to the Locked object.
    /// </summary>
    GameObject getOfficeStatusGameObject(CardLevel level)
    {
        switch (level)
        {
            case CardLevel.Locked:
                return this.CurrentLevelPlotsAmountOffice_Locked;
            case CardLevel.Bronze:
                return this.CurrentLevelPlotsAmountOffice_Bronze;
            case CardLevel.Silver:
                return this.CurrentLevelPlotsAmountOffice_Silver;
            case CardLevel.Gold:
                return this.CurrentLevelPlotsAmountOffice_Gold;
            case CardLevel.Platinum:
                return this.CurrentLevelPlotsAmountOffice_Platinum;
            default:
                return this.CurrentLevelPlotsAmountOffice_Locked;
        }
    }

    /// <summary>
    /// The HUD counterpart of getOfficeStatusGameObject, with the same fallback to Locked.
    /// </summary>
    GameObject getPlotStatusIconGameObject(CardLevel level)
    {
        switch (level)
        {
            case CardLevel.Locked:
                return this.CurrentLevelPlotsAmountHUD_Locked;
            case CardLevel.Bronze:
                return this.CurrentLevelPlotsAmountHUD_Bronze;
            case CardLevel.Silver:
                return this.CurrentLevelPlotsAmountHUD_Silver;
            case CardLevel.Gold:
                return this.CurrentLevelPlotsAmountHUD_Gold;
            case CardLevel.Platinum:
                return this.CurrentLevelPlotsAmountHUD_Platinum;
            default:
                return this.CurrentLevelPlotsAmountHUD_Locked;
        }
    }

    private void InstantiateBoxToPlot(BoxGained box)
    {
        // Boxes whose GainDetail isn't a known plot ID get no animation, but the count and banner
        // still update through the other subscribers.
        if (!g.Plots.ContainsKey(box.GainDetail)) return;

        GameObject clone = shoeBoxAnimPool.GetPooledObject();
        
        if (clone == null) return;

        // Projects the plot from the main camera into viewport space, then into the UI camera's
        // world space, so the box appears over the plot on the UI layer.
        Vector3 plotPos = g.UICamera.ViewportToWorldPoint(
            Camera.main.WorldToViewportPoint(g.Plots[box.GainDetail].transform.position));

        // A fixed z of -5 is used in place of the projected depth.
        clone.transform.position = new Vector3(plotPos.x, plotPos.y, -5f);
        clone.SetActive(true);

        // Interval with Take(1) fires once after 1.5 seconds and then completes, giving the box
        // time on screen before it flies to the HUD.
        Observable.Interval(TimeSpan.FromSeconds(1.5))
                .Take(1)
                .Subscribe(_ =>
                {                    
                    SlerpBoxToHUD(clone);
                })
                .AddTo(this);
    }

    /// <summary>
    /// Hides the pooled box and hands its position to the slerp manager, which animates from there.
    /// </summary>
    private void SlerpBoxToHUD(GameObject anim)
    {
        anim.SetActive(false);
        ShoeBoxSlerp.SlerpFromHud(anim.transform.position);
    }

    public void OpenGachaBox()
    {
        // The Android back button is disabled for the sequence; the debug skip path in
        // SetupPuzzlePieceForSequence turns it back on.
        g.UI.BackButton.gameObject.GetComponent<AndroidBackButton>().enabled = false;
        gacha.OpenGachaBox();
    }

    public void FasterAnimation()
    {
        // Each call multiplies the speed by 1.2 up to 2.5: 1, 1.2, 1.44, 1.728, 2.07, 2.49, then
        // 2.5.
        m_animationSpeed = Mathf.Min(m_animationSpeed * 1.2f, 2.5f);

        if (PuzzleSetupAnimator.gameObject.activeInHierarchy)
        {
            PuzzleSetupAnimator.SetFloat("mySpeed", m_animationSpeed);
        }

        // The animators run in order: opening sequence, piece frame, puzzle setup. The active one
        // gets the new speed now, and one-shot EveryUpdate waits apply it to each later animator
        // the first frame it becomes active.
        if (m_frameAnimator.gameObject.activeInHierarchy)
        {
            m_frameAnimator.SetFloat("mySpeed", m_animationSpeed);
            Observable.EveryUpdate()
                .Where(_ => PuzzleSetupAnimator.gameObject.activeInHierarchy)
                .Take(1)
                .Subscribe(_ =>
                {
                    PuzzleSetupAnimator.SetFloat("mySpeed", m_animationSpeed);
                })
                .AddTo(this);
        }

        if (GachaOpeningSequenceAnimator.gameObject.activeInHierarchy)
        {
            GachaOpeningSequenceAnimator.SetFloat("mySpeed", m_animationSpeed);
            Observable.EveryUpdate()
                .Where(_ => m_frameAnimator.gameObject.activeInHierarchy)
                .Take(1)
                .Subscribe(_ =>
                {
                    m_frameAnimator.SetFloat("mySpeed", m_animationSpeed);
                })
                .AddTo(this);

            Observable.EveryUpdate()
                .Where(_ => PuzzleSetupAnimator.gameObject.activeInHierarchy)
                .Take(1)
                .Subscribe(_ =>
                {
                    PuzzleSetupAnimator.SetFloat("mySpeed", m_animationSpeed);
                })
                .AddTo(this);
        }
    }

    void SetupPuzzlePieceForSequence(UnlockPiece p, bool duplicate = false)
    {
        // Debug builds can skip the reveal; the back button disabled in OpenGachaBox is re-enabled
        // here because no sequence will run.
        if (g.settings.DebugBuild && g.settings.SkipGachaBoxSequence)
        {
            g.UI.BackButton.gameObject.GetComponent<AndroidBackButton>().enabled = true;
            return;
        }

        // Resets the speed and destroys the last discovery effect before the new piece's objects
        // are built.
        ResetOpeningSequenceStates();

        if (m_currentPieceFrame != null)
        {
            Destroy(m_currentPieceFrame);
        }

        // The frame prefab is chosen by the piece's level before this unlock, so the reveal starts
        // from the old state.
        m_currentPieceFrame = inst.Instantiate("FarmMastery/PieceFrames/puzzleFrame" + p.PreviousLevel);
        m_currentPieceFrame.transform.SetParent(FrameTransform, false);

        Transform maskTransf = m_currentPieceFrame.transform.Find("parent/mask");
        m_currentPlotPicture = inst.Instantiate("FarmMastery/cropImages/cropImage" + p.IngredientName);
        m_currentPlotPicture.transform.SetParent(maskTransf, false);

        // Lays out a gridSize x gridSize set of local positions centred on the frame. With
        // gridSize 3 and width 100: w is 200 and the start is (100, -100). x steps -100 per column
        // and y +100 per row, giving x of 100, 0, -100 and y of -100, 0, 100.
        float gridSize = gacha.cardGridSize(p.PreviousLevel);
        float halfGridSize = gridSize / 2;
        float w = m_currentPieceFrame.GetComponent<RectTransform>().rect.width * (gridSize - 1);

        float startW = w / 2;
        float startH = -w / 2;
        float pieceSize = m_currentPieceFrame.GetComponent<RectTransform>().rect.width;
                    
        List<Vector3> poses = new List<Vector3>();
        int cnt = 0;
        // Rows are outer and columns inner, so index = row * gridSize + column. Position 4 of a
        // 3x3 grid is (0, 0), the centre.
        for (int j = 0; j < gridSize; j++)
        {
            for (int i = 0; i < gridSize; i++)
            {
                float xPos = startW + ((i % gridSize) * -pieceSize);
                float yPos = startH + ((j % gridSize) * pieceSize);
                cnt++;

                poses.Add(new Vector3(xPos, yPos, 0));
            }
        }
        
        // Moves the crop image so the piece's cell sits in the frame's mask. p.Position must be
        // below gridSize squared, or indexing poses throws.
        m_currentPlotPicture.transform.localPosition = poses[p.Position];
        // The picture is scaled by half the grid size, for example 1.5 for a 3x3 grid.
        m_currentPlotPicture.transform.localScale = new Vector3(halfGridSize, halfGridSize, 0);

        // Builds the card as it looked before this piece, so the end state can add the new piece
        // or replace the card.
        SetupPuzzleForSequence(p.IngredientName, p.PreviousLevel, p.PreviouslyUnlocked.ToList(), p.PreviousPlatinumLevel);

        m_frameAnimator = m_currentPieceFrame.transform.Find("parent").GetComponent<Animator>();
        m_pieceLevel = p.PreviousLevel;

        // Each setup adds one-shot subscriptions. The sound reads m_pieceLevel when it fires,
        // while the end state captures this call's p and duplicate flag.
        openingAnimScript.PlayPieceSoundClip
            .Where(play => play)
            .Take(1)
            .Subscribe(_ =>
            {
                PlayPieceFoundSound(m_pieceLevel);
            })
            .AddTo(this);

        openingAnimScript.ShowGachaEndState
            .Where(show => show)
            .Take(1)
            .Subscribe(_ =>
            {
                ShowEndStateofPuzzleOpening(p, duplicate);
            })
            .AddTo(this);
    }
    /// <summary>
    /// Picks the sound by the level before the unlock; levels not listed use the normal clip, like
    /// Locked.
    /// </summary>
    private void PlayPieceFoundSound(CardLevel l)
    {
        switch (l)
        {
            case CardLevel.Locked:
                NormalPieceFound.Play();
                break;
            case CardLevel.Bronze:
                BronzePieceFound.Play();
                break;
            case CardLevel.Silver:
                SilverPieceFound.Play();
                break;
            case CardLevel.Gold:
                GoldPieceFound.Play();
                break;
            case CardLevel.Platinum:
                PlatinumPieceFound.Play();
                break;
            default:
                NormalPieceFound.Play();
                break;
        }
    }

    /// <summary>
    /// Builds a fresh card from the given state. The pieces are copied into a new CardData, so
    /// later edits here don't touch the player's data.
    /// </summary>
    void SetupPuzzleForSequence(string plotName, CardLevel level, List<int> pieces, int platinumLevel)
    {
        if (m_currentPuzzleCard != null)
        {
            Destroy(m_currentPuzzleCard);
        }

        m_currentPuzzleCard = inst.Instantiate(CardPrefab);
        CardManager card = m_currentPuzzleCard.GetComponent<CardManager>();
        card.data = new CardData();
        card.data.IngredientName = plotName;
        card.data.CardLevels.Value = level;
        foreach (var i in pieces)
        {
            card.data.UnlockedPieces.Add(i);
        }
        card.data.PlatinumLevels.Value = platinumLevel;
        m_currentPuzzleCard.transform.SetParent(PuzzleTransform, false);
        card.Init();
    }

    /// <summary>
    /// Chooses the discovery effect by comparing the level before the unlock with the player's
    /// current card data. First throws if the player has no card for the ingredient.
    /// </summary>
    void ShowEndStateofPuzzleOpening(UnlockPiece p, bool duplicate)
    {
        CardManager card = m_currentPuzzleCard.GetComponent<CardManager>();
        // Adds the new piece only to the displayed copy of the card.
        card.data.UnlockedPieces.Add(p.Position);

        CardData d = g.Player.CardDatas.First(n => n.IngredientName == p.IngredientName);

        // Duplicates show the gem effect and grant the configured gem amount here, when the end
        // state is reached.
        if (duplicate)
        {
            m_currentDiscSetup = inst.Instantiate(PuzzleDuplicatePieceDiscoveredEffect);
            m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
            Text gemText = m_currentDiscSetup.transform.Find("parent/gemSpawn/gemAmount").GetComponent<Text>();
            gemText.text = "+" + g.settings.GemsFromDuplicates.ToString();
            g.GainFunds(g.settings.GemsFromDuplicates, GameService.CurrencyType.gem, "Duplicate piece", "Gacha Sequence");
        }
        else if (p.PreviousLevel != d.CardLevels.Value)
        {
            if (d.CardLevels.Value == CardLevel.Bronze)
            {
                PlotData pd = g.PlotData.NameToData[p.IngredientName];
                string s = localization.Text("CODE.FarmMastery.CropNameDiscovered.text", localization.Text(pd.NameKey()));
                m_currentDiscSetup = inst.Instantiate(PuzzlePlotDiscoveredEffect);
                m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
                Text t = m_currentDiscSetup.transform.Find("parent/Text").GetComponent<Text>();
                t.text = s;
            }
            else
            {
                //setup new puzzle level
                PlotData pd = g.PlotData.NameToData[p.IngredientName];
                string s = localization.Text("CODE.FarmMastery.CropNameLevelUp.text", localization.Text(pd.NameKey()));
                m_currentDiscSetup = inst.Instantiate(PuzzleLevelUpEffect);
                m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
                Text t = m_currentDiscSetup.transform.Find("parent/Text").GetComponent<Text>();
                t.text = s;
            }
            //setup current complete image
            SetupPuzzleForSequence(p.IngredientName, d.CardLevels.Value, d.UnlockedPieces.ToList(), d.PlatinumLevels.Value);
            return;
        }
        else
        {
            // Same level: a still-Locked card shows the unknown-piece effect and an unlocked card
            // shows the named known-piece effect. Seasonal-gift pieces use the gift effect in both
            // cases, with texts set by GiftManager.
            if (d.CardLevels.Value == CardLevel.Locked)
            {
                if (p.FromSeasonalGift)
                {
                    m_currentDiscSetup = inst.Instantiate(PuzzleRudolfDecemberPieceEffect);
                    m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
                    GiftManager.SetTexts(m_currentDiscSetup);
                } else
                {
                    m_currentDiscSetup = inst.Instantiate(PuzzleUnknownPieceDiscoveredEffect);
                    m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
                }
            }
            else
            {
                if (p.FromSeasonalGift)
                {
                    m_currentDiscSetup = inst.Instantiate(PuzzleRudolfDecemberPieceEffect);
                    m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
                    GiftManager.SetTexts(m_currentDiscSetup);
                }
                else
                {
                    m_currentDiscSetup = inst.Instantiate(PuzzleKnownPieceDiscoveredEffect);
                    m_currentDiscSetup.transform.SetParent(DiscoverySetupTransform, false);
                    PlotData pd = g.PlotData.NameToData[p.IngredientName];
                    string s = localization.Text("CODE.FarmMastery.CropNameFound.text", localization.Text(pd.NameKey()));
                    Text t = m_currentDiscSetup.transform.Find("parent/Text").GetComponent<Text>();
                    t.text = s;
                }
            }
        }

        //showing puzzle piece
        if (p.PreviousLevel != CardLevel.Locked)
        {
            Transform maskTransf = m_currentPuzzleCard.transform.Find("fgMask");
            int position = p.Position + 1;
            Transform t = maskTransf.transform.FindDeepChild("pos" + position);

            if (t != null)
            {
                Animator a = t.gameObject.GetComponentInChildren<Animator>();
                if (a != null)
                {
                    a.SetTrigger("highlight");
                }
            }
        }
    }

    /// <summary>
    /// Called at the start of each piece setup so the speed doesn't carry over from the last
    /// sequence.
    /// </summary>
    void ResetOpeningSequenceStates()
    {
        m_animationSpeed = 1;
        Destroy(m_currentDiscSetup);
    }

    //GachaMastery
    public void NewPurchaseWithGems(string productID)
    {
        g.UI.MakeShoeboxNotificationBannerObject(localization.Text("boots.purchaseThankYou07"));

        // One box is pushed per configured count, each through NewGachaBoxes, so the count and
        // other subscribers react per box. Purchases don't check the cap.
        for (int i = 0; i < g.settings.GachaBoxesWithGemPurchase; i++)
        {
            NewGachaBoxes.Value = new BoxGained(1, eBoxType.normal, eGainType.gemPurchase, productID);
        }
    }

    public void NewPurchaseWithCoins()
    {
        // SpendFunds decides whether the purchase happens; on failure no box is granted and the
        // price stays.
        if (g.SpendFunds(g.Player.CoinGachaPrice.Value, GameService.CurrencyType.coin, "Gacha", BigString.ToString(g.Player.CoinGachaPrice.Value)))
        {
            // The box detail records the price paid; the price is raised only afterwards. For
            // example, 1000 with a multiplier of 1.5 makes the next box cost 1500.
            NewGachaBoxes.Value = new BoxGained(1, eBoxType.normal, eGainType.coinPurchase, "Gacha_" + BigString.ToString(g.Player.CoinGachaPrice.Value));
            g.Player.CoinGachaPrice.Value *= g.settings.CoinGachaMultiplier;
        }
    }

    public void NewCollectionSwipe(string plotID)
    {
        // Capped players can't earn boxes from swipes; the roll is skipped entirely.
        if (CheckForCap())
            return;

        double r = GachaService.RandomDouble(0, 1);
        // Strict comparison: the box is granted when the configured chance exceeds the roll.
        if (g.settings.GachaBoxOnCollectSwipeChance > r)
        {
            NewGachaBoxes.Value = new BoxGained(1, eBoxType.normal, eGainType.collectionSwipe, plotID);
        }
    }

    public void NewHarvestSwipe(string plotID)
    {
        if (CheckForCap())
            return;

        double r = GachaService.RandomDouble(0, 1);
        if (g.settings.GachaBoxOnHarvestSwipeChance > r)
        {            
            NewGachaBoxes.Value = new BoxGained(1, eBoxType.normal, eGainType.harvestSwipe, plotID);
        }
    }

    public void NewAdWatched(string placement)
    {
        if (CheckForCap())
            return;

        double r = GachaService.RandomDouble(0, 1);
        // Uses the larger of the player's own chance and the configured chance. For example, 0.3
        // against 0.1 uses 0.3, so a roll of 0.25 grants a box; here an equal roll also wins,
        // since the test is >=.
        float useValue = g.Player.DurableShoeboxFromAdChance > g.settings.GachaBoxOnAdWatchedChance ? g.Player.DurableShoeboxFromAdChance : g.settings.GachaBoxOnAdWatchedChance;
        if (useValue >= r)
        {
            NewGachaBoxes.Value = new BoxGained(1, eBoxType.normal, eGainType.ad, placement);
        }
    }

    /// <summary>
    /// True only below 9 unlocked plots with at least maxBoxesUntilNinePlots unopened boxes. From 9
    /// plots on there is no cap.
    /// </summary>
    bool CheckForCap()
    {
        if (g.Player.MostPlotsUnlocked.Value < 9 && g.Player.UnopenedNormalGachaBoxes.Value >= g.maxBoxesUntilNinePlots)
        {
            return true;
        }

        return false;
    }
    
}
