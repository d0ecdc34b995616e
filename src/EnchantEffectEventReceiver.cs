/*
 * Plays the enchant finish sequence: it spawns the finish effect at 1.3 scale, optionally notifies
 * the receiver, then hides the side effects and, one second in, deactivates itself and sends the
 * finish message. OnEnable shows the side effects again for the next run.
 */
using UnityEngine;
using System.Collections;

public class EnchantEffectEventReceiver : MonoBehaviour
{
	public Object _prefabFinishEffect;
	public GameObject _effectAnchor;
	public GameObject _finishEventReciver;
	public string _eventMethodName;
	
	public GameObject _leftEffect;
	public GameObject _rightEffect;

	public string _methodWhenFinishEffectShot;
	[Range(0.0f,1.0f)]public float _leftRightDisappear = 0.3f; // 좌우날개 사라지는 시간
	
	private void OnEnable()
	{
		if(_leftEffect != null)
		{
			_leftEffect.SetActive(true);
		}
		
		if(_rightEffect != null)
		{
			_rightEffect.SetActive(true);
		}
	}
	
	private void onFinishEnchantingEffect()
	{
		GameObject go = Instantiate(_prefabFinishEffect) as GameObject;
		go.layer = LayerMask.NameToLayer("2D Effect 1");
		go.transform.parent = _effectAnchor.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
	
		if(!string.IsNullOrEmpty(_methodWhenFinishEffectShot))
		{
			_finishEventReciver.SendMessage(_methodWhenFinishEffectShot, SendMessageOptions.DontRequireReceiver);
		}
		
		StartCoroutine(this.coroutineRunEnchant());
	}

	IEnumerator coroutineRunEnchant()
	{
		yield return new WaitForSeconds(_leftRightDisappear);
		
		if(_leftEffect != null)
		{
			_leftEffect.SetActive(false);
		}
		
		if(_rightEffect != null)
		{
			_rightEffect.SetActive(false);
		}
		
		// The two waits add up to one second. With the default 0.3, the sides hide at 0.3 s and
		// the object turns off 0.7 s later.
		yield return new WaitForSeconds(1f-_leftRightDisappear);

		gameObject.SetActive(false);
		
		// The code after SetActive(false) still runs in this step, so the message is sent even
		// though the object is now inactive.
		if(!string.IsNullOrEmpty(_eventMethodName))
		{
			_finishEventReciver.SendMessage(_eventMethodName, SendMessageOptions.DontRequireReceiver);
		}	
	}
}
