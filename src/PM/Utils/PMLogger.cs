/*
 * Static wrappers around UnityEngine.Debug that prefix each message with a fixed tag and, in the
 * Object overloads, the object's runtime type name. The public DEBUG flag gates every output. The
 * info Log overloads also compare a message level against the shared LogLevel threshold, while
 * warnings and stack traces ignore that threshold.
 */
using UnityEngine;
using System;

using System.Diagnostics;

namespace PM.Utils
{
	public class PMLogger : MonoBehaviour 
	{
		public static bool DEBUG = true;
		public static PMLogLevel LogLevel = PMLogLevel.NORMAL;
	
		const string logInfoString = "LOG INFO : ";
		const string logWarnString = "LOG WARN : ";
		const string colonString = " : ";
		
		/// <summary>
		/// Behaves the same as the two-argument overload called with PMLogLevel.VERYLOW, since both
		/// conditions reduce to VERYLOW &gt;= LogLevel.
		/// </summary>
		public static void Log (string message) {
			if (DEBUG 
				&& PMLogger.LogLevel <= PMLogLevel.VERYLOW) 
			{
				UnityEngine.Debug.Log(logInfoString + message);
			}
		}
		
		/// <summary>
		/// A message prints only when its level is at or above the global threshold, so raising
		/// LogLevel silences every lower level.
		/// </summary>
		public static void Log (string message, PMLogLevel logLevel) {
			if (DEBUG 
				&& logLevel >= PMLogger.LogLevel) 
			{
				UnityEngine.Debug.Log(logInfoString + message);
			}
		}
		
		public static void Log (string message, UnityEngine.Object scriptObject) {
			if (DEBUG 
				&& PMLogger.LogLevel <= PMLogLevel.VERYLOW) 
			{
				if (scriptObject != null) {
					UnityEngine.Debug.Log(logInfoString + scriptObject.GetType() + colonString + message);
				} else {
					UnityEngine.Debug.Log(logInfoString + message);
				}
			}
		}

		public static void Log (string message, PMLogLevel logLevel, UnityEngine.Object scriptObject) {
			if (DEBUG 
				&& logLevel >= PMLogger.LogLevel) 
			{
				if (scriptObject != null) {
					UnityEngine.Debug.Log(logInfoString + scriptObject.GetType() + colonString + message);
				} else {
					UnityEngine.Debug.Log(logInfoString + message);
				}
			}
		}


		public static void LogWarning (string message) {
			if (DEBUG) {
				UnityEngine.Debug.LogWarning(logWarnString + message);
			}
		}

		public static void LogWarning (string message, UnityEngine.Object scriptObject) {
			if (DEBUG) {
				if (scriptObject != null) {
					UnityEngine.Debug.LogWarning(logWarnString + scriptObject.GetType() + colonString + message);
				} else {
					UnityEngine.Debug.LogWarning(logWarnString + message);
				}
			}
		}

		/// <summary>
		/// The StackTrace is captured inside this method, so its first frame is LogStackTrace
		/// itself and the caller comes next.
		/// </summary>
		public static void LogStackTrace (string message)
		{
			if (!DEBUG) {
				return;
			}
			UnityEngine.Debug.Log("-----------START STACK TRACE :: " + message + "--------------");
			System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace ();
			UnityEngine.Debug.Log ("stack trace to string=" + stackTrace.ToString ());
			UnityEngine.Debug.Log("-----------END STACK TRACE-------------------------------------------");
		}
	}
}
