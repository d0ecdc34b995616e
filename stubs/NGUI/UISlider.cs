// Stand-in for NGUI 2: UISlider, holding a 0..1 value snapped to its steps.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public int numberOfSteps;
	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return (numberOfSteps > 1) ? Mathf.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : rawValue; }
		set { rawValue = Mathf.Clamp01(value); }
	}
}
