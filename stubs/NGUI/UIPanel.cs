// Stand-in for NGUI 2: UIPanel, holding its clip range and alpha.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public float alpha = 1f;
	public bool widgetsAreStatic;

	public Transform cachedTransform { get { return transform; } }
}
