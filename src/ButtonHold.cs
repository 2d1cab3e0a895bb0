/*
 * Forwards each amount emitted by OnButtonHeldAsObservable, given Curve, from the Button on this
 * object to OnHold; AddTo(this) ends the subscription when this component is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class ButtonHold : MonoBehaviour {

    public AnimationCurve Curve = AnimationCurve.Linear(0, 2, 1, 100);
    public ButtonHoldEvent OnHold = new ButtonHoldEvent();

    [System.Serializable]
    public class ButtonHoldEvent : UnityEvent<long> { }

    public void Awake() {
        GetComponent<Button>().OnButtonHeldAsObservable(Curve).Subscribe(amount => OnHold.Invoke(amount)).AddTo(this);
    }
}
