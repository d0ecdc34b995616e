using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A set bonus: weapons[i] and armors[i] form one set pair.
/// </summary>
public class SetAbilData
{
	public EquipAbilityType type1;
	public EquipAbilityType type2;
	public int value1;
	public int value2;
	public string desc;
	public List<int> weapons = new List<int>();
	public List<int> armors = new List<int>();
}
