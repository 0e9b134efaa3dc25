/*
 * Arranges archers, flags and targets for menu, target practice and networked duel modes through
 * static methods that act on the most recently enabled instance. OnEnable registers
 * MultiplayerStart for packet type 4 and MultiplayerSetup for type 8 with the NetworkManager. Both
 * handlers read a distance, a server x and a client x from 12 bytes and place the archers. Start
 * sets up the menu scene, and Update shows menuParent only while GameManager.playing is false.
 */
using UnityEngine;

public class SceneSetup : MonoBehaviour {

	public GameObject playerArcher;
	public GameObject enemyArcher;
	public GameObject targetsPrefab;
	/// <summary>
	/// Holds the spawned targets instance so that a later mode switch can destroy it.
	/// </summary>
	public GameObject currentTargets;
	public GameObject explosionPrefab;
	
	public GameObject menuParent;
	
	private static SceneSetup sceneSetup;
	private NetworkManager networkManager;
	
	void OnEnable()
	{
		sceneSetup = this;
		// Requires a NetworkManager in the scene. Registering again on a later OnEnable replaces
		// the handler, so each packet is handled once.
		networkManager = (NetworkManager)FindObjectOfType(typeof(NetworkManager));
		networkManager.RegisterPacketHandler(4, new NetworkManager.PacketHandler(MultiplayerStart));
		networkManager.RegisterPacketHandler(8, new NetworkManager.PacketHandler(MultiplayerSetup));
	}
	
	void Start()
	{
		SetupMenuScene();
	}
	
	void Update()
	{
		// Calls SetActive only when the state differs.
		if (!GameManager.playing && !menuParent.activeInHierarchy)
		{
			menuParent.SetActive(true);
		}
		else if (GameManager.playing && menuParent.activeInHierarchy)
		{
			menuParent.SetActive(false);
		}
	}
	
	/// <summary>
	/// Resets round counters, marks multiplayer play, switches to the player camera and removes
	/// practice targets.
	/// </summary>
	public static void StartMultiplayerMode()
	{
		GameManager.GoogleLogEvent("multiplayer-start", Application.platform.ToString(), 0);
		GameManager.startRound = true;
		GameManager.InMenu = false;
		GameManager.multiplayerRoundsWon = 0;
		GameManager.multiplayerRound = 0;
		GameManager.playing = true;
		GameManager.playingMultiplayer = true;
		CameraManager.SetPlayerCamera();
		
		if (sceneSetup.currentTargets)
			Destroy (sceneSetup.currentTargets);
		
	}
	
	public static void SetupMultiplayerScene(float randDistance, float serverX, float clientX)
	{
		GameManager.DestroyFlags();
		
		sceneSetup.playerArcher.SetActive(true);
		sceneSetup.enemyArcher.SetActive(true);
		
		// The server stands at negative z facing +z, and the client stands at positive z facing
		// back. Each peer moves its own playerArcher, so both see the same layout: distance 40
		// with serverX 2 and clientX -1 puts the server at (-3,0,-20) and the client at (-6,0,20).
		if (Network.isServer)
		{
			sceneSetup.playerArcher.transform.position = new Vector3(serverX-5.0f, 0, -randDistance * 0.5f);
			sceneSetup.playerArcher.transform.rotation = Quaternion.Euler(0,0,0);
			
			sceneSetup.enemyArcher.transform.position = new Vector3(clientX-5.0f, 0, randDistance * 0.5f);
			sceneSetup.enemyArcher.transform.rotation = Quaternion.Euler(0,180,0);
		}
		else
		{
			sceneSetup.playerArcher.transform.position = new Vector3(clientX-5.0f, 0, randDistance * 0.5f);
			sceneSetup.playerArcher.transform.rotation = Quaternion.Euler(0,180,0);
			
			sceneSetup.enemyArcher.transform.position = new Vector3(serverX-5.0f, 0, -randDistance * 0.5f);
			sceneSetup.enemyArcher.transform.rotation = Quaternion.Euler(0,0,0);
		}
		
		// Each flag goes 4 units ahead of its archer and 3 units to the right.
		GameManager.CreateFlag(sceneSetup.playerArcher.transform.position + sceneSetup.playerArcher.transform.forward*4.0f + sceneSetup.playerArcher.transform.right * 3.0f);
		GameManager.CreateFlag(sceneSetup.enemyArcher.transform.position + sceneSetup.enemyArcher.transform.forward*4.0f + sceneSetup.enemyArcher.transform.right * 3.0f);
	
	}
	
	/// <summary>
	/// Target mode uses one archer at a fixed spot and two flags, and replaces any existing targets
	/// with a fresh instance.
	/// </summary>
	public static void SetupTargetsScene()
	{
		GameManager.DestroyFlags();
		
		GameManager.TargetsHit = 0;
		
		sceneSetup.playerArcher.SetActive(true);
		sceneSetup.enemyArcher.SetActive(false);
		
		sceneSetup.playerArcher.transform.position = new Vector3(-26.2f, 0, -31.2f);
		sceneSetup.playerArcher.transform.rotation = Quaternion.Euler(0,0,0);
		
		GameManager.CreateFlag(new Vector3(-22.05291f, 0, -26.42557f));
		GameManager.CreateFlag(new Vector3(-48.82692f, 0, 4.824429f));
		
		if (sceneSetup.currentTargets)
			Destroy (sceneSetup.currentTargets);
		
		sceneSetup.currentTargets = (GameObject)Instantiate(sceneSetup.targetsPrefab, Vector3.zero, Quaternion.identity);
	}
	
	/// <summary>
	/// The menu uses the same archer spot as target mode, a single flag and no targets.
	/// </summary>
	public static void SetupMenuScene()
	{
		if (sceneSetup.currentTargets)
			Destroy (sceneSetup.currentTargets);
		
		GameManager.DestroyFlags();
		
		GameManager.TargetsHit = 0;
		
		sceneSetup.playerArcher.SetActive(true);
		sceneSetup.enemyArcher.SetActive(false);
		
		sceneSetup.playerArcher.transform.position = new Vector3(-26.2f, 0, -31.2f);
		sceneSetup.playerArcher.transform.rotation = Quaternion.Euler(0,0,0);
		
		GameManager.CreateFlag(new Vector3(-25.37305f, 0, -36.38252f));
	}
	
	public static void CreateExplosion(Vector3 explositionPos)
	{
		Instantiate(	sceneSetup.explosionPrefab, explositionPos, Quaternion.identity	);
	}
	
	public static void MultiplayerStart(byte[] data)
	{
		StartMultiplayerMode();
		
		// Needs at least 12 bytes holding floats at offsets 0, 4 and 8; BitConverter throws on
		// shorter data.
		float rand = System.BitConverter.ToSingle(data, 0);
		float serverOffset = System.BitConverter.ToSingle(data, 4);
		float clientOffset = System.BitConverter.ToSingle(data, 8);
		
		Debug.Log("MultiplayerStart " + rand + " , " + serverOffset + " , " + clientOffset);
		SetupMultiplayerScene(rand, serverOffset, clientOffset);
	}
	
	/// <summary>
	/// Uses the same layout as MultiplayerStart but only repositions, without resetting the mode or
	/// round counters.
	/// </summary>
	public static void MultiplayerSetup(byte[] data)
	{
		float rand = System.BitConverter.ToSingle(data, 0);
		float serverOffset = System.BitConverter.ToSingle(data, 4);
		float clientOffset = System.BitConverter.ToSingle(data, 8);
		Debug.Log("MultiplayerSetup " + rand + " , " + serverOffset + " , " + clientOffset);
		SetupMultiplayerScene(rand, serverOffset, clientOffset);
	}
}
