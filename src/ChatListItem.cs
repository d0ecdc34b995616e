/*
 * Builds one chat line from a message by splitting it into plain-text labels and [#key:value]
 * tags, placing each piece to the right of the one before. A tag with key id becomes a clickable
 * user id, a tag with a numeric value becomes a hero tag, and anything else stays as literal text.
 * The message and sender are kept so the line can be rebuilt when the preview width changes.
 */
using UnityEngine;

public class ChatListItem : MonoBehaviour
{
	public bool isEllipses;
	public GameObject idPrefab;
	public GameObject labelPrefab;
	public GameObject characterPrefab;
	public bool isPreview;

	/// <summary>
	/// Running x position for the next piece; each Add method moves it forward by the width of what
	/// it placed.
	/// </summary>
	private float xOffset_ = 0f;
	private bool isSystem_ = false;
	private string mChatMsg, mOpenID;

	public void SetMessage(string openid, string msg)
	{
		isSystem_ = false;

		Set (openid, msg);
	}

	private void Set(string openid, string msg)
	{
		Reset ();

		mChatMsg = msg;
		mOpenID = openid;

		int searchIndex = 0;
		// Example: "hi [#id:bob] x" gives a label "hi ", an id "bob" and a label " x".
		while (true) {
			if (searchIndex >= msg.Length)
				break;

			int keywordIndex = msg.IndexOf ("[#", searchIndex);

			if (keywordIndex == -1) {
				AddLabel (msg.Substring (searchIndex));
				break;
			}

			if (searchIndex != keywordIndex) {
				AddLabel (msg.Substring (searchIndex, keywordIndex - searchIndex));
			}

			int endIndex = msg.IndexOf ("]", keywordIndex);

			// An opening [# with no closing bracket ends parsing, and the rest is shown as text.
			if (endIndex == -1) {
				AddLabel (msg.Substring (keywordIndex));
				break;
			}

			string keyword = msg.Substring (keywordIndex + 2, endIndex - keywordIndex - 2);
			if (ParseKeyword (openid, keyword) == false) {
				// A tag that does not parse is put back as literal text, brackets included.
				AddLabel ("[#" + keyword + "]");
			}

			searchIndex = endIndex + 1;
		}
	}

	public void SetSystemMessage(string openid, string msg)
	{
		isSystem_ = true;

		Set (openid, msg);
	}

	private void Reset()
	{
		xOffset_ = 0;

		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// loop walks the children.
		for (int i = 0; i < transform.childCount; i++) {
			GameObject child = transform.GetChild (i).gameObject;

			Destroy (child);
			mOpenID = null;
			mChatMsg = null;
		}
	}

	private bool ParseKeyword(string openid, string keyword)
	{
		string[] items = keyword.Split (new char[]{ ':' });
		if (items.Length != 2)
			return false;

		// Any two-part tag whose key is not "id" is treated as a hero id, and the tag does not
		// parse if that value is not numeric.
		int heroId;
		if (items [0] == "id")
			AddId (openid, items [1]);
		else if (int.TryParse (items [1], out heroId))
			AddCharacter (items [1]);
		else
			return false;
		return true;
	}

	public void UpdateChatLabel()
	{
		if (mOpenID != null && mChatMsg != null)
			Set (mOpenID, mChatMsg);
	}

	private void AddLabel(string msg)
	{
		GameObject prefab = CreateObject (labelPrefab);

		UILabel label = prefab.GetComponent<UILabel> ();
		msg = msg.Replace ('\n', ' ');
		label.text = msg;
		Vector2 size = label.font.CalculatePrintedSize (msg, label.supportEncoding, label.symbolStyle);
		// Printed width is in font units, so it is multiplied by the label's x scale to get local
		// space.
		xOffset_ += size.x * prefab.transform.localScale.x;
	}

	private void AddId(string openid, string id)
	{
		GameObject prefab = CreateObject (idPrefab);

		ChatId chatId = prefab.GetComponent<ChatId> ();
		// Preview rows get ids that cannot be clicked.
		chatId.disableClick = isPreview;
		xOffset_ += chatId.SetId (openid, id, isSystem_);
	}

	private void AddCharacter(string id)
	{
		if (isPreview == false) {
			GameObject prefab = CreateObject (characterPrefab);

			ChatCharacter chatCharacter = prefab.GetComponent<ChatCharacter> ();
			xOffset_ += chatCharacter.SetCharacter( int.Parse(id));
		}
		else {
			// Preview rows show the hero as a color-tagged name label in place of a clickable hero
			// object.
			AddLabel( "[FF6000]" + CharacterDataManager.GetCharacterName( int.Parse(id)));
		}

	}

	private GameObject CreateObject(GameObject prefab)
	{
		GameObject _object = Instantiate (prefab) as GameObject;
		_object.transform.parent = transform;
		// Each piece is parented to this row and placed at the current x offset with the prefab's
		// own scale.
		_object.transform.localPosition = new Vector3 (xOffset_, 0);
		_object.transform.localScale = prefab.transform.localScale;

		return _object;
	}
}
