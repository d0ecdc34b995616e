/*
 * Scene HUD exposed through a static instance, which Awake sets and OnDestroy clears. Awake fills
 * the main portrait and the tag buttons for the two character slots. HP and level updates are
 * forwarded to that portrait. IsOnGUI tells whether the pointer is over UI by raycasting through
 * the cameras of three UI layers. The PvP and enemy hooks do nothing here and are overridden by
 * the PvP subclass.
 */
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    public static HUDManager instance;
    public PlayerImage player;
    public ClickSummon summonButton;
    
    int[] uiLayers = new int[] {10, 15, 18};   //#10 : UI, #15 : Flag, #18 : PopupLayer
	Camera[] cameraList;
    
    protected virtual void Awake()
    {
        instance = this;
        
        SetPlayerImages();
    }

    void OnDestroy()
    {
        instance = null;
    }

	virtual public void SetPlayerImages()
	{
		player.SetPlayerImage(FriendManager.instance.GetMyCharacter());
		
		// A slot ID above zero means the slot is filled. The slot index becomes the tag button
		// position.
		for(int i = 0; i < 2; ++i)
		{
			if(SharedData.slot[i].Get() > 0)
			{
				int characterID = FriendManager.instance.GetMyCharacterData(SharedData.slot[i].Get()).character;
				LevelUIManager.instance.AddTagButton(i, characterID);
			}
		}
	}
    
    public void SetMyPlayerImage(int characterId)
    {
        player.SetPlayerImage(characterId);
    }
    
    public void UpdateLevel(int characterId, int level)
    {
        player.SetLevel(characterId, level);
    }
    
	public bool IsOnGUI()
	{
		// Cameras are looked up lazily. A layer whose camera is still missing is retried on the
		// next call and skipped for now.
		if(cameraList == null)
		{
			cameraList = new Camera[uiLayers.Length];
		}
		
		for(int i = 0; i < cameraList.Length; ++i)
		{
			if(null == cameraList[i])
			{
				cameraList[i] = NGUITools.FindCameraForLayer(uiLayers[i]);
				
				if(null == cameraList[i])
				{
					continue;
				}
			}
			
			int layer = uiLayers[i];
			
			// On the UI layer, a UICamera with collision turned off makes the method report true
			// at once.
			if(layer == 10)
			{
				UICamera uiCamera = cameraList[i].GetComponent<UICamera> ();
				
				if(uiCamera.IsCollisionEnabled() == false)
				{
					return true;
				}
			}
			
			Ray ray = cameraList[i].ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			// The mask 1 << layer limits the ray to that single layer. For example, layer 15 gives
			// mask 0x8000.
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << layer))
			{
				return true;
			}
		}
		return false;	
	}

	virtual public void UpdateHP(int hp, int maxhp)
	{
		player.UpdateHP(hp, maxhp);
	}
	
	public void OnPartyDead()
	{
		// The summon button is reset only when the whole party is dead.
		if(LevelManager.instance.IsAllPartyDead())
		{
			summonButton.Reset();
		}
	}
	
	virtual public void UpdatePvPHP(int index, int hp, int maxhp)
	{
	}
	
	virtual public void UpdateEnemyHP(int index, int hp, int maxhp)
	{
	}
	
    virtual public void UpdatePvPCooltime(int index, int skillindex, float delta)
    {
    }
    
    virtual public void UpdateEnemyCooltime(int index, int skillindex, float delta)
    {
    }
}
