/*
 * Lazily finds or creates the attendance popup and shows it only when a new attendance is flagged.
 * When it closes, or is skipped, it runs one follow-up lobby action chosen by the code passed to
 * Show. While shown, it turns off collision on every other UI camera so that only rootCamera takes
 * input, and it restores those cameras on hide. Show clears attendance_new, so the popup cannot
 * open again for the same attendance.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttendancePopupUI : MonoBehaviour {
	// singleton
	private static AttendancePopupUI instance_ = null;
	public static AttendancePopupUI instance {
		get {
			if( null == instance_ ) {
				// Reuses a popup already in the scene, or else loads the prefab from an asset
				// bundle; either way the instance starts inactive until Show.
				instance_ = FindObjectOfType( typeof( AttendancePopupUI ) ) as AttendancePopupUI;
				if( null == instance_ ) {
					// 처음 호출
					GameObject original = AssetBundleLoader.Load( "ui/AttendancePopupUI.prefab", typeof( GameObject ) )as GameObject;
					GameObject instantiated = Instantiate( original, Vector3.zero, Quaternion.identity ) as GameObject;
					instance_ = instantiated.GetComponent<AttendancePopupUI>();
				}

				instance_.gameObject.SetActive( false );
			}
			return instance_; }
	}
	
	void Start() {
	}

	void OnDestroy() {
		instance_ = null;
	}

	public UICamera rootCamera;

	// show & hide proc
	private int onHideAction_;

	public void Show( int onHideAction ) {
		onHideAction_ = onHideAction;
		
		// Goes straight to the follow-up action when there is no new attendance, or when the
		// unlocked stage theme is anything other than None or Nature.
		if( 0 == FriendManager.instance.myData.attendance_new || SharedData.unlockedStageTheme != StageTheme.None && SharedData.unlockedStageTheme !=  StageTheme.Nature ) {
			OnClose();
			return;
		}

		TutorialUI.Hide();
		EnableCollision( false );
		gameObject.SetActive( true );
		
		// 재진입차단..
		FriendManager.instance.myData.attendance_new = 0;
	}

	void Hide() {
		EnableCollision( true );
		gameObject.SetActive( false );
		OnClose();
	}
	
	void OnClose() {
		TutorialUI.Hide();
		// Codes 1 to 6 pick fixed lobby actions; any other value is passed on as a tutorial id,
		// e.g. 7 shows tutorial 7.
		switch ( onHideAction_ ) 
		{
		case 1:		// 로비보상
			LobbyMain.instance.ShowRewardPanel();	
			break;
		case 2:		// 만렙축하
			MaxLevelPopupUI.instance.Show();
			break;
		case 3:		// 해금
			LobbyMain.instance.StartReleaseLock();
			break;
		case 4:		// 맵로딩(맨처음 시나리오부터)
			LobbyMain.instance.SendStageButton();
			break;
		case 5:			// 맵 로딩 (조조 첫번째)
			SharedData.stageIndex = 10101;
			LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, false);
			break;
		case 6:	// 튜토리얼 (첫번째)
			TutorialUI.Show( 315, LobbyMain.instance.gameObject );
			break;
		default:
			TutorialUI.Show( onHideAction_, LobbyMain.instance.gameObject );
			break;
		}
	}

	// back key
	void Update() {
		if( CommonUtil.IsBackKeyPressed( gameObject ) ) {
			Hide();
		}
	}

	// for tweening block
	private List<UICamera> cameraList_ = new List<UICamera>(0);
	private void EnableCollision( bool enable ) {
		// Disabling records only the cameras that had collision on, so re-enabling restores
		// exactly those and skips any destroyed in the meantime.
		if( false == enable ) {
			cameraList_.Clear();

			UICamera[] cameras = FindObjectsOfType( typeof( UICamera ) ) as UICamera[];
			foreach( UICamera camera in cameras ) {
				if( camera == rootCamera ) continue;
				
				if( camera.IsCollisionEnabled() ) {
					camera.EnableCollision( false );
					cameraList_.Add( camera );
				}
			}
		}
		else {
			foreach( UICamera camera in cameraList_ ) {
				if( null != camera ){
					camera.EnableCollision( true );
				}
			}
		}
	}
}
