using System.Collections;
using UnityEngine;

/// <summary>
/// Flies a few pooled items (coins, gems, seeds, boxes) from a point on screen to their counter
/// on the HUD, one after another, and hides each on arrival.
/// </summary>
public class SlerpManager : MonoBehaviour
{
    public PoolManager Pool;
    public Transform HudTarget;
    public int Amount = 5;
    public float Duration = 0.8f;
    public float Stagger = 0.1f;

    public void SlerpFromHud(Vector3 from)
    {
        for (int i = 0; i < Amount; i++) {
            GameObject item = Pool.GetPooledObject();
            if (item == null) {
                return;
            }
            item.transform.position = from;
            item.SetActive(true);
            StartCoroutine(fly(item, from, i * Stagger));
        }
    }

    IEnumerator fly(GameObject item, Vector3 from, float delay)
    {
        yield return new WaitForSeconds(delay);
        float t = 0f;
        while (t < 1f) {
            t = Mathf.Min(1f, t + Time.deltaTime / Duration);
            item.transform.position = Vector3.Slerp(from, HudTarget.position, t);
            yield return null;
        }
        item.SetActive(false);
    }
}
