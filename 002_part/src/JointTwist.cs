/*
 * Rolls a joint about its parent's Z axis by currentAngle, read from horizontal mouse movement
 * under shift and button gates; during arrow stage 1 the right hand or elbow winds that roll back
 * to zero.
 */
using UnityEngine;

public class JointTwist : MonoBehaviour {
	
	public float angleChangeSpeed = 60.0f;
	public float minAngle = -45.0f;
	public float maxAngle = 45.0f;
	public float currentAngle = 0.0f;
	
	public int[] requiresMouseButton = new int[0];
	public int[] ignoreIfMouseButton = new int[0];
	Vector3 previousMousePosition = Vector3.zero;
	
	public bool requiresShift;
	public bool ignoreIfSpace;
	
	public bool rightElbow;
	public bool rightHand;
	
	Vector3 positionOffset;
	
	public Archer parentArcher;
	
	void OnEnable () {
		positionOffset = transform.localPosition;
	}
	
	void Update (){
		
		if(!parentArcher.owned) {
			return;
		}
		
		// Moves toward zero by angleChangeSpeed per second and snaps onto it, so an angle of 0
		// stays at 0.
		if((rightHand || rightElbow) && parentArcher.arrowStage == 1) {
			if(currentAngle < 0.0f) {
				currentAngle += angleChangeSpeed*Time.deltaTime;
				if(currentAngle > 0.0f) {
					currentAngle = 0.0f;
				}
			}
			else {
				currentAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentAngle < 0.0f) {
					currentAngle = 0.0f;
				}
			}
			return;
		}
	
		// Left shift must be held exactly when requiresShift is set; otherwise input is ignored.
		if(requiresShift && !Input.GetKey(KeyCode.LeftShift)) {
			return;
		}
		else if(!requiresShift && Input.GetKey(KeyCode.LeftShift)) {
			return;
		}
		
		if(ignoreIfSpace && Input.GetMouseButton(1)) {
			return;
			
		}
			
		for(int i = 0; i < ignoreIfMouseButton.Length; i++) {
			if(Input.GetMouseButton(ignoreIfMouseButton[i])) {
				return;
			}
		}
		for(int i = 0; i < requiresMouseButton.Length; i++) {
			if(!Input.GetMouseButton(requiresMouseButton[i])) {
				return;
			}
		}
		Vector3 mouseDelta = new Vector3((Input.GetAxis("Mouse X")*0f), (Input.GetAxis("Mouse X")*10f), 0.0f);
		currentAngle += -mouseDelta.y * angleChangeSpeed * Time.deltaTime;
		currentAngle = Mathf.Clamp(currentAngle, minAngle, maxAngle);
	}
	
	void FixedUpdate () {
		// Rebuilt from the parent's Euler angles every physics step, so the joint follows the
		// parent and only adds its roll; the position is pinned to the parent-local offset
		// captured in OnEnable.
		rigidbody.MoveRotation(Quaternion.Euler(transform.parent.eulerAngles.x, transform.parent.eulerAngles.y, transform.parent.eulerAngles.z + currentAngle));
		
		rigidbody.position = transform.parent.TransformPoint(positionOffset);
	}
}
