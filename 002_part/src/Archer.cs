using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One archer: its arrow stages, held arrow, colour and name. The owned one is the player's.
/// Stage 0 idle, 1 reaching for an arrow, 2 taking it (JointHinge moves it on), 3 holding it.
/// </summary>
public class Archer : MonoBehaviour
{
	public bool owned;
	public int arrowStage = 0;
	public bool hasArrow;
	public bool arrowNotched;
	public bool arrowInNotchZone;
	public Arrow currentArrow;
	public float arrowStrength;
	public Color archerColour = Color.white;
	
	public TextMesh nameMesh;
	public Transform cameraPosition;
	public Transform closeUpCameraPosition;
	public FixedJoint handJoint;
	public Renderer[] colouredRenderers = new Renderer[0];
	
	void Awake()
	{
		if(owned)
		{
			Archery.playerArcher = this;
			SetName(GameManager.archerName);
		}
		else
		{
			Archery.enemyArcher = this;
		}
	}
	
	void Update()
	{
		if(!owned)
		{
			return;
		}
		
		// A held arrow destroyed elsewhere (menu or reset) is let go like a fired one.
		if(hasArrow && !currentArrow)
		{
			LetGo();
		}
		
		if(Input.GetMouseButton(0))
		{
			if(GameManager.canControl && arrowStage == 0 && !hasArrow && !GUIManager.IsCursorInGUI())
			{
				arrowStage = 1;
			}
		}
		else if(hasArrow)
		{
			FireArrow();
		}
		else if(arrowStage == 1)
		{
			arrowStage = 0;
		}
	}
	
	public void GrabArrow()
	{
		NetworkGame networkGame = (NetworkGame)FindObjectOfType(typeof(NetworkGame));
		GameObject arrow = (GameObject)Instantiate(networkGame.arrowPrefab, handJoint.transform.position, handJoint.transform.rotation);
		currentArrow = arrow.GetComponent<Arrow>();
		currentArrow.ConnectArrowToHand(this, handJoint);
		hasArrow = true;
		StartCoroutine(AnimationGrab());
	}
	
	void FireArrow()
	{
		currentArrow.Fire(arrowStrength);
		if(GameManager.playingMultiplayer)
		{
			// Layout read by NetworkGame.FireNetworkArrow: position, rotation x y z w, power, forward.
			Transform t = currentArrow.transform;
			float[] values = new float[] { t.position.x, t.position.y, t.position.z,
				t.rotation.x, t.rotation.y, t.rotation.z, t.rotation.w, arrowStrength,
				t.forward.x, t.forward.y, t.forward.z };
			byte[] bytes = new byte[44];
			for(int i = 0; i < values.Length; i++)
			{
				Array.Copy(BitConverter.GetBytes(values[i]), 0, bytes, i * 4, 4);
			}
			NetworkManager.SendPacket(NetworkGame.PacketType_FireArrow, bytes);
		}
		LetGo();
	}
	
	void LetGo()
	{
		currentArrow = null;
		hasArrow = false;
		arrowNotched = false;
		arrowStage = 0;
		StartCoroutine(AnimationIdle());
	}
	
	public void SetColour(Color colour)
	{
		archerColour = colour;
		for(int i = 0; i < colouredRenderers.Length; i++)
		{
			colouredRenderers[i].material.color = colour;
		}
	}
	
	public void SetName(string archerName)
	{
		nameMesh.text = archerName;
	}
	
	public IEnumerator AnimationIdle()
	{
		animation.CrossFade("Idle");
		yield break;
	}
	
	public IEnumerator AnimationNotch()
	{
		animation.CrossFade("Notch");
		yield break;
	}
	
	public IEnumerator AnimationGrab()
	{
		animation.CrossFade("Grab");
		yield break;
	}
	
	/// <summary>
	/// The firing peer decides a hit: an arrow of the player's archer striking the enemy archer
	/// during a round.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		Arrow arrow = collision.gameObject.GetComponent<Arrow>();
		if(arrow != null && arrow.owningArcher == Archery.playerArcher && this == Archery.enemyArcher
			&& GameManager.playingMultiplayer && GameManager.canControl)
		{
			GameManager.ArcherHit(this);
		}
	}
}
