/*
 * On injection, shows the popup and button content for the promoted app set in settings.
 * DoCrossPromo opens that app or its store page directly, or else opens the promo popup with the
 * invite panel shown only if the Facebook app is installed.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class XPromoManager : MonoBehaviour{

    [Inject]
    GameService game;

    public GameObject XPromoPopup;

    public GameObject BUILDAWAYPopupContent;
    public GameObject BUILDAWAYButonContent;
    public GameObject MOREGAMESPopupContent;
    public GameObject MOREGAMESButonContent;

    public GameObject invitePanel;

    [Inject]
    void Init () {
        setupXPromo();
    }

    public void setupXPromo(){
        // Any supported app other than BUILDAWAY, and any unsupported one, falls back to the
        // MOREGAMES content.
        if (XPromoPlugin.isAppSupported (game.settings.XPromotedApp)) {
            switch (game.settings.XPromotedApp) {
                case "BUILDAWAY": BUILDAWAYPopupContent.SetActive(true);
                    BUILDAWAYButonContent.SetActive(true);
                break;
                default: MOREGAMESPopupContent.SetActive(true);
                    MOREGAMESButonContent.SetActive(true);
                break;
            }
        } else {
            Debug.Log("App not supported in fpgeneral/XpromoPlugin.cs, using MOREGAMES as default");
            MOREGAMESPopupContent.SetActive(true);
            MOREGAMESButonContent.SetActive(true);
        }


    }

    void Start () {
        
    }
    
    public void DoCrossPromo(){
        // The app or store opens directly when the promoted app is found on the device or settings
        // force going to the store.
        if (XPromoPlugin.checkForExternalApp (game.settings.XPromotedApp) || game.settings.XPromoDirectToAppStore) {
            XPromoPlugin.openAppOnDevice (game.settings.XPromotedApp);
        } else {
            invitePanel.SetActive(FBAppStatusPlugin.FBAppStatus.isFBAppInstalled());
            game.UI.OpenMenu(XPromoPopup);
        }

    }

    public void GotoStoreForXPromoGame(){
        XPromoPlugin.openAppOnDevice (game.settings.XPromotedApp);
    }

    public void GotoFBPage(){
        XPromoPlugin.openURL (game.settings.FacebookPage);
    }
}
