/*
 * Confirmation popup for extending the character or equipment inventory. Show records the type and
 * an optional listener, UpdateUI fills the current limit, the limit after extension, the cost and
 * the texts from CommonUtil values, and pressing extend sends the stored method name to the
 * listener before closing.
 */
using UnityEngine;

public class InvenExtendPopupUI : AbstractPopupUI<InvenExtendPopupUI>
{
    public UILabel uiLabelPrevCount;
    public UILabel uiLabelNextCount;
    public UILabel uiLabelExtendCost;
    public UILabel uiLabelTitle;
    public UILabel uiLabelDescription;

    public enum eTYPE
    {
        Character = 0,
        Equip
    };

    private eTYPE mType;
    private GameObject mEventListener = null;
    private string mMethodName;

    private void OnShow(eTYPE type, GameObject eventListener = null, string methodName = "")
    {
        base.OnShow();

        mType = type;
        mEventListener = eventListener;
        mMethodName = methodName;

        UpdateUI();
    }

    public static void Show(eTYPE type, GameObject eventListener = null, string methodName = "")
    {
        instance.OnShow(type, eventListener, methodName);
    }

    private void UpdateUI()
    {
        if (mType == eTYPE.Character)
        {
            uiLabelPrevCount.text = CommonUtil.MaxCharacterCount.ToString();
            // The next count is the current limit plus the extension step: a limit of 30 with a
            // step of 5 shows 30 and 35.
            uiLabelNextCount.text = (CommonUtil.MaxCharacterCount + CommonUtil.InvenExtendCount).ToString();
            uiLabelExtendCost.text = CommonUtil.CharacterInvenExtendCost.ToString();
            uiLabelTitle.text = Localization.Localize("EXTENDSLOT01");
            uiLabelDescription.text = string.Format(Localization.Localize("EXTENDSLOT02"), CommonUtil.MaxChracterExtendCount);
        }
        else
        {
            uiLabelPrevCount.text = CommonUtil.MaxEquipmentCount.ToString();
            uiLabelNextCount.text = (CommonUtil.MaxEquipmentCount + CommonUtil.InvenExtendCount).ToString();
            uiLabelExtendCost.text = CommonUtil.EquipInvenExtendCost.ToString();
            uiLabelTitle.text = Localization.instance.Get("EXTENDSLOT11");
            uiLabelDescription.text = string.Format(Localization.Localize("EXTENDSLOT12"), CommonUtil.MaxEquipmentExtendCount);
        }
    }

    private void OnClickExtend()
    {
        // Without a listener the button only closes the popup; DontRequireReceiver keeps a
        // listener lacking the method from raising an error.
        if (mEventListener != null)
        {
            mEventListener.SendMessage(mMethodName, SendMessageOptions.DontRequireReceiver);
        }

        OnClose();
    }
}
