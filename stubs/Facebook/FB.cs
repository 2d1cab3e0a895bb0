// Sign-in service stand-in of the Facebook SDK: Init completes at once; login succeeds as the local stand-in user and is kept in the data folder until LogOut; Graph calls and dialogs answer from StandInGraph, one frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// The SDK's HttpMethod also has POST, which this stub lacks.
    /// </summary>
    public enum HttpMethod { GET, DELETE }
    public enum OGActionType { SEND }
    public enum ShareDialogMode { DEFAULT, NATIVE }

    public static class FB
    {
        public static bool IsInitialized { get; internal set; }
        /// <summary>
        /// A token here never expires, so IsLoggedIn stays true until LogOut, while the SDK's
        /// AccessToken carries an ExpirationTime.
        /// </summary>
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        static string LoginFile { get { return Path.Combine(Application.persistentDataPath, "facebook-login"); } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            if (File.Exists(LoginFile)) AccessToken.CurrentAccessToken = new AccessToken(StandInGraph.UserId, StandInGraph.Token);
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // The permissions are ignored and login always succeeds at once, whereas the SDK asks
            // the player, who may cancel or refuse.
            AccessToken.CurrentAccessToken = new AccessToken(StandInGraph.UserId, StandInGraph.Token);
            File.WriteAllText(LoginFile, StandInGraph.UserId);
            Answer(callback, Json("user_id", StandInGraph.UserId, "access_token", StandInGraph.Token), null);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            File.Delete(LoginFile);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            string error;
            string raw = StandInGraph.Call(query, method, out error);
            Answer(callback, raw, error);
        }

        // Friend selector (no recipients given): the stand-in player picks every friend offered.
        public static void AppRequest(string message, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            // filters and title are ignored and no dialog is shown.
            IEnumerable<string> chosen = StandInGraph.FriendIds.Except(excludeIds ?? new string[0]);
            if (maxRecipients.HasValue) chosen = chosen.Take(maxRecipients.Value);
            SendRequest(chosen.ToList(), message, data, callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
            string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            // actionType, objectId and title are ignored, and the request goes straight to the
            // given recipients without a dialog.
            SendRequest(to.ToList(), message, data, callback);
        }

        static void SendRequest(List<string> to, string message, string data, FacebookDelegate<IAppRequestResult> callback)
        {
            if (to.Count == 0)
            {
                Answer(callback, Json("cancelled", true), null);
                return;
            }
            string request = StandInGraph.AddRequests(to, message, data);
            Answer(callback, Json("request", request, "to", string.Join(",", to)), null);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            // The event is only written to the log, without its parameters, and nothing is sent
            // anywhere.
            Debug.Log("FB app event " + logEvent + " " + valueToSum);
        }

        // The stand-in app was not opened from a link.
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, Json("url", string.Empty), null);
        }

        public static class Mobile
        {
            /// <summary>
            /// The mode is only stored here and no dialog reads it.
            /// </summary>
            public static ShareDialogMode ShareDialogMode { get; set; }

            // The stand-in invite dialog completes.
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Answer(callback, Json("didComplete", true), null);
            }
        }

        static string Json(params object[] pairs)
        {
            var dict = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2) dict[(string)pairs[i]] = pairs[i + 1];
            return Facebook.MiniJSON.Json.Serialize(dict);
        }

        static void Answer<T>(FacebookDelegate<T> callback, string raw, string error) where T : IResult
        {
            var result = new StandInResult(raw, error);
            Later(() => { if (callback != null) callback((T)(IResult)result); });
        }

        // Answers still pending when the device starts afresh (StandInGraph.Reset) never arrive.
        internal static int Generation;

        // Like the SDK, answers arrive later on the main thread: here at the start of the next frame.
        static void Later(Action action)
        {
            Action handler = null;
            int generation = Generation;
            handler = () =>
            {
                Engine.FrameStarted -= handler;
                if (generation == Generation) action();
            };
            Engine.FrameStarted += handler;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
