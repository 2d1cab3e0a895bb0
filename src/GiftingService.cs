/*
 * Runs gifting on top of the Facebook, game, time and localization services. Init builds weighted
 * pick ranges from the gifts table and recomputes daily gift availability on session changes.
 * Initialize wires pipelines that remove menu rows when GiftOpenedFromID or GiftSentToID is set,
 * refresh app requests on resume or when blocking ends, and raise RefreshUI or AddToSendUI. Sends
 * go out through SendGiftsFB and results come back on the next value of facebook.GiftsSent, while
 * BlockingState marks a send in progress.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;
using UnityEngine.UI;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using UnityEngine;
using Zenject;

public class GiftingService : IInitializable {

	[Inject] private GameService game;
	[Inject] private FacebookService facebook;
	[Inject] private TimeService timeService;
	[Inject] private LocalizationService loc;

	[Inject(Id = "Root")]
	private GameObject root;

	private List<GiftData> m_giftDatas;
	private List<string> m_moleGiftData = new List<string>() {"mole_1"};

	public ReactiveCollection<GiftMenuItem> ReceiveItems = new ReactiveCollection<GiftMenuItem>();
	public ReactiveCollection<SendGiftMenuItem> SendItems = new ReactiveCollection<SendGiftMenuItem>();
	/// <summary>
	/// Each entry maps a number range to an index in m_giftDatas; the ranges are contiguous and
	/// ascending.
	/// </summary>
	private List<Tuple<Range<int>,int>> m_giftRandomizer = new List<Tuple<Range<int>, int>>();

	public ReactiveProperty<bool> BlockingState = new ReactiveProperty<bool>();
	public ReactiveProperty<bool> RefreshUI     = new ReactiveProperty<bool>(); //Get App Requests for ReceiveItems, Get friends for SendItems
	public ReactiveProperty<bool> AddToSendUI   = new ReactiveProperty<bool>(); //only get friends for SendItems

	//For updating ReceiveList and SendList
	public ReactiveProperty<string> GiftOpenedFromID = new ReactiveProperty<string>();
	public ReactiveProperty<string> GiftSentToID 	 = new ReactiveProperty<string>();
	public ReactiveProperty<bool> NewFriendFarmers = new ReactiveProperty<bool>();
	public ReactiveProperty<GiftOpened> GiftOpened = new ReactiveProperty<GiftOpened>(Observable.Never<GiftOpened>());
	public ReactiveProperty<GiftSent>   GiftSent   = new ReactiveProperty<GiftSent>  (Observable.Never<GiftSent>());

	//Daily Gifting
	public ReactiveProperty<bool> DailyGiftingAvailable = new ReactiveProperty<bool>();

	[Inject]
	private void Init() {
		m_giftDatas = parseGiftData();
		for (int i = 0; i < m_giftDatas.Count; i++) {
			GiftData gift = m_giftDatas[i];
			// Ranges run back to back from 1: weights 3 then 5 give 1–4 for index 0 and 5–10 for
			// index 1, each starting one past the previous Maximum.
			int minRange = m_giftRandomizer.Count > 0 ? m_giftRandomizer.Last ().Item1.Maximum + 1 : 1;
			int maxRange = minRange + gift.weight;
			Range<int> range = new Range<int> { Minimum = minRange, Maximum = maxRange };
			m_giftRandomizer.Add(new Tuple<Range<int>, int>(range, i));
		}

		// Zero session numbers are filtered out and the first non-zero one is skipped, so
		// availability is recomputed only on later session changes; forced notification fires even
		// when the result is unchanged.
		game.Player.SessionNumber
			.Where(sessionNo => sessionNo != 0)
			.Skip(1) //skip the initial session number
			.Do(_ => {Debuggable.debug (this, "SESSION NUMBER CHANGED TO " + game.Player.SessionNumber.Value);})
			.Subscribe(_ => { DailyGiftingAvailable.SetValueAndForceNotify(CheckDailyGiftingAvailable()); })
			.AddTo(root);
	}

	public void Initialize() {
		//Every Time Gift is Opened, Refresh Gifts
		GiftOpenedFromID
			.Where(id => !string.IsNullOrEmpty(id))
			.Select(id => ReceiveItems.Where(itm => itm.Gift.FromID == id).FirstOrDefault())
			.Where(itm => itm != null)
			.Subscribe(itm => {
				// Only the first row whose sender matches is destroyed and removed per
				// notification.
				itm.gameObject.DestroyAndNotify();
				ReceiveItems.Remove(itm);
			})
			.AddTo(root);

		GiftSentToID
			.Where(id => !string.IsNullOrEmpty(id))
			.Select(id => SendItems.Where(itm => itm.GiftItm.ToID == id).FirstOrDefault())
			.Where(itm => itm != null)
			.Subscribe(itm => {
				itm.gameObject.DestroyAndNotify();
				SendItems.Remove(itm);
			})
			.AddTo(root);

		// CombineLatest emits only after both a pause event and a fetch flag have arrived; after
		// that a refresh runs on resume, or when the fetch flag emits true after a resume, unless
		// a send is blocking.
		Observable.EveryApplicationPause()
			.CombineLatest(facebook.PlayerDataFetched, (pause, fetched) => { return !pause && fetched; })
			.Where(refresh => refresh && !BlockingState.Value)
			.Do(_ => { Debuggable.debug (this, "REFRESHING APP REQUESTS FROM PAUSE");})
			.Subscribe(_ => {
				facebook.GetAllRequests ();
			}).AddTo(root);

		//Refresh Only When Blocking State is coming off
		Observable
			.EveryApplicationPause()
			.Where(pause => (!pause) && BlockingState.Value)
			.Do(_ => { Debuggable.debug (this, "gained focus with blocking state being on, refreshing next time blocking state is off");})
			.SelectMany(_ => BlockingState.Where(state => (!state) && facebook.PlayerDataFetched.Value).Take(1))
			.Do(_ => { Debuggable.debug (this, "REFRESHING FACEBOOK DATA FROM BLOCKING STATE COMING OFF");})
			.Subscribe(_ => {
				// Each resume during blocking waits for the next false BlockingState with player
				// data fetched, and Take(1) limits that wait to one refresh.
				facebook.GetAllRequests ();
			}).AddTo(root);

		facebook.PlayerDataFetched
			.CombineLatest(facebook.GiftsFetched, (dataFetched, giftsFetched) => { return dataFetched && giftsFetched;})
			.Where(fetched => fetched)
			.Do(_ => { Debuggable.debug (this, "REFRESHING GIFTS / SEND ITEMS FROM FB DATA & GIFTS FETCHED");})
			.Subscribe(_ => {
				RefreshUI.SetValueAndForceNotify (true);
			}).AddTo(root);

		NewFriendFarmers
			.Where (ff => ff && facebook.PlayerDataFetched.Value && facebook.GiftsFetched.Value)
			.Do(_ => { Debuggable.debug (this, "REFRESHING SEND ITEMS FROM NEW FRIEND FARMERS ADDED");})
			.Subscribe(_ => {
				AddToSendUI.SetValueAndForceNotify(true);
				// Resetting the flag lets the next true register as a change and trigger again.
				NewFriendFarmers.Value = false;
			}).AddTo(root);
	}

	/// <summary>
	/// True only when the popup cooldown setting is positive and has elapsed, and at least one
	/// friend farmer's last gift is at least GiftSendCooldown seconds old; debug builds skip both
	/// time checks but still return false for a non-positive cooldown or no friend farmers.
	/// Example: cooldown 3600 with the popup stamp 1800 seconds ago gives false.
	/// </summary>
	private bool CheckDailyGiftingAvailable() {
		if (game.settings.GiftingPopupCooldown > 0) {
			TimeSpan sendDelay = new TimeSpan(timeService.NowTicks() - game.Player.GiftsPopUpTimeStamp);
			if (sendDelay.TotalSeconds >= game.settings.GiftingPopupCooldown || game.settings.DebugBuild) {
				foreach (KeyValuePair<string, FriendFarmer> keyValue in game.Player.FriendFarmers) {
					FriendFarmer ff = keyValue.Value;
					TimeSpan giftDelay = new TimeSpan(timeService.NowTicks() - ff.GiftTimeStamp);
					if (giftDelay.TotalSeconds >= game.settings.GiftSendCooldown || game.settings.DebugBuild) {
						return true;
					}
				}
			}
		}
		return false;
	}
		
	public void SendGiftAllFriends() {
		if(SendItems.Count > 0) {
			// Blocking stays on until a result arrives and is cleared here only when the send
			// fails.
			BlockingState.Value = true;

			string IDList = string.Empty;
			foreach(SendGiftMenuItem itm in SendItems) {
				IDList += itm.GiftItm.ToID + ",";
			}

			// Every ID adds a trailing comma, so "111,222," becomes "111,222"; the Count check
			// keeps Remove off an empty string.
			IDList = IDList.Remove(IDList.Length-1); //remove last "," to prevent error sending

			// The subscription is made before sending; Skip(1) drops the current value and Take(1)
			// handles just the next result.
			facebook.GiftsSent
				.Skip(1)
				.Do(sent => { Debuggable.debug (this, "GIFTS SENT CHANGED TO " + sent.ToString ());})
				.Take(1)
				.Subscribe(success => {
					GiftsSent(success); //call on gifting UI
				}).AddTo(root);

			SendGiftsFB(IDList);
		}
	}

	public void AppRequestFromGiftingFB() {
		string message = "Join me in Farm Away! pls.";
		string title = "Farm Away!";
		message = loc.Text ("mailbox.AppRequest.Message");
		title = loc.Text ("mailbox.AppRequest.Title");
		facebook.CallAppRequestAsFriendSelector(message, title, null);
	}

	public void SendGiftsFB(string toIDs) {
		string message = loc.Text ("mailbox.Gift.Message");
		string title = loc.Text ("mailbox.Gift.Title");
		facebook.GiftWithDirectRequest (toIDs, message, title);
	}

	private void GiftsSent(bool success) {
		// Success needs a non-empty list of sent IDs, which is expected to end in a comma like the
		// list built for sending.
		if (success && !string.IsNullOrEmpty(facebook.GiftsSentIDs.Value)) { // clear the send list and refresh
			game.UI.MakeNotificationBannerObject(loc.Text("mailbox.ListItem.SentAFreeGift"));

			Debuggable.debug (this, "giftsSent, running animations");
			string IDs = facebook.GiftsSentIDs.Value;
			IDs = IDs.Remove (IDs.Length - 1);
			List<string> giftsSentIDs = IDs.Split (',').ToList ();

			// Matches are gathered from a snapshot first and only then told they were sent; a
			// repeated ID adds the same row twice.
			List<SendGiftMenuItem> giftedScript = new List<SendGiftMenuItem> ();
			List<SendGiftMenuItem> sendItems = SendItems.ToList ();
			foreach (string id in giftsSentIDs) {
				foreach (SendGiftMenuItem itm in sendItems) {
					if (id == itm.GiftItm.ToID) {
						giftedScript.Add (itm);
					}
				}
			}

			foreach (SendGiftMenuItem itm in giftedScript) {
				itm.GiftSent (GiftSendType.SendToAll);
			}
		} else {
			// On failure the offline banner shows only without a connection, and blocking is
			// released.
			if(!game.InternetConnectionAvailable.Value)
				game.UI.MakeNotificationBannerObject(loc.Text("mailbox.ListItem.NoNetwork.Desc"));
			BlockingState.Value = false;
		}
	}

	/// <summary>
	/// Coroutine that opens a snapshot of the received rows in order: 0.25 seconds before each row,
	/// a wait while it is opening, then 0.2 seconds; rows whose sender is not in FriendFarmers are
	/// skipped after the first wait.
	/// </summary>
	public IEnumerator OpenGiftsOneByOne(){
		List<GiftMenuItem> items = ReceiveItems.ToList ();
		string randomRewardPopupText = loc.Text ("mailboxMole.randomReward");
		foreach (GiftMenuItem itm in items) {
			yield return new WaitForSeconds (0.25f); //yield before returning request
			FriendFarmer sender;
			if(game.Player.FriendFarmers.TryGetValue(itm.Gift.FromID, out sender)) {
				itm.dataObjName.Write(sender.Name);
				itm.OpenGift ();

				while (itm.Opening) {
					yield return null; //yield here until gift opened
				}

				yield return new WaitForSeconds (0.2f); //yield for a bit after gift is opened
			}
		}
	}

	/// <summary>
	/// Unlike SendGiftAllFriends, BlockingState is cleared whatever the result, and the request
	/// goes out 1.5 seconds after the subscription is set.
	/// </summary>
	public void GiftBack(string toIDs, GiftSendType sendType) {
		facebook.GiftsSent
			.Skip(1)
			.Take(1)
			.Subscribe(success => {
				GiftsSentBack(success, sendType);
				BlockingState.Value = false;
			}).AddTo(root);
		
		//wait for a short bit to send the same request to avoid error
		Observable.Return(true)
			.Delay(TimeSpan.FromSeconds(1.5f))
			.Subscribe(_ => {
				SendGiftsFB(toIDs);
			}).AddTo(root);
	}

	private void GiftsSentBack(bool success, GiftSendType sendType) {
		if (success && !string.IsNullOrEmpty(facebook.GiftsSentIDs.Value)) { // clear the send list and refresh

			GiftSent.Value = new GiftSent(sendType, "FromMole");

			string IDs = facebook.GiftsSentIDs.Value;
			IDs = IDs.Remove (IDs.Length - 1);
			List<string> giftsSentIDs = IDs.Split (',').ToList ();

			List<SendGiftMenuItem> sendItems = SendItems.ToList ();
			foreach (string id in giftsSentIDs) {
				foreach (SendGiftMenuItem itm in sendItems) {
					if (itm.GiftItm.ToID == id) {
						Debuggable.debug (this, "found a player in the send list that we sent a gift back already");
						// Each match stamps the friend's gift time, then forces GiftSentToID so
						// the Initialize pipeline destroys and removes the row; iterating a
						// snapshot keeps that removal from disturbing the loop.
						GiftSentToPlayer (itm.GiftItm.ToID);
						GiftSentToID.SetValueAndForceNotify (itm.GiftItm.ToID);
					}
				}
			}
		}
	}

	public void GiftSentToPlayer(string toID) {
		Debuggable.debug (this, "Sent a gift to player " + toID);
		// The lifetime count rises even when toID is not a known friend farmer; the timestamp
		// feeds the cooldown in CheckDailyGiftingAvailable.
		game.Player.LifeTimeGiftsSent++;

		FriendFarmer ff;
		if (game.Player.FriendFarmers.TryGetValue (toID, out ff)) {
			ff.GiftTimeStamp = timeService.NowTicks ();
		}
	}
		
	/// <summary>
	/// Draws a number up to the last range's bound and takes the entry whose range contains it, so
	/// 7 with ranges 1–4 and 5–10 picks index 1. An empty gift list makes Last throw.
	/// </summary>
	public GiftData RandomizeGift(int triedTimes = 0){
		int upperlimit = m_giftRandomizer.Last().Item1.Maximum + 1;
		int ranNum = GachaService.RandomNumber(1,upperlimit);

		int index = m_giftRandomizer.First(entry => { return entry.Item1.ContainsValue(ranNum); }).Item2;
		GiftData picked = m_giftDatas[index];

		// Shoebox rewards are rerolled while fewer than 9 plots are unlocked; after 200 retries
		// the highest-weight entry is returned, the first one on ties because the comparison is
		// strict.
		if (picked.reward.RewardType == IAPRewardType.addToShoeboxes && (game.Player.MostPlotsUnlocked.Value < 9)) {
			if (triedTimes < 200) {
				return RandomizeGift (triedTimes + 1);
			} else {
				int highestWeight = 0;
				GiftData heavy = picked;
				for (int i = 0; i < m_giftDatas.Count; i++) {
					if (m_giftDatas [i].weight > highestWeight) {
						heavy = m_giftDatas [i];
						highestWeight = heavy.weight;
					}
				}
				return heavy;
			}
		}
			
		return m_giftDatas[index];
	}

	public List<string> GetMoleGifts() {
		return m_moleGiftData;
	}

	#region JSON

	/// <summary>
	/// A null object yields an empty list; each element's str value is added in order.
	/// </summary>
	public static List<string> JSONToMoleGiftIDs(JSONObject obj){
		List<string> moleGifts = new List<string>();
		if (obj != null) {
			for (int i = 0; i < obj.Count; i++) {
				moleGifts.Add (obj [i].str);
			}
		}

		return moleGifts;
	}

	#endregion

	#region parsers

	private static List<GiftData> parseGiftData() {
		// Skip(1) drops the header row; column 0 is the reward and column 1 the weight, and
		// int.Parse throws on a non-integer weight.
		IEnumerable<string[]> parsedFile = TSVParser.parser.parseResource("gifts").Skip(1);
		List<GiftData> gifts = (from line in parsedFile select new GiftData(IAPReward.parseIAPReward(line[0]), int.Parse(line[1]))).ToList();

		return gifts;
	}

	#endregion
}
