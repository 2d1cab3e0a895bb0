/*
 * Whenever sessionService.appComesForeground fires, asks the Facebook SDK for the launch app link
 * and exposes the latest result as LaunchUrls.
 */
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UniRx;

using Zenject;

public class DeeplinkWatcher {

	[Inject(Id = "Root")]
	GameObject root;

	[Inject]
	SessionService sessionService;

	public ReadOnlyReactiveProperty<Facebook.Unity.IAppLinkResult> LaunchUrls;

	[Inject]
	void Init() {
		LaunchUrls = sessionService.appComesForeground.SelectMany(_ => {
			// A new subject for each event emits the callback result once, then completes.
			Subject<Facebook.Unity.IAppLinkResult> s = new Subject<Facebook.Unity.IAppLinkResult>();
			Facebook.Unity.FB.GetAppLink(res => {
				s.OnNext(res);			
				s.OnCompleted();
			});
			return s;
		}).ToReadOnlyReactiveProperty();
	}

}
