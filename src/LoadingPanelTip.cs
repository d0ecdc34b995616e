/*
 * Shows a tip image on the loading panel, using a texture set through SetTexture or, if none is
 * cached, a random loading image, and updates the dot every frame.
 */
using UnityEngine;

public class LoadingPanelTip : LoadingPanelBase
{
	public UITexture textureTip;
	UnityEngine.Texture mainTexture_;
	
	void OnEnable()
	{
		textureTip.pivot = UIWidget.Pivot.Center;
		if( null == mainTexture_ )
		{
			mainTexture_ = LoadingMain.GetRandomImage();
			if( null == mainTexture_ )
			{
				Debug.LogError( "[ERROR] Random Loading Image Texture is NULL" );
			}
		}
		
		textureTip.mainTexture = mainTexture_;
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateDot();
	}

	public override void SetTexture(UnityEngine.Texture texture)
	{
		mainTexture_ = texture;
	}	
}
