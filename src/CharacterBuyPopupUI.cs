/*
 * Shows a purchase confirmation for one character. Show fills the texture, name, attack type,
 * grade and skill icons from the character id, blocks touch on every other enabled UI camera, and
 * remembers a receiver. Pressing OK hides the popup and then sends the stored method name to that
 * receiver. Visibility is the active state of rootCamera's object, which the instance property
 * turns off when it first finds or creates the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterBuyPopupUI : MonoBehaviour
{
    private static CharacterBuyPopupUI instance_;

    public UICamera rootCamera; // 最上段カメラ
    public UITexture texture;
    public UILabel nameLabel;
    public UILabel atkTypeLabel;
    public UILabel msgLabel;
    public UIImageGauge gradeGauge;
    public MyCharacterSkillIcons skillIcons;

    private GameObject eventReceiver_;
    private string okMethodName_;
    private List<UICamera> cameraList_ = new List<UICamera>(); // 当たり判定を無効化した他のカメラのリスト

    private void OnDestroy()
    {
        instance_ = null;
    }

    public void Show(int id, string msg, GameObject eventReceiver, string okMethodName)
    {
        if (rootCamera.gameObject.activeSelf) return; // 既に表示中なら何もしない

        EnableCollision(false);
        rootCamera.gameObject.SetActive(true);

        CommonUtil.SetCharacterTexture(texture, id);
        // Builds "<localized level prefix>1[FFFFFF] <name>": the level shown is 1, and the NGUI
        // color tag makes the name white.
        nameLabel.text = Localization.Localize("PRIVETOR_COMMON_LEVEL") + "1[FFFFFF] " + CharacterDataManager.GetCharacterName(id);
        atkTypeLabel.text = Localization.Localize("ATKTYPE" + (int)CharacterDataManager.GetAttackType(id));
        gradeGauge.SetCharacter(id);
        skillIcons.UpdateUI(id);
        msgLabel.text = msg;

        eventReceiver_ = eventReceiver;
        okMethodName_ = okMethodName;
    }

    private void onPressOk()
    {
        Hide();

        // DontRequireReceiver means no error is raised when the receiver has no such method.
        if (null != eventReceiver_) eventReceiver_.SendMessage(okMethodName_, SendMessageOptions.DontRequireReceiver);
    }

    public void Hide()
    {
        if (!rootCamera.gameObject.activeSelf) return;

        EnableCollision(true);
        rootCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disabling records exactly the cameras it switched off, skipping rootCamera and any camera
    /// already without collision. Enabling then turns back on only those cameras and leaves the
    /// others as they were.
    /// </summary>
    private void EnableCollision(bool enable)
    {
        if (!enable)
        {
            cameraList_.Clear();

            UICamera[] uiCameraArr = FindObjectsOfType(typeof(UICamera)) as UICamera[];

            foreach (UICamera uiCamera in uiCameraArr)
            {
                if (uiCamera == rootCamera) continue; // ポップアップのカメラは除外

                // 有効なカメラだけ無効化し、後で戻せるようにリストに追加
                if (uiCamera.IsCollisionEnabled())
                {
                    uiCamera.EnableCollision(false);
                    cameraList_.Add(uiCamera);
                }
            }
        }
        else
        {
            foreach (UICamera uiCamera in cameraList_)
            {
                uiCamera.EnableCollision(true);
            }
        }
    }

    #region PROPERTY
    public static CharacterBuyPopupUI instance
    {
        get
        {
            // 初回呼び出し時にシーンから探し、なければプレハブから生成する
            if (null == instance_)
            {
                instance_ = (FindObjectOfType(typeof(CharacterBuyPopupUI))) as CharacterBuyPopupUI;

                if (null == instance_)
                {
                    GameObject prefab = AssetBundleLoader.Load("ui/CharacterBuyPopupUI.prefab", typeof(GameObject)) as GameObject;
                    GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

                    instance_ = obj.GetComponent<CharacterBuyPopupUI>();
                }

                // The popup starts hidden whether it was found in the scene or loaded, so the
                // first Show passes its already-shown check.
                instance_.rootCamera.gameObject.SetActive(false);
            }

            return instance_;
        }
    }
    #endregion
}
