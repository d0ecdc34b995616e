/*
 * Adds a copy of the prefab under the HUD root that follows this object's transform and exposes
 * the copy's label. Call Init first. The component removes itself when there is no HUD root, and
 * it destroys the copy when it is itself destroyed.
 */
using UnityEngine;

public class BonusScoreText : MonoBehaviour
{
	UILabel		mLabel;
	GameObject	mObj;

	public UILabel uiLabel
	{
		get{ return mLabel; }
	}
	
	public void	Init( GameObject prefab )
	{
		if( HUDRoot.go == null )
		{
			Destroy( this );
			return;
		}

		mObj = NGUITools.AddChild	( HUDRoot.go, prefab );
		mLabel = mObj.GetComponentInChildren<UILabel>();
		mObj.AddComponent<UIFollowTarget>().target = transform;
	}

	void OnDestroy()
	{
		if ( null != mObj )
		{
			Destroy( mObj );
		}
	}
}
