/*
 * Stores each received AppLovin event string in a reactive property for subscribers.
 */
using UnityEngine;
using UniRx;

public class ApplovinBehaviour : MonoBehaviour {
	public ReactiveProperty<string> AppLovinEvents = new ReactiveProperty<string>();
	public void onAppLovinEventReceived(string ev)
	{
		AppLovinEvents.Value = ev;
	}
}
