// Stand-in for NGUI 2: UIWidget, the base of labels, sprites and textures (nothing is drawn).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft = 0, Left = 3, Center = 4, BottomLeft = 6 }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	[SerializeField] protected Material mMat;
	[SerializeField] protected Texture mTex;

	public float alpha { get { return color.a; } set { color.a = value; } }

	public Transform cachedTransform { get { return transform; } }

	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	public virtual Material material { get { return mMat; } set { mMat = value; } }

	public virtual Texture mainTexture
	{
		get { Material m = material; return m != null ? m.mainTexture : mTex; }
		set { mTex = value; Material m = material; if (m != null) m.mainTexture = value; }
	}

	/// <summary>
	/// Only the position's x and y round; NGUI also rounds scale.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
	}
}
