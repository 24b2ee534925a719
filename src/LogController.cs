/*
 * The project's tagged log: every message goes to the console prefixed with "LogController: ".
 */
using UnityEngine;

public static class LogController {
	public static void Log (string message) {
		Debug.Log("LogController: " + message);
	}
}
