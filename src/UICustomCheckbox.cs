using UnityEngine;
using AnimationOrTween;

/// <summary>
/// Attaching this script to an object and linking it to UI buttons will make it into a toggle-like button (like a checkbox).
/// You can then link the State change event notification to be notified when something changes.
/// </summary>

public class UICustomCheckbox : MonoBehaviour
{
	/// <summary>
	/// Points to the checkbox raising a change event only while listeners are running. It is null
	/// at all other times.
	/// </summary>
	static public UICustomCheckbox current;

	public delegate void OnStateChange (bool state);

	public GameObject checkObject;
	public GameObject unCheckObject;
	public Animation checkAnimation;
	public bool startsChecked = true;
	public string functionName = "OnActivate";
	public bool instantTween = false;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public bool sendClickMessage = false;
	public OnStateChange onStateChange;

	[HideInInspector][SerializeField] private bool option = false; // Deprecated variable

	bool mChecked = true;
	bool mStarted = false;
	Transform mTrans;

	/// <summary>
	/// Whether the checkbox is checked.
	/// </summary>

	public bool isChecked { get { return mChecked; } set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); } }

	/// <summary>
	/// Cache the default state.
	/// </summary>

	void Awake ()
	{
		mTrans = transform;
		UpdateCheckObject(startsChecked);

		// Migrates the old serialized option flag into radioButtonRoot, defaulting to the parent
		// transform.
		if (option)
		{
			option = false;
			if (radioButtonRoot == null) radioButtonRoot = mTrans.parent;
		}
	}

	/// <summary>
	/// If the starting state is checked, send out an event.
	/// </summary>

	void Start ()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		// mChecked is set to the opposite value first, so that Set below sees a change and sends
		// the initial notification.
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	/// <summary>
	/// Check or uncheck on click.
	/// </summary>

	void OnClick ()
	{
		if (enabled)
		{
			isChecked = !isChecked;
			if(sendClickMessage && eventReceiver != null)
			{
				eventReceiver.SendMessage ("OnClick", isChecked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Set the checkbox state, optionally sending a notification.
	/// </summary>

	void Set (bool state)
	{
		// Before Start, only the visuals and startsChecked are updated. No event is sent and radio
		// siblings are left untouched.
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			UpdateCheckObject(state);
		}
		else if (mChecked != state)
		{
			if (radioButtonRoot != null && state)
			{
				UICustomCheckbox[] boxes = radioButtonRoot.GetComponentsInChildren<UICustomCheckbox>(true);
				
				for (int i = 0, imax = boxes.Length; i < imax; ++i)
				{
					UICustomCheckbox cb = boxes[i];
					// Unchecks only siblings that share this exact root, including inactive ones.
					// Their own notifications fire before this box's.
					if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
				}
			}
			
			mChecked = state;
			UpdateCheckObject(mChecked);

			// Notify the listeners
			current = this;
			if (onStateChange != null) onStateChange(mChecked);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			current = null;

			if (checkAnimation != null)
			{
				ActiveAnimation.Play(checkAnimation, state ? Direction.Forward : Direction.Reverse);
			}
		}
	}
	
	private void UpdateCheckObject(bool check) {
		if(checkObject != null) {
			checkObject.SetActive(check);
		}
		if(unCheckObject != null)
		{
			unCheckObject.SetActive(!check);
		}
	}
}
