// Stand-in for the UI kit's widgets (global namespace): UIWidget, UILabel, UISprite,
// UISlicedSprite and UIFont, as plain state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;

	public Color color { get { return mColor; } set { mColor = value; } }

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
	string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UISlicedSprite : UISprite { }

public class UIFont : MonoBehaviour { }
