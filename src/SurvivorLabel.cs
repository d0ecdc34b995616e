/*
 * Holds references to the survivor-mode labels and has no behavior of its own.
 */
using UnityEngine;

public class SurvivorLabel : MonoBehaviour {
	public UILabel chargeLifeLabel;
	public UILabel lifeLabel;
	public UILabel playCountLabel;	
	public UILabel rankLabel;
	public UILabel rankStaticLabel;
	public UILabel scoreLabel;

}
