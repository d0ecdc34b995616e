using UnityEngine;

//FontSwitchController : 언어 교체시 같은 UIFont 를 갖는 Window 들의 Font 를 동시에 교체시키기 위한 클래스
public class FontSwitchController : MonoBehaviour {
	
	public UIFont ReferenceFont;	//변경시킬 Font 대상 UIFont
	private GameObject ReplacementFont;	//변경될 Font의 Prefab

    private UIFont oldFont_;
	
	void Awake ()
    {
		Switch();
    }
	
	void OnDestroy() 
    {
    }

    public void Switch()
    {
        Localization.instance.Init();

        // This branches on the current replacement, so ReferenceFont must already have one.
        // Non-dynamic fonts come from downloaded content and dynamic ones from Resources.
        if ( false == ReferenceFont.replacement.isDynamic)
        {
            ReplacementFont = AssetBundleLoader.Load("font/" + ReferenceFont.name + ".prefab", typeof(GameObject)) as GameObject;
        }
        else if (LocalizationModule.GetLanguageCode() == "ru") //러시아 폰트 변경
        {
            ReplacementFont = Resources.Load("font/localization/ru/" + ReferenceFont.name, typeof(GameObject)) as GameObject;
        }
        else
        {
            ReplacementFont = Resources.Load("font/localization/" + ReferenceFont.name, typeof(GameObject)) as GameObject;
        }

        // A failed load keeps the previous replacement.
        if (null != ReplacementFont)
        {
            ReferenceFont.replacement = ReplacementFont.GetComponent<UIFont>();
        }
    }
}
