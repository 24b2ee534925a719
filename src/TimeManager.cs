/*
 * The one clock the game's timers read: the device's local time, times some seconds from now, and
 * the seconds left until a time.
 */
using System;

public static class TimeManager {
	public static DateTime GetCurrentDateTime () {
		return DateTime.Now;
	}

	/// <summary>
	/// Negative seconds give a time in the past.
	/// </summary>
	public static DateTime GetTargetDateTime (int secondsFromNow) {
		return GetCurrentDateTime().AddSeconds(secondsFromNow);
	}

	/// <summary>
	/// Zero or less once the target has passed.
	/// </summary>
	public static double GetRemainingTime (DateTime target) {
		return (target - GetCurrentDateTime()).TotalSeconds;
	}
}
