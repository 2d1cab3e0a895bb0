/// <summary>
/// Six per-platform, per-environment API key strings plus an organisation name, marked serializable
/// so they are stored with the GameSettings field holding them.
/// </summary>
[System.Serializable]
public class OmniataSettings
{
    public string ApiKeyiOSDev = "YOUR_OMNIATA_IOS_DEV_API_KEY";
    public string ApiKeyiOSLive = "YOUR_OMNIATA_IOS_LIVE_API_KEY";
    public string ApiKeyAndroidDev = "YOUR_OMNIATA_ANDROID_DEV_API_KEY";
    public string ApiKeyAndroidLive = "YOUR_OMNIATA_ANDROID_LIVE_API_KEY";
    public string ApiKeyEditorDev = "YOUR_OMNIATA_EDITOR_DEV_API_KEY";
    public string ApiKeyEditorLive = "YOUR_OMNIATA_EDITOR_LIVE_API_KEY";

    public string Org = "selnevan";

}
