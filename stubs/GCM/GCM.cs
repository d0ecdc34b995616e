// Stand-in for the GCM push plugin: no push receiver object exists here.
using UnityEngine;

public static class GCM
{
	public static GameObject receiver;
}
