/*
 * Sets an NGUI label's text, or a sprite's name, from the localization table using key. It
 * localizes on Start, on re-enable after Start, and on an OnLocalize message whose language
 * differs from the one last applied.
 */
using UnityEngine;

public class UILocalizeWithFont : MonoBehaviour
{
	public string key;
    private string currentKey;

	string mLanguage;
	bool mStarted = false;
	
	void OnLocalize (Localization loc)
	{
		if (mLanguage != loc.currentLanguage) Localize();
	}
	
	void OnEnable () { if (mStarted && Localization.instance != null) Localize(); }
	/// <summary>
	/// mStarted stops OnEnable, which runs before Start, from localizing before Start has.
	/// </summary>
	void Start () { mStarted = true; if (Localization.instance != null) Localize(); }
	
	public void Localize()
	{		
		// Skips all work when key and language equal the ones applied last time.
		if (currentKey != key || mLanguage != Localization.instance.currentLanguage) {       
		        // An empty key falls back to the label's text, but only before the first
		        // localization, since mLanguage is set afterwards. After that it falls back to the
		        // widget's name, and the chosen key is kept in key.
		        Localization loc = Localization.instance;
		        UIWidget w = GetComponent<UIWidget>();
		        UILabel lbl = w as UILabel;
		        UISprite sp = w as UISprite;
		
		        // If no localization key has been specified, use the label's text as the key
		        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		
		        // If we still don't have a key, use the widget's name as the key
				if (string.IsNullOrEmpty(key)) key = w.name;
		
		        // If we have a key, use it to determine the text value
				string val = loc.Get(key);
		
				if (lbl != null) {
				lbl.text = val;
			} else if (sp != null) {
				// For a sprite, the localized value is a sprite name, and MakePixelPerfect resizes
				// the widget to fit that sprite.
				sp.spriteName = val;
	            sp.MakePixelPerfect();
			}


            // Recording the language and key marks this widget as done; OnLocalize and the key
            // check above compare against these.
            mLanguage = loc.currentLanguage;
            currentKey = key;
        }
    }
}
