/*
 * Switches its GameObject on or off depending on the running app's bundle ID. Awake builds a
 * lookup from the inspector list, and Start applies the entry for the current bundle. A bundle
 * that is not listed leaves the object in its current state.
 */
using UnityEngine;
using System.Collections.Generic;

public class VersionObjectControl : MonoBehaviour {

	[System.Serializable]
	public class VersionConfig {
		public string bundle;
		public bool isActive;
	}

	public VersionConfig[] versions;

	private Dictionary<string, bool> versionDict;

	// Use this for initialization
	void Awake () {
		versionDict = new Dictionary<string, bool> ();

		for (int i = 0; i < versions.Length; i++) {
			// Dictionary.Add throws if two entries share the same bundle string.
			versionDict.Add (versions [i].bundle, versions [i].isActive);
		}
	}

	void Start() {
		string bundle = AppConfigController.GetCurrentAppConfig ().bundleID;

		if (versionDict.Count > 0 && versionDict.ContainsKey (bundle)) {
			gameObject.SetActive (versionDict [bundle]);
		}
	}

}
