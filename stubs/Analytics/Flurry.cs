// Analytics service stand-in: Flurry; each event is recorded in Flurry.Events and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public class Flurry
    {
        public static readonly Flurry Instance = new Flurry();
        public static readonly List<(string Name, Dictionary<string, string> Parameters)> Events =
            new List<(string Name, Dictionary<string, string> Parameters)>();

        public void LogUserID(string userId)
        {
            Debug.Log("Flurry: user " + userId);
        }

        public void LogAppVersion(string version)
        {
            Debug.Log("Flurry: app version " + version);
        }

        /// <summary>
        /// Both keys are ignored and nothing is sent, whereas the real Flurry SDK starts a session
        /// with its service.
        /// </summary>
        public void StartSession(string iosApiKey, string androidApiKey)
        {
            Debug.Log("Flurry: session started");
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            var copy = new Dictionary<string, string>(parameters);
            Events.Add((eventName, copy));
            Debug.Log("Flurry: " + eventName + " " + Format(copy));
        }

        internal static string Format(Dictionary<string, string> parameters)
        {
            var parts = new List<string>();
            foreach (var p in parameters) parts.Add(p.Key + "=" + p.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}
