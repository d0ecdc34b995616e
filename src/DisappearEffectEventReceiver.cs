/*
 * Spawns the left and right effect prefabs under their anchors, then after delay seconds destroys
 * them and sends eventMethod to eventReciver through SendMessage, with no receiver required. Show
 * starts the sequence, and effectList carries the spawned objects from AddEffect to the Run
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 사라디는 Effect 재생한 후 eventmethodName에 등록된 Receiver의 Method 호출
/// </summary>
public class DisappearEffectEventReceiver : MonoBehaviour {
	
	public GameObject prefabLeftEffect;
	public GameObject leftAnchor;
	public GameObject prefabRightEffect;
	public GameObject rightAnchor;

	public GameObject eventReciver;
	public string eventMethod;
	
	private List<GameObject> effectList = new List<GameObject>();

	public float delay = 0.5f;


	public void Show() {
		AddEffect(prefabLeftEffect, leftAnchor);
		AddEffect(prefabRightEffect, rightAnchor);

		StartCoroutine(Run());
	}

	private void AddEffect(GameObject prefab, GameObject parent) {
		GameObject effect = (GameObject)Instantiate(prefab);
		effect.layer = LayerMask.NameToLayer("2D Effect 1");
		effect.transform.parent = parent.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = new Vector3(1f, 1f, 1f);

		effectList.Add(effect);
	}

	private IEnumerator Run() {
		yield return new WaitForSeconds(delay);
	
		// If Show runs twice before the first wait ends, the first Run destroys all four effects
		// and the second finds an empty list.
		foreach(GameObject obj in effectList) {
			Destroy(obj);
		}
		effectList.Clear();

		eventReciver.SendMessage(eventMethod, SendMessageOptions.DontRequireReceiver);
	}
}
