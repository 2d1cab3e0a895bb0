/// <summary>
/// One press or release of a held button, as given by RXExt.OnButtonHeldEventsAsObservable.
/// </summary>
public class ButtonHeldEvent
{
    public ButtonHoldType Type;
}
