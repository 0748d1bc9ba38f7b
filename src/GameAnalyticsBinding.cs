/*
 * Each GameAnalytics call becomes a call to Log with an event name and alternating key and value
 * strings. Enums are logged by their member names, ints with their default ToString, and the float
 * value with the invariant culture. Nothing is sent or queued: the line only reaches Unity's
 * console through Debug.Log.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Binding to the native GameAnalytics SDK. The SDK is not part of this build, so every call is
/// logged as one line "[analytics] gameanalytics &lt;event&gt; key=value ...".
/// </summary>
public static class GameAnalyticsBinding
{
    public static void GameAnalyticsInitializeWithGameKey(string gameKey, string secretKey)
    {
        // The secret key is never written to the log.
        Log("initialize", "gameKey", gameKey);
    }

    public static void GameAnalyticsConfigureCurrency(string currencies, string itemTypes)
    {
        Log("configure_currency", "currencies", currencies, "itemTypes", itemTypes);
    }

    public static void GameAnalyticsConfigureDimensions(string dimensions1, string dimensions2, string dimensions3)
    {
        Log("configure_dimensions", "dimensions1", dimensions1, "dimensions2", dimensions2, "dimensions3", dimensions3);
    }

    public static void GameAnalyticsSetDimension1(string value)
    {
        Log("set_dimension", "dimension1", value);
    }

    public static void GameAnalyticsSetDimension2(string value)
    {
        Log("set_dimension", "dimension2", value);
    }

    public static void GameAnalyticsSetDimension3(string value)
    {
        Log("set_dimension", "dimension3", value);
    }

    public static void GameAnalyticsSendCustomEvent(string eventId)
    {
        Log("design", "eventId", eventId);
    }

    public static void GameAnalyticsSendCustomEvent(string eventId, float value)
    {
        // The invariant culture keeps 1.5 as "1.5" rather than "1,5" on devices whose culture
        // writes a decimal comma.
        Log("design", "eventId", eventId, "value", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public static void GameAnalyticsSendProgressEventWithProgressionStatus(GAProgressionStatus status, string progression1, string progression2, string progression3)
    {
        Log("progression", "status", status.ToString(), "progression1", progression1, "progression2", progression2, "progression3", progression3);
    }

    public static void GameAnalyticsSendProgressEventWithProgressionStatus(GAProgressionStatus status, string progression1, string progression2, string progression3, int score)
    {
        // A score of 0 still appears on the line, since "0" is not an empty string.
        Log("progression", "status", status.ToString(), "progression1", progression1, "progression2", progression2, "progression3", progression3, "score", score.ToString());
    }

    public static void GameAnalyticsSendResourcessEvent(GAResourceFlowType flowType, string currency, string amount, string itemType, string itemId)
    {
        Log("resource", "flowType", flowType.ToString(), "currency", currency, "amount", amount, "itemType", itemType, "itemId", itemId);
    }

    public static void GameAnalyticsSendBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt)
    {
        // An empty or null receipt drops the receipt key from the line rather than logging
        // "receipt=".
        Log("business", "currency", currency, "amount", amount.ToString(), "itemType", itemType, "itemId", itemId, "cartType", cartType, "receipt", receipt);
    }

    /// <summary>
    /// keyValues alternate key and value; empty values are left out.
    /// </summary>
    private static void Log(string eventName, params string[] keyValues)
    {
        StringBuilder line = new StringBuilder("[analytics] gameanalytics ").Append(eventName);
        // The i + 1 < Length test drops a trailing key with no value, so an odd-length array never
        // reads past its end.
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            // A null or empty value drops its key as well. For example, leaving progression2 and
            // progression3 empty logs only status and progression1.
            if (!string.IsNullOrEmpty(keyValues[i + 1]))
            {
                line.Append(' ').Append(keyValues[i]).Append('=').Append(keyValues[i + 1]);
            }
        }
        Debug.Log(line.ToString());
    }
}
