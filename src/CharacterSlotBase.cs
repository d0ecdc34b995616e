/*
 * Drives a character slot widget. Assigning a CharacterData, through the data property or SetData,
 * stores it and redraws the slot via UpdateUI. SetCharacter builds a fresh CharacterData holding
 * only the character id before redrawing. The four-argument SetData fills the widgets directly and
 * stores nothing, so csn is unaffected by it.
 */
using UnityEngine;

public class CharacterSlotBase : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel enchantLabel;
    public UITexture texture;
    public UnityEngine.GameObject labelObject;

    public UIImageGauge gradeGauge;
    public UIAtkTypeIcons atkTypeIcons;

    protected CharacterData data_;
    
    protected virtual void Awake()
    {
        if( null != labelObject )
            labelObject.SetActive( false );
    }

    public CharacterData data
    {
        get { return data_; }
        // Setting goes through the virtual SetData, so a subclass override also runs on
        // assignment.
        set { SetData(value); }
    }

    public virtual void SetData(CharacterData data)
    {
        this.data_ = data;
        UpdateUI();
    }

    public void SetCharacter( int character )
    {
        data_ = new CharacterData();
        data_.character = character;
        UpdateUI();
    }

    /// <summary>
    /// 대상의 슬롯을 세팅한다.
    /// </summary>
    public void SetData(int character, string name, int grade, AttackType attackType)
    {
        nameLabel.text = name;
        gradeGauge.SetCount(grade);
        atkTypeIcons.attackType = attackType;

        CommonUtil.SetCharacterTexture(texture, character);
    }

    protected virtual void UpdateUI()
    {
        // With null data the widgets keep whatever they showed before.
        if (data_ == null)
            return;

        // levelLabel and enchantLabel are optional; nameLabel, gradeGauge and atkTypeIcons are
        // used without checks.
        if (null != levelLabel)
            CommonUtil.SetLevelText(levelLabel, data_.character, data_.level );

        nameLabel.text = data_.name;
        gradeGauge.SetCharacter(data_.character);
        atkTypeIcons.attackType = data_.attackType;

        if (null != enchantLabel)
        {
            // baseSlot은 nameLabel 옆임.
            if (enchantLabel.transform.parent.name != "baseSlot")
                enchantLabel.transform.parent.gameObject.SetActive(data_.enchant_lv > 0);

            // Example: enchant_lv 3 gives the localized enchant prefix followed by 3, while 0 or
            // below clears the text.
            if (data_.enchant_lv > 0)
            {
                enchantLabel.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL") + data_.enchant_lv;
            }
            else
            {
                enchantLabel.text = string.Empty;
            }
        }

        CommonUtil.SetCharacterTexture(texture, data_.character);
    }

    protected void SetLabelText(string text)
    {
    }

    public int csn
    {
        get
        {
            // -1 means no data is set.
            if (data_ == null) return -1;
            return data_.csn;
        }
    }
}
