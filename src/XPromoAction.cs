using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds an action type and a target string and exports them under the keys "ActionType" and
/// "Target".
/// </summary>
public class XPromoAction
{

    public string actionType;

    public string target;

    public XPromoAction(string a, string t)
    {
        actionType = a;
        target = t;
    }

    public Dictionary<string, string> asDictionary()
    {
        var dict = new Dictionary<string, string>();
        // If adding fails, the exception message is stored under "Error", so the method returns a
        // dictionary instead of throwing.
        try
        {
            dict.Add("ActionType", this.actionType);
            dict.Add("Target", this.target);
        }
        catch (Exception e)
        {
            dict.Add("Error", e.Message);
        }

        return dict;
    }
}
