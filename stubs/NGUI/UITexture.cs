// Stand-in for NGUI 2: UITexture, with the project's alphaTexture (ETC alpha split).
using UnityEngine;

public class UITexture : UIWidget
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	public Texture alphaTexture;
	[SerializeField] Shader mShader;
	[System.NonSerialized] Material mDynamicMat;

	public Shader shader
	{
		get { if (mShader == null) mShader = Shader.Find("Unlit/Transparent Colored"); return mShader; }
		set { mShader = value; }
	}

	// Without a material of its own the texture makes one from its shader, as NGUI does.
	public override Material material
	{
		get
		{
			if (mMat != null) return mMat;
			if (mDynamicMat == null) mDynamicMat = new Material(shader);
			return mDynamicMat;
		}
		set { mMat = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null) cachedTransform.localScale = new Vector3(tex.width * uvRect.width, tex.height * uvRect.height, 1f);
	}
}
