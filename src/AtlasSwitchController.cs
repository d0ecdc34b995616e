using UnityEngine;


//UIAtlas : 해상도 별 Sprite 들이 한곳에 붙여있는 텍스쳐
//AtlsSwitchController : 단말기 해상도별로 마찬가지로 해상도별 Texture ( Atlas, 용어혼동주의 ) 교체
//AtlasController 는 DLC ( Download Contents ) 관련한 Atlas 들의 Prefab Replace 를 한다.
//AtlsSwitchController 는 언어 및 DLC 적용시 HD / SD 의 Atlas 교체를 담당
public class AtlasSwitchController : MonoBehaviour 
{
	public UIAtlas ReferenceAtlas;	//변경될 Atlas
	public bool localize;			//언어 교체 여부
	
	private GameObject ReplacementAtlas;	//교체될 Atlas

    private UIAtlas oldAtlas_;

	// Use this for initialization
	void Awake() 
	{
        if(!localize)
        {
            if (IsHDSupported()) return;

            ReplacementAtlas = Resources.Load("atlas/" + ReferenceAtlas.name, typeof(GameObject)) as GameObject;
        }
        else
        {
            if (LocalizationModule.IsBaseLanguage())
                return;

            ReplacementAtlas = AssetBundleLoader.Load("ui/" + ReferenceAtlas.name + ".prefab", typeof(GameObject)) as GameObject;
        }

        // Setting replacement makes every widget that uses the reference atlas draw from the
        // loaded atlas; the early returns keep the reference atlas.
        ReferenceAtlas.replacement = ReplacementAtlas.GetComponent<UIAtlas>();
	}

    bool IsHDSupported()
    {
        // 시스템메모리가 512메가보다 적을경우 무시
        if (SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 512)
        {
            return false;
        }

        // SDK 16 미만은 강제로 SD
        if (Plugins.common.sdkVersion < 16)
        {
            return false;
        }

        // 최대 텍스쳐 크기가 4096 이상이면서 HD 해상도가 640 이상이면 HD로 사용
        if (Plugins.common.maxTextureSize >= 4096 && Screen.height >= 640)
        {
            return true;
        }

        return false;
    }
	
	void OnDestroy()
	{
	}
}
