/*
 * Each physics step, moves the rigidbody along world x by the horizontal mouse motion.
 */
using UnityEngine;

public class RightArmBase : MonoBehaviour {


	void OnEnable () {
    }
	
	void Update () 
	{
	}
						    
	void FixedUpdate()
	{
		rigidbody.MovePosition(rigidbody.position + Vector3.right* (Input.GetAxis("Mouse X") * 10f * Time.deltaTime));
	}
}
