/*
 * Shows the atlas sprite for a grade on this object's UITexture by pointing it at the atlas
 * texture and setting its UV rect to the sprite's outer rectangle.
 */
using UnityEngine;

public class LobbyCharacterBackgroundFX : MonoBehaviour {
	public UIAtlas atlas;
	public string	spriteName;

	private UITexture texture_;
	
	public void Show ( int grade )
	{
		if (null == texture_)
		{
			texture_ = GetComponent<UITexture>();
		}
		
		int textureHeight = atlas.texture.height;
		int textureWidth = atlas.texture.width;
		
		UIAtlas.Sprite s;
		
		s = atlas.GetSprite( string.Format(spriteName, grade));
		
		texture_.mainTexture = atlas.texture;
		texture_.uvRect = NGUIMath.ConvertToTexCoords(s.outer, textureWidth, textureHeight);		
	}
}
