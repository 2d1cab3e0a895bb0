/*
 * Gives UI objects parameterless entry points that each forward to the injected FacebookService:
 * login tagged "FarmersDialog", logout, and sending an app invite.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Facebook.MiniJSON;
using UniRx.Triggers;
using UniRx;
using System.Security.Cryptography;

public class FacebookManager : MonoBehaviour {

    [Zenject.Inject]
    FacebookService facebook;

	public void LoginFromFarmersDialog()
    {
        facebook.LoginToFacebook("FarmersDialog");
    }

    public void Logout()
    {
        facebook.OnLogOut();
    }

    public void SendAppInvite()
    {
        facebook.SendAppInvite();
    }
}
