using UnityEngine;

// ver 11 - createcharacter - 컴포즈에서 클릭된 캐릭터 정보 수정 가능하도록 custom함
public class UserCharacterInfo : MyCharacterInfo
{
    protected override void Start()
    {
        base.Start();

        // Refreshes when a character is clicked in compose, with the data passed in the event
        // arguments.
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_CLICK_CHARACTER, base.gameObject, "ClickCharacter");
    }

    // ver 11 - compose에서 클릭된 캐릭터 처리
    private void ClickCharacter(CustomEventObj evt)
    {
        data = (CharacterData)evt.arguments["data"];
        UpdateUI();
    }

    protected override void OnDisable()
    {
        // Clears data when disabled so the next open does not show the previous character.
        data = null;  //refresh data
    }

    // my user info 
    private void OnClickClose()
    {
        ChatUI.instance.HideCharacterInfo();
    }

    protected override void HideAccessorySlot()
    {
        if (null != necklaceSlot)
        {
            necklaceSlot.gameObject.SetActive(false);
        }

        if (null != ringSlot)
        {
            ringSlot.gameObject.SetActive(false);
        }
    }
}
