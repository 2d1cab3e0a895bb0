/*
 * Connects the game to the Facebook Unity SDK and shares the results through ReactiveProperty
 * flags and static caches. Zenject calls Initialize, which starts the SDK; a session restored at
 * start or made by a new login goes through OnLoggedIn. The first OnLoggedIn call after a reset
 * fetches the /me profile and friends. APICallback caches them, queues playing friends who are not
 * yet friend farmers, and loads the profile picture, which then starts GetAllRequests to collect
 * pending "surprisegift" requests. Gifts are sent in sequential batches and consumed one at a
 * time. Every Rx subscription is tied to the injected root object.
 */
using ArabicSupport;
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Random = UnityEngine.Random;


public class FacebookService : Zenject.IInitializable
{

    [Zenject.Inject]
    SaveLoad saveLoad;
    [Zenject.Inject]
    public GameService game;
    
    
    [Zenject.Inject]
    LocalizationService localization;
    /// <summary>
    /// Every AddTo(root) below ties a subscription, retry timer or download to this object, so they
    /// are disposed when it is destroyed.
    /// </summary>
    [Zenject.Inject(Id = "Root")]
    GameObject root;

    /// <summary>
    /// Copied from game.UI in Initialize, so any method that shows a banner needs Initialize to
    /// have run first.
    /// </summary>
    UIManager UIm;
    DebugMenuManager m_debugMenu;

    [HideInInspector]
    public Sprite ProfilePic = new Sprite();
    /// <summary>
    /// Set from FB.IsLoggedIn when init completes, in the login callback, and to false on logout;
    /// LoginToFacebook does nothing while it is true.
    /// </summary>
    public ReactiveProperty<bool> IsLoggedToFacebook = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> PlayerDataFetched = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> GiftsFetched = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> GiftsConsumed = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> GiftsSent = new ReactiveProperty<bool>();
    public ReactiveProperty<String> GiftsSentIDs = new ReactiveProperty<String>();
    /// <summary>
    /// Forced notify lets subscribers hear each init completion, even when the value is already
    /// true.
    /// </summary>
    public ReactiveProperty<bool> LoginStatusResolved = new ReactiveProperty<bool>();
    public ReactiveProperty<string> LoginLocation = new ReactiveProperty<string>("none");

    /// <summary>
    /// FBAppInviteAttempt names the last flow started ("FB_AppInvite" or "FB_Request"),
    /// FBAppInviteCallack receives every non-null invite outcome, and FBAppInviteSuccess only
    /// successful ones.
    /// </summary>
    public ReactiveProperty<string> FBAppInviteAttempt = new ReactiveProperty<string>("none");
    public ReactiveProperty<string> FBAppInviteCallack = new ReactiveProperty<string>("none");
    public ReactiveProperty<string> FBAppInviteSuccess = new ReactiveProperty<string>("none");
    private string LastResponse = "";

    /// <summary>
    /// Static, so it is shared by all instances; OnLogOut resets it so the next login runs the
    /// first-login work again.
    /// </summary>
    private static bool OnLoggedInCalled = false;

    /// <summary>
    /// Graph query for the player's id, first name and a 120x120 picture, plus up to 100 friends
    /// with their own id, name and 128x128 picture; APICallback parses the result through
    /// GraphUtil.
    /// </summary>
    private string meQueryString = "/me?fields=id,first_name,picture.width(120).height(120),friends.limit(100).fields(first_name,id,picture.width(128).height(128))";
    /// <summary>
    /// While empty, the friend selector gets null excludeIds; a comma-separated value would be
    /// split into ids to exclude.
    /// </summary>
    private string FriendSelectorExcludeIds = "";

    static List<object> friends;
    /// <summary>
    /// Created only in APICallback when playing friends are not yet friend farmers; until then it
    /// stays null.
    /// </summary>
    public ReactiveCollection<string> NewFriends;
    /// <summary>
    /// Carries the id of a friend whose loading ended, successfully or through a Graph error;
    /// forced notify makes a repeated id fire again.
    /// </summary>
    public ReactiveProperty<string> OneNewFriendDataFetched = new ReactiveProperty<string>(string.Empty);
    public static bool friendImagesUnsynced = false;
    public static List<object> gifts;
    static Dictionary<string, string> profile;
    protected string lastResponse = string.Empty;
    protected Texture2D lastResponseTexture;

    /// <summary>
    /// Guards against overlapping /me requests; APICallback clears it on both error and success.
    /// </summary>
    bool m_requestingPlayerData;

    public void Initialize()
    {
        UIm = game.UI;
        // Needs an object named "menus" with a child "debugMenu" that carries a DebugMenuManager;
        // otherwise this line throws.
        m_debugMenu = GameObject.Find("menus").transform.Find("debugMenu").GetComponent<DebugMenuManager>();
      
        
        disableAndroidDebug();

        if (!FB.IsInitialized)
        {
            // Both branches reach OnInitComplete, so login state is resolved the same way whether
            // or not the SDK was already initialized.
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            OnInitComplete();
        }
    }

    void disableAndroidDebug () {

        AndroidJNIHelper.debug = false;
    }

    private void OnInitComplete()
    {
        disableAndroidDebug();
       
        FB.Mobile.ShareDialogMode = ShareDialogMode.NATIVE;

        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

        // A session restored by the SDK goes straight into OnLoggedIn; otherwise OnLogOut clears
        // any cached state.
        if (FB.IsLoggedIn)
        {
            IsLoggedToFacebook.Value = true;
            OnLoggedIn();
        }
        else
        {
            IsLoggedToFacebook.Value = false;
            OnLogOut();
        }

        LoginStatusResolved.SetValueAndForceNotify(true);
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void
    LoginToFacebook(string LogLocation)
    {
        LoginLocation.Value = LogLocation;
        // Without a network only a failure banner is shown; when already logged in nothing
        // happens, but LoginLocation is still updated.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIm.MakeNotificationBannerObject(localization.Text("CODE.Facebook.LoginFailed.Text"));
        }
        else if (!IsLoggedToFacebook.Value)
        {
            // LoginCallback checks FB.IsLoggedIn rather than the result, so a cancelled or failed
            // login simply leaves the player logged out.
            FB.LogInWithReadPermissions(
             new List<string>() { "public_profile", "email", "user_friends" },
             LoginCallback);
        }
    }

    public void OnLogOut()
    {
        // The banner and SDK logout happen only when a session exists; the reset below always
        // runs, so OnInitComplete also uses this method to set the logged-out state.
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            UIm.MakeNotificationBannerObject(localization.Text("CODE.Facebook.LoggedOut.Text"));
        }

        PlayerDataFetched.Value = false;
        GiftsFetched.Value = false;

        OnLoggedInCalled = false;
        // Clearing profile lets RequestPlayersFBData fetch again on the next login, because it
        // skips while profile is cached.
        profile = null;
        friends = null;
        gifts = null;

        IsLoggedToFacebook.Value = false;

    }

    private void LoginCallback(IResult result)
    {
        if (FB.IsLoggedIn)
        {
            IsLoggedToFacebook.Value = true;

            OnLoggedIn();
        }
        else
        {
            IsLoggedToFacebook.Value = false;
        }
    }

    private void OnLoggedIn()
    {
        if (!OnLoggedInCalled)
        {
            // A stored id that differs from the token's user means a different account; that
            // account's friend farmers are removed from every plot and from the player, pay day is
            // cancelled (timer -1, button hidden), and the new id is stored.
            if (game.Player.FBId.Value != AccessToken.CurrentAccessToken.UserId)
            {
                if (game.Player.FriendFarmers.Count > 0)
                {
                    foreach (KeyValuePair<string, GameObject> entry in game.Plots)
                    {
                        PlotManager pm = entry.Value.GetComponent<PlotManager>();
                        pm.State.FriendFarmers.Clear();
                    }

                    game.Player.FriendFarmers.Clear();

                    game.Player.PayDayTimer.Value = -1;
                    game.UI.PayDayButton.SetActive(false);
                }

                game.Player.FBId.Value = AccessToken.CurrentAccessToken.UserId;
            }

            if (game.InternetConnectionAvailable.Value)
            {
                RequestPlayersFBData();
            }
            else
            {
                // Offline, the fetch waits for the first true connection value; Take(1) ends the
                // subscription after one run.
                game.InternetConnectionAvailable.Where(available => available).Take(1).Subscribe(_ =>
                {
                    RequestPlayersFBData();
                }).AddTo(root);
            }

            // Later logins take the branch below, which only refreshes gifts and does nothing
            // until profile has loaded.
            OnLoggedInCalled = true;
        }
        else
        {
            //all we need is new gift data, which will be pulled in the callback
            if(profile != null)
            {
                Debuggable.debug(this,"JUST HARVESTED; REFRESHING GIFT DATA");
                GetAllRequests();
            }
        }

        
    }

    #region fb_me_graph_data
    private void RequestPlayersFBData()
    {
        // Allows one request in flight at a time and none while profile is cached.
        if (!m_requestingPlayerData && profile == null)
        {
            m_requestingPlayerData = true;

            FB.API(meQueryString, HttpMethod.GET, APICallback);
        }
    }

    public void SendAppInvite()
    {
        FBAppInviteAttempt.Value = "FB_AppInvite";
        // Player data is saved under "fb_app_invite" before the dialog opens; its result goes to
        // HandleResult.
        saveLoad.Save(game.Player, "fb_app_invite");
        FB.Mobile.AppInvite(
            new Uri("https://fb.me/APP_LINK_ID"),
            new Uri("http://www.games.example/app_invite_preview.png"),
            HandleResult);
    }
    protected void HandleResult(IResult result)
    {
        // A null result returns early, so FBAppInviteCallack keeps its previous value.
        if (result == null)
        {
            LastResponse = "Null Response";
            return;
        }

        // Checks run in order error, cancel, raw text, empty; an error wins even when RawResult is
        // also set.
        if (!String.IsNullOrEmpty(result.Error))
        {
            LastResponse = "Error Response:" + result.Error;
        }
        else if (result.Cancelled)
        {
            LastResponse = "Cancelled Response:" + result.RawResult;
        }
        else if (!String.IsNullOrEmpty(result.RawResult))
        {
            LastResponse = "Success Response:" + result.RawResult;
            FBAppInviteSuccess.Value = LastResponse;
        }
        else
        {
            LastResponse = "Empty Response\n";
        }
        FBAppInviteCallack.Value = LastResponse;
    }
    public List<object> GetFriendsPlayingGame()
    {
        // Returns the static cache, which is null before APICallback succeeds and after logout.
        return friends;
    }

    public List<object> GetGifts()
    {
        return gifts;
    }
    #endregion

    #region fb_app_request_invite_friend

    public void onAddFriendFarmerClicked(PlotManager pm)
    {
        // Needs a connection and a loaded profile; passing pm makes the selector's result go to
        // appRequestCallback for this plot.
        if (game.InternetConnectionAvailable.Value && profile != null)
        {
            saveLoad.Save(game.Player, "fb_add_friend");
            string message = localization.Text("CODE.Facebook.AddedFarmerForPlot.Text", localization.Text(pm.Data.NameKey()));

            string title = localization.Text("CODE.Facebook.SelectFarmersForPlot.Text", localization.Text(pm.Data.NameKey()));

            CallAppRequestAsFriendSelector(message, title, pm);
            FBAppInviteAttempt.Value = "FB_Request";

        }
        else
        {
            UIm.MakeNotificationBannerObject(localization.Text("Main.notification.friendFarmerAdded.Failed.Text"));
        }
    }

    void APICallback(IResult result)
    {
        if (result.Error != null)
        {
            // On a Graph error the flag is cleared and the fetch is retried every 30 seconds until
            // it succeeds.
            m_requestingPlayerData = false;

            Observable.Timer(TimeSpan.FromSeconds(30)).Take(1).Subscribe(_ =>
            {
                RequestPlayersFBData();
            }).AddTo(root);

            return;
        }

        profile = GraphUtil.DeserializeJSONProfile(result.RawResult);
        friends = GraphUtil.DeserializeJSONFriends(result.RawResult);

        //collect friends that are playing but that haven't been added as friend farmers yet
        List<string> deserializedfriends = new List<string>();
        for (int i = 0; i < friends.Count; i++)
        {
            Dictionary<string, object> friendData = (Dictionary<string, object>)friends[i];

            if (friendData.ContainsKey("id"))
            {
                string userid = (string)friendData["id"];

                // Known friends are marked as playing; unknown ids are collected to be loaded as
                // new friend farmers.
                if (game.Player.FriendFarmers.ContainsKey(userid))
                {
                    FriendFarmer friend = game.Player.FriendFarmers[userid];
                    friend.Playing = true;
                }
                else
                {

                    Debuggable.debug(this, "found a friend that is playing the game but does not exist as a friend farmer.");
                    deserializedfriends.Add(userid); // add to list of playing friends not yet added as friend farmers

                }
            }

        }
        //save playing friends that need to get added to the game
        if (deserializedfriends.Count > 0)
        {
            // ObserveCountChanged(true) emits the current count at once, so the first id loads
            // immediately; each finished load removes its id, the count change loads the next.
            // Example: ["a","b"] loads a; a finishes, count 1, b loads with refreshGiftingUI true;
            // b finishes, count 0 is filtered out.
            NewFriends = new ReactiveCollection<string>(deserializedfriends);

            NewFriends
                .ObserveCountChanged(true)
                .Where(count => count > 0)
                .Select (_ => NewFriends.Where (id => !string.IsNullOrEmpty (id)).FirstOrDefault())
                .Where (id => !string.IsNullOrEmpty (id))
                .Subscribe(id =>
            {
                    LoadFriendFarmerAPI (id, null, NewFriends.Count == 1);
            }).AddTo(root);

            // Only ids still queued are removed, so notifications from friends added through plot
            // requests leave the queue alone.
            OneNewFriendDataFetched
                .Where(id => NewFriends.Contains(id))
                .Subscribe(id =>
            {
                NewFriends.Remove (id);
            }).AddTo(root);
        }


        m_requestingPlayerData = false;


        string imgurl = GraphUtil.DeserializePictureURL(result.ResultDictionary);
        // The picture load leads to ProfilePictureCallback, which starts the gift fetch.
        LoadPictureAPI(imgurl);
    }

    public void CallAppRequestAsFriendSelector(string message, string title, PlotManager pm)
    {
        var mexcludeIds = string.IsNullOrEmpty(FriendSelectorExcludeIds) ? null : FriendSelectorExcludeIds.Split(',');

        Nullable<int> mmaxRecipients = null;

        FB.AppRequest(
            message: message,
            filters: null,
            excludeIds: mexcludeIds,
            maxRecipients: mmaxRecipients,
            data: null,
            title: title,
            callback: (IAppRequestResult result) => {
                
                // A plot means friend farmers are being added; a null pm routes to
                // giftRequestCallback, which only logs.
                if (pm != null)
                {
                    appRequestCallback(result, pm);
                }
                else
                {
                    giftRequestCallback(result);
                }
            }
           );
    }
    protected void Callback(IResult result)
    {
        Debuggable.debug(this, "APPREQUEST CALLBACK " + result.RawResult.ToString());
        // Marks gifts and player data as fetched whatever the outcome, then stores a description
        // in lastResponse: error first, then raw text, then a texture found in the result
        // dictionary.
        GiftsFetched.Value = true;
        PlayerDataFetched.Value = true;
        this.lastResponseTexture = null;

        if (!String.IsNullOrEmpty(result.Error))
        {
            lastResponse = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(result.RawResult))
        {
            lastResponse = "Success Response:\n" + result.RawResult;

            Debuggable.debug(this, this.lastResponse);
        }
        else if (result.ResultDictionary.ContainsKey("Texture"))
        {
            this.lastResponseTexture = result.ResultDictionary["Texture"] as Texture2D;
            this.lastResponse = "Success Response: texture\n";
        }
        else
        {
            this.lastResponse = "Empty Response\n";
        }


    }

    private void appRequestCallback(IResult result, PlotManager pm)
    {
        if (result != null)
        {
            // A cancelled dialog, or a result without a "request" key, adds nothing.
            if (result.ResultDictionary.ContainsKey("cancelled"))
            {
                return;
            }
            if (result.ResultDictionary.ContainsKey("request"))
            {
                int friendsAdded = 0;
                int farmersAdded = 0;
                //id's of friends that will be added as friendfarmers saved in "to"
                var friendsToSave = GetFriendIDs(result);

                // friendsAdded is the loop index; only the last recipient passes refreshGiftingUI
                // true. Example: "to" = "a,b" with a known and b new: a goes onto this plot if it
                // has room, b is loaded with the flag true.
                for (; friendsToSave.Count > friendsAdded; friendsAdded++)
                {
                    var friend = friendsToSave[friendsAdded];

                    // New ids are placed later by game.AddFriendFarmer after their Graph data and
                    // picture arrive; known ids are added directly if the plot is below
                    // MaxFriendFarmersPerPlot and lacks them.
                    if (!game.Player.FriendFarmers.ContainsKey(friend))
                    {
                        LoadFriendFarmerAPI(friend, pm, friendsAdded == friendsToSave.Count - 1);
                        farmersAdded++;
                    }
                    //if the id has already been serialized it is 
                    //somewhere in the gamedata already. Let's check if it's been added to this plot,
                    // if not we'll add it, if so we'll ignore it
                    else if (pm != null && pm.State.FriendFarmers.Count < game.settings.MaxFriendFarmersPerPlot && !pm.State.FriendFarmers.Contains(friend))
                    {
                        game.CheckForPayDayStart();
                        pm.State.FriendFarmers.Add(friend);
                        farmersAdded++;
                    }


                }

                // Only the ids put on the plot are counted.
                if (farmersAdded > 0)
                {
                    string whoText = localization.Text("Main.notification.friendFarmerAdded.Text",
                        farmersAdded, localization.Text(pm.Data.NameKey()));
                    game.UI.MakeNotificationBannerObject(whoText);
                }
            }
        }
    }

    private List<string> GetFriendIDs(IResult result)
    {
        List<string> ls = new List<string>();
        if (result.ResultDictionary.ContainsKey("to"))
        {
            
            // The "to" value is read as text and split on commas; without the key the list is
            // empty and the loop does not run.
            ls = result.ResultDictionary["to"].ToString().Split(',').ToList();
        }
        return ls;
    }

    private void LoadFriendFarmerAPI(string id, PlotManager pm, bool refreshGiftingUI = false)
    {
        string url = "/" + id + "?fields=id,first_name,picture.width(120).height(120)";

        FB.API(url, HttpMethod.GET, (IGraphResult result) =>
        {
            if (result.Error != null)
            {
                // Lets a pending new friend leave NewFriends, so the next one loads.
                OneNewFriendDataFetched.SetValueAndForceNotify(id);
                return;
            }

            // Starts with an empty name and Playing false; first_name fills the name when present,
            // and FriendPictureCallback sets Playing.
            FriendFarmer farmer = new FriendFarmer(id, string.Empty, false);

            object who = 0;

            if (result.ResultDictionary.TryGetValue("first_name", out who))
            {
                farmer.Name = (string)who;
            }

            string imgurl = GraphUtil.DeserializePictureURL(result.ResultDictionary);
            LoadFriendFarmerPictureAPI(imgurl, farmer, pm, refreshGiftingUI);
        });
    }

    private void LoadFriendFarmerPictureAPI(string url, FriendFarmer f, PlotManager pm, bool refreshGiftingUI)
    {
        ObservableWWW.GetWWW(url)
        .Subscribe(x =>
        {
            FriendPictureCallback(url, f, x.texture, pm, refreshGiftingUI);
        },
        ex =>
        {
            // A failed download passes a null texture, which FriendPictureCallback answers with a
            // retry.
            FriendPictureCallback(url, f, null, pm, refreshGiftingUI);
        }).AddTo(root);
    }

    private void FriendPictureCallback(string url, FriendFarmer f, Texture texture, PlotManager pm, bool refreshGiftingUI = false)
    {
        // A failed download is retried in 30 seconds.
        if (texture == null)
        {
            Observable.Timer(TimeSpan.FromSeconds(30)).Subscribe(_ =>
            {
                // No notify happens until a download succeeds, so the NewFriends queue waits on
                // this friend.
                LoadFriendFarmerPictureAPI(url, f, pm, refreshGiftingUI);
            }).AddTo(root);
            return;
        }

        f.ProfilePicture = texture as Texture2D;

        // Reads the static friends list, so APICallback must have filled it; Playing is set when
        // the id appears there.
        foreach (object entry in friends)
        {
            Dictionary<string, object> friendData = (Dictionary<string, object>)entry;
            if (friendData.ContainsKey("id") && (string)friendData["id"] == f.Id)
            {
                f.Playing = true;
            }
        }

        // pm is null for friends loaded from the NewFriends queue; the notify afterwards removes
        // the id from that queue.
        game.AddFriendFarmer(f, pm, refreshGiftingUI);
        OneNewFriendDataFetched.SetValueAndForceNotify(f.Id);
    }

    public void LoadFriendPictureFromFBIDToFileAPI(string id, Action callback)
    {
        string url = "/" + id + "?fields=id,first_name,picture.width(120).height(120)";

        FB.API(url, HttpMethod.GET, (IGraphResult result) =>
        {
            if (result.Error != null)
            {
                // On a Graph error the callback runs at once with no file saved, so a caller
                // waiting on it can go on.
                callback.Invoke();
                return;
            }


            string imgurl = GraphUtil.DeserializePictureURL(result.ResultDictionary);

            LoadFriendPictureFromFBIDTOFile(id, imgurl, callback);
        });
    }

    private void LoadFriendPictureFromFBIDTOFile(string id, string imgurl, Action callback)
    {
        ObservableWWW.GetWWW(imgurl)
       .Subscribe(x =>
       {
           // The texture is saved under the friend's id; the callback runs only after a download
           // succeeds, and failures keep retrying every 30 seconds.
           game.SaveFriendPictureToFile(x.texture, id);
           
           callback.Invoke();
       },
       ex =>
       {
           // A failed download is retried in 30 seconds.
           Observable.Timer(TimeSpan.FromSeconds(30)).Subscribe(_ =>
           {
               LoadFriendPictureFromFBIDTOFile(id, imgurl, callback);
           }).AddTo(root);
       }).AddTo(root);
    }

    private void ProfilePictureCallback(string url, Texture texture)
    {
        if (texture == null)
        {
            Observable.Timer(TimeSpan.FromSeconds(30)).Subscribe(_ =>
            {
                LoadPictureAPI(url);
            }).AddTo(root);
            return;
        }

        // The sprite covers the whole texture with its pivot at the centre and is also shown in
        // the debug menu.
        ProfilePic = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        UIm.MakeNotificationBannerObject(localization.Text("CODE.Facebook.LoggedIn.Text", ProfilePic));
        m_debugMenu.ProfilePic.sprite = ProfilePic;
        // Gifts are fetched only once the profile picture has arrived.
        GetAllRequests();
    }

    private void LoadPictureAPI(string url)
    {
        ObservableWWW.GetWWW(url)
        .Subscribe(x =>
        {
            ProfilePictureCallback(url, x.texture);
        },
        ex =>
        {
            ProfilePictureCallback(url, null);

        }).AddTo(root);
    }
    #endregion

    private void giftRequestCallback(IResult result)
    {
        Debuggable.debug(this, "Gifting App Request callback  " + result.RawResult.ToString());
    }

    private void GiftWithDirectRequestAPI(string to, string giftID,
                                                 string message = "Surprise Gift",
                                                 string title = "Surprise Gift!", FacebookDelegate<IAppRequestResult> callback = null)
    {

        Debuggable.debug(this, "GiftWithDirectRequest " + to);

        // An empty recipient string returns before any request, and the callback is not invoked.
        if (to == string.Empty)
        {
            return;
        }

        FB.AppRequest(
            message: message,
            actionType: Facebook.Unity.OGActionType.SEND,
            objectId: giftID,
            to: to.Split(','),
            data: "surprisegift",
            title: title
              ,
            callback: (IAppRequestResult result) =>
            {
                if (callback != null)
                    callback(result);
            }
        );
    }

    private bool GiftRequestCallback(IAppRequestResult result)
    {
        // False for a null, failed or cancelled result, or an empty raw result; true only when raw
        // text came back.
        if (result == null || ((result != null && !string.IsNullOrEmpty(result.Error)) || (result != null && result.Cancelled)))
        {
            return false;
        }

        if (!String.IsNullOrEmpty(result.RawResult))
        {
            Debuggable.debug(this, "GiftWithDirectRequest CALLBACK " + result.RawResult.ToString());
            return true;
        }
        return false;
    }

    public void GiftWithDirectRequest(string to,
                                                string message = "Surprise Gift",
                                                string title = "Surprise Gift!")
    {
        var giftObjectID = "GIFT_OBJECT_ID";

        // Recipients are grouped by index / 49 into batches of at most 49. Example: 100 ids give
        // groups 0, 1 and 2 of sizes 49, 49 and 2.
        var chunks = to
            .Split(",".ToCharArray())
            .Select((value, index) => new { Value = value, Index = index })
            .GroupBy(i => i.Index / 49)
            .Select(i => string.Join(",", i.Select(p => p.Value).ToArray()));

        var counter = chunks.ToList().Count;
        var success = false;
        var successIDs = string.Empty;
        var rs = chunks.ToObservable();
        var queries = new Subject<bool>();
        // Zip pairs each batch with one signal from queries; StartWith(true) releases the first,
        // and each callback's OnNext releases the next, so requests run one after another.
        rs.Zip(queries.StartWith(true),(ids, state) =>
        {
            return ids;
        }).Subscribe(ids =>
        {
            GiftWithDirectRequestAPI(ids, giftObjectID, message, title, (IAppRequestResult res) =>
            {


                bool giftRequestSuccesful = GiftRequestCallback(res);

                // After the last batch, GiftsSentIDs gets the successful batches, each followed by
                // a comma, and GiftsSent is true if any batch succeeded.
                success = success || giftRequestSuccesful;

                if (giftRequestSuccesful)
                {
                    successIDs += ids + ",";
                }

                counter--;
                queries.OnNext(true); //next set for next query is ready

                if (counter == 0)
                {
                    GiftsSentIDs.SetValueAndForceNotify(successIDs);
                    GiftsSent.SetValueAndForceNotify(success);
                }
            });
           


        }).AddTo(root);


    }

    public void GetAllRequests()
    {
        Debuggable.debug(this, "GetAllGifts for " + AccessToken.CurrentAccessToken.UserId);

        // GiftsFetched goes false until the callback sets it again, and the static gifts list is
        // replaced by an empty one that the callback fills.
        GiftsFetched.Value = false;

        // clear any previous request
        if (gifts != null)
        {
            gifts.Clear();
        }

        gifts = new List<object>();

        var url =
                    "/me/apprequests" +
                    "?access_token=" + AccessToken.CurrentAccessToken.TokenString;


        FB.API(url, HttpMethod.GET, GetAllRequestsCallback);

    }

    private void GetAllRequestsCallback(IResult result)
    {
        if (!String.IsNullOrEmpty(result.RawResult))
        {
            var json = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            List<object> data;

            // Each entry in "data" is cast to a dictionary; only requests whose own "data" is
            // "surprisegift" are kept.
            if (Facebook.Unity.Utilities.TryGetValue(json, "data", out data))
            {
                foreach (Dictionary<string, object> obj in data)
                {
                    object gift;
                    if (obj.TryGetValue("data", out gift))
                    {
                        if ((string)gift == "surprisegift")
                        {
                            gifts.Add(obj);
                        }
                    }

                }
            }
        }
        //if there's no gifts let's wait for one frame before sending the result as we can be too quick in responding and there's no visible parent gameobject yet
        Observable.NextFrame().Subscribe(_=>{
            GiftsFetched.Value = true;
            PlayerDataFetched.Value = true;
        }).AddTo(root);

    }



    public void ConsumeGifts(List<string> requestObjectIDs)
    {

        // Starts at index 0, so the list must hold at least one id.
        ConsumeGift(requestObjectIDs, 0);
    }


    private void ConsumeGift(List<string> requestObjectIDs, int index)
    {

        var url =
                    "/" + requestObjectIDs[index] +
                    "?access_token=" + AccessToken.CurrentAccessToken.TokenString;
        Debuggable.debug(this, "ConsumeGift " + requestObjectIDs[index]);

        FB.API(url, HttpMethod.DELETE,
                        (IGraphResult result) =>
                        {
                            if (result == null || ((result != null && !string.IsNullOrEmpty(result.Error))))
                            {
                                // The first failure reports false and ends the chain; remaining
                                // ids are not tried.
                                GiftsConsumed.SetValueAndForceNotify(false);
                            }
                            else if (!String.IsNullOrEmpty(result.RawResult) && (bool) result.ResultDictionary["success"])
                            {
                                Debuggable.debug(this, "CONSUMEGIFT CALLBACK " + result.RawResult.ToString());
                                index++;

                                // Each success moves to the next id; GiftsConsumed is forced true
                                // only after the last delete succeeds.
                                if (index < requestObjectIDs.Count)
                                {
                                    ConsumeGift(requestObjectIDs, index);
                                }
                                else GiftsConsumed.SetValueAndForceNotify(true);
                            }
                            else GiftsConsumed.SetValueAndForceNotify(false);

                        }
                    );


    }
    //queue and temporarily block game progression while downloading friend images if any are missing
    public void SyncFriendImages(PlayerData player)
    {
        friendImagesUnsynced = false;
        
        var queries = new Subject<bool>();

        // The same Zip gate as gift sending handles friend farmers one at a time, in the order of
        // FriendFarmers.Values.
        player.FriendFarmers.Values.ToObservable().Zip(queries.StartWith(true),(friend, nothing)=>
        {
            return friend;
        }).Subscribe(friend =>
        {
            // Pictures are stored as "<id>.png"; an existing file skips the download.
            if (!saveLoad.FileExists(friend.Id + ".png"))
            {
                // A Graph lookup error also runs the callback, so the queue goes on.
                LoadFriendPictureFromFBIDToFileAPI (friend.Id,()=>{
                    queries.OnNext(true);
                });
               
            }
            else
            {
                // The value sent is ignored by the Zip selector; only the arrival of a signal
                // moves the queue on.
                queries.OnNext(false); //proceed to next
            }
        }).AddTo(root);

    }
}
