/// <summary>
/// The settings that the analytics runners read; GameSettings is bound under all its interfaces,
/// so they are served by it.
/// </summary>
public interface BaseSettings
{
    string AppsFlyerAppId { get; }
}
