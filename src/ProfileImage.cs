using UnityEngine;

/// <summary>
/// 인게임 캐릭터 상태창의 프로필 이미지
/// </summary>
public class ProfileImage : MonoBehaviour {
	
	private UITexture mTexture;
	private UISprite mSprite;
	
	public UITexture uiTexture {
		get {
			return mTexture;
		}
	}
	
	public UISprite uiSprite {
		get {
			return mSprite;
		}
	}
	
	/// <summary>
	/// 프로필 이미지를 초기화시키는 함수
	/// </summary>
	/// <param name='prefab'>
	/// 프로필 이미지를 만드는데 필요한 프리팹
	/// </param>
	public void Init(GameObject prefab) {
		// Without a HUD root the component removes itself and no texture is made.
		if(HUDRoot.go == null) 
		{
			Destroy(this);
			return;
		}
		
		// The HUD copy lives under the HUD root, not under this object, and follows this
		// transform.
		GameObject hud = NGUITools.AddChild(HUDRoot.go, prefab);
		
		mTexture = hud.GetComponentInChildren<UITexture>();
		mSprite = hud.GetComponentInChildren<UISprite>();		
		hud.AddComponent<UIFollowTarget>().target = this.transform;
	}
	
	/// <summary>
	/// 게임 오브젝트가 파괴될때 HUD에 찌꺼기가 남지 않도록 방지
	/// </summary>
	void OnDestroy() {
		// Removes the HUD copy made in Init, assumed to be two parents above the texture.
		if(null != mTexture)
		{
			GameObject.Destroy(mTexture.transform.parent.parent.gameObject);
		}
	}
}
