/*
 * Sets the AppsFlyer key and app ID on injection, then reports an app launch each time the session
 * number changes after its first emitted value.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class AppsFlyerRunner
{
	public const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

	[Inject]
	BaseData baseData;

	[Inject]
	BaseSettings settings;

	[Inject(Id="Root")]
	GameObject root;

	[Inject]
	void Init () {
		AppsFlyer.setAppsFlyerKey(APPSFLYER_DEV_KEY);
		AppsFlyer.setAppID(settings.AppsFlyerAppId);

		baseData.SessionNumber.Skip (1).Subscribe (value => {
			AppsFlyer.trackAppLaunch ();
		}).AddTo (root);
	}
}
