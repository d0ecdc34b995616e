// Stand-in for the Chartboost ads SDK's CBManager (its event object; none exists here).
using UnityEngine;

namespace Chartboost
{
	public class CBManager : MonoBehaviour
	{
		public static CBManager instance;
	}
}
