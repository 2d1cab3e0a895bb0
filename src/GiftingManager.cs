using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UniRx;

/// <summary>
/// Manager for the gift sending and receiving UI, Game UI side (=other is FB UI)
/// </summary>
public class GiftingManager : MonoBehaviour
{

    [Inject] private GiftingService gifting;
    [Inject] private GameService game;
    [Inject] private FacebookService facebook;
    [Inject] protected readonly GameInstantiator instantiator;
    [Inject] private SessionStartService session;
	[Inject] private LocalizationService loc;
	[Inject] private TimeService timeService;

    /// <summary>
    /// Open all gifts button (beginning of tab 1)
    /// </summary>
    public Button OpenAllButton;

    /// <summary>
    /// Send all gifts button (beginning of tab2)
    /// </summary>
    public Button SendToAllButton;

    /// <summary>
    /// Slerp managers for gift effect to screen collect gifts
    /// </summary>
    public SlerpManager GemSlerp;
    public SlerpManager CoinSlerp;
    public SlerpManager SeedSlerp;
    public SlerpManager ShoeboxSlerp;

    /// <summary>
    /// Everything to prefill gift receiving list
    /// </summary>
    public GameObject ReceiveGiftListItem;
    public Transform ReceiveGiftTransform;

    /// <summary>
    /// Everything to prefill send gift list
    /// </summary>
    public GameObject SendGiftListItem;
    public Transform SendGiftTransform;

    /// <summary>
    /// Object placeholders for the top text and empty lists for tab 1 and 2
    /// </summary>
    public GameObject NoNewMailItem;
    public GameObject NoMailToSend;

    /// <summary>
    /// The different placeholders for the top text (facebook related)
    /// </summary>
    public GameObject ConnectedToFacebook;
    public GameObject NotConnectedToFacebook;
    public GameObject LoadingIndicator;

    /// <summary>
    /// Special Menu Elements
    /// </summary>
    public GameObject InputBlocker;
    public GameObject NoConnection;

    /// <summary>
    /// Gift counter under button on main menu 
    /// </summary>
    public Text MoleGiftCounter;

    public Toggle InboxToggle;
    public Toggle SendboxToggle;

    public Button MoleButtonIdle;
    public Button MoleButtonNewMail;

    public Button BackButtonSpecial;

    public GameObject DeveloperGift;

    private void Start()
    {
        // display no-mail-icon when no elements to display
		gifting.ReceiveItems.ObserveCountChanged(true)
			.CombineLatest(facebook.PlayerDataFetched, (count, dataFetched) => count == 0 && dataFetched)
			.CombineLatest(facebook.GiftsFetched, (countZeroAndDataFetched, giftsFetched) => countZeroAndDataFetched && giftsFetched)
			.CombineLatest(game.InternetConnectionAvailable, (countZeroAndDatasFetched, avail) => countZeroAndDatasFetched && avail)
			.Subscribe(countZeroAndDatasFetchedAnHasConnection =>
				{
					// Shown only once the count is zero, player data and gifts have both been
					// fetched and there is a connection, so an empty list during loading or
					// offline does not read as "no mail".
					NoNewMailItem.SetActive(countZeroAndDatasFetchedAnHasConnection);
					// Kept last so the placeholder sits below any list items added after it.
					NoNewMailItem.transform.SetAsLastSibling();
				})
			.AddTo(this);

        // display new gift count under button on main menu screen
        game.UI.ShowMoleEntryPoint
                .Where(show => show)
                .Select(_ => gifting.ReceiveItems.ObserveCountChanged(true))
                .Switch()
                .Subscribe(count =>
                {
                    // New-mail and idle buttons are exclusive; exactly one is active for any
                    // count.
                    MoleButtonNewMail.gameObject.SetActive(count != 0);
                    MoleButtonIdle.gameObject.SetActive(count == 0);
                    MoleGiftCounter.text = count.ToString();
                }).AddTo(this);

        // open all button interactable
        gifting.ReceiveItems.ObserveCountChanged(true)
            .CombineLatest(gifting.BlockingState, (count, blocking) => count != 0 && !blocking)
            .Subscribe(countNotZeroAndNotBlocking =>
            {
                OpenAllButton.interactable = countNotZeroAndNotBlocking;
            }).AddTo(this);

        // display no-mail-to-send placeholder when send list is empty
        gifting.SendItems.ObserveCountChanged(true)
            .Subscribe(count =>
            {
                NoMailToSend.SetActive(count == 0);
                NoMailToSend.transform.SetAsLastSibling();
            }).AddTo(this);

        // send global gift button interactable
        gifting.SendItems.ObserveCountChanged(true)
            .CombineLatest(gifting.BlockingState, (count, blocking) => count != 0 && !blocking)
            .Subscribe(countNotZeroAndNotBlocking =>
            {
                SendToAllButton.interactable = countNotZeroAndNotBlocking;
            }).AddTo(this);

        // display no-connection-icon when no connection
        game.InternetConnectionAvailable.Subscribe(avail =>
        {
            NoConnection.SetActive(!avail);
        }).AddTo(this);

        // display loading spinner while data is not fetched yet and connection is available
        facebook.PlayerDataFetched
				.CombineLatest(facebook.GiftsFetched, (dataFetched, giftsFetched) => dataFetched && giftsFetched)
				.CombineLatest(game.InternetConnectionAvailable, (fetched, avail) => !fetched && avail)
                .Subscribe(notFetchedAndHasInternet =>
                {
                    LoadingIndicator.SetActive(notFetchedAndHasInternet);
                }).AddTo(this);

        // top text connection status
        facebook.IsLoggedToFacebook.Subscribe(logged =>
        {
            ConnectedToFacebook.SetActive(logged);
            NotConnectedToFacebook.SetActive(!logged);
        }).AddTo(this);

        // special blocking state: toggle tabs interaction plus actual blocking on
        gifting.BlockingState
            .Where(blocking => blocking)
            .Subscribe(_ =>
            {
                // Blocking on runs in the same frame, so list items, tabs and the back button lock
                // at once.
                ToggleBlockingState(false);
            }).AddTo(this);

        // special blocking state: toggle tabs interaction plus actual blocking off
        gifting.BlockingState
            .Where(blocking => !blocking)
            .DelayFrame(1)
            .Subscribe(_ =>
            {
                // Unblocking waits one frame after the state clears, so input is released only on
                // the following frame.
                ToggleBlockingState(true);
            }).AddTo(this);

        // disabling mole screen buttons when sun or event is ON
        game.SunEventOn
            .CombineLatest(game.m_hm.HarvestEventOnGoing, (sunOn, harvestOn) => sunOn || harvestOn)
            .Subscribe(eventOn =>
            {
                // Mail screen entry is disabled while either the sun event or a harvest is
                // ongoing.
                MoleButtonIdle.interactable = !eventOn;
                MoleButtonNewMail.interactable = !eventOn;
            }).AddTo(this);

        // refresh mail lists on request
        gifting.RefreshUI
            .Where(refresh => refresh)
            .Subscribe(_ =>
            {
                // Both lists are rebuilt from scratch; each refresh destroys the existing items
                // first.
                RefreshGifts();
                RefreshSendList();
            }).AddTo(this);

        // add new farmer that has been fetched
        gifting.AddToSendUI
            .Where(refresh => refresh)
            .Subscribe(_ =>
            {
                AddNewFriendFarmersAsSendItems();
            }).AddTo(this);

        // daily send mail request
        session.ShowDailySendGift
            .Where(show => show)
            .Subscribe(_ =>
            {
                // Opening the daily send tab also stamps the popup time.
                ShowDailySendTab();
            }).AddTo(this);

        // refresh gift list on logout
        facebook.IsLoggedToFacebook
            .Where(isLogged => !isLogged)
            .Subscribe(_ =>
            {
                // Both lists are cleared on logout so no friend data stays visible.
                ClearCurrentGiftList();
                ClearCurrentSendList();
            }).AddTo(this);
    }

    /// <summary>
    /// Receive all button
    /// </summary>
    public void OpenAllGifts()
    {
        // Runs as a coroutine so gifts open one after another across frames rather than in one
        // call.
        StartCoroutine(gifting.OpenGiftsOneByOne());
    }

    /// <summary>
    /// Send a gift to all friends
    /// </summary>
    public void SendGiftAllFriends()
    {
        gifting.SendGiftAllFriends();
    }

    /// <summary>
    /// Invite Friends to App/Game
    /// </summary>
    public void SendAppRequestFromGiftingMenu()
    {
        gifting.AppRequestFromGiftingFB();
    }

    #region Receive Gifts

    private void RefreshGifts()
    {
        Debuggable.debug(this, "RefreshGifts");
        // Clears before rebuilding so items are not duplicated on repeated refreshes.
        ClearCurrentGiftList();

        // should not happen but check anyways 
        var visibleGifts = gifting.GetMoleGifts().Except(game.Player.MoleGiftsOpened).ToList();
        // Except and ToList always return a list, so this branch always runs.
        if (visibleGifts != null)
        {
            for (int i = 0; i < visibleGifts.Count; i++)
            {
                CreateMoleGiftMenuItem(visibleGifts[i]);
            }
        }

        List<object> fbGifts = facebook.GetGifts();
        // A null result from the gift fetch leaves only developer gifts in the list.
        if (fbGifts != null)
        {
            foreach (Dictionary<string, object> gift in fbGifts)
            {
                // name and id are optional with new design
                string id = string.Empty;
                string name = string.Empty;
                string giftID = string.Empty;

                object sendingFriend;
                // The "from" entry is optional; without it id and name stay empty, and all such
                // gifts merge into one item because their empty ids match.
                if (gift.TryGetValue("from", out sendingFriend))
                {
                    // When "from" is present, its "name" and "id" keys are required; a missing one
                    // throws.
                    name = (string)((Dictionary<string, object>)sendingFriend)["name"];
                    id = (string)((Dictionary<string, object>)sendingFriend)["id"];
                }

                // gift id mandatory
                giftID = (string)gift["id"];

                CreateGiftMenuItem(id, name, giftID);
            }
        }
    }

    private void ClearCurrentGiftList()
    {
        // Entries may be null when their object was already destroyed elsewhere; those are skipped
        // but still removed by the Clear below.
        for (int i = 0; i < gifting.ReceiveItems.Count; i++)
		{
			if (gifting.ReceiveItems[i] != null)
			{
				gifting.ReceiveItems[i].gameObject.DestroyAndNotify();
			}
        }
        gifting.ReceiveItems.Clear();
    }

    private void CreateGiftMenuItem(string id, string name, string giftID)
    {
        // find if player had already sent us a gift
        foreach (GiftMenuItem gm in gifting.ReceiveItems)
        {
            // Gifts from one sender are grouped: a second gift from the same id adds its gift id
            // to the existing item instead of creating a row, so opening that item covers all of
            // them.
            if (gm.Gift.FromID == id)
            {
                Debuggable.debug(this, "found a gift from same player, adding to the list");
                // add additional giftID to this list item's gift
                gm.Gift.GiftIDs.Add(giftID);
                return;
            }
        }

        // create menu item if first gift received from player
        GameObject mi = instantiator.Instantiate(ReceiveGiftListItem);
        mi.transform.SetParent(ReceiveGiftTransform, false);
        GiftMenuItem gmi = mi.GetComponent<GiftMenuItem>();
        // Every friend gift gets a randomized reward; the sender does not choose it.
        Gift g = new Gift(gifting.RandomizeGift(0), id, name, giftID, GiftSenderType.FBFriend);
        // slerp manager type by reward
        gmi.Setup(g, GetSlerpManager(g.data.reward.RewardType));
        gifting.ReceiveItems.Add(gmi);
    }

    private void CreateMoleGiftMenuItem(string giftID)
    {
        // create menu item for a developer gift
        GameObject mi = instantiator.Instantiate(DeveloperGift);
        mi.transform.SetParent(ReceiveGiftTransform, false);
        GiftMenuItem gmi = mi.GetComponent<GiftMenuItem>();
        // Developer gifts use a fixed sender id and name and are never merged with each other.
        Gift g = new Gift(gifting.RandomizeGift(0), "mole", "Mole", giftID, GiftSenderType.Dev);
        // slerp manager type by reward
        gmi.Setup(g, GetSlerpManager(g.data.reward.RewardType));
        gifting.ReceiveItems.Add(gmi);
    }

    private SlerpManager GetSlerpManager(IAPRewardType irt)
    {
        switch (irt)
        {
            case IAPRewardType.addToGems:
                return GemSlerp;
            case IAPRewardType.addToShoeboxes:
                return ShoeboxSlerp;
            case IAPRewardType.multiplySeeds:
                return SeedSlerp;
            case IAPRewardType.multiplyCoins:
                return CoinSlerp;
            default:
                // Reward types without an effect return null, and the item is set up with no
                // effect.
                return null;
        }
    }

    #endregion

    #region Send Gifts

    private void RefreshSendList()
    {
        Debuggable.debug(this, "RefreshSendList");

        // clean current list first
        ClearCurrentSendList();

        foreach (var ff in game.Player.FriendFarmers)
        {
            FriendFarmer farmer = ff.Value;
            CreateFriendSendListItem(farmer);
        }
    }

    private void AddNewFriendFarmersAsSendItems()
    {
        // get friends that have no send item yet (newly added this session)
        var awaitingGiftList = gifting.SendItems.Select(itm => itm.GiftItm.ToID).ToList();
        var notAwaitingGiftList =
            game.Player.FriendFarmers.Keys.ToList().Except(awaitingGiftList).ToList();

        for (int i = 0; i < notAwaitingGiftList.Count; i++)
        {
            FriendFarmer ff;
            // TryGetValue guards against a friend removed between building the key list and this
            // lookup.
            if (game.Player.FriendFarmers.TryGetValue(notAwaitingGiftList[i], out ff))
            {
                CreateFriendSendListItem(ff);
            }
        }
    }

    private void CreateFriendSendListItem(FriendFarmer ff)
    {
        // Ticks are 100 ns; for example 864,000,000,000 ticks give a 24-hour span.
        TimeSpan span = new TimeSpan(timeService.NowTicks() - ff.GiftTimeStamp);
        Debuggable.debug(this, "Friend " + ff.Name + ": Time since last gift sent " + span.ToString());

		// A friend is listed only once the cooldown in seconds has passed since the last gift;
		// debug builds skip the cooldown.
		if (span.TotalSeconds >= game.settings.GiftSendCooldown
			|| game.settings.DebugBuild)
		{
			CreateSendMenuItem(ff.Id, ff.Name);
		}
    }

    private void ClearCurrentSendList()
    {
        for (int i = 0; i < gifting.SendItems.Count; i++)
		{
			if (gifting.SendItems[i] != null)
			{
				gifting.SendItems[i].gameObject.DestroyAndNotify();
			}
        }
        gifting.SendItems.Clear();
    }

    private void CreateSendMenuItem(string id, string name)
    {
        // prevent creating the same item twice
        foreach (SendGiftMenuItem gm in gifting.SendItems)
        {
            // Sending is keyed by friend id, so one friend never gets two rows.
            if (gm.GiftItm.ToID == id)
                return;
        }

        GameObject mi = instantiator.Instantiate(SendGiftListItem);
        mi.transform.SetParent(SendGiftTransform, false);
        SendGiftMenuItem gmi = mi.GetComponent<SendGiftMenuItem>();
        Gift g = new Gift(id, name);
        gmi.Setup(g);
        gifting.SendItems.Add(gmi);
    }

    #endregion

    #region Helper (Editor)

    private void ToggleBlockingState(bool interactable)
    {
        foreach (GiftMenuItem gm in gifting.ReceiveItems)
        {
            // The value passed in means "interactable", so false locks every item.
            gm.gameObject.GetComponent<Button>().interactable = interactable;
        }

        foreach (SendGiftMenuItem sgm in gifting.SendItems)
        {
            sgm.gameObject.GetComponent<Button>().interactable = interactable;
        }

        InboxToggle.interactable = interactable;
        SendboxToggle.interactable = interactable;

        BackButtonSpecial.interactable = interactable;
    }

    #endregion

    #region Helper (Game)

    private void ShowDailySendTab()
    {
		// The timestamp is stored before opening so the daily popup does not fire again right
		// away.
		game.Player.GiftsPopUpTimeStamp = timeService.NowTicks();

        game.UI.OpenMoleSendTab();
    }

    #endregion
}
