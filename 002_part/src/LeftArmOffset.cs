/*
 * Holds the object at its enabling local position plus offsetAmount, reapplied each LateUpdate so
 * offsets never accumulate.
 */
using UnityEngine;

public class LeftArmOffset : MonoBehaviour {
	Vector3 startingPosition;
	public Vector3 offsetAmount = Vector3.zero;
	
	void OnEnable () {
		startingPosition = transform.localPosition;
	}
	
	public void LateUpdate () {
		transform.localPosition = startingPosition + offsetAmount;
	}
}
