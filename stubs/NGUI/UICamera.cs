// Stand-in for NGUI 2: UICamera, with the project's collision switch (touches are a device's side: none are sent).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject current;
	}

	static public MouseOrTouch currentTouch;

	bool mCollision = true;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public void EnableCollision(bool enable)
	{
		mCollision = enable;
	}

	public bool IsCollisionEnabled()
	{
		return mCollision;
	}
}
