/*
 * Swaps UI panels. Run hides the non-null entries of closeObjectList and then shows
 * openObjectList, and RunReverse does the opposite. A click triggers Run unless the object has a
 * UICheckbox or UICustomCheckbox; in that case only OnActivate with true does.
 */
using UnityEngine;

public class ClickToOpenPanel : MonoBehaviour {

    public GameObject[] openObjectList;
    public GameObject[] closeObjectList;

    public bool lockOnGuestMode = false;

    void OnClick()
    {
        //  this 컴포넌트는 당연히 있어야 됨..
        if (null == GetComponent<UICheckbox>() && null == GetComponent<UICustomCheckbox>())
            Run();
    }

    void OnActivate( bool isActive)
    {
        if( isActive )
            Run();
    }

    public void Run( object param = null )
    {
        // 하나의 컨텐츠가 누른이후 다른 컨텐츠가 뜰 때.. ui기능들이 꺼져있기 때문에 마냥 끌 수만은 없음
        foreach (GameObject obj in closeObjectList)
        {
            if (null == obj)
                continue;

            // Hiding comes before showing, so an object listed in both lists ends up active.
            obj.SetActive(false);
        }

        foreach (GameObject obj in openObjectList)
        {
            if (null == obj)
                continue;

            obj.SetActive(true);

            // OnVisible is sent only when param is non-null and its ToString is not empty. Objects
            // without a receiver are skipped silently.
            if (param != null && string.Empty != param.ToString())
                obj.SendMessage("OnVisible", param, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void RunReverse(object param = null)
    {
        foreach (GameObject obj in openObjectList)
            obj.SetActive(false);

        foreach (GameObject obj in closeObjectList)
        {
            obj.SetActive(true);

            if (param != null && string.Empty != param.ToString())
                obj.SendMessage("OnVisible", param, SendMessageOptions.DontRequireReceiver);
        }
    }
}
