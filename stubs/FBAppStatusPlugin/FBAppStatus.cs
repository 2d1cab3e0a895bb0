// Device stand-in: whether the Facebook app is installed; it is not on this device.
namespace FBAppStatusPlugin
{
    public static class FBAppStatus
    {
        public static bool isFBAppInstalled() { return false; }
    }
}
