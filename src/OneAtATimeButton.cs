/*
 * Lets only one OneAtATimeButton click through per frame across all instances. The static flag is
 * set by the first accepted click and cleared on the next frame, so any other press in the same
 * frame is logged and dropped. Exceptions from the listeners are logged rather than passed on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Button))]
public class OneAtATimeButton : MonoBehaviour {

    private static bool pressed = false;

    public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();

    public void Awake() {
        // Share makes each click read the flag once, so exactly one of the two branches below runs
        // for it.
        var isPressed = GetComponent<Button>().OnClickAsObservable().Select(_ => pressed).TakeUntilDestroy(this).Share();
        isPressed.Where(p => !p).Subscribe(_ => invoke());
        isPressed.Where(p => p).Subscribe(_ => {
            Debuggable.debug(this, "Skip the press on " + gameObject.name);
        });
    }

    private void invoke() {
        pressed = true;
        Observable.NextFrame().Subscribe(_ => {
                pressed = false;
            });
        try {
            OnClick.Invoke();
        } catch (Exception e) {
            Debuggable.debug(this, "Got exception form button " + gameObject.name, e);
        }
    }
}
