/*
 * Notice popup that shows a title with either text or an image loaded from a URL; each mode hides
 * the other's widget. The image is fetched by a named coroutine so a new ShowImage can stop a
 * pending load, and closing drops the texture reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyNoticePopupUI : AbstractPopupUI<LobbyNoticePopupUI>
{
    public UITexture texture;
    public UILabel titleLabel;
    public UILabel textLabel;

    public static void Show(string title, string text, GameObject eventListener = null, string methodName = "")
    {
        instance.OnShow(title, text, eventListener, methodName);
    }

    protected void OnShow(string title, string text, GameObject eventListener, string methodName)
    {
        base.OnShow(eventListener, methodName);

        texture.gameObject.SetActive(false);
        titleLabel.text = title;
        textLabel.gameObject.SetActive(true);
        textLabel.text = text;
    }

    public static void ShowImage(string title, string url, GameObject eventListener = null, string methodName = "")
    {
        instance.OnShowImage(title, url, eventListener, methodName);
    }

    private void OnShowImage(string title, string url, GameObject eventListener, string methodName)
    {
        // Stopping by name cancels an earlier load still waiting, so an old image cannot replace a
        // newer one.
        StopCoroutine("LoadTexture");

        base.OnShow(eventListener, methodName);

		textLabel.gameObject.SetActive(false);
		texture.gameObject.SetActive(true);
		titleLabel.text = title;

		StartCoroutine("LoadTexture", url);
    }

    IEnumerator LoadTexture(string url)
    {
        // The texture is cleared and fully transparent until the download finishes, then shown at
        // full alpha.
        texture.mainTexture = null;
        texture.alpha = 0f;

        // The using block disposes the WWW after its texture has been assigned.
        using (WWW www = new WWW(url))
        {
            yield return www;

            CommonUtil.SetTexture(texture, www.texture);
            texture.alpha = 1f;
        }
    }

    protected override void OnClose()
    {
        texture.mainTexture = null;

        base.OnClose();
    }
}
