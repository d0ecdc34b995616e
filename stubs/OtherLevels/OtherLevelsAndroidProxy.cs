// Stand-in for the OtherLevels plugin's Android proxy object (none exists here).
using UnityEngine;

public class OtherLevelsAndroidProxy : MonoBehaviour
{
	public static OtherLevelsAndroidProxy instance;
}
