// Stand-in for NGUI 2: UISprite, a widget showing one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite sprite = (atlas != null) ? atlas.GetSprite(spriteName) : null;
		if (sprite != null) cachedTransform.localScale = new Vector3(sprite.outer.width, sprite.outer.height, 1f);
	}
}
