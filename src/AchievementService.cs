using UnityEngine;
using Zenject;

/// <summary>
/// The platform's achievements. The player signs in on the first look at them; the answer and
/// the app version that asked are kept in the save.
/// </summary>
public class AchievementService
{
    [Inject] PlayerData player;

    public void ShowAchievementsUI()
    {
        if (Social.localUser.authenticated) {
            Social.ShowAchievementsUI();
            return;
        }
        Social.localUser.Authenticate(success => {
            this.debug("Achievements sign-in: " + success);
            player.AchievementServicePermissionState = success;
            player.AchievementPermissionAskedVersion = Application.version;
            if (success) {
                Social.ShowAchievementsUI();
            }
        });
    }

    /// <summary>
    /// Takes every achievement back to locked, on the service and in the save.
    /// </summary>
    public void ResetAchievements()
    {
        Social.ResetAllAchievements(success => this.debug("Achievements reset: " + success));
        player.UnlockedAchievementIDs.Clear();
    }
}
