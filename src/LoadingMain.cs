/*
 * Manages a loading scene loaded on top of the current one. LoadLevel additively loads the
 * "loading" scene and remembers the target level. Awake registers the single instance and reads
 * the image table once, and Start frees memory, begins the target load and shows a panel.
 * OnLoadLevelComplete destroys the loading object and restores the chat UI. Stage images sit in
 * static tables keyed by stage or mode id, with a key offset separating entries that lack
 * when_enter.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
	
public class LoadingMain : MonoBehaviour
{
	private enum LoadingPanelIndex {
			Character,
			Tip,
			Toon
	}

	private enum ModeId
	{
		/// <summary>
		/// These values replace the stage index as the image key for boss, PvP and survival modes.
		/// </summary>
		Boss = 10,
		PVP_Newbie = 11,
		PVP = 12,
		Survival = 13
	}

	private class ImageData
	{
		public string filename;
		public bool platform;
	}
	/// <summary>
	/// Set in Awake and cleared in OnDestroy or OnLoadLevelComplete; IsLoading and
	/// OnLoadLevelComplete test it for null.
	/// </summary>
	private static LoadingMain instance_ = null;
	private static string nextLevelName_;

	public LoadingPanelBase[] _loadingPanels;

	private static Dictionary<int, ImageData> stageImageTable_ = new Dictionary<int, ImageData>();
	private static List<ImageData> randomImageList_ = new List<ImageData>();
	/// <summary>
	/// Separates two image sets in one table: key = stage for when_enter entries, and stage +
	/// 100000 otherwise. For example, stage 3 without when_enter is stored under 100003.
	/// </summary>
	private static readonly int KEY_OFFSET = 100000;
	
	public static void LoadLevel( string levelName )
	{
		BattleLogManager.LogClear();

		// おしゃべり吹き出しを隠す
		ChatUI.Show( false );

		Application.LoadLevelAdditive( "loading" );
		// Static, because the loading scene's own LoadingMain reads it in Start and GetStageImage.
		nextLevelName_ = levelName;
	}

	//シーン切り替え完了
	public static void OnLoadLevelComplete()
	{
		if ( null == instance_ )
		{
			// Without a loading instance this returns at once, so chat is left untouched.
			return;
		}

		Object.Destroy( instance_.gameObject );
		instance_ = null;

		// おしゃべり吹き出しを表示
		ChatUI.Show( true );
		ChatUI.ShowPreview( SharedData.GetGameMode() != GameMode.PvP );
	}

	public static bool IsLoading()
	{
		if ( null == instance_ )
		{
			return false;
		}

		return instance_.gameObject.activeSelf;
	}


	void Awake()
	{	
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb( "Before Loading Screen" );
		instance_ = this;

		// 初期化時すべてのページを非表示に
		foreach( LoadingPanelBase panel in _loadingPanels ) {
			panel.gameObject.SetActive( false );
		}

		// The tables are static and survive between loads, so the file is parsed only once. A
		// missing file leaves them empty, and the next Awake tries again.
		if ( stageImageTable_.Count == 0 )
		{
			// 画像情報の読み込み
			LoadImageData();
		}
	}
	
	void OnDestroy()
	{
		instance_ = null;


		// Unloads unused assets and forces a generation-0 collection as the loading screen goes
		// away, the same as in Start.
		Resources.UnloadUnusedAssets();
		System.GC.Collect( 0, System.GCCollectionMode.Forced );
		System.GC.WaitForPendingFinalizers();

		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb( "After Loading Screen" );
	}
	
	void Start()
	{
		// リソースのアンロード
		Resources.UnloadUnusedAssets();
	    System.GC.Collect( 0, System.GCCollectionMode.Forced );
	    System.GC.WaitForPendingFinalizers();

		//バトルシーンの読込を開始
		LevelLoaderUtil.LoadLevelAdditive( nextLevelName_, gameObject );
		LoadingPanelBase loadingPanel = null;

		// Integer Random.Range(1,10) yields 1–9, so %2 gives panel 1 for the five odd values and
		// panel 0 for the four even ones. Index 2 is never chosen here.
		loadingPanel = _loadingPanels[Random.Range(1, 10) % 2];

		loadingPanel.NextLevelName = nextLevelName_;

		// パネル表示
		loadingPanel.gameObject.SetActive( true );
	}


	private static Texture GetStageImage()
	{
		int stage = SharedData.stageIndex;
		switch (SharedData.GetGameMode())
		{
		case GameMode.PvP:
			if (FriendManager.instance.b_newbiePvp)
				stage = (int)ModeId.PVP_Newbie;
			else
				stage = (int)ModeId.PVP;
			break;
		case GameMode.Survivor:
			stage = (int)ModeId.Survival;
			break;
		case GameMode.Boss:
			stage = (int)ModeId.Boss;
			break;
		}

		// A lobby target switches to the offset key, i.e. the entry stored without when_enter for
		// that stage.
		if ( nextLevelName_.Contains( "lobby" ) )
		{
			stage += KEY_OFFSET;
		}

		if ( ! stageImageTable_.ContainsKey( stage ) )
		{
			return null;
		}

		return LoadTexture( stageImageTable_[stage] );
	}

	public static Texture GetRandomImage()
	{
		// Integer Range excludes its maximum, so tips 2 through 9 are chosen.
		int idx = Random.Range(2,10);
		
		return LoadTexture( "loading/LoadingTip_" + idx + ".png" );
	}
	
	static private Texture LoadTexture( ImageData data )
	{
		string path = "ui/loading/" + data.filename + ".png";

		return LoadTexture( path );
	}

	static public Texture LoadTexture( string filename )
	{
		Debug.Log("Loading Image:" + filename);
		// The ui_loading bundle is loaded around the texture fetch and unloaded right after it,
		// when it was returned.
		AssetBundleInfo bundle = SingletonMono<AssetBundleMgr>.Instance.LoadAssetBundle( "ui_loading" );

		Texture t = AssetBundleLoader.Load( filename, typeof( Texture ) ) as Texture;

		if ( bundle != null ) bundle.Unload();

		return t;
	}

	/*
	 * resorces/text/data/loadingImage.txt
	 * 	
	  [
	    {	// ランダムで使われる画像
	      "random": true,
	      "filename": "LoadingTip_10",
	      "platform": true
	    },
	    {	// ステージに紐づいた画像
	        "stage": 0,	// 路地裏
	        "filename" : "路地裏に紐づく画像FileName",
	        "platform": true
	    }
	  ]
	 *
	 */
	// 画像情報の読み込み
	private static void LoadImageData()
	{
		TextAsset txt = AssetBundleLoader.Load( "text/data/loadingImage.txt", typeof(TextAsset) ) as TextAsset;
		if ( null == txt )
		{
			return;
		}
		
		JsonReader reader = new JsonReader( txt.text );

		int stage = 0;
		bool random = false;
		bool whenEnter = false;
		ImageData data = null;
		// Each object start resets the fields, and properties fill them. Each object end files the
		// entry into the random list, or under its stage key plus KEY_OFFSET when when_enter is
		// false or absent. A duplicate key is logged and the later entry dropped.
		while ( reader.Read() )
		{
			if ( JsonUtil.IsObjectStartToken( reader ) )
			{
				data = new ImageData();
				random = false;
				whenEnter = false;
				stage = 0;
			}
			else if ( JsonUtil.IsObjectEndToken( reader ) )
			{
				if ( random )
				{
					randomImageList_.Add( data );
				}
				else
				{
					if ( !whenEnter ) { // when_exit
						stage += KEY_OFFSET;
					}

					// ステージに紐づいたもの
					if ( stageImageTable_.ContainsKey( stage ) )
					{
						Debug.LogError( "LoadingImage Already Exist : " + stage );
					}
					else
					{
						stageImageTable_.Add( stage, data );
					}
				}

				data = null;
			}
			else if( JsonUtil.IsPropertyToken( reader ) )
			{
				if ( JsonUtil.IsPropertyName( reader, "random" ) )
				{
					random = JsonUtil.GetValueBoolean( reader );
				}
				else if ( JsonUtil.IsPropertyName( reader, "stage" ) )
				{
					stage = JsonUtil.GetValueInt( reader );
				}
				else if ( JsonUtil.IsPropertyName( reader, "when_enter" ) )
				{
					whenEnter = JsonUtil.GetValueBoolean( reader );
				}
				else if ( JsonUtil.IsPropertyName( reader, "filename" ) )
				{
					// filename and platform must appear inside an object, since data is null
					// between objects.
					data.filename = JsonUtil.GetValue( reader );
				}
				else if ( JsonUtil.IsPropertyName( reader, "platform" ) )
				{
					data.platform = JsonUtil.GetValueBoolean( reader );
				}
			}
		}
	}
}
