using UnityEngine;
using System.Collections;

public class NetworkGame : MonoBehaviour {

	public const byte PacketType_FireArrow				= 1;
	public const byte PacketType_RoundLost				= 2;	// Player lost round
	public const byte PacketType_RoundWon				= 3;	// Player won round
	public const byte PacketType_MultiplayerStart 		= 4;	// Starts the network game
	public const byte PacketType_MultiplayerClientName 	= 5;	// Sends the player's name to the server
	public const byte PacketType_MultiplayerServerName 	= 6;	// Sends the player's name to the Client
	public const byte PacketType_MultiplayerEnemyColour = 7;	// Sends the player's colour to the enemy
	public const byte PacketType_MultiplayerSetup		= 8;	// Sends the player's name and colour to the enemy
													
	public GameObject 		arrowPrefab;
	public GameObject 		enemyArrowPrefab;


	// World variables
	private NetworkManager 				networkManager;

	void Awake() {
		// Survives scene loads, so the packet handler registered in OnEnable stays valid across
		// rounds.
		DontDestroyOnLoad(gameObject);
	}

	void OnEnable()
	{
		// Assumes a NetworkManager already exists in the scene when this is enabled.
		networkManager = (NetworkManager)FindObjectOfType(typeof(NetworkManager));
		
		// Register this object with NetworkManager
		networkManager.RegisterPacketHandler(PacketType_FireArrow, FireNetworkArrow);
	}

	void Update()
	{
		if( Input.GetKeyUp(KeyCode.I) )
		{
			CameraManager.SetPlayerCamera();
		}
		if( Input.GetKeyUp(KeyCode.O) )
		{
			CameraManager.SetEnemyCamera();
		}
		if( Input.GetKeyUp(KeyCode.P) )
		{
			CameraManager.SetObserverCamera();
		}
		if( Input.GetKeyUp(KeyCode.K) )
		{
			CameraManager.SetPlayerCloseUpCamera();
		}
		if( Input.GetKeyUp(KeyCode.L) )
		{
			CameraManager.SetEnemyCloseUpCamera();
		}
	}

	/*
		 Byte structure

		Vector3 pos				bytes 0 - 11
		Quaternion forward		bytes 12 - 27
		float power				bytes 28 - 31
		Vector3 endForward		bytes 32 - 43
	*/
	public void FireNetworkArrow(byte[] data)
	{
		// The layout is fixed at 44 bytes: 12 for position, 16 for rotation, 4 for power and 12
		// for the end direction. Any other length is logged and dropped without spawning an arrow.
		if(data.Length != 44)
		{
			Debug.LogError("FireNetworkArrow packet received with incorrect packet length. Received " + data.Length + " bytes and expected 44");
			return;
		}

		// Get data
		Vector3 pos 		= new Vector3(System.BitConverter.ToSingle(data,0), System.BitConverter.ToSingle(data,4), System.BitConverter.ToSingle(data,8));
		// Rotation is four floats in x, y, z, w order at offsets 12, 16, 20 and 24, taking 16
		// bytes; the sender must write them in that same order.
		Quaternion forward 	= new Quaternion(System.BitConverter.ToSingle(data,12), System.BitConverter.ToSingle(data,16), System.BitConverter.ToSingle(data,20), System.BitConverter.ToSingle(data,24));
		float power 		= System.BitConverter.ToSingle(data,28);
		Vector3 endForward	= new Vector3(System.BitConverter.ToSingle(data,32), System.BitConverter.ToSingle(data,36), System.BitConverter.ToSingle(data,40));

		// Instantiate prefab
		GameObject arrow = (GameObject)Instantiate(enemyArrowPrefab, pos, forward);
		Arrow arrowScript = arrow.GetComponent<Arrow>();
		// The arrow is held kinematic so physics cannot move it before Fire runs one frame later.
		arrow.rigidbody.isKinematic = true;

		arrowScript.owningArcher = Archery.enemyArcher;
		arrowScript.SetTrailColourToEnemyColour();
		StartCoroutine(ArrowFire(arrowScript, power, pos, endForward));
	}

	IEnumerator ArrowFire (Arrow arrow, float power, Vector3 pos, Vector3 forward) {  
		// Waiting one update to make sure prefab is initialized
		yield return 0;
	    arrow.Fire(power, pos, forward);
	}		
}
