// Stands in for NGUI 2.x (widgets: UIWidget, UILabel, UISprite, UISlicedSprite, UIAtlas): a small working replacement
// that keeps what the scripts set and read; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

// what every widget has: its colour (set by scripts and by TweenColor)
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	// the atlas entry named by spriteName, or null
	public UIAtlas.Sprite sprite { get { return atlas != null ? atlas.GetSprite(spriteName) : null; } }

	// scales the widget to the sprite's size in pixels
	public void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = sprite;
		if (sp != null) transform.localScale = new Vector3(sp.outer.width, sp.outer.height, transform.localScale.z);
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		foreach (Sprite sp in spriteList)
		{
			if (sp.name == name) return sp;
		}
		return null;
	}
}
