/*
 * A share photo for a cleared theme. The string passed to TakePhoto is the theme number. That
 * number picks the localized chapter text and the theme's clear image, and the image is then
 * scaled to the screen's aspect ratio.
 */
using UnityEngine;

public class SharePhotoThemeClear : SharePhoto {
	public UITexture clearImage;

	public GameObject overlappedObject;	
	public UISprite overlappedStripe;
	private int nameLabelHeight_;
	private int halfImgeHeight_;//텍스쳐 절반 높이

	private int clearedTheme_ = 1;
	
	private void Awake() {
		// The stripe's local y scale is saved as the name label height before the stripe is
		// hidden.
		nameLabelHeight_ = (int)overlappedStripe.transform.localScale.y;
		overlappedObject.SetActive(true);
		overlappedStripe.gameObject.SetActive(false);
	}
	
	public override void TakePhoto(string msg) {
		// msg must be an integer string, or int.Parse throws. It is parsed before base.TakePhoto
		// because the overridden SetMessage, called from there, reads clearedTheme_.
		clearedTheme_ = int.Parse(msg);
		base.TakePhoto(msg);
		LoadClearImage();
	}
	
	private void LoadClearImage() {
		AssetBundleInfo bundleInfo = SingletonMono<AssetBundleMgr>.Instance.LoadAssetBundle("ui_loading");
		if (bundleInfo != null) {
			bundleInfo.Unload();
		}
		// For example, theme 3 gives "ui/loading/story/30115_out.png".
		string fileName = string.Format("ui/loading/story/{0}0115_out.png", clearedTheme_);
		Texture texture = AssetBundleLoader.Load(fileName, typeof(Texture)) as Texture;
		clearImage.pivot = UIWidget.Pivot.Center;
		clearImage.mainTexture = texture;
		AdjustTextureSize();
	}
	
	private void AdjustTextureSize() {
		Vector3 scale = clearImage.cachedTransform.localScale;
		UIRoot root = UIRoot.list[0];
		//NGUI Image Constants
		float standardRatio = 1.6666666f;		
		float currentRatio = (float)Screen.width/Screen.height;
		// Width always spans the root height times the screen ratio. With activeHeight 640 on a
		// 1024x768 screen (ratio 1.333), x is 853.3 and y is 853.3/1.6667 = 512. At ratio 1.6 or
		// wider, y is the full 640.
		if (currentRatio < 1.6f) {
			scale.x = root.activeHeight*currentRatio;
			scale.y = scale.x/standardRatio;
		} else {
			scale.x = root.activeHeight*currentRatio;
			scale.y = root.activeHeight;
		}
		clearImage.cachedTransform.localScale = scale;
		halfImgeHeight_ = (int)(scale.y*0.5f);
	}
	
	protected override void SetMessage(string msg) {
		string myTheme = Localization.instance.Get("CHAPTER"+clearedTheme_); 
		msgLabel.text = string.Format(Localization.instance.Get("SOCIAL3"), myTheme); 
	}	
}
