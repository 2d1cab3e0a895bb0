/*
 * When enabled in settings, loads a table of decision alternatives and asks PersonalizedGaming to
 * pick one per decision type early in the tutorial. A chosen tutorial difficulty reloads plot data
 * and reinitializes plots. The player's UnityMLState tracks progress: 0 before asking, 1 after a
 * successful decision, 2 once a harvest exists and Done has been reported. PGInited, set by the
 * init callbacks, gates both asking and finishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PersonalizedGaming;
using UniRx;
using Zenject;

public class UnityMLManager : IInitializable
{
	private List<UnityMLConfigData> ConfigData = new List<UnityMLConfigData>();

	private List<string> decisionTypes = new List<string>();

	private ReactiveProperty<bool> PGInited = new ReactiveProperty<bool>(false);

	[Inject(Id = "Root")]
	private GameObject root;

	[Inject]
	private PlotDatas plotDatas;

	[Inject]
	private GameService game;

	[Inject]
	private GameSettings settings;

	[Inject]
	private UnityAdProvider unityAds;

	public void Initialize()
	{
		// With the setting off, no subscriptions exist and decisionTypes stays empty.
		if (this.settings.UnityMLActivated)
		{
			this.ConfigData = this.ParseUnityMLConfigData();
			// Distinct types in first-appearance order; AskMLQuestions and both response handlers
			// index by this list.
			this.decisionTypes = (from x in this.ConfigData
			select x.decisionType).Distinct<string>().ToList<string>();
			this.BindSubscribers();
		}
	}

	private List<UnityMLConfigData> ParseUnityMLConfigData()
	{
		// Skip(1) drops the header row; columns are read as ID, file, type.
		IEnumerable<string[]> lines = TSVParser.parser.parseResource("unity_ml_configs/settings").Skip(1);
		List<UnityMLConfigData> result = new List<UnityMLConfigData>();
		// A row with fewer than three columns throws inside ToList, and then the result stays the
		// empty list rather than a partial one.
		try
		{
			result = (from line in lines
			select new UnityMLConfigData(line[0], line[1], line[2])).ToList<UnityMLConfigData>();
		}
		catch (Exception ex)
		{
			Debuggable.debug(this, "Error while parsing ParseUnityMLConfigData. " + ex.Message);
		}
		return result;
	}

	private void BindSubscribers()
	{
		(from canInit in this.unityAds.UnityAdsInitialized.CombineLatest(this.game.InternetConnectionAvailable, (bool inited, bool connected) => inited && connected)
		where canInit
		select canInit).Subscribe(delegate(bool _)
		{
			// Runs each time ads are initialized and a connection is available together, so it can
			// run again if either drops and returns.
			PersonalizedGaming.Initialize(new Action<string>(this.PGInitSuccess), new Action<string>(this.PGInitError));
		}).AddTo(this.root.gameObject);
		(from init in this.PGInited.CombineLatest(this.game.Player.PlayerGoalStep, this.game.Player.UnityMLState, (bool inited, int goals, int state) => inited && goals < 3 && state == 0)
		where init
		select init).Take(1).Subscribe(delegate(bool _)
		{
			// Take(1) asks at most once per run, only while fewer than 3 goal steps are done and
			// the state is still 0.
			this.AskMLQuestions();
		}).AddTo(this.root.gameObject);
		(from diff in this.game.Player.TutorialDifficulty.Take(1)
		where diff > 0
		select diff).Subscribe(delegate(int diff)
		{
			// Only the first difficulty value is handled here: a saved non-zero difficulty loads
			// its plot data without InitializePlots.
			this.ParseNewPlotDatas(diff);
		}).AddTo(this.root.gameObject);
		(from diff in (from diff in this.game.Player.TutorialDifficulty.Pairwise<int>()
		where diff.Previous != diff.Current
		select diff).DelayFrame(1, FrameCountType.Update)
		select diff).Subscribe(delegate(Pair<int> diff)
		{
			// Pairwise needs two values, so only later changes arrive; they wait one frame, then
			// load matching plot data and rebuild the plots.
			this.ParseNewPlotDatas(diff.Current);
			this.ReInitializeGameService();
		}).AddTo(this.root.gameObject);
		(from harvests in this.game.Player.HarvestsDone.Pairwise<int>()
		where harvests.Current > harvests.Previous
		select harvests).Subscribe(delegate(Pair<int> _)
		{
			// Any harvest increase forces difficulty 0, which reaches the subscription above only
			// if the previous value differed.
			this.game.Player.TutorialDifficulty.SetValueAndForceNotify(0);
		}).AddTo(this.root.gameObject);
		(from done in this.PGInited.CombineLatest(this.game.Player.UnityMLState, this.game.Player.HarvestsDone, (bool inited, int state, int harvests) => inited && state == 1 && harvests > 0)
		where done
		select done).Subscribe(delegate(bool _)
		{
			// Setting state 2 in MLQuestionsDone makes later emissions false, so this fires once.
			this.MLQuestionsDone();
		}).AddTo(this.root.gameObject);
	}

	private void ParseNewPlotDatas(int diff)
	{
		UnityEngine.Debug.Log("Parsing new plotdata to difficulty: " + diff);
		string path = "unity_ml_configs/ingredients_" + diff;
		// For example, 2 loads unity_ml_configs/ingredients_2; 0 passes an empty path.
		if (diff == 0)
		{
			path = string.Empty;
		}
		this.plotDatas.parseNewPlotData(path);
	}

	private void ReInitializeGameService()
	{
		this.game.InitializePlots();
	}

	private void PGInitSuccess(string message)
	{
		UnityEngine.Debug.Log("-- PG Init Success! --");
		// A forced notify makes the CombineLatest chains re-evaluate even when the value is
		// already true.
		this.PGInited.SetValueAndForceNotify(true);
	}

	private void PGInitError(string errorMessage)
	{
		UnityEngine.Debug.Log("-- PG Init Error: " + errorMessage + " --");
		this.PGInited.SetValueAndForceNotify(false);
	}

	private void AskMLQuestions()
	{
		string deviceModel = this.GetDeviceModel();
		// One specific manufacturer/model value skips the request, leaving the state at 0.
		if (deviceModel != "Google/Pixel XL")
		{
			UnityEngine.Debug.Log("-- Ask PG Questions --");
			Decision[] decisions = new Decision[this.decisionTypes.Count];
			for (int i = 0; i < this.decisionTypes.Count; i++)
			{
				// Rows of one type become one Decision, e.g. tutorial_1 and tutorial_2 give a
				// tutorial decision with two alternatives.
				UnityMLConfigData[] configs = (from x in this.ConfigData
				where x.decisionType == this.decisionTypes[i]
				select x).ToArray<UnityMLConfigData>();
				Alternative[] alternatives = new Alternative[configs.Length];
				for (int j = 0; j < configs.Length; j++)
				{
					alternatives[j] = new Alternative(configs[j].decisionID);
				}
				decisions[i] = new Decision(this.decisionTypes[i], alternatives);
			}
			DecisionRequest request = new DecisionRequest(decisions);
			PersonalizedGaming.MakeDecisions(request, new Action<DecisionResponse>(this.DecisionSuccess), new Action<string>(this.DecisionFailure));
		}
	}

	private void DecisionSuccess(DecisionResponse decision)
	{
		UnityEngine.Debug.Log("-- Machine Learning success! --");
		this.game.Player.UnityMLState.SetValueAndForceNotify(1);
		for (int i = 0; i < this.decisionTypes.Count; i++)
		{
			UnityEngine.Debug.Log(decision.GetDecision(this.decisionTypes[i]));
			string chosen = decision.GetDecision(this.decisionTypes[i]);
			string[] parts = chosen.Split(new char[]
			{
				'_'
			});
			// Chosen IDs are read as type_suffix; only a matching prefix is applied. For tutorial,
			// the suffix is the difficulty, e.g. tutorial_2 sets 2 and triggers the plot reload.
			if (parts[0] == this.decisionTypes[i])
			{
				if (this.decisionTypes[i] == "tutorial")
				{
					int difficulty = int.Parse(parts[1]);
					this.game.Player.TutorialDifficulty.SetValueAndForceNotify(difficulty);
				}
				PersonalizedGaming.Show(this.decisionTypes[i]);
				UnityEngine.Debug.Log("-- PersonalizedGaming.Show( " + this.decisionTypes[i] + " ) --");
			}
		}
	}

	private void DecisionFailure(string error)
	{
		UnityEngine.Debug.Log("-- Machine Learning error! --");
		UnityEngine.Debug.Log(error);
	}

	private void MLQuestionsDone()
	{
		UnityEngine.Debug.Log("-- Machine Learning done! --");
		this.game.Player.UnityMLState.SetValueAndForceNotify(2);
		for (int i = 0; i < this.decisionTypes.Count; i++)
		{
			PersonalizedGaming.Done(this.decisionTypes[i]);
			UnityEngine.Debug.Log("-- PersonalizedGaming.Done( " + this.decisionTypes[i] + " ) --");
		}
	}

	private string GetDeviceModel()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return SystemInfo.deviceModel;
		}
		// On Android the result is MANUFACTURER/MODEL from android.os.Build.
		AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
		string manufacturer = build.GetStatic<string>("MANUFACTURER");
		string model = build.GetStatic<string>("MODEL");
		string device = build.GetStatic<string>("DEVICE");
		return string.Format("{0}/{1}", manufacturer, model);
	}
}
