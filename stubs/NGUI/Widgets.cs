// Stand-in for the NGUI widget library (not NGUI's code): labels, sprites and atlases that hold their state and draw nothing.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public string key;
	public Color color = Color.white;

	void ChangedLanguage(LanguageCode code)
	{
		text = Language.Get(key);
	}
}

public class UISprite : MonoBehaviour
{
	public UIAtlas atlas;
	public string spriteName;
	public Color color = Color.white;

	public void MakePixelPerfect()
	{
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIAtlas : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
}
