// Device stand-in: a native message dialog; it is logged and stays open (nobody here presses its button).
using System;
using UnityEngine;

public class MobileNativeMessage
{
    public event Action OnComplete;

    public MobileNativeMessage(string title, string message, string button)
    {
        Debug.Log("Native message: " + title + " - " + message + " [" + button + "]");
    }
}
