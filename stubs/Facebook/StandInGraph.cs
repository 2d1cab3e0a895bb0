// Sign-in service stand-in: the in-memory Graph of the local stand-in user (profile, friends, app requests), seeded from Facebook/graph-seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public static class StandInGraph
    {
        static Dictionary<string, object> user;
        static string token;
        static List<Dictionary<string, object>> friends;
        static List<Dictionary<string, object>> requests;
        static long nextRequest;

        // Reads the seed again, logs out and un-initializes: a device started afresh (a login kept in its data folder comes back at FB.Init).
        public static void Reset()
        {
            if (user != null)
            {
                FB.Generation++;
                FB.IsInitialized = false;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Facebook");
            var seed = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(folder, "graph-seed.json")));
            user = (Dictionary<string, object>)seed["user"];
            token = (string)seed["accessToken"];
            friends = ((List<object>)seed["friends"]).Cast<Dictionary<string, object>>().ToList();
            requests = ((List<object>)seed["apprequests"]).Cast<Dictionary<string, object>>().ToList();
            nextRequest = 600000000000001;
            AccessToken.CurrentAccessToken = null;
        }

        static void Ensure()
        {
            if (user == null) Reset();
        }

        internal static string UserId { get { Ensure(); return (string)user["id"]; } }
        internal static string Token { get { Ensure(); return token; } }
        internal static IEnumerable<string> FriendIds { get { Ensure(); return friends.Select(f => (string)f["id"]); } }

        static string PictureUrl
        {
            // A file URI of a local blank image takes the place of the picture URL that Graph
            // returns.
            get { return new Uri(Path.Combine(AppContext.BaseDirectory, "Facebook", "blank.png")).AbsoluteUri; }
        }

        // Records one request to each recipient; returns the request id.
        internal static string AddRequests(List<string> to, string message, string data)
        {
            string request = (nextRequest++).ToString();
            foreach (string id in to)
            {
                requests.Add(new Dictionary<string, object> {
                    { "id", request + "_" + id }, { "from", UserId }, { "to", id }, { "message", message },
                    { "data", data }, { "created_time", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000") } });
            }
            return request;
        }

        // Answers a Graph query: "/me" or "/<id>" (the stored fields, whatever ?fields= asks), "/me/apprequests", DELETE "/<request id>".
        internal static string Call(string query, HttpMethod method, out string error)
        {
            // The query is answered whether or not anyone is logged in, whereas Graph refuses /me
            // without an access token.
            Ensure();
            string path = query.Split('?')[0].Trim('/');
            if (path == "me" || path.StartsWith("me/")) path = UserId + path.Substring(2);

            object answer = null;
            if (method == HttpMethod.DELETE)
            {
                if (requests.RemoveAll(r => (string)r["id"] == path) > 0)
                    answer = new Dictionary<string, object> { { "success", true } };
            }
            else if (path == UserId + "/apprequests")
            {
                answer = new Dictionary<string, object> {
                    { "data", requests.Where(r => (string)r["to"] == UserId).Select(r => (object)Request(r)).ToList() } };
            }
            else
            {
                Dictionary<string, object> person = Person(path);
                if (person != null) answer = Node(person);
            }

            if (answer == null)
            {
                error = "Unsupported " + method + " request: " + path;
                return Json.Serialize(new Dictionary<string, object> {
                    { "error", new Dictionary<string, object> { { "message", error }, { "code", 100 } } } });
            }
            error = null;
            return Json.Serialize(answer);
        }

        static Dictionary<string, object> Person(string id)
        {
            return id == UserId ? user : friends.FirstOrDefault(f => (string)f["id"] == id);
        }

        static Dictionary<string, object> Named(string id)
        {
            Dictionary<string, object> person = Person(id);
            return new Dictionary<string, object> { { "name", person == null ? string.Empty : person["name"] }, { "id", id } };
        }

        static Dictionary<string, object> Request(Dictionary<string, object> r)
        {
            // Graph's request objects also carry an application field, which is left out here.
            var result = new Dictionary<string, object> {
                { "id", r["id"] }, { "from", Named((string)r["from"]) }, { "to", Named((string)r["to"]) },
                { "message", r["message"] }, { "created_time", r["created_time"] } };
            if (r["data"] != null) result["data"] = r["data"];
            return result;
        }

        // The stored fields of a person with a picture; the user's "friends" edge lists the friends who play.
        static Dictionary<string, object> Node(Dictionary<string, object> person)
        {
            // The picture, and for the user the friends edge too, are added even when ?fields=
            // leaves them out, unlike Graph.
            var node = new Dictionary<string, object>(person);
            node["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", PictureUrl } } } };
            // This edge has no paging or summary, which Graph's friends edge includes.
            if (person == user)
                node["friends"] = new Dictionary<string, object> { { "data", friends.Where(f => (bool)f["installed"]).Select(f => (object)Node(f)).ToList() } };
            return node;
        }
    }
}
