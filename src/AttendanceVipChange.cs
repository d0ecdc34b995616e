/*
 * Shows the value on a label each time the object is enabled, with an "x" prefix for Heart values.
 */
using UnityEngine;

public class AttendanceVipChange : MonoBehaviour {
	public enum ValueType {
		Coin,
		Heart,
	}
	
	public int value;
	public UILabel label;
	public ValueType type;
	
	void Awake() {
		if(label == null) {
			label = GetComponent<UILabel>();
		}
	}
	
	void OnEnable() {
		label.text = (type == ValueType.Heart ? "x" : string.Empty) + value.ToString();
	}
}
