// Device stand-in: cross promotion; installed and supported apps come from the host-filled sets, and every open is logged and emitted as an action.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;

public static class XPromoPlugin
{
    public class XPromoAction
    {
        public string Action;
        public string App;

        public Dictionary<string, string> asDictionary()
        {
            return new Dictionary<string, string> { { "Action", Action }, { "App", App } };
        }
    }

    public static readonly HashSet<string> InstalledApps = new HashSet<string>();
    static readonly HashSet<string> SupportedApps = new HashSet<string> { "BUILDAWAY", "MINEAWAY" };

    static readonly Subject<XPromoAction> actions = new Subject<XPromoAction>();
    public static IObservable<XPromoAction> XPromoActions { get { return actions; } }

    public static bool isAppSupported(string app) { return SupportedApps.Contains(app); }

    public static bool checkForExternalApp(string app) { return InstalledApps.Contains(app); }

    public static void openAppOnDevice(string app) { Act(checkForExternalApp(app) ? "OpenApp" : "OpenStore", app); }

    public static void openAttributedAppStore(string app) { Act("OpenStore", app); }

    public static void openURL(string url) { Act("OpenURL", url); }

    static void Act(string action, string app)
    {
        Debug.Log("XPromo: " + action + " " + app);
        actions.OnNext(new XPromoAction { Action = action, App = app });
    }
}
