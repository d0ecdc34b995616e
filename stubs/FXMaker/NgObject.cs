// Stand-in for FXMaker's NgObject helpers: the one that removes an object's children.
using UnityEngine;

public static class NgObject
{
	public static void RemoveAllChildObject(GameObject parent, bool bImmediate)
	{
		for (int i = parent.transform.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.transform.GetChild(i).gameObject;
			if (bImmediate)
				Object.DestroyImmediate(child);
			else
				Object.Destroy(child);
		}
	}
}
