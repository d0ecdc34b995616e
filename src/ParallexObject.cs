/*
 * Holds per-sprite parallax offsets; Start doubles them unless CommonUtil.IsSdAtlas accepts the
 * atlas replacement.
 */
using UnityEngine;

public class ParallexObject : MonoBehaviour
{
    public int xOffset;
    public int yOffset;

	void Start()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (!CommonUtil.IsSdAtlas(sprite.atlas.replacement))
        {
            xOffset *= 2;
            yOffset *= 2;
        }
	}
}
