/*
 * Each physics step, points along the parent's -right axis with -up as up.
 */
using UnityEngine;

public class LookParentDirection : MonoBehaviour {
	
	void FixedUpdate () {
		transform.rotation = Quaternion.LookRotation(-transform.parent.right, -transform.parent.up);
	}
}
