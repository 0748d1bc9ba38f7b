/*
 * Logs real time since startup as hours:minutes:seconds and the time since the previous Log call.
 * Output is written only when PMLogger.DEBUG is set. The static lastTime carries the previous
 * timestamp across calls.
 */
using UnityEngine;
using BRANODEX.Utils;

public class TimeMesurement : MonoBehaviour {
    static float lastTime = -1;

    public static void Log(string momentInfo)
    {
        // The first call seeds lastTime, so its reported period is near zero.
        if (lastTime == -1)
        {
            lastTime = Time.realtimeSinceStartup;
        }

        float timeSinceStartup = Time.realtimeSinceStartup;

        // For 3725.4 s: minutes 62, seconds 5.4, hours 1, then minutes 2, giving 1:2:5.4.
        float minutes = (timeSinceStartup - timeSinceStartup % 60) / 60;
        float seconds = timeSinceStartup - minutes * 60;
        float hours = (minutes - minutes % 60) / 60;
        minutes -= hours * 60;

        if (PMLogger.DEBUG)
            PMLogger.Log(
            "TIME :: " + hours + ":" + minutes + ":" + seconds
            + " | " + momentInfo);

        if (PMLogger.DEBUG)
            PMLogger.Log(
            "PERIOD TIME :: " + (Time.realtimeSinceStartup - lastTime)
            + " | " + momentInfo);

        // Updated even when logging is off.
        lastTime = Time.realtimeSinceStartup;
    }
}
