// Analytics service stand-in: Omniata; each event is recorded in Omniata.Events and logged.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace OmniataSDK
{
    public class Omniata
    {
        public enum LogLevel { LOG_LEVEL_VERBOSE, LOG_LEVEL_ERROR }

        public static readonly Omniata Instance = new Omniata();
        public static readonly List<(string Name, Dictionary<string, string> Parameters)> Events =
            new List<(string Name, Dictionary<string, string> Parameters)>();

        /// Set by appDidLaunch; there is no Omniata server here, so they only name the organisation's endpoints.
        public static string analyzerUrl;
        public static string engagerUrl;

        public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
        {
            analyzerUrl = "omniata:" + org + "/event?";
            engagerUrl = "omniata:" + org + "/channel?";
            Debug.Log("Omniata: launched for user " + userId + " of " + org);
        }

        public void TrackOm(string type, Dictionary<string, string> parameters)
        {
            var copy = new Dictionary<string, string>(parameters);
            Events.Add((type, copy));
            Debug.Log("Omniata: " + type + " " + Analytics.Flurry.Format(copy));
        }

        public void TrackOmRevenue(double total, string currencyCode, Dictionary<string, string> parameters)
        {
            var p = new Dictionary<string, string>(parameters);
            p["total"] = total.ToString(CultureInfo.InvariantCulture);
            p["currency_code"] = currencyCode;
            TrackOm("om_revenue", p);
        }
    }
}
