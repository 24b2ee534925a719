/*
 * Deactivates its own GameObject on Awake, so it stays hidden unless something else activates it.
 */
using UnityEngine;

public class StoreIndependentButton : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		gameObject.SetActive(false);
	}

}
