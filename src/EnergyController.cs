/*
 * Spends the energy a run costs. The count lives in PlayerData, whose setter tells the energy
 * counters to redraw.
 */
using UnityEngine;

public class EnergyController : MonoBehaviour {
	private static EnergyController _instance;

	void Awake () {
		_instance = this;
	}

	public static EnergyController GetInstance () {
		return _instance;
	}

	public void consumeEnergy () {
		PlayerData.energy = PlayerData.energy - 1;
	}
}
