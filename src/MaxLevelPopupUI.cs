/*
 * Popup announcing characters that reached the maximum level, one name at a time. AddCharacter
 * queues character ids; Show takes the first and activates the popup, and each close click shows
 * the next queued name until the queue is empty, then hides. While visible, collision on the other
 * UICameras is switched off and the same cameras are switched back on in Hide.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaxLevelPopupUI : MonoBehaviour
{
    private static MaxLevelPopupUI instance_;
    public static MaxLevelPopupUI instance
    {
        get
        {
            if (null == instance_)
            {
                instance_ = FindObjectOfType(typeof(MaxLevelPopupUI)) as MaxLevelPopupUI;

                if (null == instance_)
                {
                    GameObject obj = AssetBundleLoader.Load("ui/MaxLevelPopupUI.prefab", typeof(GameObject)) as GameObject;
                    GameObject newObj = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                    instance_ = newObj.GetComponent<MaxLevelPopupUI>();
                }

                // Starts hidden; Show activates it.
                instance_.gameObject.SetActive(false);
            }
            return instance_;
        }
    }

	public UICamera rootCamera;
	public UILabel nameLabel;

	List<int> characterList_ = new List<int>();

	List<UICamera> cameraList_ = new List<UICamera>();

	void Start()
    {
    }

	void OnDestroy()
	{
		instance_ = null;
	}

    void ClickClose()
    {
		// With three ids queued, Show displays the first, the next two clicks show the others, and
		// a third click hides.
		if ( characterList_.Count == 0 )
			Hide();
		else
		{
			nameLabel.text = CharacterDataManager.GetCharacterName(characterList_[0]);
			characterList_.RemoveAt(0);
		}
    }

	public void AddCharacter(int character)
	{
		characterList_.Add(character);
	}

    public void Show()
    {
        // Does nothing if already visible or if nothing is queued.
        if (gameObject.activeSelf || characterList_.Count == 0)
            return;

		EnableCollision(false);

		nameLabel.text = CharacterDataManager.GetCharacterName(characterList_[0]);
		gameObject.SetActive(true);
		characterList_.RemoveAt(0);

        CommonUtil.UpdateNewIcon();
    }

    public void Hide()
    {
        if (!gameObject.activeSelf)
            return;

        EnableCollision(true);

        gameObject.SetActive(false);
    }

	void EnableCollision(bool enable)
	{
		if ( !enable )
		{
			cameraList_.Clear();
			UICamera[] cameraList = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			foreach ( UICamera camera in cameraList )
			{
				if ( camera == rootCamera )
					continue;

				if ( camera.IsCollisionEnabled() )
				{
					camera.EnableCollision(false);
					cameraList_.Add(camera);
				}
			}
		}
		else
		{
			foreach ( UICamera camera in cameraList_ )
			{
				// The null check skips cameras destroyed while the popup was open.
				if ( null != camera )
					camera.EnableCollision(true);
			}
		}
	}
}
