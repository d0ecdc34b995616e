/*
 * Prepares and captures a share screenshot. TakePhoto activates this object, fills the labels and
 * hides the listed objects. onFinishLoadAppIcon starts a coroutine that waits, then captures the
 * whole screen into a PNG in the temporary cache. EndPhoto shows the hidden objects again, frees
 * the texture and deactivates this object. Callers can poll isFinished for the capture, and
 * photoData holds the PNG bytes until Release.
 */
using System.IO;
using System.Collections;
using UnityEngine;

public class SharePhoto : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel msgLabel;

	public UISprite characterSprite;
	public UITexture appIconTexture;

	public GameObject[] hideObjects;
	
	protected bool isFinished_ = false;

	protected Texture2D photoTexture_;
	protected byte[] photoData_;
	
	public string imgFilePath {
		get { return Application.temporaryCachePath + "/share.png"; }
	}
	
	public bool isFinished {
		get { return isFinished_; }
	}
	
	public byte[] photoData {
		get { return photoData_; }
	}
	
	public virtual void TakePhoto(string msg) {
		gameObject.SetActive(true);
		isFinished_ = false;

		nameLabel.text = FriendManager.instance.myData.nick;
		characterSprite.spriteName = FriendManager.instance.GetMyCharacter().ToString();
		
		foreach(GameObject obj in hideObjects) {
			obj.SetActive(false);
		}

		SetMessage(msg);
	}
	
	protected virtual void SetMessage(string msg) {
		msgLabel.text = msg;
	}
	
	private void onFinishLoadAppIcon() {
		StartCoroutine(TakePhotoRoutine());
	}
	
	protected virtual IEnumerator TakePhotoRoutine() {
		// wait while async things are ready
		for (int i=0; i<30; i++) yield return null;
		
		// ReadPixels copies from the frame being rendered, so the capture waits until the end of
		// the frame, after the UI has been drawn.
		yield return new WaitForEndOfFrame();
		
		// Any previous capture is deleted first, so the check after writing reflects this run
		// only.
		if (File.Exists(imgFilePath)) {
			File.Delete(imgFilePath);
		}
		
		// The texture matches the screen size and has no alpha or mipmaps. For example, a 1280x720
		// screen gives a 1280x720 RGB24 texture read from origin 0,0.
		photoTexture_ = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		photoTexture_.ReadPixels(new Rect(0,0,Screen.width, Screen.height), 0, 0);
		
		photoData_ = photoTexture_.EncodeToPNG();
		File.WriteAllBytes (imgFilePath, photoData_);

		// If the write fails, EndPhoto clears photoData and deactivates this object. isFinished_
		// is still set to true after this check.
		if (!File.Exists(imgFilePath))
		{
			Debug.LogError("[FAIL] Capture ScreenShot");
			EndPhoto();
		}

		isFinished_ = true;
	}
	
	public void EndPhoto() {
		foreach(GameObject obj in hideObjects) {
			obj.SetActive(true);
		}
		
		Release();
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// DestroyImmediate frees the texture right away. OnDestroy also calls this, so a photo never
	/// ended still releases its texture.
	/// </summary>
	private void Release() {
		if (null != photoTexture_) {
			DestroyImmediate(photoTexture_);
			photoTexture_ = null;
		}
		
		if (null != photoData_) {
			photoData_ = null;
		}
	}
	
	private void OnDestroy() {
		Release();
	}
}
