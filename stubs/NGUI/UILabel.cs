// Stand-in for NGUI 2: UILabel, with the project's printSize.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { Outline = 2 }

	public UIFont font;
	public int lineWidth;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;
	public Effect effectStyle;
	public Color effectColor = Color.black;
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	// Printed size in font units (a line is 1 high).
	public override Vector2 relativeSize
	{
		get { return (font != null && mText.Length > 0) ? font.CalculatePrintedSize(mText, supportEncoding, symbolStyle) : Vector2.zero; }
	}

	// The project's addition: the printed size in the parent's units, wrapped at lineWidth.
	public Vector2 printSize
	{
		get
		{
			Vector2 size = relativeSize;
			Vector3 scale = cachedTransform.localScale;
			size.x *= scale.x;
			size.y *= scale.y;
			if (lineWidth > 0 && size.x > lineWidth)
			{
				size.y *= Mathf.Ceil(size.x / lineWidth);
				size.x = lineWidth;
			}
			return size;
		}
	}
}
