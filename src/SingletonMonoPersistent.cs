using UnityEngine;

/// <summary>
/// The first instance survives scene loads and is kept in Instance; a later copy, as a reloaded
/// scene brings, destroys itself.
/// </summary>
public class SingletonMonoPersistent<T> : MonoBehaviour where T : Component
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        if (Instance == null) {
            Instance = this as T;
            DontDestroyOnLoad(gameObject);
        } else if (Instance != this) {
            Destroy(gameObject);
        }
    }
}
