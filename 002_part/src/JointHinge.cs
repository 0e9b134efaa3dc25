/*
 * Drives one arm joint of an archer rig. JointUpdate turns mouse and key input, or scripted poses
 * tied to parentArcher.arrowStage, into currentAngle, currentXAngle and currentTwistAngle, and
 * JointFixedUpdate turns those angles into a world rotation built on the parent's frame.
 * JointUpdater calls the two in that order for every joint, sorted by updateIndex. During arrow
 * stage 1 the right clavicle, elbow, hand and shoulder glide to fixed angles and report through
 * static flags shared by all instances; once all seven are set the arrow is grabbed. A rotation
 * that brings capsules too close is rolled back.
 */
using UnityEngine;

public class JointHinge : MonoBehaviour {
	/// <summary>
	/// Position in JointUpdater's pass order, lowest first; a joint with a lower index than its
	/// children is posed before they read its transform.
	/// </summary>
	public int updateIndex;
	public float angleChangeSpeed = 60.0f;
	public float minAngle = -45.0f;
	public float maxAngle = 60.0f;
	public float minXAngle = -45.0f;
	public float maxXAngle = 60.0f;
	public float currentAngle = 0.0f;
	public float currentXAngle = 0.0f;
	/// <summary>
	/// Angles at the start of JointUpdate, restored when JointFixedUpdate rolls back a colliding
	/// pose.
	/// </summary>
	float previousCurrentAngle = 0.0f;
	float previousCurrentXAngle = 0.0f;
	
	public bool xAxis;
	public bool yIsZAxis;
	
	public bool rightClav;
	public bool leftClav;
	
	/// <summary>
	/// Input gates: every listed requires entry must be held and no listed ignore entry may be
	/// held, or the angles don't change this frame; empty arrays impose nothing.
	/// </summary>
	public int[] requiresMouseButton = new int[0];
	public int[] ignoreIfMouseButton = new int[0];
	public KeyCode[] requiresKey = new KeyCode[0];
	public KeyCode[] ignoreIfKey = new KeyCode[0];
	
	public bool requiresShift;
	public bool ignoreIfSpace;
	
	public bool rightShoulder;
	public bool rightElbow;
	public bool rightHand;
	public bool leftShoulder;
	public bool leftElbow;
	public bool leftHand;
	
	public float extraTwistAngle;
	public float angleTwistChangeSpeed = 60.0f;
	public float minTwistAngle = -45.0f;
	public float maxTwistAngle = 45.0f;
	public float currentTwistAngle = 0.0f;
	
	public int[] twistRequiresMouseButton = new int[0];
	public int[] twistIgnoreIfMouseButton = new int[0];
	public KeyCode[] twistRequiresKey = new KeyCode[0];
	public KeyCode[] twistIgnoreIfKey = new KeyCode[0];
	
	public bool useParentsRotation;
	public bool useParentsRotationY;
	
	public bool twistRequiresShift;
	public bool twistIgnoreIfSpace;
	
	public bool twistRightElbow;
	public bool twistRightHand;

	Quaternion originalRotation;
	Vector3 forwardDirection;
	
	Vector3 previousMousePosition = Vector3.zero;
	
	Vector3 originalParentUp;
	Vector3 originalParentForward;
	
	Vector3 parentOffsetUp;
	Vector3 parentOffsetForward;
	
	Vector3 positionOffset;
	
	JointHinge parentJoint;
	
	public Transform capsuleStart;
	public Transform capsuleEnd;
	public float capsuleRadius = 0.04f;
	public float capsuleTestIncrement = 0.1f;
	/// <summary>
	/// Cleared when an arrow is first notched; while false, a colliding pose is kept instead of
	/// rolled back, and the first pose that collides with nothing sets it again.
	/// </summary>
	public bool hasMovedSinceDraw = true;
	bool wasNotched = false;
	
	public JointHinge[] dependentCapsules;
	public JointHinge[] collidingCapsules;
	
	public Archer parentArcher;
	
	/// <summary>
	/// Shared by every JointHinge; each right-arm joint sets its own flag when its stage 1 pose is
	/// reached.
	/// </summary>
	static bool ClavInPlaceForGrab = false;
	static bool ClavXInPlaceForGrab = false;
	static bool ElbowInPlaceForGrab = false;
	static bool ElbowXInPlaceForGrab = false;
	static bool HandInPlaceForGrab = false;
	static bool HandXInPlaceForGrab = false;
	static bool ShoulderInPlaceForGrab = false;
	
	void OnEnable () {
		parentJoint = transform.parent.GetComponent<JointHinge>();
		
		positionOffset = transform.localPosition;
		forwardDirection = transform.parent.InverseTransformDirection(-transform.up);
		
		originalRotation = transform.rotation;
		if(useParentsRotation) {
			// With useParentsRotation, this joint's up and forward are also recorded in parent
			// space, so the parent frame can later be rebuilt with the same offset.
			originalParentUp = -transform.parent.forward;
			
			parentOffsetUp = transform.parent.InverseTransformDirection(transform.up);
			parentOffsetForward = transform.parent.InverseTransformDirection(transform.forward);
		}
		else {
			originalParentUp = -transform.parent.up;
		}
		
		originalParentForward = -transform.parent.right;
	}
	
	public void JointUpdate () {
		previousCurrentAngle = currentAngle;
		previousCurrentXAngle = currentXAngle;
		
		// Twist runs only for joints with a non-zero twist speed, and before the ownership check,
		// which TwistUpdate repeats.
		if(angleTwistChangeSpeed != 0f) {
			TwistUpdate();
		}
		
		// Joints of an archer not owned here get no input or scripted pose; JointFixedUpdate still
		// applies their current angles.
		if(!parentArcher.owned) {
			return;
		}
		
		// Cleared once, when the arrow is notched.
		if(parentArcher.hasArrow && parentArcher.arrowNotched && !wasNotched) {
			hasMovedSinceDraw = false;
		}
		wasNotched = parentArcher.hasArrow && parentArcher.arrowNotched;
		
		// Whichever joint updates first after all seven flags are set advances to stage 2, calls
		// GrabArrow and clears the flags for the next draw.
		if(parentArcher.arrowStage == 1 && ElbowInPlaceForGrab && ElbowXInPlaceForGrab && HandInPlaceForGrab && HandXInPlaceForGrab && ClavInPlaceForGrab && ClavXInPlaceForGrab && ShoulderInPlaceForGrab) {
			parentArcher.arrowStage = 2;
			parentArcher.GrabArrow();
			ElbowInPlaceForGrab = false;
			ElbowXInPlaceForGrab = false;
			HandInPlaceForGrab = false;
			HandXInPlaceForGrab = false;
			ClavInPlaceForGrab = false;
			ClavXInPlaceForGrab = false;
			ShoulderInPlaceForGrab = false;
		}
		
		// Stage 1 glides the elbow to -90 and 0 at angleChangeSpeed per second, snapping onto the
		// target so the equality tests can succeed: from -100 at speed 60 with a 0.1 s frame it
		// reaches -94, then -88 is snapped to -90.
		if(rightElbow && parentArcher.arrowStage == 1) {
			if(currentAngle < -90.0f) {
				currentAngle += angleChangeSpeed*Time.deltaTime;
				if(currentAngle > -90.0f) {
					currentAngle = -90.0f;
				}
			}
			else if(currentAngle > -90.0f) {
				currentAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentAngle < -90.0f) {
					currentAngle = -90.0f;
				}
			}
			if(currentAngle == -90.0f) {
				ElbowInPlaceForGrab = true;
			}
			else {
				ElbowInPlaceForGrab = false;
			}
			
			if(currentXAngle < 0f) {
				currentXAngle += angleChangeSpeed*Time.deltaTime;
				if(currentXAngle > 0f) {
					currentXAngle = 0f;
				}
			}
			else if(currentXAngle > 0f) {
				currentXAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentXAngle < 0f) {
					currentXAngle = 0f;
				}
			}
			if(currentXAngle == 0) {
				ElbowXInPlaceForGrab = true;
			}
			else {
				ElbowXInPlaceForGrab = false;
			}
			
			return;
		}
		else if(rightElbow && parentArcher.arrowStage == 2) {
			currentAngle += angleChangeSpeed*Time.deltaTime;
			if(currentAngle >= 0.0f) {
				currentAngle = 0.0f;
				if(parentArcher.hasArrow) {
					parentArcher.arrowStage = 3;
				}
				else {
					parentArcher.arrowStage = 0;
				}
			}
			return;
		}
		else if(rightHand && parentArcher.arrowStage == 1) {
			if(currentAngle < -39.0f) {
				currentAngle += angleChangeSpeed*Time.deltaTime;
				if(currentAngle > -39.0f) {
					currentAngle = -39.0f;
				}
			}
			else if(currentAngle > -39.0f) {
				currentAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentAngle < -39.0f) {
					currentAngle = -39.0f;
				}
			}
			if(currentAngle == -39.0f) {
				HandInPlaceForGrab = true;
			}
			else {
				HandInPlaceForGrab = false;
			}
			
			if(currentXAngle < -19.0f) {
				currentXAngle += angleChangeSpeed*Time.deltaTime;
				if(currentXAngle > -19.0f) {
					currentXAngle = -19.0f;
				}
			}
			else if(currentXAngle > -19.0f) {
				currentXAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentXAngle < -19.0f) {
					currentXAngle = -19.0f;
				}
			}
			if(currentXAngle == -19f) {
				HandXInPlaceForGrab = true;
			}
			else {
				HandXInPlaceForGrab = false;
			}
			
			return;
		}
		else if(rightHand && parentArcher.arrowStage == 2) {
			return;
		}
		else if(rightClav && parentArcher.arrowStage == 1) {
			if(currentAngle < -23.0f) {
				currentAngle += angleChangeSpeed*Time.deltaTime;
				if(currentAngle > -23.0f) {
					currentAngle = -23.0f;
				}
			}
			else if(currentAngle > -23.0f) {
				currentAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentAngle < -23.0f) {
					currentAngle = -23.0f;
				}
			}
			if(currentAngle == -23.0f) {
				ClavInPlaceForGrab = true;
			}
			else {
				ClavInPlaceForGrab = false;
			}
			
			if(currentXAngle < 15.0f) {
				currentXAngle += angleChangeSpeed*Time.deltaTime;
				if(currentXAngle > 15.0f) {
					currentXAngle = 15.0f;
				}
			}
			else if(currentXAngle > 15.0f) {
				currentXAngle -= angleChangeSpeed*Time.deltaTime;
				if(currentXAngle < 15.0f) {
					currentXAngle = 15.0f;
				}
			}
			if(currentXAngle == 15.0f) {
				ClavXInPlaceForGrab = true;
			}
			else {
				ClavXInPlaceForGrab = false;
			}
			
			return;
		}
		else if(rightClav && parentArcher.arrowStage == 2) {
			return;
		}
		else if((rightHand || rightShoulder) && parentArcher.arrowStage == 1) {
			; // Don't return
		}
		else {
			// Left shift must be held exactly when requiresShift is set; ignoreIfSpace blocks
			// input while mouse button 1 is held.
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
			for(int i = 0; i < ignoreIfKey.Length; i++) {
				if(Input.GetKey(ignoreIfKey[i])) {
					return;
				}
			}
			for(int i = 0; i < requiresKey.Length; i++) {
				if(!Input.GetKey(requiresKey[i])) {
					return;
				}
			}
		}
		
		// Mouse axes are scaled by 10 and then by speed and frame time: Mouse Y 0.5 at speed 60
		// over 0.02 s lowers currentAngle by 6 degrees before clamping.
		Vector3 mouseDelta = new Vector3((Input.GetAxis("Mouse X")*10f), (Input.GetAxis("Mouse Y")*10f), 0.0f);
		if(rightHand || rightShoulder) {
			// Forcing y to 1 lowers currentAngle by angleChangeSpeed per second until it clamps at
			// minAngle.
			if(parentArcher.arrowStage == 1) {
				mouseDelta.y = 1f;
			}
		}
		currentAngle += -mouseDelta.y * angleChangeSpeed * Time.deltaTime;
		
		currentAngle = Mathf.Clamp(currentAngle, minAngle, maxAngle);
		
		currentXAngle += mouseDelta.x * angleChangeSpeed * Time.deltaTime;
		
		currentXAngle = Mathf.Clamp(currentXAngle, minXAngle, maxXAngle);
	}
	
	/// <summary>
	/// Updates currentTwistAngle from horizontal mouse movement under the twist gates, or, for the
	/// right shoulder in stage 1, glides it to -20 and sets ShoulderInPlaceForGrab.
	/// </summary>
	void TwistUpdate () {
		if(!parentArcher.owned) {
			return;
		}
		
		if(rightShoulder && parentArcher.arrowStage == 1) {
			if(currentTwistAngle < -20.0f) {
				currentTwistAngle += angleTwistChangeSpeed*Time.deltaTime;
				if(currentTwistAngle > -20.0f) {
					currentTwistAngle = -20.0f;
				}
			}
			else if(currentTwistAngle > -20.0f) {
				currentTwistAngle -= angleTwistChangeSpeed*Time.deltaTime;
				if(currentTwistAngle < -20.0f) {
					currentTwistAngle = -20.0f;
				}
			}
			if(currentTwistAngle == -20.0f) {
				ShoulderInPlaceForGrab = true;
			}
			else {
				ShoulderInPlaceForGrab = false;
			}
			return;
		}
		else if(rightShoulder && parentArcher.arrowStage == 2) {
			return;
		}
		
		if(twistRequiresShift && !Input.GetKey(KeyCode.LeftShift)) {
			return;
		}
		else if(!twistRequiresShift && Input.GetKey(KeyCode.LeftShift)) {
			return;
		}
		
		if(twistIgnoreIfSpace && Input.GetMouseButton(1)) {
			return;
			
		}
			
		for(int i = 0; i < twistIgnoreIfMouseButton.Length; i++) {
			if(Input.GetMouseButton(twistIgnoreIfMouseButton[i])) {
				return;
			}
		}
		for(int i = 0; i < twistRequiresMouseButton.Length; i++) {
			if(!Input.GetMouseButton(twistRequiresMouseButton[i])) {
				return;
			}
		}
		for(int i = 0; i < twistIgnoreIfKey.Length; i++) {
			if(Input.GetKey(twistIgnoreIfKey[i])) {
				return;
			}
		}
		for(int i = 0; i < twistRequiresKey.Length; i++) {
			if(!Input.GetKey(twistRequiresKey[i])) {
				return;
			}
		}
		
		// The twist is driven by Mouse X through the y component; the x component is always zero.
		Vector3 mouseDelta = new Vector3((Input.GetAxis("Mouse X")*0f), (Input.GetAxis("Mouse X")*10f), 0.0f);
		currentTwistAngle += -mouseDelta.y * angleTwistChangeSpeed * Time.deltaTime;
		currentTwistAngle = Mathf.Clamp(currentTwistAngle, minTwistAngle, maxTwistAngle);
	}
	
	/// <summary>
	/// Builds the world rotation from the parent's frame and the three angles, applies it, then
	/// tests capsule clearance and may restore the previous rotation and angles.
	/// </summary>
	public void JointFixedUpdate () {
		Quaternion twistRotation = Quaternion.identity;
		// With currentTwistAngle at zero no twist is applied, so extraTwistAngle only takes effect
		// alongside a non-zero twist.
		if(currentTwistAngle != 0f) {
			twistRotation = Quaternion.AngleAxis(currentTwistAngle + extraTwistAngle, -transform.right);
		}
		
		Quaternion parentTwistRotation = Quaternion.identity;
		// The parent frame is either the parent's forward and up, or the offsets captured in
		// OnEnable carried along by the parent's current rotation.
		if(useParentsRotation) {
			parentTwistRotation = Quaternion.LookRotation(transform.parent.TransformDirection(parentOffsetForward), transform.parent.TransformDirection(parentOffsetUp));
		}
		else {
			parentTwistRotation = Quaternion.LookRotation(transform.parent.TransformDirection(Vector3.forward), transform.parent.TransformDirection(Vector3.up));
		}
		
		// useParentsRotationY replaces that frame with one built from how far the parent's -right
		// and -up have moved from their values at enable.
		if(useParentsRotationY) {
			parentTwistRotation = Quaternion.LookRotation(-transform.parent.right - originalParentForward, -transform.parent.up - originalParentUp);
		}
		Quaternion newTargetRot;
		
		// Ordinary joints put currentAngle on X, or on Z when yIsZAxis is set, with currentXAngle
		// on Y only in xAxis mode; the left and right clavicles add their angles to
		// originalRotation with mirrored signs.
		if(xAxis && !rightClav && !leftClav) {
			newTargetRot = twistRotation * parentTwistRotation * Quaternion.Euler((yIsZAxis) ? 0.0f : -currentAngle, -currentXAngle, (yIsZAxis) ? -currentAngle : 0.0f);
		}
		else if(xAxis && leftClav) {
			newTargetRot = twistRotation * parentTwistRotation * (originalRotation * Quaternion.Euler(currentAngle, 0f, currentXAngle));
		}
		else if(xAxis && rightClav) {
			newTargetRot = twistRotation * parentTwistRotation * (originalRotation * Quaternion.Euler(-currentAngle, 0f, -currentXAngle));
		}
		else {
			newTargetRot = twistRotation * parentTwistRotation * Quaternion.Euler((yIsZAxis) ? 0.0f : -currentAngle, 0f, (yIsZAxis) ? -currentAngle : 0.0f);
		}
		Quaternion oldRot = transform.rotation;
		transform.rotation = newTargetRot;
		
		if(oldRot != newTargetRot) {
			bool movedTooFar = false;
			// For each colliding capsule, this joint's own capsule is tested when both ends are
			// set, then each dependent capsule, using the sum of the two radii; the first hit
			// stops the search.
			for(int i = 0; i < collidingCapsules.Length; i++) {
				if(capsuleStart != null && capsuleEnd != null && BunchaSphereTests(collidingCapsules[i].capsuleStart.position, collidingCapsules[i].capsuleEnd.position, capsuleStart.position, capsuleEnd.position, collidingCapsules[i].capsuleRadius+capsuleRadius)) {
					movedTooFar = true;
					break;
				}
				for(int j = 0; j < dependentCapsules.Length; j++) {
					if(BunchaSphereTests(collidingCapsules[i].capsuleStart.position, collidingCapsules[i].capsuleEnd.position, dependentCapsules[j].capsuleStart.position, dependentCapsules[j].capsuleEnd.position, collidingCapsules[i].capsuleRadius+dependentCapsules[j].capsuleRadius)) {
						movedTooFar = true;
						break;
					}
				}
				
				if(movedTooFar) {
					break;
				}
			}
			
			// Restores both the transform and the rigidbody so they agree, and resets the angles
			// so input does not build up past the blocked pose.
			if(movedTooFar && hasMovedSinceDraw) {
				transform.rotation = oldRot;
				rigidbody.rotation = oldRot;
				currentAngle = previousCurrentAngle;
				currentXAngle = previousCurrentXAngle;
			}
			
			if(!movedTooFar) {
				hasMovedSinceDraw = true;
			}
		}
		
		// Every joint but the right clavicle has its rigidbody pinned to the parent-local offset
		// captured at enable.
		if(!rightClav) {
			rigidbody.position = transform.parent.TransformPoint(positionOffset);
		}
	}
	
	/// <summary>
	/// Samples points along each segment at steps of capsuleTestIncrement from 0 up to 1 and
	/// reports true when any pair lies within distance; comparing squared lengths avoids square
	/// roots. A step of 0.1 gives about ten points per segment and about a hundred pair checks.
	/// </summary>
	bool BunchaSphereTests (Vector3 segment1Start, Vector3 segment1End, Vector3 segment2Start, Vector3 segment2End, float distance) {
		float sqrDistance = distance*distance;
		
		for(float i = 0.0f; i <= 1.0f; i+=capsuleTestIncrement) {
			Vector3 sphereCenter1 = Vector3.Lerp(segment1Start, segment1End, i);
			for(float j = 0.0f; j <= 1.0f; j+=capsuleTestIncrement) {
				Vector3 sphereCenter2 = Vector3.Lerp(segment2Start, segment2End, j);
				if((sphereCenter1-sphereCenter2).sqrMagnitude <= sqrDistance) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	void OnDrawGizmos () {
		Gizmos.color = Color.magenta;
		if(capsuleStart != null && capsuleEnd != null) {
			for(float i = 0.0f; i <= 1.0f; i+=capsuleTestIncrement) {
				Gizmos.DrawSphere(Vector3.Lerp(capsuleStart.position, capsuleEnd.position, i), capsuleRadius);
			}
		}
	}
}
