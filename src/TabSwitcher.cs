/*
 * Shows only the given tab by deactivating every object in Tabs, then activating that one.
 */
using UnityEngine;

public class TabSwitcher : MonoBehaviour
{
    public GameObject[] Tabs;

    public void ActivateTab(GameObject tab)
    {
        foreach (var item in this.Tabs)
        {
            item.SetActive(false);
        }
        tab.SetActive(true);
    }
}
