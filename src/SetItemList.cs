/*
 * Lists the pieces of the set that contains the item selected in the equipment list. On enable it
 * finds the set, locates the item in the set's weapon and armor lists, and adds one weapon slot
 * and one armor slot. It then asks the grid to reposition, resets the enclosing scroll panel and
 * shows the set description. On disable it clears the grid.
 */
using UnityEngine;

public class SetItemList : MonoBehaviour
{
    public GameObject prefab;

    public EquipmentList equipmentList;

    public UILabel setDesc;

    UIGrid grid_;

    void Awake()
    {
        grid_ = GetComponent<UIGrid>();
    }

    void OnEnable()
    {
        int setItemId = equipmentList.setItemId;
        UpdateUI(setItemId);
    }

    void OnDisable()
    {
        grid_.Clear();
    }

    private void UpdateUI(int setItemId)
    {
        SetAbilData setAbilData = EquipDataManager.GetSetDataByEquip(setItemId);

        if (setAbilData == null)
        {
            return;
        }

        // When the id matches more than once, the last match wins, and an armor match overrides a
        // weapon match.
        int index = -1;
        for (int i = 0; i < setAbilData.weapons.Count; ++i)
        {
            if (setAbilData.weapons[i] == setItemId)
                index = i;
        }

        for (int i = 0; i < setAbilData.armors.Count; ++i)
        {
            if (setAbilData.armors[i] == setItemId)
                index = i;
        }

        // An item found in neither list adds no slots and leaves the description unchanged.
        if (index == -1)
            return;

        GameObject obj = Instantiate(prefab) as GameObject;
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        // The same index selects from both lists, which pairs each weapon with the armor at the
        // same position.
        obj.SendMessage("SetData", setAbilData.weapons[index]);

        obj = Instantiate(prefab) as GameObject;
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.SendMessage("SetData", setAbilData.armors[index]);

        grid_.repositionNow = true;

        // Needs a UIDraggablePanel among the parents for ResetPosition to be called on.
        UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        panel.ResetPosition();

        setDesc.text = setAbilData.desc;
    }
}
