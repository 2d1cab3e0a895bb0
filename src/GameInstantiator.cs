using UnityEngine;
using Zenject;

/// <summary>
/// Instantiates prefabs, given directly or by resource path, and injects the clone's behaviours
/// the way the scene's own objects are injected (each once).
/// </summary>
public class GameInstantiator
{
    [Inject]
    DiContainer container;

    public GameObject Instantiate(string resourcePath)
    {
        return Instantiate(load(resourcePath));
    }

    public GameObject Instantiate(string resourcePath, Vector3 position, Quaternion rotation)
    {
        return Instantiate(load(resourcePath), position, rotation);
    }

    public GameObject Instantiate(GameObject prefab)
    {
        return inject((GameObject)Object.Instantiate(prefab));
    }

    public GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return inject((GameObject)Object.Instantiate(prefab, position, rotation));
    }

    GameObject inject(GameObject clone)
    {
        container.InjectGameObject(clone);
        return clone;
    }

    GameObject load(string resourcePath)
    {
        GameObject prefab = Resources.Load(resourcePath) as GameObject;
        if (prefab == null) {
            Debuggable.debug(this, "No prefab at resource path " + resourcePath);
        }
        return prefab;
    }
}
