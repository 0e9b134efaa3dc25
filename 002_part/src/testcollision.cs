/*
 * Logs "Collision" each time the object starts a collision.
 */
using UnityEngine;

public class testcollision : MonoBehaviour {

	void OnCollisionEnter()
	{
		Debug.Log ("Collision");
	}
}
