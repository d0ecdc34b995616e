/*
 * Switches the indicator between a click marker and a drag marker, and can hide the arrow sprite
 * so only the circle shows.
 */
using UnityEngine;

public class ArrowUI : MonoBehaviour
{
    public UISprite arrowSprite;
    public GameObject dragObj;
    public GameObject clickObj;

    public void Show(bool isClick = true, bool onlyCircle = false)
    {
        dragObj.SetActive(!isClick);
        clickObj.SetActive(isClick);
        arrowSprite.gameObject.SetActive(!onlyCircle);
    }
}
