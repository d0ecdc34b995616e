/*
 * Builds the toon loading panel: it tiles a background prefab over the screen height and picks one
 * of four toon image pairs at random. In PvP, when the next level is not the lobby, it also swaps
 * the waiting text sprite.
 */
using UnityEngine;

public class LoadingPanelToon : LoadingPanelBase
{
	public GameObject prefabToonBG;
	public UITexture textureToon1;
	public UITexture textureToon2;
	
	void OnEnable()
	{				
		camera_.backgroundColor = new Color(0.106f,0.051f,  0.012f);
		CreateBG();
		// Random.Range(1, 5) yields 1 to 4, so alpha is A to D.
		char alpha = (char)((int)'A' + (Random.Range(1, 5) - 1));
		CommonUtil.SetTexture(textureToon1, LoadingMain.LoadTexture("ui/loading/" + alpha + "_01.png"));
		CommonUtil.SetTexture(textureToon2, LoadingMain.LoadTexture("ui/loading/" + alpha + "_02.png"));
		
		if(SharedData.GetGameMode() == GameMode.PvP)
		{
			if(_nextLevelName != "lobby_main")
				CommonUtil.SetSprite(textSprite_Waiting, "loding_text_03",1);
		}
	}
	
	void CreateBG()
	{
		// One tile is placed per 85 units of height, plus two. After tile 0 at the center, odd
		// tiles go below and even tiles above, with x flipping every pair; for example, i=3 lands
		// at (23.5, -170).
		int level = (Screen.height / 85) + 2;
		for(int i = 0; i < level; i++)
		{
			float posx = 23.5f;
			
			if(i != 0)
			{
				posx = ((((i - 1) / 2) % 2) == 1)?23.5f:-23.5f;
			}
			
			float posy = 0;
			if (i == 0)
				posy = 0;
			else
				posy = ((((i - 1) / 2 ) + 1) * 85);
			
			if (i % 2 == 1)
				posy = -posy;
			
			GameObject obj = Instantiate(prefabToonBG) as GameObject;
			
			obj.transform.parent = this.transform;
			
			obj.transform.localPosition = new Vector3(posx, posy, 0);
			obj.transform.localScale = Vector3.one;
		}
	}	
}
