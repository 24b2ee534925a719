/*
 * Game-wide tuning set in the inspector: the stamina a run starts with, how fast it drains, the
 * share of it a stumble costs, and whether quitting a paused run still saves its stats.
 */
using UnityEngine;

public class GlobalSettings : MonoBehaviour {
	public float staminaPerGame = 100f;
	public float staminaDrainPerSecond = 2f;
	/// <summary>
	/// A fraction of staminaPerGame: 0.2 takes 20 of 100.
	/// </summary>
	public float staminaPenaltyOnStumble = 0.2f;
	public bool saveStatsAtQuit = false;

	private static GlobalSettings _instance;

	void Awake () {
		_instance = this;
	}

	public static GlobalSettings GetInstance () {
		return _instance;
	}
}
