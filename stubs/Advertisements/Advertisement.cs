// Ad service stand-in: Unity Ads; once initialized an ad is ready and plays to its end.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool isInitialized, isShowing;

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
            Debug.Log("Unity Ads: initialized game " + gameId + (testMode ? " in test mode" : ""));
        }

        public static bool IsReady(string placementId = null)
        {
            // The placement is ignored and only Initialize is needed, whereas real Unity Ads also
            // waits for each placement's ad to load.
            return isInitialized && !isShowing;
        }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (result == ShowResult.Finished) {
                isShowing = true;
                Debug.Log("Unity Ads: showing " + (placementId ?? "default placement"));
            }
            AdFrames.Next(() => {
                if (result == ShowResult.Finished) isShowing = false;
                Debug.Log("Unity Ads: " + (placementId ?? "default placement") + " " + result);
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
            });
        }
    }
}
