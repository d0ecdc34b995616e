/*
 * On click, switches the lobby to the configured scene, or back to the previous scene when scene
 * is None. It then leaves a named breadcrumb through the third-party manager for the main lobby
 * scenes.
 */
using UnityEngine;

public class ClickToSwitchScene : MonoBehaviour {
	public LobbyScene scene;
	public bool lockOnGuestMode = true;

	void OnClick() {
		if( LobbyScene.None == scene ) {
			LobbySceneBase.instance.SwitchToPrevScene();
		}
		else {
			LobbySceneBase.instance.SwitchScene(scene, false);
		}
		
		LeaveBreadcrumb();
	}
	
    private void LeaveBreadcrumb() {
		string name = string.Empty;
		
        switch (scene) {
        case LobbyScene.Manage:
            name = "MyTeam";
            break;
        case LobbyScene.Mission:
            name = "Mission";
            break;
        case LobbyScene.Friend:
            name = "Friends";
            break;
        case LobbyScene.Message:
            name = "Inbox";
            break;
        case LobbyScene.Setting:
            name = "Settings";
            break;
        case LobbyScene.Dungeon:
            name = "Adventure";
            break;
        case LobbyScene.GameMode:
            name = "Battle";
            break;
        case LobbyScene.Shop:
            name = "Store";
            break;
        default:
            return;
        }
		
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb(name);
    }
}
