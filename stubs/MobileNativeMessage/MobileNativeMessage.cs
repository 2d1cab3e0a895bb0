// Device stand-in: a native message dialog; open dialogs are logged and kept in MobileNativeMessage.Open until the host presses their button.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MobileNativeMessage
{
    public static readonly List<MobileNativeMessage> Open = new List<MobileNativeMessage>();

    public readonly string Title;
    public readonly string Message;
    public readonly string Button;

    public event Action OnComplete;

    public MobileNativeMessage(string title, string message, string button)
    {
        Title = title;
        Message = message;
        Button = button;
        Open.Add(this);
        Debug.Log("Native message: " + title + " - " + message + " [" + button + "]");
    }

    /// The player presses the dialog's button.
    public void PressButton()
    {
        Open.Remove(this);
        Debug.Log("Native message closed: " + Title);
        if (OnComplete != null) OnComplete();
    }
}
