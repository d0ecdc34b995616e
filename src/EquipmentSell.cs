/*
 * Shows one modal message popup with either an OK button or a manage button, and blocks input on
 * the other UI cameras while it is open. The static instance property first looks for a popup
 * already in the scene, else loads one from the asset bundle, and always hands it out hidden.
 * ShowReady or ShowShop disables collision on the other cameras, sets the message and stores a
 * receiver and method name. onPressOk hides the popup, which restores those cameras, and then
 * dispatches the stored callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentSell : MonoBehaviour
{
    /// <summary>
    /// Cached popup. OnDestroy clears it, so the next access to instance searches the scene or
    /// loads the prefab again.
    /// </summary>
    private static EquipmentSell instance_ = null;
    public UICamera rootCamera;
    public UILabel msgLabel = null;
    public UIButton okButton = null;
    public UIButton manageButton = null;

    private GameObject eventReceiver_;
    private string okMethodName_;
    private string cancelMethodName_;
    /// <summary>
    /// Holds only the cameras this popup turned off, so Hide re-enables those and leaves cameras
    /// that were already disabled as they were.
    /// </summary>
    private List<UICamera> cameraList_ = new List<UICamera>();

    void OnDestroy()
    {
        instance_ = null;
    }

    public void ShowReady(string msg, GameObject eventReceiver = null, string okMethodName = "")
    {
        EnableCollision(false);
        gameObject.SetActive(true);
        okButton.gameObject.SetActive(true);
        manageButton.gameObject.SetActive(false);
        msgLabel.text = msg;
        eventReceiver_ = eventReceiver;
        okMethodName_ = okMethodName;
    }

    public void ShowShop(string msg, GameObject eventReceiver = null, string okMethodName = "")
    {
        EnableCollision(false);
        gameObject.SetActive(true);
        manageButton.gameObject.SetActive(true);
        okButton.gameObject.SetActive(false);
        msgLabel.text = msg;
        eventReceiver_ = eventReceiver;
        okMethodName_ = okMethodName;
    }

    /// <summary>
    /// Hide runs first, so the other cameras take input again before the receiver reacts. With no
    /// receiver, only the method name "MoveToManage" does anything: it switches the lobby to the
    /// manage scene.
    /// </summary>
    void onPressOk()
    {
        Hide();
        if (null != eventReceiver_)
        {
            eventReceiver_.SendMessage(okMethodName_, SendMessageOptions.DontRequireReceiver);
        }
        else if ("MoveToManage" == okMethodName_)
        {
            LobbySceneBase.instance.SwitchScene(LobbyScene.Manage, false);
        }        
    }

    void Hide()
    {
        EnableCollision(true);
        gameObject.SetActive(false);
    }

    void EnableCollision(bool enable)
    {
        if (enable == false)
        {
            cameraList_.Clear();
            UICamera[] cameraList = FindObjectsOfType(typeof(UICamera)) as UICamera[];
            foreach (UICamera camera in cameraList)
            {
                // Skipping rootCamera keeps the popup's own buttons clickable.
                if (camera == rootCamera) continue;
                if (camera.IsCollisionEnabled())
                {
                    camera.EnableCollision(false);
                    cameraList_.Add(camera);
                }
            }
        }
        else
        {
            foreach (UICamera camera in cameraList_)
            {
                // Cameras destroyed while the popup was open come back as null and are skipped.
                if (null != camera)
                    camera.EnableCollision(true);
            }
        }
    }

    public static EquipmentSell instance
    {
        get
        {
            if (null == instance_)
            {
                instance_ = FindObjectOfType(typeof(EquipmentSell)) as EquipmentSell;
                if (null == instance_)
                {
                    GameObject wrapperPrefab = AssetBundleLoader.Load("ui/EquipmentSell.prefab", typeof(GameObject)) as GameObject;
                    GameObject wrapperInstance = GameObject.Instantiate(wrapperPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    instance_ = wrapperInstance.GetComponent<EquipmentSell>();
                }
                // 타이틀별 루트 자식으로 붙여도 되지만, 단일 팝업이기때문에 별도 관리한다.
                instance_.gameObject.SetActive(false);
            }

            return instance_;
        }
    }
}
