// Stand-in for NGUI 2: NGUIMath (the one helper the project calls).
using UnityEngine;

static public class NGUIMath
{
	// Pixel rect (top-down) to UV rect (bottom-up) on a width x height texture.
	static public Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		if (width == 0 || height == 0) return rect;
		return new Rect(rect.x / width, 1f - (rect.y + rect.height) / height, rect.width / width, rect.height / height);
	}
}
