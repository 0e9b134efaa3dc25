/*
 * Drives one arrow from hand to impact. ConnectArrowToHand places the arrow at the archer's hand
 * joint and tints its trail. Fire only stores a strength and sets a flag; the next Update releases
 * the joint, pushes the arrow forward and then keeps it facing along its velocity. LateUpdate
 * records the last in-flight pose, which OnCollisionEnter uses to lodge the arrow in whatever it
 * hits. After that the rigidbody and this component are removed.
 */
using UnityEngine;

public class Arrow : MonoBehaviour 
{
	private const string defaultLayer = "Default";
	private const string closeCameraLayer = "CloseCamera";
	
	public float minShootForce = 1;
	public float maxShootForce = 100;
	public float centerOfGravity = 0.5f;
	public float minArrowPenetration = 0.05f;
	public float maxArrowPenetration = 0.3f;
	private Vector3 holderOffsetPosition = Vector3.zero;
	private Vector3 setPositionTo = Vector3.zero;
	private Vector3 setForwardTo = Vector3.forward;
	public Joint joint;
	public Joint rightHandJoint;
	public Archer owningArcher;
	public AudioSource flyAudio;
	public AudioSource impactAudio;
	public GameObject rendererObject;

	private bool fire = false;
	private bool fired = false;
	private bool hitSomething = false;
	private float fireStrength = 0;
	private Vector3 previousPosition;
	private Quaternion previousRotation;
	private TrailRenderer trail;
	private bool forwardSet = false;


	void OnEnable() 
	{
		GameManager.arrows.Add(gameObject);

		trail = GetComponentInChildren<TrailRenderer>();
		trail.enabled = false;

		CapsuleCollider col = GetComponentInChildren<CapsuleCollider>();
		Vector3 com = transform.InverseTransformPoint(col.transform.position);
		// Moves the centre of mass along z from the collider object's position by height ×
		// (centerOfGravity − 0.5); with height 1 and centerOfGravity 0.75 it sits 0.25 further
		// forward, and 0.5 leaves it at that position.
		com.z += col.height * (centerOfGravity - 0.5f);
		rigidbody.centerOfMass = com;
	}


	public void SetTrailColourToEnemyColour()
	{
		for (int i = 0; i < trail.materials.Length; i++) 
		{
			// The trail takes the enemy archer's RGB with a fixed alpha of 0.8.
			Color enemyColour = new Color(Archery.enemyArcher.archerColour.r, Archery.enemyArcher.archerColour.g, Archery.enemyArcher.archerColour.b, 0.8f);
			trail.materials[i].SetColor("_TintColor", enemyColour);
		}
	}


	public void ConnectArrowToHand(Archer archer, FixedJoint handJoint) 
	{
		this.owningArcher = archer;
		this.rightHandJoint = handJoint;
				
		if(owningArcher == Archery.playerArcher)
		{
			// Only the player's own held arrow goes on the CloseCamera layer, so it is drawn by
			// whichever camera CameraManager has given that layer to.
			rendererObject.layer = LayerMask.NameToLayer(closeCameraLayer);
		}
		else
		{
			rendererObject.layer = LayerMask.NameToLayer(defaultLayer);
		}

		for (int i = 0; i < trail.materials.Length; i++) 
		{
			Color playerColour = new Color(owningArcher.archerColour.r, owningArcher.archerColour.g, owningArcher.archerColour.b, 0.8f);
			trail.materials[i].SetColor("_TintColor", playerColour);
		}

		// The arrow is posed at the hand before the joint takes its body, so the joint links at
		// that pose.
		transform.position = rightHandJoint.transform.position + holderOffsetPosition;
		transform.rotation = rightHandJoint.transform.rotation;

		rightHandJoint.connectedBody = this.rigidbody;
		transform.position = rightHandJoint.transform.position + holderOffsetPosition;
		transform.rotation = rightHandJoint.transform.rotation;
		// Seeds the impact direction in case the arrow collides before any LateUpdate has recorded
		// a position.
		previousPosition = transform.position;
	}

	public void Fire(float fireStrength) 
	{
		this.fireStrength = fireStrength;
		fire = true;
		flyAudio.Play();
		// Back on Default so the main camera keeps drawing the arrow once it leaves the hand.
		rendererObject.layer = LayerMask.NameToLayer(defaultLayer);
	}

	public void Fire(float fireStrength, Vector3 pos, Vector3 forward)
	{
		this.fireStrength = fireStrength;
		fire = true;
		flyAudio.Play();

		// This overload also makes the next Update move the arrow to pos, facing forward, instead
		// of launching from the hand pose.
		forwardSet = true;
		setPositionTo = pos;
		setForwardTo = forward;
		rendererObject.layer = LayerMask.NameToLayer(defaultLayer);
	}

	void Update () 
	{
		if(fire)
		{
			// Cleared at once so the launch force is applied in one frame only.
			fire = false;

			if(rightHandJoint)
			{
				rightHandJoint.connectedBody = null;
			}
			if(rigidbody.isKinematic)
			{
				rigidbody.isKinematic = false;
			}

			if(forwardSet)
			{
				this.transform.position = setPositionTo;
				this.transform.LookAt(setPositionTo + setForwardTo);
			}

			// Syncs the body to the pose just set, so the relative force below points along it.
			rigidbody.rotation = transform.rotation;
			
			// Lerp clamps fireStrength to 0..1; with the defaults, a strength of 0.5 gives a force
			// of 50.5 and 2 gives 100.
			rigidbody.AddRelativeForce(Vector3.forward * Mathf.Lerp(minShootForce, maxShootForce, fireStrength));
			trail.enabled = true;
			fired = true;
		}

		if(fired && !hitSomething)
		{
			// Volume rises with speed: 2 units/s gives 0.5, and 4 or more gives full volume.
			flyAudio.volume = Mathf.Clamp01(rigidbody.velocity.magnitude * 0.25f);
			transform.LookAt(transform.position + rigidbody.velocity);
		}
	}

	void LateUpdate () 
	{
		if(fired && !hitSomething) 
		{
			// Recorded after every in-flight frame, so on impact this holds the last pose before
			// contact.
			previousPosition = rigidbody.position;
			previousRotation = transform.rotation;
		}
	}

	void OnCollisionEnter(Collision collisionInfo) 
	{
		Archer archerScript = collisionInfo.gameObject.GetComponent<Archer>();
		// Objects without an Archer give null here, so they count as a hit only while owningArcher
		// is set.
		if(archerScript == this.owningArcher)
		{
			// ignore player collision
			return;
		}


		hitSomething = true;
		trail.enabled = false;

		flyAudio.Stop();
		impactAudio.Play();
		// Removing the rigidbody stops the physics simulation, so the repositioning below sticks.
		Destroy(rigidbody);
		if(collisionInfo.contacts.Length > 0)
		{
			Vector3 direction = (collisionInfo.contacts[0].point - previousPosition).normalized;
			// Sets the arrow back from the contact along its path by a random penetration depth;
			// with the previous position at (0,0,0), contact at (0,0,10) and a depth of 0.1, it
			// ends at (0,0,9.9).
			transform.position = collisionInfo.contacts[0].point - direction * Random.Range(minArrowPenetration, maxArrowPenetration);
			transform.rotation = previousRotation;
			// Parenting makes the lodged arrow follow the object it hit.
			transform.parent = collisionInfo.contacts[0].otherCollider.transform;
		}
		// Removing the script ends all further updates and collision handling for this arrow.
		Destroy(this);
	}
}
