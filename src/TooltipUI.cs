/*
 * Shows one shared tooltip object, which is created from a prefab on first access, in two modes: a
 * dark panel with a title, a description and optional set labels, and a light bubble with a single
 * description. Skill tooltips are looked up by a "character-skillIndex" key in a table that is
 * parsed once from a JSON text asset. Each Show overload fills the labels, stores the position and
 * calls UpdatePosition, which sizes the background and shifts the panel by the anchor. A positive
 * timeout hides the tooltip from a coroutine; without one, Update hides the dark panel while the
 * left mouse button is held. ShowBubble places the bubble and sets a flag that AlignBubble, run
 * from Update, uses to pull the bubble inside ±800 local units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TooltipUI : MonoBehaviour {
	public UICamera rootCamera;
	public GameObject darkObj;
	public UISprite backSprite;
	public UILabel titleLabel;
	public UILabel descLabel;
	public UILabel setTitleLabel;
	public UILabel setDescLabel;
	public GameObject lightObj;
	public UILabel descLabel2;
	public UISprite backSprite2;

	private float x_;
	private float y_;
	private float iconSize_;
	private TextAnchor alignment_;
	private float timeout_;
	/// <summary>
	/// Static flag that ShowBubble sets and AlignBubble clears after at most one edge correction.
	/// </summary>
	private static bool updateBubble;

	/// <summary>
	/// Maps "character-skillIndex" keys to localized (name, desc) pairs, filled once by
	/// LoadTooltipData.
	/// </summary>
	private Dictionary<string, KeyValuePair<string , string>> dataTable_ = new Dictionary<string, KeyValuePair<string , string>>();

	private static TooltipUI instance_ = null;
	/// <summary>
	/// Clearing the static reference makes the next access of instance create a fresh tooltip from
	/// the prefab.
	/// </summary>
	void OnDestroy() {
		instance_ = null;
	}

	public static void Show(int character, int skillIndex, float x, float y, float iconSize, TextAnchor alignment, float timeout = 0f) {
		instance.LoadTooltipData();
		instance.setTitleLabel.text = string.Empty;
		instance.setDescLabel.text = string.Empty;
		// For character 3 and skill 1 the key is "3-1"; a key missing from the table hides the
		// tooltip instead of showing stale text.
		string key = character + "-" + skillIndex;
		if (!instance.dataTable_.ContainsKey(key)) {
			Hide();
			return;
		}
		KeyValuePair<string , string> data = instance.dataTable_[key];
		Show(data.Key, data.Value, x, y, iconSize, alignment, timeout);
	}

	public static void Show(string title, string desc, float x, float y, float iconSize, TextAnchor alignment = TextAnchor.UpperLeft, float timeout = 0f, float addY = 0f) {
		instance.gameObject.SetActive(true);
		instance.darkObj.SetActive(true);
		instance.lightObj.SetActive(false);
		instance.titleLabel.text = title;
		instance.descLabel.text = desc;
		instance.setTitleLabel.text = string.Empty;
		instance.setDescLabel.text = string.Empty;
		instance.timeout_ = timeout;
		// Stops a countdown from an earlier Show so it cannot hide this tooltip early; a new one
		// starts below only for a positive timeout.
		instance.StopCoroutine("TimeoutRoutine");
		instance.x_ = x;
		instance.y_ = y;
		instance.iconSize_ = iconSize;
		instance.alignment_ = alignment;
		instance.UpdatePosition(x, y, iconSize, alignment, addY);
		// With a timeout of zero the panel stays until Update sees the left mouse button held.
		if (timeout > 0f)
		 	instance.StartCoroutine("TimeoutRoutine", timeout);
	}

	/// <summary>
	/// Follows the same flow as the two-label overload, but fills the set labels, so UpdatePosition
	/// stacks them below the description and grows the background to cover them.
	/// </summary>
	public static void Show(string title, string desc, string setTitle, string setDesc, float x, float y, float iconSize, TextAnchor alignment, float timeout = 0f, float addY = 0f) {
		instance.gameObject.SetActive(true);
		instance.darkObj.SetActive(true);
		instance.lightObj.SetActive(false);
		instance.titleLabel.text = title;
		instance.descLabel.text = desc;
		instance.setTitleLabel.text = setTitle;
		instance.setDescLabel.text = setDesc;
		instance.timeout_ = timeout;
		instance.StopCoroutine("TimeoutRoutine");
		instance.x_ = x;
		instance.y_ = y;
		instance.iconSize_ = iconSize;
		instance.alignment_ = alignment;
		instance.UpdatePosition(x, y, iconSize, alignment, addY);
		if (timeout > 0f)
		 	instance.StartCoroutine("TimeoutRoutine", timeout);
	}

	public static void Hide() {
		// Reads the field rather than the instance property, so hiding never instantiates the
		// prefab.
		if (null == instance_)
			return;

		instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Converts a viewport point (0 to 1 on each axis) to world space through the root UI camera.
	/// Update reapplies x_ and y_ to the bubble every frame, so calling this alone moves a visible
	/// bubble.
	/// </summary>
	public static void SetBubblePosition(Vector3 viewportPos) {
		Vector3 pos = instance.rootCamera.cachedCamera.ViewportToWorldPoint(viewportPos);
		pos.z = 0f;
		instance.x_ = pos.x;
		instance.y_ = pos.y;
	}

	public static void ShowBubble(string desc, Vector3 viewportPos) {
		SetBubblePosition(viewportPos);
		ShowBubble(desc, instance.x_, instance.y_);
	}

	public static void ShowBubble(string desc, float x, float y) {
		instance.gameObject.SetActive(true);
		instance.StopCoroutine("TimeoutRoutine");
		instance.darkObj.SetActive(false);
		instance.lightObj.SetActive(true);
		
		instance.descLabel2.text = desc;
		
		Vector2 descTextSize = CommonUtil.CalculatePrintedSize(instance.descLabel2);
		
		// The background is the printed text size plus 30 units of padding on each side; text 200
		// by 40 gives 260 by 100.
		CommonUtil.SetLocalScale(instance.backSprite2.gameObject, descTextSize.x + 60f, descTextSize.y + 60f);
		instance.lightObj.transform.position = new Vector2(x, y);
		Vector3 localPos = instance.backSprite2.transform.localPosition;
		localPos.x = 0f;
		// The background's local x becomes minus half its width, which is -130 in the example. The
		// label is then placed 30.5 units right of that and half the text height plus 30 above it.
		localPos.x -= instance.backSprite2.transform.localScale.x / 2f;
		instance.backSprite2.transform.localPosition = localPos;
		localPos = instance.backSprite2.transform.localPosition;
		localPos.x += 30.5f;
		localPos.y += descTextSize.y * 0.5f + 30f;
		localPos.z = -1f;
		instance.descLabel2.transform.localPosition = localPos;
		// Lets AlignBubble check the new size against the ±800 limit on the next Update.
		updateBubble = true;
	}

	private void UpdatePosition(float x, float y, float iconSize, TextAnchor alignment, float addY = 0f) {
		//텍스트들의 spacing, 사이즈 구한 후, backSprite의 사이즈 계산
		UILabel[] labels = new UILabel[4] { 
			descLabel,
			titleLabel,
			setDescLabel,
			setTitleLabel,
		};
		Vector2[] texts = new Vector2[4];
		for (int i = 0; i < 4; i++) {
			// Empty labels count as zero size, so they add no width and are skipped in the height
			// range below.
			if(string.IsNullOrEmpty(labels[i].text) == true) {
				texts[i] = Vector2.zero;
			}
			else {
				Vector2 ret1 = labels[i].printSize;
				Vector2 ret2 = CommonUtil.CalculatePrintedSize(labels[i]);
				// Keeps whichever of the two measured sizes is narrower, together with that size's
				// height.
				texts[i] = (ret1.x < ret2.x)? ret1 : ret2;
			}
		}
		titleLabel.transform.parent.position = new Vector3(x, y, 0f);
		// Each set label sits 20 units below the label above it, offset by that label's printed
		// height: desc's height for setTitle and setTitle's height for setDesc.
		setTitleLabel.transform.localPosition = new Vector3(descLabel.transform.localPosition.x, descLabel.transform.localPosition.y - texts[0].y - 20f, 0f);
		setDescLabel.transform.localPosition = new Vector3(setTitleLabel.transform.localPosition.x, setTitleLabel.transform.localPosition.y - texts[3].y - 20f, 0f);
		//backSprite 세팅
		float longestTextX = texts[0].x;
		float longestTextYGap = 0f;
		float minY = 0f;
		float maxY = 0f;
		//위치가 가장 높은 텍스트, 위치가 가장 낮은 텍스트, 길이가 가장 긴 텍스트 구하기
		if(texts[0].y > 0f) {
			// The description spans 0.6 of its printed height above and below its centre. minY and
			// maxY start at 0, so the box always reaches the parent's origin.
			maxY = labels[0].cachedTransform.localPosition.y + (texts[0].y * 0.6f);
			minY = labels[0].cachedTransform.localPosition.y - (texts[0].y * 0.6f);
		}
		for(int i = 1; i < 4; i++) {
			if(longestTextX < texts[i].x) {
				longestTextX = texts[i].x;
			}
			if(texts[i].y > 0f) {
				// Other labels scale their printed height by 32 divided by their x scale, times
				// 0.6: an x scale of 32 gives 0.6, and an x scale of 16 gives 1.2.
				float scale = 32f / labels[i].cachedTransform.localScale.x * 0.6f;

				float max = labels[i].cachedTransform.localPosition.y + (texts[i].y * scale);
				if(maxY < max)
					maxY = max;

				float min = labels[i].cachedTransform.localPosition.y - (texts[i].y * scale);
				if(minY > min)
					minY = min;
			}
		}
		longestTextYGap = maxY - minY;

		// Adds 40 units of padding to both the width and the height.
		longestTextX += 40;
		longestTextYGap += 40;
		//backSprite 크기
		Vector3 backSpriteScale = instance.backSprite.gameObject.transform.localScale;
		backSpriteScale.x = longestTextX;
		backSpriteScale.y = longestTextYGap;
		instance.backSprite.gameObject.transform.localScale = backSpriteScale;
		
		//tooltip 정렬
		Vector3 localPos = instance.titleLabel.transform.parent.localPosition;
		// Left anchors move the panel right by iconSize, centre anchors move it left by half the
		// width, and right anchors move it left by the full width. Middle rows raise it by half
		// the height, and lower rows raise it by the height minus iconSize. For a width of 300
		// with UpperCenter, x drops by 150.
		switch(alignment)
		{
		case TextAnchor.UpperLeft:
			localPos.x += iconSize;
			break;
		case TextAnchor.UpperCenter:
			localPos.x -= longestTextX * 0.5f;
			break;
		case TextAnchor.UpperRight:
			localPos.x -= longestTextX;
			break;
		case TextAnchor.MiddleLeft:
			localPos.x += iconSize;
			localPos.y += longestTextYGap * 0.5f;
			break;
		case TextAnchor.MiddleCenter:
			localPos.x -= longestTextX * 0.5f;
			localPos.y += longestTextYGap * 0.5f;
			break;
		case TextAnchor.MiddleRight:
			localPos.x -= longestTextX;
			localPos.y += longestTextYGap * 0.5f;
			break;
		case TextAnchor.LowerLeft:
			localPos.x += iconSize;
			localPos.y += longestTextYGap - iconSize;
			break;
		case TextAnchor.LowerCenter:
			localPos.x -= longestTextX * 0.5f;
			localPos.y += longestTextYGap - iconSize;
			break;
		case TextAnchor.LowerRight:
			localPos.x -= longestTextX;
			localPos.y += longestTextYGap - iconSize;
			break;
		}
		localPos.y += addY;
		// Keeps the panel's local x at or above -800.
		if(localPos.x < -800f)
			localPos.x = -800f;
		instance.titleLabel.transform.parent.localPosition = localPos;
	}
	
	private void LoadTooltipData()
	{
		// The table loads once; any entry already present skips reloading.
		if (dataTable_.Count > 0)
			return;
		
		TextAsset tooltipDataAsset = AssetBundleLoader.Load("text/data/skillTooltip.txt", typeof(TextAsset)) as TextAsset;

		StringDictionary stringTable = new StringDictionary("skillTooltip.txt");
		
		string id = null;
		string name = null;
		string desc = null;
		
		LitJson.JsonReader reader = new LitJson.JsonReader(tooltipDataAsset.text);
		// id, name and desc carry over between objects, so a field absent from one object keeps
		// the previous object's value. Dictionary.Add throws on a repeated id.
		while (reader.Read())
		{
			if (JsonUtil.IsObjectEndToken(reader))
			{
				dataTable_.Add(id, new KeyValuePair<string, string>(name, desc));
			}
			else if (JsonUtil.IsPropertyToken(reader))
			{
				if (JsonUtil.IsPropertyName(reader, "id"))
					id = JsonUtil.GetValue(reader);
				else if (JsonUtil.IsPropertyName(reader, "name"))
					name = stringTable.Get(JsonUtil.GetValue(reader));
                else if (JsonUtil.IsPropertyName(reader, "desc"))
                    desc = stringTable.Get(JsonUtil.GetValue(reader));
            }
        }
	}

	void Update()
	{
		if (!gameObject.activeSelf)
			return;

		// In dark mode, with no timeout, holding the left mouse button hides the tooltip. In
		// bubble mode, the bubble's position follows x_ and y_ every frame.
		if (instance.darkObj.activeSelf) {
			if (timeout_ <= 0f && Input.GetMouseButton(0)) {
				gameObject.SetActive(false);
			}
		}
		else {
			instance.lightObj.transform.position = new Vector2(x_, y_);
			AlignBubble();
		}
	}

	void AlignBubble() {
		if (!updateBubble)
			return;

		Vector3 localPos = instance.backSprite2.transform.localPosition;

		// Compares the bubble's horizontal extent, the lightObj local x plus and minus half the
		// background width, against ±800. A min of -900 moves the background 100 right; a max of
		// 850 moves it 50 left.
		float max = instance.lightObj.transform.localPosition.x + instance.backSprite2.transform.localScale.x / 2f;
		float min = instance.lightObj.transform.localPosition.x - instance.backSprite2.transform.localScale.x / 2f;
		if (max > 800f) {
			localPos.x -= max - 800f;
			instance.backSprite2.transform.localPosition = localPos;
		}
		else if (min < -800f) {
			localPos.x += (800f + min) * -1f;
			instance.backSprite2.transform.localPosition = localPos;
		}
		else {
			// Inside the limits nothing moves and the flag clears at once.
			updateBubble = false;
		}

		// After a shift, the label is placed relative to the moved background with the same 30.5
		// and 30 offsets that ShowBubble uses.
		if (updateBubble) {
			updateBubble = false;
			instance.backSprite2.transform.localPosition = localPos;
		
			Vector2 ret = CommonUtil.CalculatePrintedSize(instance.descLabel2);
			localPos = instance.backSprite2.transform.localPosition;
			localPos.x += 30.5f;
			localPos.y += ret.y * 0.5f + 30f;
			localPos.z = -1f;
			instance.descLabel2.transform.localPosition = localPos;
		}
	}

	/// <summary>
	/// Started and stopped by name, so Show can cancel a pending countdown with StopCoroutine.
	/// </summary>
	private IEnumerator TimeoutRoutine(float timeout) {
		yield return new WaitForSeconds(timeout);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Lazily loads the prefab from the asset bundle and instantiates it at the origin. The static
	/// methods reach the object through this property, so any of them except Hide can create the
	/// tooltip.
	/// </summary>
	public static TooltipUI instance
	{
		get {
			if (null == instance_) {
				GameObject prefab = AssetBundleLoader.Load("ui/TooltipUI.prefab", typeof(GameObject)) as GameObject;
				GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				instance_ = obj.GetComponent<TooltipUI>();
			}
			return instance_;
		}
	}
}
