// Stand-in helper for the analytics SDK stand-ins (AppsFlyer, Facebook app events): each event is one line
// "[analytics] <sdk> <event> <params>", the params as key=value.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace StandIns
{
    internal static class AnalyticsLog
    {
        public static void Event(string sdk, string eventName, IDictionary parameters)
        {
            string line = "[analytics] " + sdk + " " + eventName;
            if (parameters != null)
            {
                foreach (DictionaryEntry entry in parameters)
                {
                    line += " " + entry.Key + "=" + Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
                }
            }
            Debug.Log(line);
        }
    }
}
