/*
 * Advances t from 0 to 1 over ten seconds, then repeats, and rotates the object by a fixed -45
 * degree z rotation combined with an x rotation growing from 0 to 45 degrees.
 */
using UnityEngine;

public class testcuberotation : MonoBehaviour {

	public float t;
	
	void Update () {
		t += Time.deltaTime * 0.1f;
		t %= 1.0f;
		
		Quaternion low = Quaternion.Euler(0,0,-45);
		Quaternion high = Quaternion.AngleAxis(Mathf.Lerp(0, 45, t), Vector3.right);
		
		
		transform.rotation = low * high;
	}
}
