/*
 * Shows one invitable friend as a list row, with a name shortened to 16 characters and a picture
 * loaded by URL. The checkbox state is written back into the shared friend data object, so the
 * owning list can read the selections through UserData.
 */
using UnityEngine;

public class FacebookInviteListSlot : MonoBehaviour
{
    public UITexture texture;
    public UILabel nameLabel;
    public UICheckbox uiCheckBox;
    private FacebookInvitableFriendData mUserData;

    public FacebookInvitableFriendData UserData { get { return mUserData; } }

    private void SetData(FacebookInvitableFriendData data)
    {
        mUserData = data;
        uiCheckBox.isChecked = mUserData.isChecked;
        UpdateUI();
    }

    private void UpdateUI()
    {
        nameLabel.text = CommonUtil.CompactNickname(mUserData.name, 16);

        SingletonMono<ImageCacheLoader>.Instance.LoadImage(mUserData.url, texture, string.Empty, -1, null, string.Empty);
    }

    private void OnCheck(bool state)
    {
        mUserData.isChecked = state;
    }
}
