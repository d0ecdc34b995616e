// Stand-in for NGUI 2: UIFont (no glyph data: it measures text by character count).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { Uncolored = 1 }

	public UIFont replacement;
	public Font dynamicFont;

	public bool isDynamic { get { return (replacement != null) ? replacement.isDynamic : dynamicFont != null; } }

	// Width in lines' heights: half a line for a narrow character, a whole one for a wide (CJK) one.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (replacement != null) return replacement.CalculatePrintedSize(text, encoding, symbolStyle);
		if (encoding) text = NGUITools.StripSymbols(text);
		float width = 0f, line = 0f;
		int lines = 1;
		foreach (char c in text)
		{
			if (c == '\n')
			{
				++lines;
				line = 0f;
				continue;
			}
			line += (c < '\u1100') ? 0.5f : 1f;
			if (line > width) width = line;
		}
		return new Vector2(width, lines);
	}
}
