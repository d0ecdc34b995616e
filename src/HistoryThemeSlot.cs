/*
 * Builds the character grid for one theme. UpdateUI stores the theme, destroys the previous slot
 * instances, instantiates one prefab per id from HistoryMain.historyTabDataDic under the theme's
 * int value, and sets the header label and icon. SortList and its helpers group ids into evolution
 * chains and order them by chain size and grade.
 */
using UnityEngine;
using System.Collections.Generic;

public class HistoryThemeSlot : MonoBehaviour 
{
	public UILabel themeLabel;
	public UISprite themeIcon;
	public GameObject prefab;

	private CharacterTheme _theme;
	/// <summary>
	/// Holds the instantiated slots so the next rebuild can destroy them.
	/// </summary>
	private List<GameObject> slotList = new List<GameObject>();

	void Awake()
	{
		
	}

	// キャラクタースロット一覧
	void UpdateList()
	{
		removeSlotList();

		// Slots go nine per row, starting at (85,-104), 170 apart horizontally and 212 down per
		// row. For example, after the ninth id index is 9, so the tenth id goes to (85,-316).
		Vector3 basePos = new Vector3( 85.0f, -104.0f, 0.0f );

		int index = 0;

		// Throws KeyNotFoundException if the theme's int value is not a tab value in
		// HistoryList.txt.
		List<int> histroyList = HistoryMain.historyTabDataDic[(int)_theme];
		foreach ( int id in histroyList )
		{
			GameObject obj = (GameObject)Instantiate( prefab );
			obj.transform.parent = transform;
			obj.transform.localPosition = basePos;
			obj.transform.localScale = Vector3.one * 2.0f;

			obj.GetComponent<HistoryMonsterSlot>().SetData( id, _theme );
			slotList.Add( obj );

			// 次の位置に進める
			index = index + 1;
			if ( (index % 9) == 0 )
			{
				basePos.x = 85.0f;
				basePos.y -= 212.0f;
			}
			else
			{
				basePos.x += 170.0f;
			}
		}
	}

	void removeSlotList()
	{
		foreach ( GameObject go in slotList )
		{
			// DestroyImmediate removes the old children at once, before the new ones are added in
			// the same call.
			DestroyImmediate( go );
		}
		slotList.Clear();
	}

	// 表示更新
	public void UpdateUI( CharacterTheme theme )
	{
		_theme = theme;
		// キャラクター一覧を生成
		UpdateList();

		themeLabel.text = getHistoryThemeSlotLabel(_theme);
		CommonUtil.SetSprite( themeIcon, getHistoryThemeSlotIcon(_theme), 1.0f );
	}

	void SortList( ref List<int> list )
	{
		// Each id joins the room of the first already-mapped id reached by following
		// GetCharacterEvolveID from it; if none is found, it opens a new room. The id and its
		// whole evolve chain are then mapped to that room. For example, with 1 evolving to 2 and
		// list [2,1], 2 opens room 0; then 1 follows to 2 and joins room 0.
		List<List<int>> rooms = new List<List<int>>();
		Dictionary<int, int> rooms_index = new Dictionary<int, int>();

		for ( int i = 0; i < list.Count; ++i )
		{
			int id = list[i];
			int room_number = FindRoomNumber( rooms_index, id );
			if ( room_number < 0 )
			{	// 新しい部屋を作る
				room_number = rooms.Count;
				rooms.Add(new List<int>());
			}

			// 部屋割り
			InsertRoomNumber( rooms_index, id, room_number );
			if ( ! rooms[room_number].Contains(id) )
			{
				rooms[room_number].Add( id );
			}
		}

		list.Clear();
		// Rooms are ordered by size, smallest first, and each room's ids by grade and then id,
		// before being flattened back into list. Equal-size rooms have no fixed relative order,
		// since List.Sort is not stable.
		rooms.Sort( SortRoom );
		for ( int i = 0; i < rooms.Count; ++i )
		{
			rooms[i].Sort( SortRoom );
			for ( int j = 0; j < rooms[i].Count; ++j )
			{
				list.Add(rooms[i][j]);
			}
		}
	}

	int FindRoomNumber( Dictionary<int, int> rooms_index, int id )
	{
		// Walks the evolve chain until an id is found in the map or GetCharacterEvolveID returns a
		// value ≤ 0, in which case it returns -1.
		do
		{
			if ( rooms_index.ContainsKey( id ) )
			{
				return rooms_index[id];
			}

			// 登録の済んでいるIDに含まれるまで進化検索
			id = CharacterDataManager.GetCharacterEvolveID( id );
		} while ( id > 0 );

		// 見つからない
		return -1;
	}

	void InsertRoomNumber( Dictionary<int, int> rooms_index, int id, int room_number )
	{
		// Maps the id and every later id in its chain that is not yet mapped, so an earlier room
		// assignment is never overwritten.
		do
		{
			if ( ! rooms_index.ContainsKey( id ) )
			{
				rooms_index.Add( id, room_number );
			}

			// 登録の済んでいるIDに含まれるまで進化検索
			id = CharacterDataManager.GetCharacterEvolveID( id );
		} while ( id > 0 );
	}


	public static int SortRoom( List<int> a, List<int> b )
	{
		// 人数生が少ない順で結合する
		if ( a.Count < b.Count ) { return -1; }
		else if ( a.Count > b.Count ) { return  1; }
		return 0;
	
	}

	public static int SortRoom( int a, int b )
	{
		// 進化先をリストに後に追加する
		int a_grade = CharacterDataManager.GetCharacterGrade( a );
		int b_grade = CharacterDataManager.GetCharacterGrade( b );

		// Gradeが低いIDを先に処理する
		if ( a_grade < b_grade ) { return -1; }
		else if ( a_grade > b_grade ) { return  1; }
		else
		{
			if ( a < b ) { return -1; }
			else if ( a > b ) { return  1; }
			return 0;
		}
	}

	

	// アイコンスプライト
	private string getHistoryThemeSlotIcon(CharacterTheme theme)
	{
		// Themes not listed return an empty sprite name; the label method below likewise returns
		// an empty string.
		switch(theme)
		{
			case CharacterTheme.Crystal:
				return "ico_send_gold";
			case CharacterTheme.Nature:
				return "ico_nature";
			case CharacterTheme.Water:
				return "ico_swamp";
			case CharacterTheme.Darkness:
				return "ico_darkness";
			case CharacterTheme.Fire:
				return "ico_flame";
			case CharacterTheme.Star:
				return "ico_star";
			case CharacterTheme.Hero:
				return "ico_hero2";
			case CharacterTheme.Event:
				return "ico_balloons";
		}

		return string.Empty;
	}

	// アイコンラベル
	private string getHistoryThemeSlotLabel(CharacterTheme theme)
	{
		switch(theme)
		{
			case CharacterTheme.Crystal:
				return Localization.LocalizeStatic("COMMON58");
			case CharacterTheme.Nature:
				return Localization.LocalizeStatic("COMMON51");
			case CharacterTheme.Water:
				return Localization.LocalizeStatic("COMMON52");
			case CharacterTheme.Darkness:
				return Localization.LocalizeStatic("COMMON53");
			case CharacterTheme.Fire:
				return Localization.LocalizeStatic("COMMON54");
			case CharacterTheme.Star:
				return Localization.LocalizeStatic("COMMON55");
			case CharacterTheme.Hero:
				return Localization.LocalizeStatic("COMMON56");
			case CharacterTheme.Event:
				return Localization.LocalizeStatic("COMMON57");
		}
		
		return string.Empty;
	}
}
