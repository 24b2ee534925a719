// Stand-in for the UI kit's Localization component (global namespace): one
// "key = value" text asset per language; Get answers from the current one.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	public static Localization instance { get { return mInstance; } }

	public string startingLanguage;
	public TextAsset[] languages;

	string mLanguage;
	readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	void Awake() { mInstance = this; }

	void Start() { if (mLanguage == null) Pick(); }

	void OnDestroy() { if (mInstance == this) mInstance = null; }

	// Until a language is set: startingLanguage when it is one of languages, else the first.
	void Pick()
	{
		if (languages == null || languages.Length == 0) return;
		if (!Load(startingLanguage)) Load(languages[0].name);
	}

	public string currentLanguage
	{
		get {
			if (mLanguage == null) Pick();
			return mLanguage;
		}
		set {
			if (Load(value)) Engine.SendToAll("OnLocalize", this);
		}
	}

	bool Load(string language)
	{
		if (languages == null || string.IsNullOrEmpty(language)) return false;
		foreach (TextAsset asset in languages) {
			if (asset == null || asset.name != language) continue;
			mDictionary.Clear();
			foreach (string line in asset.text.Split('\n')) {
				int eq = line.IndexOf('=');
				if (eq <= 0) continue;
				mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
			mLanguage = language;
			return true;
		}
		return false;
	}

	public string Get(string key)
	{
		if (mLanguage == null) Pick();
		string val;
		return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
