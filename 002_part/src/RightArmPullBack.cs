/*
 * Drives the archer's drawing arm. Update turns a held right mouse button and downward mouse
 * motion into pullBackAmount in 0 to 1, publishes it as parentArcher.arrowStrength, and toggles
 * arrowNotched along with the animation coroutines. FixedUpdate places the arm by lerping between
 * start and end points kept in the bow-direction transform's local space. Input is read only for
 * an owned archer with a current arrow, and holding LeftShift suspends it.
 */
using UnityEngine;

public class RightArmPullBack : MonoBehaviour {
	public float pullBackExtra = 0.2f;
	public float pullBackDistance = 1.0f;

	public Transform bowDirectionTransform;
	
	public float pullBackSpeed = 0.01f;
	public float pullBackAmount;
	
	private Vector3 startingPosition;

	private Vector3 pullbackStartPosition;
	private Vector3 pullbackEndPosition;

	public Archer parentArcher;
	
	void OnEnable () {
	    startingPosition = transform.localPosition;
    }

	public void Update () 
	{
		// Runs before the ownership check, so any archer that loses its arrow resets to idle.
		if (pullBackAmount > 0 && !parentArcher.hasArrow)
		{
			StartCoroutine(parentArcher.AnimationIdle());
			pullBackAmount = 0;
		}
		
		if (!parentArcher.owned)
			return;
		
		if (!parentArcher.currentArrow)
			return;
		
		if (Input.GetKey(KeyCode.LeftShift))
			return;
		
		//press right click to begin aiming
		if ((pullBackAmount > 0 || parentArcher.arrowInNotchZone) && parentArcher.hasArrow && Input.GetMouseButton(1))
		{
			// The endpoints are computed once, on the first aiming frame, and the notch animation
			// starts then.
			if (!parentArcher.arrowNotched)
			{
				//start the archer in the correct pullback position 
				pullbackStartPosition = bowDirectionTransform.InverseTransformPoint(transform.position);
				
				//calculate the pullback end position
				pullbackEndPosition = (bowDirectionTransform.position - parentArcher.currentArrow.transform.position);
				
				float arrowLength = pullbackEndPosition.magnitude;
				
				pullbackEndPosition /= arrowLength;
				pullbackEndPosition = bowDirectionTransform.InverseTransformDirection(pullbackEndPosition);
				
				// The end point lies 0.5 minus the arrow length (for example 0.2 for a 0.3 arrow)
				// back from the start, against the direction halfway between arrow-to-bow and bow
				// forward.
				pullbackEndPosition = pullbackStartPosition - ((pullbackEndPosition + Vector3.forward).normalized * (0.5f-arrowLength));

				StartCoroutine(parentArcher.AnimationNotch());
			}
			
			// Moving the mouse down raises the amount; axis -1 with speed 0.01 and deltaTime 0.02
			// adds 0.002.
			pullBackAmount += -Input.GetAxis("Mouse Y") * 10f * pullBackSpeed * Time.deltaTime;
			pullBackAmount = Mathf.Clamp01(pullBackAmount);
			
			parentArcher.arrowNotched = true;
			
		}
		else
		{
			//lerp back when not aiming
			pullBackAmount -= pullBackSpeed * Time.deltaTime;
			// Once fully released, a notched arm plays grab if an arrow is still held, otherwise
			// idle.
			if (pullBackAmount < 0)
			{
				pullBackAmount = 0;
	
				if (parentArcher.arrowNotched)
				{
					if (parentArcher.hasArrow)
						StartCoroutine(parentArcher.AnimationGrab());
					else
						StartCoroutine(parentArcher.AnimationIdle());
				}
				
				parentArcher.arrowNotched = false;
			}
		}
		
		parentArcher.arrowStrength = pullBackAmount;
    }
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(bowDirectionTransform.TransformPoint(pullbackStartPosition), 0.05f);
		Gizmos.DrawSphere(bowDirectionTransform.TransformPoint(pullbackEndPosition), 0.05f);
	}

	public void FixedUpdate()
	{
		if (!parentArcher.arrowNotched)
			transform.localPosition = startingPosition + (Vector3.forward * pullBackExtra);
		else
		{
			// The lerped bow-space point goes to world space, then into the parent's local space,
			// plus the same forward offset as the rest pose.
			transform.localPosition = transform.parent.InverseTransformPoint(bowDirectionTransform.TransformPoint(Vector3.Lerp(pullbackStartPosition,pullbackEndPosition, pullBackAmount))) +
				(Vector3.forward * pullBackExtra);
		}
	}
}
