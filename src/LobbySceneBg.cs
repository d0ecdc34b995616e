/*
 * Builds the lobby background from a JSON data file. It chooses a background id, which is the
 * player's lobbyBg or, when that is 0, the file's "current" value. It then collects that
 * background's music and per-layer flags and creates one stretched UITexture child per layer.
 * Start plays the music when the player is in the lobby and keeps scrolling a layer flagged as
 * cloud.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LobbySceneBg : MonoBehaviour
{
	/// <summary>
	/// Flags for one texture layer: whether it has a separate alpha texture, and whether it is the
	/// scrolling cloud.
	/// </summary>
	private struct sData
	{
		public bool hasAlpha;
		public bool isCloud;
	}
	
	private UITexture bgTextureCloud_;
	/// <summary>
	/// Used when the file gives no "bgm" for the chosen id.
	/// </summary>
	private string bgm_ = "lobby_bgm";
	
	private void Awake()
	{
		List<sData> list = new List<sData>();
		sData data = new sData(); 
		// Id of the "bg" entry being read. Each entry's "id" must come before its "bgm" and
		// "texture", or those are matched against the previous id.
		int id = 0;
		int currentId = (int)FriendManager.instance.lobbyBg;
		
		TextAsset asset = AssetBundleLoader.Load("text/data/lobbyBgData.txt", typeof(TextAsset)) as TextAsset;
		JsonReader reader = new JsonReader(asset.text);
		
		while(reader.Read())
		{
			if(JsonUtil.IsPropertyName(reader, "current"))
			{
				// The player's choice wins. The file's "current" value is used only when that
				// choice is 0.
				if(currentId == 0)
				{
					currentId = JsonUtil.GetValueInt(reader);
				}
			}
			else if(JsonUtil.IsPropertyName(reader, "bg"))
			{
				while(reader.Read() && !JsonUtil.IsArrayEndToken(reader))
				{
					if(JsonUtil.IsPropertyName(reader, "id"))
					{
						id = JsonUtil.GetValueInt(reader);
					}
					else if(JsonUtil.IsPropertyName(reader, "bgm") && id == currentId)
					{
						bgm_ = JsonUtil.GetValue(reader);
					}
					else if(JsonUtil.IsPropertyName(reader, "texture"))
					{
						while(reader.Read() && !JsonUtil.IsArrayEndToken(reader))
						{
							// A layer is added only when its object closes and its entry matches
							// the chosen id. List index i is therefore the layer number used in
							// the file names below.
							if(JsonUtil.IsObjectEndToken(reader) && id == currentId)
							{
								list.Add(data);
							}
							else if(JsonUtil.IsObjectStartToken(reader))
							{
								// data is one reused struct, so its flags are reset at each new
								// object. Adding it to the list stores a copy.
								data.hasAlpha = false;
								data.isCloud = false;
							}
							else if(JsonUtil.IsPropertyToken(reader))
							{
								if(JsonUtil.IsPropertyName(reader, "alpha_texture"))
								{
									data.hasAlpha = JsonUtil.GetValueBoolean(reader);
								}
								else if(JsonUtil.IsPropertyName(reader, "cloud"))
								{
									data.isCloud = JsonUtil.GetValueBoolean(reader);
								}
							}
						}
					}
				}
			}
		}
		
		for(int i = 0; i < list.Count; i++)
		{
			GameObject obj = new GameObject("Texture", typeof(UITexture), typeof(UIStretch));
			obj.transform.parent = transform;
			obj.layer = gameObject.layer;
			// Each layer sits one unit further along -z than the one before it.
			obj.transform.localPosition = new Vector3(0f, 0f, -i);
			
			UIStretch stretch = obj.GetComponent<UIStretch>();
			stretch.style = UIStretch.Style.Both;
			
			UITexture texture = obj.GetComponent<UITexture>();
			// Example: id 3, layer 0 loads "ui/bg/main3_0.png". An alpha layer also loads
			// "ui/bg/main3_0_alpha.png".
			Texture tex = AssetBundleLoader.Load( string.Format("ui/bg/main{0}_{1}.png", currentId, i), typeof(Texture) ) as Texture;
			texture.mainTexture = tex;
			
			if(list[i].hasAlpha)
			{
				texture.shader = Shader.Find("Extend/UI");
				texture.material.shader = Shader.Find("Extend/UI");
				texture.alphaTexture = AssetBundleLoader.Load( string.Format("ui/bg/main{0}_{1}_alpha.png", currentId, i), typeof(Texture) ) as Texture;
			}
			else
			{
				texture.shader = Shader.Find("Unlit/Transparent Colored");
				texture.material.shader = Shader.Find("Unlit/Transparent Colored");
			}
			
			if(list[i].isCloud)
			{
				// If more than one layer is flagged as cloud, the last one is the one that
				// scrolls.
				bgTextureCloud_ = texture;
			}
		}
	}

	private IEnumerator Start()
	{
		if( true == CommonUtil.IsInLobby() )
			AudioManager.PlayBGM(bgm_, true);
		if(null == bgTextureCloud_)
			yield break;
		while(true)
		{
			Rect rt = bgTextureCloud_.uvRect;
			// Shifts the cloud by 0.0002 each frame, so its speed depends on the frame rate. At 60
			// fps that is 0.012 per second, about 83 seconds per full texture width.
			rt.x -= 0.0002f;
			bgTextureCloud_.uvRect = rt;
			yield return null;
		}
	}
}
