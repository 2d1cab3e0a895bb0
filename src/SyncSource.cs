/// <summary>
/// Which progress a cloud sync conflict was resolved with.
/// </summary>
public enum SyncSource
{
    LOCAL,
    CLOUD
}
