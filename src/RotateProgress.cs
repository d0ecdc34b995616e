/*
 * Spins its object about the view axis at 300 degrees per second, continuously.
 */
using UnityEngine;

public class RotateProgress : MonoBehaviour 
{
	private float rotateY;

	private void Update()
	{
		rotateY += Time.deltaTime * 300f;
		
		transform.localRotation = Quaternion.AngleAxis(rotateY, Vector3.back);
	}
}
