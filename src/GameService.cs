/*
 * Runs the farm game's core loop: it builds the plot grid from saved player state, ticks the timed
 * events, routes every purchase and reward through one coin, seed and gem ledger, and runs the
 * prestige reset that reloads the main scene. Injection calls Init first, which finds scene
 * objects and creates the reactive state; Initialize then runs SetupFarm, which relies on those
 * lookups to place plots and bind timers, input and ad results. OnLoad and AdvanceGame replay the
 * time the player was away across plots and timers. SpendFunds and GainFunds both end in
 * ChangeCurrencyBalance and publish Spend or Income for listeners.
 */
using Big;
using FarmAway;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

public class GameService : IInitializable {

	[Inject]
	public GameSettings settings;

	[Inject]
	private SaveLoad m_IO;

	[Inject]
	private GameInstantiator instantiator;

	[Inject]
	public PlayerData Player;

	[Inject]
	private MainArguments arguments;

	[Inject]
	private LocalizationService loc;

	[Inject]
	private AdService Ads;

	[Inject]
	private TimeService timeService;

	/// <summary>
	/// Plot managers that are currently unlocked; it is cleared on prestige, and its count changes
	/// drive NextHeritageObs.
	/// </summary>
	public ReactiveCollection<PlotManager> UnlockedPlots { get; private set; }

	/// <summary>
	/// Number of plots that have gained a farmer; each plot adds to it at most once, from the
	/// subscription made in SetupFarm.
	/// </summary>
	public ReactiveProperty<int> FarmerCount { get; private set; }

	/// <summary>
	/// Smallest production amount among the unlocked plots, recomputed only once every plot is
	/// unlocked.
	/// </summary>
	public ReactiveProperty<float> LowestPlanted { get; private set; }

	public ReactiveProperty<bool> InternetConnectionAvailable;
	public int minPlotsUnlockedForBoxes = 8;
	public int maxBoxesUntilNinePlots = 15;

	public UIManager UI;
	public Camera UICamera;

	/// <summary>
	/// Divisor for the prestige formula, built once in Init from the configured exponent.
	/// </summary>
	private BigDouble m_prestigeDenominator;

	/// <summary>
	/// Coins gathered during a sun event; ClaimSunEventFunds pays out the whole amount.
	/// </summary>
	public BigDouble SunEventProfit = 0L;

	/// <summary>
	/// These properties start with no value, so subscribers hear nothing until a value is first
	/// assigned.
	/// </summary>
	public ReactiveProperty<bool> SceneStarted = Observable.Never<bool>().ToReactiveProperty();
	public ReactiveProperty<PlotManager> SelectCropForPlot = Observable.Never<PlotManager>().ToReactiveProperty();
	public ReactiveProperty<PlotManager> CropAssignedForPlot = Observable.Never<PlotManager>().ToReactiveProperty();
	public ReactiveProperty<bool> FriendFarmerAdded = new ReactiveProperty<bool>();

	/// <summary>
	/// Plot objects keyed by plot name; a name is replaced by the chosen crop's name when
	/// ActivateAndUnlockPlotWithCrop swaps a plot.
	/// </summary>
	public Dictionary<string, GameObject> Plots;

	private List<PlotEconomyData> m_plotEconomyData;

	public PlayerXp PlayerXp;
	public CurrentCashUpgrades CurrentCashUpgrades;
	public CurrentSeedUpgrades CurrentSeedUpgrades;

	[Inject]
	public CashUpgrades CashUpgrades;

	[Inject]
	public SeedUpgrades SeedUpgrades;

	[Inject]
	public PlotDatas PlotData;

	[Inject]
	private OfferManager Offers;

	[Inject]
	private GiftingService Gifting;

	public ReactiveProperty<bool> OfferOn;
	public ReactiveProperty<bool> SunEventOn;
	public ReactiveProperty<bool> RainEventOn;
	public ReactiveProperty<bool> PayDayTimerOn;

	public ReactiveProperty<BigDouble> seedsFromPrestige;

	public HarvestManager m_hm;
	private FriendFarmerManager m_ffm;

	private float timer;

	public GameObject FarmTextParent;
	private GameObject Farm;

	/// <summary>
	/// True while a force press is held; CheckForceInput uses it so that Start and Stop run once
	/// per press rather than every frame.
	/// </summary>
	private bool m_forcePlanting;

	/// <summary>
	/// Spending is allowed while balance minus price stays above this value, so a shortfall smaller
	/// than a hundredth still passes.
	/// </summary>
	private static BigDouble zeroThreshold = -0.01;

	public ReactiveProperty<FundsSpent> Spend = Observable.Never<FundsSpent>().ToReactiveProperty();
	public ReactiveProperty<FundsGained> Income = Observable.Never<FundsGained>().ToReactiveProperty();

	/// <summary>
	/// Seconds of the last absence passed to AdvanceGame, and the part of them that fell under
	/// rain.
	/// </summary>
	public float lastSecsAwayFromGame { get; private set; }

	public float lastSecsAwayWithRain { get; private set; }

	public ReactiveProperty<UpgradeStep> CurrentUpgradeStep = new ReactiveProperty<UpgradeStep>(UpgradeStep.One);

	public void SetUpgradeStep(UpgradeStep step) {
		CurrentUpgradeStep.Value = step;
	}

	/// <summary>
	/// Zenject calls this during injection, before Initialize, so scene lookups and reactive state
	/// exist by the time SetupFarm uses them.
	/// </summary>
	[Inject]
	private void Init() {

		Debuggable.debug(this, "Awake");

		// Checks reachability once at once and then every second; DistinctUntilChanged means
		// subscribers hear only changes.
		InternetConnectionAvailable = Observable
			.Concat(
				Observable.Return(1L),
				Observable.Interval(TimeSpan.FromSeconds(1f)))
			.Select(_ => Application.internetReachability != NetworkReachability.NotReachable)
			.DistinctUntilChanged()
			.ToReactiveProperty();

		lastSecsAwayFromGame = 0f;
		lastSecsAwayWithRain = 0f;

		seedsFromPrestige = new ReactiveProperty<BigDouble>(0L);

		// GameObject.Find looks up active scene objects by name, so these objects must exist when
		// injection runs.
		m_hm = GameObject.Find("HarvestManager").GetComponent<HarvestManager>();
		m_ffm = GameObject.Find("Facebook").GetComponent<FriendFarmerManager>();

		UI = GameObject.Find("HUD").GetComponent<UIManager>();
		UICamera = GameObject.Find("UI Camera").GetComponent<Camera>();

		Farm = GameObject.Find("Farm");

		FarmTextParent = GameObject.Find("FarmTextCanvas");

		m_prestigeDenominator = BigDouble.create(1, settings.PrestigePointFormulaDenominatorExp);
		
		Plots = new Dictionary<string, GameObject>();

		// The upgrade trackers wrap the player's lists of bought items.
		PlayerXp = new PlayerXp(Player, PlayerXpLevel.parseLevels());

		CurrentCashUpgrades = new CurrentCashUpgrades(Player.CashUpgradeItems);
		CurrentSeedUpgrades = new CurrentSeedUpgrades(Player.SeedUpgradeItems);

		UnlockedPlots = new ReactiveCollection<PlotManager>();

		FarmerCount = new ReactiveProperty<int>(0);

		LowestPlanted = new ReactiveProperty<float>(1.0f);
		
		Debuggable.debug(this, "OnEnable End");
	}

	public void Initialize() {

		Debuggable.debug(this, "Initialize");

		SetupFarm();
	}

	private GameObject makePlot(Vector3 pos, PlotData data, PlotState state) {
		// The plot prefab is configured with its data and saved state; only unlocked plots are
		// activated right away.
		GameObject plot = instantiator.Instantiate("Plot", pos, Quaternion.Euler(0f, 0f, 0f));
		PlotManager pm = plot.GetComponent<PlotManager>();
		pm.SetupFarm(data, state);
		if (!state.Locked.Value) {
			pm.ActivateFarm();
		}
		return plot;
	}

	/// <summary>
	/// Maps a 1-based farm position to a point on a three-wide grid spaced 2 units apart. Example:
	/// position 5 gives col 1 and row 1, so (2, 0, 2); position 7 gives (4, 0, 0).
	/// </summary>
	private Vector3 farmPositionToVector3(int pos) {
		int itemsInRow = 3;
		int offset = 2;
		int col = (pos - 1) % itemsInRow;
		int row = ((pos - 1) / itemsInRow);
		return new Vector3(row * offset, 0, col * offset);
	}

	private void SetupFarm() {

		// Each flag is true while its timer is above zero, and it notifies only when it flips.
		OfferOn = Observable.Select(Player.OfferTimer, (float t) => t > 0f).DistinctUntilChanged().ToReactiveProperty();
		SunEventOn = Observable.Select(Player.SunTimer, (float t) => t > 0f).DistinctUntilChanged().ToReactiveProperty();
		RainEventOn = Observable.Select(Player.RainTimer, (float t) => t > 0f).DistinctUntilChanged().ToReactiveProperty();
		PayDayTimerOn = Observable.Select(Player.PayDayTimer, (float t) => t > 0f).DistinctUntilChanged().ToReactiveProperty();

		// A subscription added to Farm ends when the Farm object is destroyed.
		UI.CollectSwipes
			.Subscribe(_ => playerTapped())
			.AddTo(Farm);

		// Each second, while rain is on, the timer drops by one second without going below zero;
		// the sun and offer timers below work the same way.
		Observable.Interval(TimeSpan.FromSeconds(1f))
			.Where(_ => RainEventOn.Value)
			.Select(_ => Mathf.Max(0, Player.RainTimer.Value - 1f))
			.Subscribe(t => Player.RainTimer.Value = t)
			.AddTo(Farm);

		Observable.Interval(TimeSpan.FromSeconds(1f))
			.Where(_ => SunEventOn.Value)
			.Select(_ => Mathf.Max(0, Player.SunTimer.Value - 1f))
			.Subscribe(t => Player.SunTimer.Value = t)
			.AddTo(Farm);

		Observable.Interval(TimeSpan.FromSeconds(1f))
			.Where(_ => OfferOn.Value)
			.Select(_ => Mathf.Max(0, Player.OfferTimer.Value - 1f))
			.Subscribe(t => Player.OfferTimer.Value = t)
			.AddTo(Farm);

		// The pay day timer counts down by one, then any negative value is clamped back to zero.
		Observable.Interval(TimeSpan.FromSeconds(1f))
			.Where(_ => PayDayTimerOn.Value)
			.Subscribe(_ => {
				Player.PayDayTimer.Value--;
				if (Player.PayDayTimer.Value < 0) {
					Player.PayDayTimer.Value = 0;
				}
			})
			.AddTo(Farm);

		// The grid side is the square root of the plot count rounded down: 9 plots give 3 per row.
		// Position x + y * side + 1 lands where farmPositionToVector3 would place it.
		int itemsInRow = Mathf.FloorToInt(Mathf.Sqrt(settings.PlotAmount));
		int offset = 2;

		Transform plotsTransform = Farm.transform.Find("Plots");

		for (int y = 0; y < itemsInRow; y++) {
			for (int x = 0; x < itemsInRow; x++) {
				Vector3 pos = new Vector3((y % itemsInRow) * offset, 0, (x % itemsInRow) * offset);
				string name = getPlotName(x + y * itemsInRow + 1);
				// A missing saved state is created here, so every grid slot has one, and the name
				// must have an entry in PlotData.NameToData.
				PlotState state = getOrCreatePlotState(name);
				PlotData plotData = this.PlotData.NameToData[name];
				GameObject plot = makePlot(pos, plotData, state);

				// Take(1) counts a plot's farmer only the first time it turns true; AddTo(plot)
				// ends the subscription when that plot is destroyed.
				state.Farmer.Where(f => f).Take(1).Subscribe(
					f => FarmerCount.Value++).AddTo(plot);

				plot.transform.SetParent(plotsTransform);
				Plots[name] = plot;
			}
		}

		SceneStarted.Subscribe(_ => Debuggable.debug(this, "Game started")).AddTo(Farm);

		// When the scene starts after a transition, the transition's container is destroyed; with
		// no transition in the arguments nothing happens.
		SceneStarted
			.Select(_ => arguments.Transition)
			.Where(t => t != null)
			.Select(t => t.Container)
			.Subscribe(container => UnityEngine.Object.Destroy(container))
			.AddTo(Farm);

		SceneStarted.Delay(TimeSpan.FromSeconds(5f)).Take(1).Subscribe(_ => {
			// force asset clean up (Common causes of high memory usage: http://answers.unity3d.com/questions/604824/what-are-the-common-causes-of-high-memory-usage.html)
			Resources.UnloadUnusedAssets();
		}).AddTo(Farm);

		// Skip(1) skips the value the property gives on subscribe, so gems are granted only for
		// levels gained after setup.
		this.PlayerXp.PlayerLevel.Skip(1).Subscribe(level => {
			GainFunds(new BigDouble(settings.gemRewardForLevelUp),
				GameService.CurrencyType.gem,
				"LevelUp",
				level.ToString());
		}).AddTo(Farm);
	
		bindAdResults();

		Observable.EveryUpdate()
			.Subscribe(_ => {
				CheckForceInput();
			})
			.AddTo(Farm);
	}

	/// <summary>
	/// Keeps global upgrades, and plot upgrades only when their plot is on the farm and unlocked.
	/// </summary>
	private List<UpgradeItem> currentUpgrades(List<UpgradeItem> items) {
		return items.Where(itm => itm.isGlobal() || (
				Plots.ContainsKey(itm.PlotName()) && !Plots[itm.PlotName()].GetComponent<PlotManager>().State.Locked.Value)).ToList();
	}

	public List<UpgradeItem> CashUpgradesForCurrentFarm() {
		return currentUpgrades(this.CashUpgrades.levels);
	}

	public List<UpgradeItem> SeedUpgradesForCurrentFarm() {
		return currentUpgrades(this.SeedUpgrades.levels);
	}

	/// <summary>
	/// Runs every frame from SetupFarm.
	/// </summary>
	private void CheckForceInput() {

		// Only react to taps if we're not doing other stuff like harvesting etc.
			
		if (InputManager.instance != null && InputManager.instance.touches != null && !SunEventOn.Value && !m_hm.HarvestEventOnGoing.Value) {
			// The first touch pressed to at least 75% of its maximum force starts force planting,
			// only if it was not already on, and ends the check for this frame. Example: force 3
			// of maxforce 4 gives 0.75, which counts.
			foreach (NativeTouch touch in InputManager.instance.touches) {
				// Only touches reporting a positive maxforce are measured. A press at or above
				// 75% of the maximum counts as a force press.
				if (touch.maxforce > 0) {
					float normForce = touch.force / touch.maxforce;
					if (normForce >= 0.75f) 
					{
						if (!m_forcePlanting) {
							StartForcePlanting();
						}

						m_forcePlanting = true;
						return;
					}
				}
			} // foreach touch

			// Force planting ends only once every touch is lifted; a lighter touch still held
			// keeps it on.
			if (m_forcePlanting && InputManager.instance.touches.Count == 0) {
				m_forcePlanting = false;
				StopForcePlanting();
			}
		}
	}

	private void StartForcePlanting()
	{
		Debug.Log("Start Force planting");
		UI.ShowUpgradeMenuFrom3DTouch();
	}

	private void StopForcePlanting()
	{
		Debug.Log("Stop force planting");
		UI.ForceHideUpgradeMenu();
	}

	public IEnumerable<PlotManager> PlotManagers() {
		return Plots.Values.Select(p => p.GetComponent<PlotManager>());
	}

	/// <summary>
	/// A missing state is created and stored in the player's farm state, so later lookups by the
	/// same name return it.
	/// </summary>
	private PlotState getOrCreatePlotState(string name) {
		var player = Player;
		if (!player.FarmState.ContainsKey(name)) {
			player.FarmState[name] = new PlotState(string.Empty, 1f); //create non-existent states
		}
		return player.FarmState[name];
	}

	/// <summary>
	/// Positions are 1-based; a saved name list too short for the position falls back to the
	/// default name for that slot.
	/// </summary>
	private string getPlotName(int pos) {

		if (Player.CurrentPlotNames.Count > pos - 1) {
			return Player.CurrentPlotNames[pos - 1];
		} else {
			return this.PlotData.getDefaultPlotNameForPosition(pos); //Farm state missing plot names.
		}
	}

	/// <summary>
	/// Plots discovered this season take priority: one is picked at random among those whose farm
	/// position matches. Otherwise a random name is chosen among the position's plot names that
	/// already have saved state.
	/// </summary>
	private string getNextSeasonPlotNameForPosition(int pos) {

		if ( Player.NonDefaultPlotsDiscoveredThisSeason.Count > 0) {

			var candidates = new List<string>();

			foreach (string cName in Player.NonDefaultPlotsDiscoveredThisSeason) {
				if(this.PlotData.NameToData[cName].FarmPosition == pos) {
					candidates.Add(cName);
				}
			}

			if (candidates.Count > 0) {
				int r = GachaService.RandomNumber(0, candidates.Count);
				Debug.Log("Giving newly discovered plot "+ candidates[r] + " for position " + pos);
				return candidates[r];
			}
		}

		List<string> plotNames = Player.FarmState.Keys.ToList();
		var candidateNames = this.PlotData.getPlotNamesForPosition(pos).Intersect(plotNames).ToList();
		int random = GachaService.RandomNumber(0, candidateNames.Count);
		return candidateNames[random];
	}


	public void playerTapped() {
		Player.TapsInHarvest++;
		Player.TapsInSession++;
		Player.TapsInLifetime++;
	}

	/// <summary>
	/// Estimates coins earned over an absence by asking each plot how many production rounds it
	/// would finish, given how much of the time had rain.
	/// </summary>
	public BigDouble calculateGoldGainedWhileAway(float timeAway) {

		BigDouble earnings = new BigDouble(0);
		float timeWithRain = RainDurationWhileGone(timeAway);

		if (Plots != null) {
			foreach (KeyValuePair<string, GameObject> plot in Plots) {
				PlotManager pm = plot.Value.GetComponent<PlotManager>();
				float rounds = plot.Value.GetComponent<PlotManager>().CalculateProductionRounds(timeAway, timeWithRain);
				earnings = earnings + pm.profit(rounds);
			}
		}

		return earnings;
	}


	/// <summary>
	/// Prestige seeds are a coefficient times (earnings / denominator) raised to the configured
	/// root, rounded, plus a fixed intersect. Example: if the denominator is 1e12 and the root 0.5,
	/// earnings of 4e12 give 1337 × 2 = 2674 plus the intersect.
	/// </summary>
	public BigDouble calculateNewPrestigePoints(BigDouble currentGenerationEarnings) {
		BigDouble denominator = m_prestigeDenominator;
		double root = settings.PrestigePointFormulaRoot;
		int intersect = settings.PrestigePointFormulaIntersect;

		BigDouble coefficient = new BigDouble(1337);

		return ((coefficient * BigDouble.Pow((currentGenerationEarnings / denominator), root)).RoundSmall(200) + intersect);
	}

	/// <summary>
	/// The next season's plot names for positions 1 to 9 are chosen before the transition starts,
	/// while the current saved state still holds this season's discoveries.
	/// </summary>
	public void DoPrestige() {

		Player.CurrentPlotNames.Clear();
		for (int i = 1; i < 10; i++) {
			Player.CurrentPlotNames.Add(getNextSeasonPlotNameForPosition(i));			
		}

		GameObject fadeScreen = instantiator.Instantiate("loadingScreenCanvas");
		fadeScreen.transform.SetParent(null, false); //root object, keep the prefab transform
		MainArguments args = new MainArguments() { Transition = TransitionAnimator.FromGameObject(fadeScreen) };

		// listen to the scene transition... 
		args.Transition.OnceStarted()
		.Subscribe(_ => {

			var player = Player;

			// Seeds are computed from this generation's earnings before those earnings are reset
			// below; reversing the order would award from zero.
			seedsFromPrestige.Value = calculateNewPrestigePoints(player.GenerationLifeTimeEarnings.Value);
			player.PrestigePoints.Value += seedsFromPrestige.Value;

			// these stats don't get reset upon ascension...
			player.CumulativePrestigePoints += seedsFromPrestige.Value;
			player.HarvestsDone.Value++;
			player.ShowHarvestEndEvent = true;

			// reset progress...
			player.Money.Value = 0L;
			player.GenerationLifeTimeEarnings.Value = 0L;
			player.CashUpgradeItems.Clear();
			player.SeedUpgradeItems.Clear();
			player.NonDefaultPlotsDiscoveredThisSeason.Clear();
			foreach (var p in player.FarmState) {
				p.Value.DoPrestige();
			}
			UnlockedPlots.Clear();
			FarmerCount.Value = 0;
			LowestPlanted.Value = 1f;

			// The reset state is saved before the main scene loads, so the reload reads the new
			// season.
			m_IO.Save(player, "prestige");

			FarmAway.SceneManager.LoadLevel("Main", args);
		}).AddTo(Farm);

		args.Transition.StartTransition();
	}

	/// <summary>
	/// Reloads the main scene behind the same loading screen, without changing player state.
	/// </summary>
	public void ReloadMain() {
		GameObject fadeScreen = instantiator.Instantiate("loadingScreenCanvas");
		fadeScreen.transform.SetParent(null, false); //root object, keep the prefab transform
		MainArguments args = new MainArguments() { Transition = TransitionAnimator.FromGameObject(fadeScreen) };

		// listen to the scene transition... 
		args.Transition.OnceStarted()
		.Subscribe(_ => FarmAway.SceneManager.LoadLevel("Main", args))
		.AddTo(Farm);

		args.Transition.StartTransition();
	}

	/// <summary>
	/// ObserveCountChanged(true) emits the current count at once, so the estimate is available
	/// right away; the count itself is ignored and only triggers a recompute.
	/// </summary>
	public IObservable<BigDouble> NextHeritageObs() {
		return Observable.CombineLatest(
			UnlockedPlots.ObserveCountChanged(true),
			Player.GenerationLifeTimeEarnings,
			(count, earnings) => calculateNewPrestigePoints(earnings));
	}

	/// <summary>
	/// Each seed adds a percentage of profit: 1 + 0.01 × seeds × (base + both seed bonus
	/// percentages). Example: 100 seeds with a base of 2 and no bonuses give 3.
	/// </summary>
	public BigDouble PrestigeMultiplier(BigDouble seeds) {
		return 1 + 0.01 * (seeds * (settings.PrestigeProfitMultiplierBasePercentage + CurrentSeedUpgrades.currentSeedBonusPercentage.Value + CurrentCashUpgrades.currentSeedBonusPercentage.Value));
	}

	/// <summary>
	/// Both multipliers apply only while their event timer runs, scaled by the player's durable
	/// bonus; otherwise they are 1.
	/// </summary>
	public float RainBonusCrop() {
		return Player.RainTimer.Value > 0 ? settings.RainBonusX * Player.DurableCloudBonusMultiplier.Value : 1f;
	}

	public float SunBonusMultiplier() {
		return Player.SunTimer.Value > 0 ? settings.SunBonusX * Player.DurableSunBonusMultiplier.Value : 1f;
	}

	/// <summary>
	/// Replays offline time only when a plot grid and saved farm state exist and a save time is
	/// recorded.
	/// </summary>
	public void OnLoad() {
		if (Plots != null && Player.FarmState != null && Player.FarmState.Count > 0) {

			if (Player.LastSaved > 0) {
				// The replay waits one update frame; the elapsed time converts ticks to seconds,
				// so 36,000,000,000 ticks give 3600 s.
				Observable.TimerFrame(1, FrameCountType.Update)
				.Subscribe(_ => {
					float time = (float)new TimeSpan(timeService.NowTicks() - Player.LastSaved).TotalSeconds;
					AdvanceGame(time);
				});
			}

			if (settings.DebugBuild) {
				Debuggable.debug(this, "Farm state setup based on save.");
			}
		}
	}

	/// <summary>
	/// The rain overlap is measured before the rain timer is reduced; doing it after would
	/// undercount rain.
	/// </summary>
	public void AdvanceGame(float secs) {
		lastSecsAwayFromGame = secs;
		lastSecsAwayWithRain = RainDurationWhileGone(lastSecsAwayFromGame);

		AdvancePlots(lastSecsAwayFromGame, lastSecsAwayWithRain);

		if (Player.RainTimer.Value > 0) {
			Player.RainTimer.Value = Mathf.Max(0, Player.RainTimer.Value - lastSecsAwayFromGame);
		}
		if (Player.OfferTimer.Value > 0) {
			Player.OfferTimer.Value = Mathf.Max(0, Player.OfferTimer.Value - lastSecsAwayFromGame);
		}

		AdvancePayDayTimer(lastSecsAwayFromGame);
		AdvanceFixHarvestTimer(lastSecsAwayFromGame);
		AdvanceRudolfTimer(lastSecsAwayFromGame);

		//Sun event
		Player.SunTimer.Value = 0;
	}

	public void AdvancePlots(float time, float timeWithRain = 0f) {
		if (Plots != null) {
			foreach (KeyValuePair<string, GameObject> plot in Plots) {
				plot.Value.GetComponent<PlotManager>().AdvanceFarmingRounds(time, timeWithRain);
			}
		}
	}

	/// <summary>
	/// Skips time on every plot through its own time skip, separate from the rain-aware advance
	/// used after an absence.
	/// </summary>
	public void AdvancePlotsFromTimeSkip(float time) {
		if (Plots != null) {
			foreach (KeyValuePair<string, GameObject> plot in Plots) {
				plot.Value.GetComponent<PlotManager>().TimeSkip(time);
			}
		}
	}

	private void AdvanceFixHarvestTimer(float secs) {
		//How much of the seconds was gone while fix timer still ongoing
		if (Player.FixHarvestTimer.Value > 0) {
			Player.FixHarvestTimer.Value = Mathf.Max(
				0, Player.FixHarvestTimer.Value - secs);
		}
	}

	private void AdvancePayDayTimer(float secs) {
		//How much of the seconds was gone while pay day timer still ongoing
		if (Player.PayDayTimer.Value > 0) {
			Player.PayDayTimer.Value = Mathf.Max(
				0, Player.PayDayTimer.Value - secs);
		}
	}

	/// <summary>
	/// Returns the part of the time that fell under rain. Example: 120 s of rain left and 600 s
	/// away give 120 s.
	/// </summary>
	public float RainDurationWhileGone(float time) {
		if (Player.RainTimer.Value > 0) {
			return Mathf.Min(Player.RainTimer.Value, time);
		}

		return 0;
	}

	private void AdvanceRudolfTimer(float secs) {
		if (Player.RudolfTimer.Value > 0) {
			Player.RudolfTimer.Value = Mathf.Max(
				0, Player.RudolfTimer.Value - secs);
		}
	}

	/// <summary>
	/// Crop selection opens only when the player can afford the unlock price; forced notify lets
	/// the same plot be selected again.
	/// </summary>
	public void StartCropSelection(PlotManager plot) {
		BigDouble price = plot.Data.Economy.IngredientUnlockPrice;
		if (price <= Player.Money.Value) {
			SelectCropForPlot.SetValueAndForceNotify(plot);
		}
	}

	/// <summary>
	/// Nothing changes unless the unlock price is paid. The old plot is then replaced by a new
	/// object for the chosen crop at the same farm position, and its UI and friend farmer panels
	/// are rebuilt.
	/// </summary>
	public void ActivateAndUnlockPlotWithCrop(PlotManager oldPM, string cropName) {
		BigDouble price = oldPM.Data.Economy.IngredientUnlockPrice;
		if (SpendFunds(price, CurrencyType.coin)) {

			string oldName = oldPM.Data.Name;

			Plots.Remove(oldName);
			oldPM.gameObject.DestroyAndNotify();

			PlotData data = this.PlotData.NameToData[cropName];
			PlotState state = getOrCreatePlotState(cropName);
			GameObject plot = makePlot(farmPositionToVector3(data.FarmPosition), data, state);
			PlotManager pm = plot.GetComponent<PlotManager>();

			Transform plotsTransform = Farm.transform.Find("Plots");
			plot.transform.SetParent(plotsTransform);

			Plots[cropName] = plot;

			int pos = data.FarmPosition;
			// The saved name list is updated only when it already has an entry for this position.
			if (Player.CurrentPlotNames.Count > pos - 1) {
				Player.CurrentPlotNames[pos - 1] = cropName;
			}

			pm.Unlock();
			pm.ActivateFarm();

			UI.DestroyUpgradePanelObject(data.FarmPosition);
			UI.MakeUpgradePanelObject(pm.Data.Name, pm);

			m_ffm.DestroyFriendFarmerPanelObject(oldName, data.FarmPosition);
			m_ffm.MakeFriendFarmerPanelObject(pm.Data.Name, pm);
		}
	}

	/// <summary>
	/// Adds the plot's current stack amount for its stack price; returns false without changes when
	/// coins are short.
	/// </summary>
	public bool BuyProductionStack(PlotManager plot) {

		BigDouble price = plot.StackPrice.Value;
		int stacks = plot.StackAmount.Value;

		if (SpendFunds(price, CurrencyType.coin)) {

			plot.AddToProduction(stacks);

			//Update lowest planted on buy if all plots are unlocked
			if (UnlockedPlots.Count() == settings.PlotAmount) {
				float lowestYet = UnlockedPlots.First().State.ProductionAmount.Value;

				foreach (var p in UnlockedPlots) {
					if (p.State.ProductionAmount.Value < lowestYet) {
						lowestYet = p.State.ProductionAmount.Value;
					}
				}
				LowestPlanted.Value = lowestYet;
			}

			return true;
		}

		return false;
	}

	public void GainSunFunds(BigDouble funds) {
		SunEventProfit = SunEventProfit + funds;
	}

	public void ClaimSunEventFunds() {
		GainFunds(SunEventProfit, CurrencyType.coin);
	}

	/// <summary>
	/// Upgrades already owned by id are skipped before any charge; with no plot given, the item is
	/// still recorded for the player.
	/// </summary>
	public void BuyCashUpgrade(UpgradeItem item, PlotManager plot) {
		bool found = Player.CashUpgradeItems.FirstOrDefault(i => i.id == item.id) != null;

		if (!found && SpendFunds(item.price, CurrencyType.coin)) {
			if (plot != null) {
				plot.AddCashUpgrade(item);
			}
			Player.CashUpgradeItems.Add(item);
		}
	}

	public void BuySeedUpgrade(UpgradeItem itm, PlotManager plot) {
		bool found = Player.SeedUpgradeItems.FirstOrDefault(i => i.id == itm.id) != null;
		if (!found && SpendFunds(itm.price, CurrencyType.seed)) {
			if (plot != null) {
				plot.AddSeedUpgrade(itm);
			}
			Player.SeedUpgradeItems.Add(itm);
		}
	}

	public void IAPBought(IAPItem itm) {

		// The purchase counter rises even when a durable bundle is already owned and no reward is
		// given.
		Player.PurchasesMade.Value++;

		if (itm.IAPType == IAPType.durable && Player.OwnedDurableBundleIDs.Contains(itm.ProductID)) {
			Debuggable.debug(this, "IAPItem " + itm.ProductID + " is already owned by the player.");
			return;
		}

		// main reward
		GiveIAPReward(itm.Reward, itm.ProductID, IncomeType.IAP);

		// extra perks
		foreach (IAPReward extraReward in itm.ExtraRewards) {
			if (extraReward.RewardType != IAPRewardType.none)
				GiveIAPReward(extraReward, itm.ProductID, IncomeType.IAP);
		}

		if (itm.IAPType == IAPType.durable) {
			Player.OwnedDurableBundleIDs.Add(itm.ProductID);
		}

		// Known offers show their own thank-you text and bundle popup; other products show a
		// gem-count banner.
		OfferData offer;
		if (Offers.Items.TryGetValue(itm.ProductID, out offer)) {
			UI.MakeNotificationBannerObject(loc.Text(offer.LocThankYou));
			UI.OpenBundleThanksPopupMenu();
		} else {
			UI.MakeNotificationBannerObject(loc.Text("Main.notification.gemsBought", itm.Reward.RewardAmount.ToString()));
			UI.OpenThanksPopupMenu();
		}
	}

	public void GiftOpened(Gift g) {
		Debuggable.debug(this, "Give player " + g.data.reward.RewardType + "x" + g.data.reward.RewardAmount);

		// Gift rewards use the reward type's name as the detail id.
		Player.LifeTimeGiftsOpened++;
		GiveIAPReward(g.data.reward, g.data.reward.RewardType.ToString(), IncomeType.GIFT);

		// Gifts from the Dev sender type record their first gift id.
		if (g.SenderType == GiftSenderType.Dev) {
			Player.MoleGiftsOpened.Add(g.GiftIDs[0]);
		}
	}

	/// <summary>
	/// Gift rewards also show a banner; purchase rewards do not, since IAPBought shows its own.
	/// </summary>
	private void GiveIAPReward(IAPReward reward, string id, IncomeType incomeType) {
		switch (reward.RewardType) {

		case IAPRewardType.addToGems:
			if (incomeType == IncomeType.GIFT) {
				UI.MakeNotificationBannerObject(loc.Text("mailbox.Gift.addToGems", reward.RewardAmount.ToString()));
			}
			GainFunds(reward.RewardAmount, CurrencyType.gem, incomeType.ToString(), id);
			break;

		case IAPRewardType.multiplySun:
			// Durable multipliers replace the current value rather than stacking.
			Player.DurableSunBonusMultiplier.Value = reward.RewardAmount;
			break;

		case IAPRewardType.multiplyCloud:
			Player.DurableCloudBonusMultiplier.Value = reward.RewardAmount;
			break;

		case IAPRewardType.addToShoeboxes:
			if (incomeType == IncomeType.GIFT) {
				UI.MakeNotificationBannerObject(loc.Text("mailbox.Gift.addToShoeboxes", reward.RewardAmount.ToString()));
			}
			Player.UnopenedNormalGachaBoxes.Value += (int)(reward.RewardAmount);
			break;

		case IAPRewardType.shoeboxFromAdChanceTo:
			Player.DurableShoeboxFromAdChance = reward.RewardAmount;
			break;

		case IAPRewardType.multiplySeeds:
			BigDouble oldSeedValue = Player.PrestigePoints.Value;
			// Seeds are multiplied, rounded, then topped up by a fixed minimum, which differs for
			// gifts and offers; the gift banner shows the total gain.
			Player.PrestigePoints.Value *= new BigDouble(reward.RewardAmount);

			//round from e.g. 37714.825124999999 to 37715
			Player.PrestigePoints.Value = Player.PrestigePoints.Value.RoundSmall(200);

			if (incomeType == IncomeType.GIFT) {
				//at least send this much seeds..
				Player.PrestigePoints.Value += settings.GiftMinSeeds;

				BigDouble earlierVsNow = Player.PrestigePoints.Value - oldSeedValue;
				UI.MakeNotificationBannerObject(loc.Text("mailbox.Gift.multiplySeeds", BigString.ToString(earlierVsNow, 2)));
			} else {
				Player.PrestigePoints.Value += settings.OfferMinSeeds;
			}

			break;

		case IAPRewardType.multiplyCoins:
			BigDouble oldCoinValue = Player.Money.Value;
			// Coins are multiplied and topped up the same way, without rounding; this does not
			// count as earnings.
			Player.Money.Value *= new BigDouble(reward.RewardAmount);

			if (incomeType == IncomeType.GIFT) {
				//at least send this much more coins..
				Player.Money.Value += settings.GiftMinCoins;

				BigDouble earlierVsNow = Player.Money.Value - oldCoinValue;
				UI.MakeNotificationBannerObject(loc.Text("mailbox.Gift.multiplyCoins", BigString.ToString(earlierVsNow, 2)));
			} else {
				Player.Money.Value += settings.OfferMinCoins;
			}

			break;

		case IAPRewardType.addToTime:
			if (incomeType == IncomeType.GIFT) {
				UI.MakeNotificationBannerObject(loc.Text("mailbox.Gift.addToTime", reward.RewardAmount.ToString()));
			}
			// The reward amount is in hours: 2 gives 7200 seconds of skipped time.
			float skipTime = 3600 * reward.RewardAmount;
			AdvancePlotsFromTimeSkip(skipTime);
			break;

		case IAPRewardType.none: // do nothing
			break;

		default:
			Debug.Log("Invalid IAPReward type.");
			break;
		}
	}

	//used when upgrading with seeds, buying upgrades, increasing plant production, unlocking plot with seeds
	public bool SpendFunds(BigDouble price, CurrencyType c, string spendType = "not specified", string spendDetail = "not specified") {

		// An unknown currency type falls back to coins for the balance check.
		BigDouble currency = Player.Money.Value;
		switch (c) {
		case CurrencyType.coin:
			break;
		case CurrencyType.seed:
			currency = Player.PrestigePoints.Value;
			break;
		case CurrencyType.gem:
			currency = Player.Gems.Value;
			break;
		default:
			Debug.Log("Invalid currency type.");
			break;
		}

		// Example: a balance of 99.995 and a price of 100 give -0.005, above the threshold, so the
		// spend passes and the balance ends slightly negative.
		if (currency - price > zeroThreshold) {

			ChangeCurrencyBalance(-price, c);

			Spend.Value = new FundsSpent {
				price = price,
				c = c,
				spendType = spendType,
				spendDetail = spendDetail
			};

			return true;
		} else {
			Debuggable.debug(this, "Insufficient funds, " + currency + " < " + price);
			return false;
		}
	}



	// used when harvesting crops, watching ads, gifted with gems...
	public void GainFunds(BigDouble funds, CurrencyType c, string incomeType = "not specified", string incomeDetail = "not specified") {

		// Coins also raise the generation, session and lifetime earnings used by prestige; gems
		// raise the cumulative total; seeds change only the balance.
		switch (c) {
		case CurrencyType.coin:
			Player.GenerationLifeTimeEarnings.Value += funds;
			Player.SessionEarnings += funds;
			Player.LifetimeEarnings.Value += funds;
			break;
		case CurrencyType.gem:
			Player.CumulativeGems += funds;
			break;
		}

		ChangeCurrencyBalance(funds, c);

		Income.Value = new FundsGained {
			funds = funds,
			c = c,
			incomeType = incomeType,
			incomeDetail = incomeDetail
		};
	}

	/// <summary>
	/// Shared by spending and gaining; spending passes a negative value.
	/// </summary>
	private void ChangeCurrencyBalance(BigDouble value, CurrencyType c) {
		switch (c) {
		case CurrencyType.coin:
			Player.Money.Value += value;
			break;
		case CurrencyType.seed:
			Player.PrestigePoints.Value += value;
			break;
		case CurrencyType.gem:
			Player.Gems.Value += value;
			break;
		default:
			Debug.Log("Invalid currency type.");
			break;
		}
	}

	public void AddFriendFarmer(FriendFarmer f, PlotManager pm, bool refreshGiftingUI) {

		string name = (pm != null) ? pm.Data.Name : "none";
		Debuggable.debug(this, "Adding friendfarmer " + f.Id + " " + f.Name + " to plot " + name);

		// A friend already known by id is not added twice, but can still be placed on a plot.
		if (!Player.FriendFarmers.ContainsKey(f.Id)) {
			Player.FriendFarmers.Add(f.Id, f);
		}

		if (pm != null) {
			// Pay day is checked before the id is added, so the check sees the farm as it was
			// before this friend.
			CheckForPayDayStart();
			pm.State.FriendFarmers.Add(f.Id);

			Player.InvitesSent++;

			FriendFarmerAdded.SetValueAndForceNotify(true);
		}

		SaveFriendPictureToFile(f.ProfilePicture, f.Id);

		// Gifting is refreshed when asked or at every fifth known friend: counts of 5, 10, 15.
		if (refreshGiftingUI || Player.FriendFarmers.Count % 5 == 0) {
			Gifting.NewFriendFarmers.SetValueAndForceNotify(true);
		}
	}

	/// <summary>
	/// The texture is destroyed only after a successful save; any exception is logged and the
	/// texture is kept.
	/// </summary>
	public void SaveFriendPictureToFile(Texture2D tex, string FBID) {
		try {
			m_IO.SaveTexture2DAsPNG(tex, FBID + ".png");
			UnityEngine.Object.Destroy(tex);
		} catch (Exception e) {
			Debuggable.debug(this, "Caught exception " + e.Message + " while trying to save and release profile picture texture for " + FBID);
		}
	}

	/// <summary>
	/// Starts the pay day countdown when no plot has a friend farmer yet; the button is shown only
	/// while the friend farmer toggle is on.
	/// </summary>
	public void CheckForPayDayStart() {
		if (FirstFriendFarmerOnFarm()) {
			Debuggable.debug(this, "First friend farmer added. Setting Pay day timer to 7d.");
			if (UI.FriendFarmerToggle.isOn) {
				UI.PayDayButton.SetActive(true);
			}
			Player.PayDayTimer.Value = settings.PayDayTime;
		}
	}

	/// <summary>
	/// Plays the loading screen transition alone, with no scene load attached.
	/// </summary>
	public void ShowClouds() {
		GameObject fadeScreen = instantiator.Instantiate("loadingScreenCanvas");
		fadeScreen.transform.SetParent(null, false);
		TransitionAnimator transition = TransitionAnimator.FromGameObject(fadeScreen);
		transition.StartTransition();
	}

	private bool FirstFriendFarmerOnFarm() {
		foreach (PlotManager pm in PlotManagers()) {
			if (pm.State.FriendFarmers.Count > 0) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each ad placement has its own effect; every watched ad is also counted and logged with the
	/// current time.
	/// </summary>
	private void bindAdResults() {
		Ads.AdsWatched
			.Where(w => w.placement == AdPlacement.cloud)
			.Subscribe(_ => Player.RainTimer.Value = Mathf.Min(settings.RainDuration + Player.RainTimer.Value, settings.MaxRainDuration))
			.AddTo(Farm);

		Ads.AdsWatched
			.Where(w => w.placement == AdPlacement.sun)
			.Subscribe(_ => Player.SunTimer.Value = settings.SunDuration)
			.AddTo(Farm);

		Ads.AdsWatched
			.Where(w => w.placement == AdPlacement.tractor)
			.Subscribe(watched => {
				Player.FixHarvestTimer.Value = 0;
				m_hm.StartHarvestEvent();
			})
			.AddTo(Farm);

		// Pay day is reset after the ad whether it was watched or failed.
		Ads.AdsWatched
			.Merge(Ads.AdsFailed)
			.Where(w => w.placement == AdPlacement.payday)
			.Subscribe(ads => Player.PayDayTimer.Value = settings.PayDayTime)
			.AddTo(Farm);

		Ads.AdsWatched
			.Subscribe(watched => {
				Player.AdsInHarvest++;
				Player.AdsInSession++;
				Player.AdsInLifetime++;
			})
			.AddTo(Farm);

		Ads.AdsWatched
			.Subscribe(watched => Player.AdsWatched.Add(new AdHistory {
				placement = watched.placement,
				time = timeService.NowTicks()
			}))
			.AddTo(Farm);
	}

	public enum CurrencyType {
		coin,
		seed,
		gem
	}

	public enum IncomeType {
		IAP,
		GIFT
	}

	public enum UpgradeStep {
		One,
		Ten,
		Max
	}

}
