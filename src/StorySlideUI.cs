/*
 * Plays a looping story slideshow while enabled. OnEnable parses storyText into an
 * id-to-localized-text table, then a coroutine shows each slide's texture and text for ten
 * seconds. After the last slide (index maxStory), the round counts as finished, the close button
 * appears and playback restarts at slide 0. Closing stops the coroutine and returns control to
 * TitleMain, which either ends patching or just closes the slideshow.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using LitJson;

public class StorySlideUI : MonoBehaviour
{
	public UITexture patchTexture;
	public UIButton closeButton;
    public UILabel storyLabel;

	public TextAsset storyText;
	
	private int time = 0;
	private int maxStory;
	private Hashtable storyData = new Hashtable();

	public bool oneRoundFinished = false;
	
	void OnDestroy()
	{ 
		StopCoroutine("LoadStory");
	}
	
	void OnEnable()
	{ 
		LoadPatchStoryData();
		ReadyPatchStroy();
	}
	
	private void ReadyPatchStroy()
	{
		SetOneRoundFinish(false);
		StartCoroutine("LoadStory");
	}
	
	private IEnumerator LoadStory()
	{
		int step = 0;
		while(true)
		{
			// time counts seconds since the last change; ClickNext resets it to force the next
			// slide on the next tick.
			if(time == 0 || time % 10 == 0)
			{
				CommonUtil.SetTexture(patchTexture, LoadTexture(step.ToString()));
				CommonUtil.ResizingBackgroundForTexture(patchTexture, 175f, 96f);
				
				storyLabel.text = storyData[step].ToString();
				time = 0;
				step++;
			}
			
			// With maxStory 3, slides 0 to 3 are shown before the round finishes.
			if(step > maxStory)
			{
				SetOneRoundFinish(true);
				step = 0;
			}
			
			time++;
			yield return new WaitForSeconds(1);
		}
	}
	
	private void SetOneRoundFinish(bool o)
	{
		oneRoundFinished = o;
		closeButton.gameObject.SetActive(o);
	}
	
	private void ClickNext()
	{
		time = 0;
	}
	
	private void OnClose()
	{
		StopCoroutine("LoadStory");

		if(SingletonMono_DestoryType<PatchSystem>.Instance.IsFinishPatch() == true)
		{
			TitleMain.instance.OnPatchEnded();
		}
		else 
		{	
			TitleMain.instance.CloseStorySlideUI();
		}
	}

	private Texture LoadTexture(string filename)
	{
		string filePath = "ui/title/story/StoryPanel_" + filename;
		return (Texture)Resources.Load(filePath, typeof(Texture));
	}
	
	/*
		1. load txt file
		2. parse file from json
		3. put file to store dictionary
	*/
	private void LoadPatchStoryData()
	{ 
		storyData.Clear();
		int id = 0;
		string story = string.Empty;
		JsonReader reader = new JsonReader(storyText.text);
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyToken(reader))
			{
				if(JsonUtil.IsPropertyName(reader, "id"))
				{
					id = JsonUtil.GetValueInt(reader);
				}
				else if(JsonUtil.IsPropertyName(reader, "story"))
				{
					story = Localization.Localize(JsonUtil.GetValue(reader));
				}
				else if(JsonUtil.IsPropertyName(reader, "max"))
				{
					maxStory = JsonUtil.GetValueInt(reader);
				}
			}
			else if(JsonUtil.IsObjectEndToken(reader) && !string.IsNullOrEmpty(story))
			{
				// Each object with a non-empty story is stored under the last id read; ids must be
				// unique, because Hashtable.Add throws on a repeated key.
				storyData.Add(id, story);
				story = string.Empty;
			}
		}
	}
}
