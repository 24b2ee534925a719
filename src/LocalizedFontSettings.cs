/*
 * Builds a static language-to-font lookup from the inspector list on Awake. A repeated language
 * keeps the later font, and entries stay in the static dictionary across scenes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UILocalizedFont  {
    public string language;
    public UIFont font;
}

public class LocalizedFontSettings  : MonoBehaviour {
       
	public static Dictionary<string, UIFont> Fonts = new Dictionary<string, UIFont>();
    public List<UILocalizedFont> fonts;
    
    void Awake()
    {
        foreach(UILocalizedFont font in fonts)
        {
            Fonts[font.language] = font.font;
        }
    }
}
