// Device stand-in: whether the Facebook app is installed, from FBAppStatus.Installed (set by the host).
namespace FBAppStatusPlugin
{
    public static class FBAppStatus
    {
        public static bool Installed;

        public static bool isFBAppInstalled() { return Installed; }
    }
}
