using UnityEngine;

/// <summary>
/// A Facebook friend helping on the farm. The picture lives only in memory (and as a PNG file
/// named after the Id); GiftTimeStamp is when the player last sent them a gift, in device ticks.
/// </summary>
public class FriendFarmer
{
    public string Id;
    public string Name;
    public bool Playing;
    public long GiftTimeStamp;
    public Texture2D ProfilePicture;

    public FriendFarmer(string id, string name, bool playing)
    {
        Id = id;
        Name = name;
        Playing = playing;
        GiftTimeStamp = 0L;
    }
}
