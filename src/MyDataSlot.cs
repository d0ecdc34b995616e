/*
 * Shows the player's own row with name, rank, score and avatar. The tab selected in MyFriendList
 * decides whether the picture texture or the character sprite is shown, and whether the name
 * includes the linked account nickname. score and rank must be set before UpdateUI, which is
 * called by name.
 */
using UnityEngine;

public class MyDataSlot : MonoBehaviour
{
    public UISprite sprite;
    public UITexture texture;
    public UILabel nameLabel;
    public UILabel rankLabel;
    public UILabel rankStaticLabel;
    public UILabel scoreLabel;
    public UILabel scoreStaticLabel;
    public UISprite ribbon;

    [HideInInspector]
    public int score = 0;
    [HideInInspector]
    public int rank = 0;

    void OnEanble()
    {
        texture.gameObject.SetActive(false);
        sprite.gameObject.SetActive(false);
    }

    void UpdateUI()
    {
        MyData myData = FriendManager.instance.myData;
        string name;
        // A nick "A" with a linked nickname "B" gives "A(B)". An empty linked nickname falls back
        // to the nick alone.
        if (curTab == FRIEND_TAB.FACEBOOK_FRIEND && !string.IsNullOrEmpty(FriendManager.instance.myData.data.nickName))
        {
            name = string.Format("{0}({1})", myData.nick, myData.data.nickName);
        }
        else
        {
            name = myData.nick;
        }

        nameLabel.text = name;

        // A score of zero or less shows "-" because there is no rank yet.
        if (score > 0)
            rankLabel.text = CommonUtil.GetNumFromLanguage(rank);
        else
            rankLabel.text = "-";

        Vector2 size = rankLabel.printSize;
        // Puts the static label directly after the printed rank text, so it follows the number's
        // width.
        rankStaticLabel.cachedTransform.localPosition = rankLabel.cachedTransform.localPosition + new Vector3(size.x, 0);

        scoreLabel.text = CommonUtil.GetNumFromLanguage(score);

        size = scoreLabel.printSize;
        scoreStaticLabel.cachedTransform.localPosition = scoreLabel.cachedTransform.localPosition + new Vector3(size.x, 0);

        if (FRIEND_TAB.FACEBOOK_FRIEND == curTab)
        {
            texture.gameObject.SetActive(true);
            sprite.gameObject.SetActive(false);

            SingletonMono<ImageCacheLoader>.Instance.LoadImage(myData.data.pictureUrl, texture, myData.userid, FriendManager.instance.GetMyCharacter());
        }
        else
        {
            texture.gameObject.SetActive(false);
            sprite.gameObject.SetActive(true);

            sprite.spriteName = FriendManager.instance.GetMyCharacter().ToString();
            // The ribbon sprite is set only in this branch. In the picture branch it keeps
            // whatever sprite it already had before MakePixelPerfect.
            ribbon.spriteName = "my_ribbon";
        }
        ribbon.MakePixelPerfect();
    }

    private FRIEND_TAB curTab
    {
        get
        {
            return MyFriendList.curTab;
        }
    }
}
