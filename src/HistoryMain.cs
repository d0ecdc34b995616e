/*
 * Drives the character history screen. The first Awake parses HistoryList.txt into a static map
 * from tab number to character ids, which HistoryThemeSlot reads to build its grid. The screen
 * shows an opened-over-total counter and a detail pane for a character picked from the list. Slot
 * clicks arrive as UI_SELECT_HISTORY_SLOT events, and UI_UPDATE events refresh the counter and the
 * list. The list panel is hidden in Awake and shown again in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class HistoryMain : MonoBehaviour
{
	public GameObject characterInfo;
	public LobbyCharacterView characterView;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UIImageGauge gradeGauge;
	public UILabel atkTypeLabel;
	public UILabel hpLabel;
	public UILabel atkLabel;
	public UILabel defLabel;
	public MyCharacterSkillIcons skillIcons;
	public UISprite maxLevelSprite;

	// カウンタ
	public UILabel countLabel;

	// panel
	public UIPanel listPanel;

	// 一覧部分
	public HistoryList _historyList;

	/// <summary>
	/// The map is static, so the file is parsed once per process and shared by every instance. Keys
	/// are the tab values from the file; values are the ids under that tab's detail array.
	/// </summary>
	public static Dictionary<int, List<int>> historyTabDataDic = null;

	void Awake()
	{
		if (historyTabDataDic == null)
		{
			historyTabDataDic = new Dictionary<int, List<int>>();
			
			TextAsset txt = AssetBundleLoader.Load("text/data/HistoryList.txt", typeof(TextAsset)) as TextAsset;
			if (txt != null)
			{
				LitJson.JsonReader reader = new LitJson.JsonReader(txt.text);
				
				int tab = 0;
				List<int> ids = null;
				// This is a flat token scan. A tab property sets the current key, and the
				// following detail array is collected until its end token, then stored under that
				// key. For example, {"tab":0,"detail":[3,5]} adds 0 → [3,5]. A repeated tab value
				// makes Add throw.
				while (reader.Read())
				{
					if (JsonUtil.IsPropertyToken(reader))
					{
						if (JsonUtil.IsPropertyName(reader, "tab"))
						{
							tab = JsonUtil.GetValueInt(reader);
						}
						else if (JsonUtil.IsPropertyName(reader, "detail"))
						{
							while (reader.Read())
							{
								if (JsonUtil.IsArrayEndToken(reader))
								{
									historyTabDataDic.Add(tab, ids);
									break;
								}
	
								if (JsonUtil.IsArrayStartToken(reader))
								{
									ids = new List<int>();
								}
								else
								{
									int id = JsonUtil.GetValueInt(reader);
									ids.Add(id);
								}
							}
						}
					}
				}
			}
		}

		if ( null != LobbySceneBase.instance )
		{
			LobbySceneBase.instance.historyMain = gameObject;
		}
		
		listPanel.gameObject.SetActive( false );
	}

	void Start()
	{
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
		SingletonMono<EventManager>.Instance.addEventListener( CustomEventObj.UI_SELECT_HISTORY_SLOT, gameObject, "SelectCharacter");

		listPanel.gameObject.SetActive( true );

		UpdateCount();
	}

	void OnEnable()
	{
		UpdateUI();
	}

	void OnDisable()
	{
	}

	void OnBack()
	{
		CharacterDataManager.SetHistoryNew( -1, false );
	}

	void UpdateUI()
	{
		UpdateCount();
	}

	void SelectCharacter( CustomEventObj evt )
	{
		int id = (int)evt.arguments["id"];

		characterInfo.SetActive( true );

		characterView.LoadCharacter( 1 , id, false );

		// Level, stats and the max-level marker all use the character's maximum level, not an
		// owned level.
		levelLabel.text = Localization.Localize( "PRIVETOR_COMMON_LEVEL" ) + CharacterDataManager.GetMaxLevel( id );
		nameLabel.text =  CharacterDataManager.GetCharacterName( id );
		atkTypeLabel.text = Localization.Localize( "ATKTYPE" + (int)CharacterDataManager.GetAttackType( id ) );

		int grade = CharacterDataManager.GetCharacterGrade( id );
		gradeGauge.SetCharacter( id );

		sStatusData status = CharacterDataManager.GetStatusData( -1, id, CharacterDataManager.GetMaxLevel( id ), CharacterType.Player, false );
		hpLabel.text = status.hp.ToString();
		atkLabel.text = status.atk.ToString();
		defLabel.text = status.def.ToString();

		skillIcons.UpdateUI( id );

		maxLevelSprite.gameObject.SetActive( CharacterDataManager.IsHistoryMaxLv( id ) );
	}

	void UpdateCount()
	{
		// The denominator is the number of ids across all history tabs, not per theme.
		countLabel.text = string.Format( Localization.Localize( "LOBBY11" ), CharacterDataManager.GetOpenedCharacterCount(),GetTotalHistoryMonster());

		if (_historyList != null)
			_historyList.UpdateUI();
	}

	void Update()
	{
		// The back key closes only the detail pane, and only while it is open.
		if ( characterInfo.activeSelf )
		{
			if ( CommonUtil.IsBackKeyPressed( characterInfo ) )
			{
				characterInfo.SetActive( false );
			}
		}
	}

	private int GetTotalHistoryMonster()
	{
		int index = 0;

		// This indexes the map by 0..Count-1, so the tab keys in the file must be exactly 0 to
		// Count-1. A gap throws KeyNotFoundException.
		for( int i = 0 ; i < historyTabDataDic.Count ; i++ )
		{
			index += historyTabDataDic[i].Count;
		}

		return index;
	}
}
