/*
 * Spins the object about a local axis at rotateSpeed degrees per second.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour {

	public Vector3 rotateAroundAxis = Vector3.up;
	public float rotateSpeed = 1.0f;
	
	void Update () {
		transform.Rotate(rotateAroundAxis, rotateSpeed * Time.deltaTime);
	}
}
