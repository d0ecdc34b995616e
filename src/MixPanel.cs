using UnityEngine;

/// <summary>
/// Shows the exp label only while the mix button is hidden; checked every frame.
/// </summary>
public class MixPanel : MonoBehaviour {


	public UIButton mixButton;
	public UILabel expLabel;


	// Use this for initialization
	void Start () {
		expLabel.text = Localization.Localize ("LOBBY40");
	}
	
	// Update is called once per frame
	void Update () {

		expLabel.gameObject.SetActive (!mixButton.gameObject.activeSelf);

	}
}
