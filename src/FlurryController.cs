/*
 * Analytics events. The analytics service is not part of the project, so each event, with its
 * parameter when one is given, is written to the console.
 */
using UnityEngine;

public static class FlurryController {
	public static void LogEvent (string eventName) {
		Debug.Log("Flurry: " + eventName);
	}

	public static void LogEvent (string eventName, string paramName, string paramValue) {
		Debug.Log("Flurry: " + eventName + " [" + paramName + "=" + paramValue + "]");
	}
}
