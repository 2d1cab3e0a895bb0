/*
 * Subject that screen-touch signals are pushed into and observed from.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TouchDetector
{
    public UniRx.Subject<bool> ScreenTouched = new UniRx.Subject<bool>();
}
