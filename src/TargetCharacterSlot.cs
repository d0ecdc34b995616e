using UnityEngine;

public class TargetCharacterSlot : MonoBehaviour
{
    public UILabel uiLabelName;
    public UIImageGauge uiGrade;
    public UITexture uiTextureCharacter;

    /// <summary>
    /// Shows a character by id and name: label, grade gauge and portrait texture.
    /// </summary>
    public void SetData(int id, string name)
    {
        uiLabelName.text = name;
        uiGrade.SetCharacter(id);
        CommonUtil.SetCharacterTexture(uiTextureCharacter, id);
    }
}
