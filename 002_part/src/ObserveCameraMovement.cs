/*
 * Bobs the object up and down around its starting local height, leaving x and z unchanged.
 */
using UnityEngine;

public class ObserveCameraMovement : MonoBehaviour {
    public float speed;
	public float moveAmount = 1;
    public AnimationCurve curve;
    private Transform thisTransform;
    private Vector3 position;
    private float yPosition;

	void OnEnable () {
        thisTransform = this.transform;
        position = thisTransform.localPosition;
        yPosition = position.y;
    }

	void Update () {
		// PingPong sweeps 0 to 1 and back; the curve value is shifted by -0.5 and doubled, so with
		// moveAmount 1 a curve value of 0.75 gives +0.5.
		position.y = yPosition + (curve.Evaluate(Mathf.PingPong(Time.time * speed, 1)) -0.5f)*2f*moveAmount;
        thisTransform.localPosition = position;
	}
}
