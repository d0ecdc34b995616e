/*
 * Stores an item id through SetData and fills the icon, grade, name and description the first time
 * the slot becomes visible.
 */
using UnityEngine;

public class SetItemListSlot : MonoBehaviour
{
    public UITexture iconTexture;
    public UILabel gradeLabel;
    public UILabel nameLabel;
    public UILabel descLabel;

    private int itemId_;
    private bool isInit_ = false;

    void OnVisible(bool visible)
    {
        // UpdateUI sets isInit_, so later visibility changes never reload the icon asset.
        if (isInit_ == false && visible == true)
        {
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        isInit_ = true;
        EquipData equipData = EquipDataManager.GetEquipData(itemId_);
        iconTexture.mainTexture = AssetBundleLoader.Load(equipData.iconpath, typeof(Texture)) as Texture;
        gradeLabel.text = Localization.LocalizeStatic("KB_COMMON114") + equipData.grade;
        nameLabel.text = equipData.name;
        descLabel.text = equipData.desc;
    }

    private void SetData(int itemId)
    {
        itemId_ = itemId;
    }
}
