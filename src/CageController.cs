/*
 * Sits on the character shown on the title screen. A poke plays one of its alternate idle clips,
 * picked at random, on its Animation; without an Animation or clips it only logs the poke.
 */
using UnityEngine;

public class CageController : MonoBehaviour {
	public string[] clipsIdleAlternate;

	private static CageController _instance;

	void Awake () {
		_instance = this;
	}

	public static CageController GetInstance () {
		return _instance;
	}

	public void playIdleAlternate () {
		if (animation == null || clipsIdleAlternate == null || clipsIdleAlternate.Length == 0) {
			Debug.Log("CageController: playIdleAlternate");
			return;
		}
		animation.Play(clipsIdleAlternate[Random.Range(0, clipsIdleAlternate.Length)]);
	}
}
