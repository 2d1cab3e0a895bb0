/*
 * A cross-promotion button, visible only while XPromoService's current app equals its configured
 * code. It checks whether that app is installed at start and on each pause change. Pressing it
 * opens the app or a popup, then advances the service to the next app.
 */
using System;
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using Zenject;

public class XPromoButton : MonoBehaviour
{
    [Inject]
    private XPromoService xPromoService;

    [Tooltip("Either 'FA', 'BA', 'CA' or 'SA'")]
    [SerializeField]
    private string m_xpromoApp;

    [SerializeField]
    private UIManager uiManager;

    private bool m_isInstalled = false;

    [Inject]
    private void Init()
    {
        xPromoService.ChangeApp.Select(app => app == m_xpromoApp).SubscribeToActive(this.gameObject).AddTo(this);
    }

    // Use this for initialization
    void Start()
    {
        // StartWith(false) runs the install check once immediately; later checks follow pause and
        // resume.
        Observable.EveryApplicationPause().StartWith(false).Subscribe(_ =>
        {
            m_isInstalled = XPromoPlugin.checkForExternalApp(m_xpromoApp); 
        }).AddTo(this);
    }

    private void show(bool show)
    {
        this.gameObject.SetActive(show);
    }

    public void OnButton()
    {
        if (m_isInstalled)
        {
            XPromoPlugin.openAppOnDevice(m_xpromoApp);
        }
        else
        {
            uiManager.OpenXpromoPopup(m_xpromoApp);
        }
        xPromoService.SetNextXPromoApp();
    }
}
