/// <summary>
/// Outcome of the automatic cloud sync at start and resume.
/// </summary>
public enum AutoSyncResult
{
    /// <summary>The cloud save is this device's own; local progress stays.</summary>
    WONT_UPDATE,
    /// <summary>Another device's save was taken over, since this device had no newer progress.</summary>
    AUTOSYNCED_FROM_CLOUD,
    /// <summary>Both sides have progress; the player has to choose.</summary>
    LOCAL_PROGRESS_CONFLICT,
    /// <summary>Taking over the cloud save could not be stored back to the cloud.</summary>
    SAVE_ERROR
}
