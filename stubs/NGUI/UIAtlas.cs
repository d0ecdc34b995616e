// Stand-in for NGUI 2: UIAtlas, a list of named sprites on one texture.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public Material spriteMaterial;
	public UIAtlas replacement;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();

	public List<Sprite> spriteList { get { return (replacement != null) ? replacement.spriteList : sprites; } }

	public Texture texture
	{
		get { return (replacement != null) ? replacement.texture : (spriteMaterial != null) ? spriteMaterial.mainTexture : null; }
	}

	public Sprite GetSprite(string name)
	{
		foreach (Sprite sprite in spriteList)
		{
			if (sprite.name == name) return sprite;
		}
		return null;
	}
}
