/*
 * Builds a grid of PVPSkillIcon instances for a character. setPlayerSkill reads the first
 * SkillManager on the character prefab and adds one icon for each skill whose animation name
 * contains "skill" and that has an icon. UpdateCooltime forwards cooldowns to the icons by
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPSkillIcons : MonoBehaviour
{
    public int      maxLineCount;
    public int      textureSize;
    public GameObject prefab;           // 필수 : PVPSkillIcon

    public TextAnchor       alignment = TextAnchor.UpperRight;
    public int              offset = 39;
    List<PVPSkillIcon>      iconList = new List<PVPSkillIcon>();
    int                     count_;

    void Start()
    {
    }

    public void setPlayerSkill(int character)
    {
        count_ = 0;

        GameObject charaPrefab = CharacterDataManager.GetCharacterPrefab(character);
        SkillManager[] sm = charaPrefab.GetComponentsInChildren<SkillManager>(true);

        foreach (SkillData skill in sm[0].skillList)
        {
            if (!skill.aniName.Contains("skill"))
                continue;

            if( null == skill.skillIcon )
                continue;

            AddIcon(CommonUtil.GetNumberFromString(skill.skillIcon.name));
        }
    }

    void AddIcon(int iconNumber)
    {
        float posX;
        float posY;

        // With maxLineCount at 0 or below, the icons run in one row. With maxLineCount 3 and
        // offset 39, the fourth icon (count_ 3) lands at x 0, y -39.
        if (maxLineCount <= 0)
        {
            posX = count_ * offset;
            posY = 0f;
        }
        else
        {
            posX = (count_ % maxLineCount) * offset;
            posY = -((count_ / maxLineCount)) * offset;
        }

        GameObject realIcon = Instantiate(prefab) as GameObject;
        CommonUtil.ChangeLayer(realIcon, gameObject.layer);
        realIcon.transform.parent = transform;
        realIcon.transform.localPosition = new Vector3(posX, posY, -1.0f);
        realIcon.transform.localScale = Vector3.one;

        PVPSkillIcon icon = realIcon.GetComponent<PVPSkillIcon>();
        icon.SetIcon(iconNumber,textureSize);

        iconList.Add(icon);

        ++count_;
    }

    public void UpdateCooltime(int skillindex,float delta)
    {
        // skillindex is 1-based, so 1 addresses the first icon added.
        iconList[skillindex - 1].UpdateCooltime(delta);
    }
}
