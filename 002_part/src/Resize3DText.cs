/*
 * Scales the object from 0.02 at the main camera up to 0.05 at 10 units or more.
 */
using UnityEngine;

public class Resize3DText : MonoBehaviour {
Vector3 nearScale = new Vector3(0.02f, 0.02f, 0.02f);
Vector3 farScale = new Vector3(0.05f, 0.05f, 0.05f);
	// Update is called once per frame
	void Update () {
		float distance = Vector3.Distance(transform.position, Camera.main.transform.position);
		// For example, 5 units away gives a lerp factor of 0.5 and a scale of 0.035.
		transform.localScale = Vector3.Lerp(nearScale, farScale, Mathf.Clamp01(distance / 10));
	}
}
