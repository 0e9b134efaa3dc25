/*
 * Makes an object bob and sway around the local pose it had when enabled. Three coroutines each
 * pick a new random rate every 0.4–1 s. Update adds those rates into a vertical offset and an X/Y
 * tilt, each kept within its limit.
 */
using UnityEngine;
using System.Collections;

public class BalloonMovement : MonoBehaviour 
{
	private Vector3 startPos;
	private Quaternion startRot;
	public float maxYOffset = 0.12f;
	public float maxRotation = 5f;
	public float yMoveSpeed = 0.02f;
	public float rotationSpeed = 0.5f;
	private float yMove;
	private float xRotMove;
	private float yRotMove;
	private float rotationX;
	private float rotationY;
	private float yOffset;

	void OnEnable()
	{
		this.startPos = transform.localPosition;
		this.startRot = transform.localRotation;
		StartCoroutine(NewYMove());
		StartCoroutine(NewXRotMove());
		StartCoroutine(NewYRotMove());
	}
	



	void Update () 
	{
		yOffset += Time.deltaTime * yMove;
		// Rates are per second, so with the defaults the object drifts at most 0.02 units/s and
		// stays within ±0.12 of its start.
		yOffset = Mathf.Clamp(yOffset, -maxYOffset, maxYOffset);

		rotationX += Time.deltaTime * xRotMove;
		rotationX = Mathf.Clamp(rotationX, -maxRotation, maxRotation);

		rotationY += Time.deltaTime * yRotMove;
		rotationY = Mathf.Clamp(rotationY, -maxRotation, maxRotation);

		transform.localPosition = this.startPos + Vector3.up * yOffset;
		// The tilt is applied on top of the starting rotation, in local space.
		transform.localRotation = this.startRot * Quaternion.Euler(rotationX, rotationY, 0);
	}

	IEnumerator NewYMove()
	{
		// The loop ends at its next wake after the component is disabled; OnEnable starts new
		// loops when it is enabled again.
		while(Application.isPlaying && enabled)
		{
			this.yMove = Random.Range(-yMoveSpeed, yMoveSpeed);
			yield return new WaitForSeconds(Random.Range(0.4f, 1.0f));			
		}
	}

	IEnumerator NewXRotMove()
	{
		while(Application.isPlaying && enabled)
		{
			this.xRotMove = Random.Range(-rotationSpeed, rotationSpeed);
			yield return new WaitForSeconds(Random.Range(0.4f, 1.0f));			
		}
	}

	IEnumerator NewYRotMove()
	{
		while(Application.isPlaying && enabled)
		{
			this.yRotMove = Random.Range(-rotationSpeed, rotationSpeed);
			yield return new WaitForSeconds(Random.Range(0.4f, 1.0f));			
		}
	}
}
