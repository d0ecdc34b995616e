using UnityEngine;

//AI에 붙여서 PassivesKill이 배열로 있을때 쓰는 함수
public class CommonPassive : MonoBehaviour 
{
	/// <summary>
	/// Passive skills for the AI this component is attached to.
	/// </summary>
	public PassiveSkillData[] passiveSkillList;

	// Use this for initialization
	void Start () 
	{
	}
}
