using UnityEngine;

public static class NGUIUtill
{
	/// <summary>
	/// Width of the label's printed text in local units, scale included.
	/// </summary>
	public static float GetLabelWidth(UILabel label)
	{
		return CommonUtil.CalculatePrintedSize(label).x;
	}
}
