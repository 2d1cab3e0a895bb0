/*
 * Opens the attributed store page for the configured app code through XPromoPlugin, without an
 * install check.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using Zenject;

public class XPromoStoreButton : MonoBehaviour
{
    [Tooltip("Either 'FA', 'BA', 'CA' or 'SA'")]
    [SerializeField]
    private string m_xpromoApp;

    public void OnButton()
    {
        XPromoPlugin.openAttributedAppStore(m_xpromoApp);
    }
}
