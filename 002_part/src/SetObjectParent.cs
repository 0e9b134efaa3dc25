/*
 * On Awake, reparents the object under newParent when doParentChange is set, and can snap it to
 * the new parent's origin.
 */
using UnityEngine;

public class SetObjectParent : MonoBehaviour {

public Transform newParent;
public bool doParentChange = true;
public bool resetLocalPosition;
	void Awake () {
		if (!doParentChange)
			return;
		
		transform.parent = newParent;
		
		if (resetLocalPosition)
			transform.localPosition = Vector3.zero;
	}
}
