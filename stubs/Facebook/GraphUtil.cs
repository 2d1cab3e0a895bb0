// Replacement of the Facebook sample's GraphUtil: reads the profile, friends and picture URL out of Graph JSON.
using System.Collections.Generic;
using Facebook.MiniJSON;

public static class GraphUtil
{
    // The top-level text fields of a Graph person, e.g. id and first_name.
    public static Dictionary<string, string> DeserializeJSONProfile(string response)
    {
        var profile = new Dictionary<string, string>();
        var json = Json.Deserialize(response) as Dictionary<string, object>;
        if (json != null)
        {
            foreach (KeyValuePair<string, object> entry in json)
                if (entry.Value is string) profile[entry.Key] = (string)entry.Value;
        }
        return profile;
    }

    // The "data" list of the person's "friends" edge; empty when there is none.
    public static List<object> DeserializeJSONFriends(string response)
    {
        var json = Json.Deserialize(response) as Dictionary<string, object>;
        object friends, data;
        if (json != null && json.TryGetValue("friends", out friends) && friends is Dictionary<string, object>
            && ((Dictionary<string, object>)friends).TryGetValue("data", out data) && data is List<object>)
            return (List<object>)data;
        return new List<object>();
    }

    // picture.data.url of a Graph person, or null.
    public static string DeserializePictureURL(IDictionary<string, object> result)
    {
        object picture, data, url;
        if (result != null && result.TryGetValue("picture", out picture) && picture is Dictionary<string, object>
            && ((Dictionary<string, object>)picture).TryGetValue("data", out data) && data is Dictionary<string, object>
            && ((Dictionary<string, object>)data).TryGetValue("url", out url))
            return url as string;
        return null;
    }
}
