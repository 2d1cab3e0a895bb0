using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps inactive copies of one prefab under this object and hands out a free one.
/// </summary>
public class PoolManager : MonoBehaviour
{
    [Inject]
    GameInstantiator instantiator;

    public GameObject PooledObject;
    public int PooledAmount = 10;
    public bool WillGrow = true;

    List<GameObject> m_pooled = new List<GameObject>();

    void Start()
    {
        while (m_pooled.Count < PooledAmount) {
            create();
        }
    }

    /// <summary>
    /// An inactive copy, still inactive; the caller places and shows it, and hides it again to
    /// give it back. With every copy in use, a growing pool makes one more, otherwise null.
    /// </summary>
    public GameObject GetPooledObject()
    {
        m_pooled.RemoveAll(o => o == null);
        GameObject free = m_pooled.FirstOrDefault(o => !o.activeSelf);
        if (free != null) {
            return free;
        }
        return WillGrow ? create() : null;
    }

    GameObject create()
    {
        GameObject copy = instantiator.Instantiate(PooledObject);
        copy.SetActive(false);
        copy.transform.SetParent(transform, false);
        m_pooled.Add(copy);
        return copy;
    }
}
