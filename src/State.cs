using UnityEngine;

/// <summary>
/// Base of the AI's state components. AI.CreateState adds each state on its own child of the AI
/// object, and AI.SetState keeps exactly one of them enabled, so a state's OnEnable is its entry
/// and its Update runs only while it is the current state.
/// </summary>
public abstract class State : MonoBehaviour
{
	protected AI _ai;
	protected NavMeshAgent _navAgent;
	protected AnimationController _aniCtrl;

	/// <summary>
	/// AddComponent runs Awake at once; the state disables itself here so that no OnEnable runs
	/// before AI.SetState picks it.
	/// </summary>
	void Awake()
	{
		Init();
	}

	/// <summary>
	/// Takes the references from the AI on the parent object (AI.Start fills them before it creates
	/// the states) and leaves the state off. AI.Reset calls it again before it goes back to idle.
	/// </summary>
	public void Init()
	{
		_ai = transform.parent.GetComponent<AI>();
		_navAgent = _ai._navAgent;
		_aniCtrl = _ai._aniCtrl;
		enabled = false;
	}

	protected Vector3 GetPosition()
	{
		return _ai.GetPosition();
	}
}
