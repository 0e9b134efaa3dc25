/*
 * Keeps the game's global state in static fields on one persistent Unity object, and drives the
 * menu, the single-player target mode and two-player networked matches. Network packet handlers
 * registered in OnEnable and the Unity network callbacks mostly set static flags such as
 * roundEnded. Update then turns those flags into the RoundStart or RoundEnd coroutines. Update
 * also keeps menu button texts, cursor lock and the GUI scale in step with that state each frame,
 * while OnGUI draws overlay text. JoinOrHostMultiplayer joins the first open host that has not
 * failed recently, or hosts when none is found, and BackToMenu is the shared way out that resets
 * scene, arrows and multiplayer flags.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

#region GameManager
public class GameManager:MonoBehaviour
{
	/// <summary>
	/// TargetHit ends a single-player run when the hit count equals this, so the eighth hit shows
	/// the finish screen.
	/// </summary>
	public const int NumTargets = 8;
	/// <summary>
	/// Update reads this every frame to lock or unlock the cursor and to show or hide the menu
	/// buttons.
	/// </summary>
	public static bool InMenu = true;
	/// <summary>
	/// Remembers the fullscreen choice made with F, so SinglePlayerButton can restore it when a
	/// game resumes.
	/// </summary>
	public static bool FullScreen = false;
	public static bool playingMultiplayer = false;
	
	/// <summary>
	/// Counts finished rounds in the current match; RoundStart shows this plus one, and rounds lost
	/// are this minus multiplayerRoundsWon.
	/// </summary>
	public static int multiplayerRound = 0;
	public static int multiplayerRoundsWon = 0;
	public static string archerName = String.Empty;
	public static string enemyName = String.Empty;
	/// <summary>
	/// Together with hostingMultiplayer and playingMultiplayer, this picks the multiplayer button
	/// text in Update.
	/// </summary>
	public static bool lookingForMultiplayer = false;
	public static bool hostingMultiplayer = false;
	private NetworkManager networkManager;	
	
	public static bool playing = false;
	/// <summary>
	/// Holds spawned arrow objects so DestroyAllArrows can remove them; 64 is only the starting
	/// capacity, not a limit.
	/// </summary>
	public static List<GameObject> arrows = new List<GameObject>(64);
	public static int TargetsHit = 0;
	/// <summary>
	/// Gate for player input, cleared while round intros and outros play and set again when they
	/// finish.
	/// </summary>
	public static bool canControl = false;
	public static bool wonLast = false;
	/// <summary>
	/// Update clears startRound and roundEnded before it starts the matching coroutine, so each
	/// time a flag is set exactly one coroutine runs.
	/// </summary>
	public static bool startRound = false;
	public static bool roundEnded = false;
	public static List<GameObject> flags = new List<GameObject>();
	
	/// <summary>
	/// Maps a host IP to the Time.time of its failed connect; JoinOrHostMultiplayer skips these and
	/// drops entries older than 30 seconds.
	/// </summary>
	private Dictionary<string, float> failedIPs = new Dictionary<string, float>();
	
	public Rect guiRect;
	private GUIStyle boxStyle1;
	private GUIStyle labelStyle1;
	public static bool showControls = true;	
	/// <summary>
	/// GUI scale against a 1920-pixel-wide layout; a 1280-pixel camera gives 1280 / 1920 = 0.667.
	/// </summary>
	public static float wRatio;
	public float previousWidth;	
	
	public GameObject flagPrefab;
	/// <summary>
	/// Static handle to the live instance, so static methods such as CreateFlag can reach instance
	/// fields like flagPrefab.
	/// </summary>
	public static GameManager gameManager;
	
	/// <summary>
	/// Looked up on frame 4 of Update; OnGUI only shows the SSAO toggle once it is non-null.
	/// </summary>
	public static SSAOEffect ssao = null;
	
	private void Awake()
	{		
		// Keeps this object, its static state and its packet handlers alive across the
		// Application.LoadLevel(1) call made in Start.
		DontDestroyOnLoad(gameObject);
		
		archerName = prefixNames[UnityEngine.Random.Range(0,prefixNames.Length)] + suffixNames[UnityEngine.Random.Range(0, suffixNames.Length)];
		float w = Camera.main.pixelWidth;
		wRatio = w / 1920.0f;		
		previousWidth = w;
		gameManager = this;
	}
	
	private void OnEnable()
	{
		gameManager = this;			
		// Needs a NetworkManager in the scene when this is enabled, because the registrations
		// below use the result directly.
		networkManager = (NetworkManager)FindObjectOfType(typeof(NetworkManager));
		// Each packet type is routed to a static method that receives the packet's payload bytes.
		networkManager.RegisterPacketHandler(PacketType.ClientWonRound, MultiplayerRoundWon);
		networkManager.RegisterPacketHandler(PacketType.ClientLostRound, MultiplayerRoundLost);
		networkManager.RegisterPacketHandler(PacketType.ClientArcherName, MultiplayerClientName);
		networkManager.RegisterPacketHandler(PacketType.ServerArcherName, MultiplayerServerName);
		networkManager.RegisterPacketHandler(PacketType.SetArcherColour, MultiplayerSetEnemyColour);
	}
	
	// Use this for initialization
	private void Start ()
	{	
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			GoogleAnalyticsHelper.Settings("UA-00000000-0", "127.0.0.1");
			GoogleLogEvent("start-windows", "Windows", 1);
		}		
		// Loads scene 1 once setup is done; this object survives the load because of
		// DontDestroyOnLoad.
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Sends an analytics event only when the device reports internet reachability, so offline play
	/// sends nothing.
	/// </summary>
	public static void GoogleLogEvent(string category, string action, int value)
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			GoogleAnalyticsHelper.LogEvent(gaStudio, gaGameName, category, action, value);
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if(Input.GetKeyUp(KeyCode.H))
		{
			showControls = !showControls;
		}
		
		if(startRound)
		{
		    startRound = false;
			StartCoroutine(RoundStart());
		}
		
		if(roundEnded)
		{
			roundEnded = false;
			StartCoroutine(RoundEnd(wonLast));
		}
		
		if(!InMenu && !Screen.lockCursor)
		{
			Screen.lockCursor = true;
		}
		else if(InMenu && Screen.lockCursor)
		{
			Screen.lockCursor = false;
		}
		
		if(Input.GetKeyUp(KeyCode.F))
		{
			Screen.fullScreen = !Screen.fullScreen;
			FullScreen = Screen.fullScreen;
		}
		
	
		// A width change rescales the GUI; ResChanged stays true for just the one frame in which
		// the change is seen.
		if(previousWidth != Camera.main.pixelWidth)
	    {
			previousWidth = Camera.main.pixelWidth;
			wRatio = previousWidth / 1920.0f;
			GUIManager.ResChanged = true;			
			Screen.lockCursor = false;//has to be set twice, weird platform independent fun                                      
			Screen.lockCursor = true;
		}
		else
		{
			GUIManager.ResChanged = false;
		}
		
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			InMenu = true;
			canControl = false;
		}
		
		// The first frames skip the menu updates below, and the SSAO component is fetched once, on
		// frame 4.
		if(Time.frameCount < 3)
		{
			return;
		}
		else if(Time.frameCount == 4)
		{
			ssao = Camera.main.GetComponent<SSAOEffect>();
		}
		
		
		if(InMenu)
		{
			MenuButtons.Show(true);
		}
		else
		{
			MenuButtons.Show(false);
		}
		
		if(InMenu && playing)
		{			
			MenuButtons.SetSPText("Resume Game");			
		}
		
		if(playing && !playingMultiplayer && InMenu)
		{
			MenuButtons.ShowResetButton(true);
		}
		else if(InMenu)
		{
			MenuButtons.SetSPText("SINGLE PLAYER");	
			MenuButtons.ShowResetButton(false);
		}
		
		if(!playingMultiplayer && !hostingMultiplayer && !lookingForMultiplayer)
		{
			if(InMenu)
			{
				MenuButtons.SetMPText("MULTIPLAYER");
			}
		}
		else if(!playingMultiplayer && lookingForMultiplayer)
		{
			String dots = String.Empty;
			// (int)Time.time % 4 gives 0 to 3 dots, one more each second; at 6.5 s, 6 % 4 = 2
			// gives "SEARCHING..".
			for(int i = 0; i < (int)Time.time % 4; i++)
			{
				dots += ".";
			}			
			MenuButtons.SetMPText("SEARCHING" + dots);			
		}
		else if(!playingMultiplayer && !lookingForMultiplayer && hostingMultiplayer)
		{
			MenuButtons.SetMPText("HOSTING MATCH");			
		}
		else if(playingMultiplayer && !lookingForMultiplayer && hostingMultiplayer)
		{
			MenuButtons.SetMPText("MATCH STARTED");			
		}
		else if(playingMultiplayer && !lookingForMultiplayer && !hostingMultiplayer)
		{
			MenuButtons.SetMPText("MATCH STARTED");			
		}
		
		if(playing)
		{
			if(InMenu)
			{
				MenuButtons.SetExitText("EXIT MATCH");
			}
		}
		else if(InMenu)
		{
			MenuButtons.SetExitText("EXIT GAME");
		}
	}
	
	/// <summary>
	/// If the enemy was hit, the local player wins and tells the peer it lost; otherwise the
	/// reverse. Null is passed because those handlers ignore the data.
	/// </summary>
	public static void ArcherHit(Archer archerHit)
	{
		if(archerHit == Archery.enemyArcher)
		{
			MultiplayerRoundWon(null);
			NetworkManager.SendPacket(PacketType.ClientLostRound);
		}
		else
		{
			MultiplayerRoundLost(null);
			NetworkManager.SendPacket(PacketType.ClientWonRound);
		}
	}
	

	
	/// <summary>
	/// Entries that Unity has already destroyed compare equal to null and are skipped; the list is
	/// emptied either way.
	/// </summary>
	public static void DestroyFlags()
	{
		for(int i = 0; i < flags.Count; i++)
		{
			if(flags[i] != null)
			{
				Destroy(flags[i]);
			}
		}
		flags.Clear();
	}
	
	/// <summary>
	/// Relies on gameManager having been set in Awake or OnEnable for the prefab reference.
	/// </summary>
	public static void CreateFlag(Vector3 position)
	{	
		GameObject obj = (GameObject)Instantiate(gameManager.flagPrefab, position, Quaternion.identity);
		flags.Add(obj);
	}
	
	/// <summary>
	/// Explodes the enemy and counts the round and the win; roundEnded makes Update start
	/// RoundEnd(true) on its next frame.
	/// </summary>
	public static void MultiplayerRoundWon(byte[] data)
	{
		SceneSetup.CreateExplosion(Archery.enemyArcher.transform.position);
		multiplayerRound++;
		multiplayerRoundsWon++;
		wonLast = true;
		roundEnded = true;
	}
	
	/// <summary>
	/// Only the round count goes up, so the enemy's score, rounds minus wins, grows by one.
	/// </summary>
	public static void MultiplayerRoundLost(byte[] data)
	{		
		SceneSetup.CreateExplosion(Archery.playerArcher.transform.position);
		multiplayerRound++;
		wonLast = false;
		roundEnded = true;
	}
	
	public static void BackToMenu()
	{
		BackToMenu(true);
	}
	
	/// <summary>
	/// disconnect is false from the network callbacks, where the link is already gone.
	/// hostingMultiplayer is cleared only when a match was being played, so a host still waiting
	/// keeps hosting.
	/// </summary>
	public static void BackToMenu(bool disconnect)
	{
		SceneSetup.SetupMenuScene();
		DestroyAllArrows();
		InMenu = true;
		CameraManager.SetObserverCamera();		
		if(playingMultiplayer)
		{
			if(disconnect)
			{
				Network.Disconnect();
			}
			hostingMultiplayer = false;
		}
		playingMultiplayer = false;
		lookingForMultiplayer = false;
		
		playing = false;
	}
	
	public static void DestroyAllArrows()
	{
		for(int i = 0; i < arrows.Count; i++)
		{
			if(arrows[i] == null)
			{
				continue;
			}
			Destroy(arrows[i]);
		}
		arrows.Clear();
	}
	
	/// <summary>
	/// Runs on the host when the client's name arrives. It replies with the local name, picks the
	/// archer layout, sends it, builds its own scene and then sends the local colour.
	/// </summary>
	public static void MultiplayerClientName(byte[] data)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		
		enemyName = encoding.GetString(data);	
		Debug.Log("MultiplayerClientName " + enemyName);
		
		NetworkManager.SendPacket(PacketType.ServerArcherName, encoding.GetBytes(archerName));
		Archery.enemyArcher.nameMesh.text = enemyName;
	
		//distance for the archers everywhere
		float serverDistance = UnityEngine.Random.Range(15.0f,30.0f);
		// Distance is drawn from 15 to 30 and each side offset from 0 to 10, packed as three
		// 4-byte floats at offsets 0, 4 and 8.
		float serverX = UnityEngine.Random.Range(0.0f, 10.0f);
		float clientX = UnityEngine.Random.Range(0.0f, 10.0f);
		
		byte[] bytes = new byte[4*3];
		Array.Copy(BitConverter.GetBytes(serverDistance), 0, bytes, 0, 4);
		Array.Copy(BitConverter.GetBytes(serverX), 0, bytes, 4, 4);
		Array.Copy(BitConverter.GetBytes(clientX), 0, bytes, 8, 4);
		
		NetworkManager.SendPacket(PacketType.ArcherDistance, bytes);		
		
		// The scene is switched into multiplayer mode first and then laid out with the same three
		// values that were sent to the client.
		SceneSetup.StartMultiplayerMode();
		SceneSetup.SetupMultiplayerScene(serverDistance, serverX, clientX);
		
		// Colour is sent as four 4-byte floats, r, g, b, a at offsets 0, 4, 8 and 12, the same
		// offsets MultiplayerSetEnemyColour reads.
		byte[] coloursBytes = new byte[4*4];//r g b a
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.r), 0, coloursBytes, 0, 4);
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.g), 0, coloursBytes, 4, 4);
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.b), 0, coloursBytes, 8, 4);
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.a), 0, coloursBytes, 12, 4);
		
		NetworkManager.SendPacket(PacketType.SetArcherColour, coloursBytes);
	}
	
	/// <summary>
	/// Runs on the client when the host's name reply arrives, and only shows that name above the
	/// enemy archer.
	/// </summary>
	public static void MultiplayerServerName(byte[] data)
	{
		UTF8Encoding encoding = new UTF8Encoding();		
		enemyName = encoding.GetString(data);		
		Debug.Log("MultiplayerServerName " + enemyName);
		
		Archery.enemyArcher.nameMesh.text = enemyName;
	}
	
	/// <summary>
	/// Needs at least 16 bytes; BitConverter.ToSingle throws an ArgumentException when fewer than 4
	/// bytes remain at an offset.
	/// </summary>
	public static void MultiplayerSetEnemyColour(byte[] data)
	{		
		//the webplayer needs the client to set the local archer and the 
		//server to set the remote one, should be relatively harmless to 
		//set the same archer twice
		Color c = new Color(BitConverter.ToSingle(data, 0),
							BitConverter.ToSingle(data, 4),
							BitConverter.ToSingle(data, 8),
							BitConverter.ToSingle(data, 12));		
		Archery.enemyArcher.SetColour(c);
	}
	
	/// <summary>
	/// Resets the count before the finish coroutine starts, so later hits begin a new count at
	/// zero.
	/// </summary>
	public void TargetHit()
	{
		TargetsHit++;
		if(TargetsHit == NumTargets)
		{
			CameraManager.SetPlayerCloseUpCamera();
			GoogleLogEvent("singleplayer-fin", "finished", 0);
			TargetsHit = 0;
			StartCoroutine(FinishTargets());
		}
	}

	/// <summary>
	/// Client side: sending the name triggers the host's MultiplayerClientName, which answers with
	/// its name and the layout.
	/// </summary>
	private void OnConnectedToServer()
	{
		Debug.Log("OnConnectedToServer");
		//send our data to the other player
		UTF8Encoding encoding = new UTF8Encoding();
		NetworkManager.SendPacket(PacketType.ClientArcherName, encoding.GetBytes(archerName));
		
		byte[] coloursBytes = new byte[4*4];//r g b a
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.r), 0, coloursBytes, 0, 4);
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.g), 0, coloursBytes, 4, 4);
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.b), 0, coloursBytes, 8, 4);
		Array.Copy(BitConverter.GetBytes(Archery.playerArcher.archerColour.a), 0, coloursBytes, 12, 4);
		
		NetworkManager.SendPacket(PacketType.SetArcherColour, coloursBytes);
	}
	
	/// <summary>
	/// Called on the server when the peer leaves; it passes false because the connection is already
	/// gone.
	/// </summary>
	private void OnPlayerDisconnected(NetworkPlayer player)
	{	
		BackToMenu(false);
	}
	
	private void OnDisconnectedFromServer()
	{			
		Debug.Log("OnDisconnectedFromServer");
		if(Network.isClient)//other code taking care of server ATM.
		{
			BackToMenu(false);
		}
	}

	/// <summary>
	/// Marks the IP just tried as failed, goes back to searching and retries with the short 0.5 s
	/// delay.
	/// </summary>
	private void OnFailedToConnect(NetworkConnectionError error)
	{
		Debug.Log("OnFailedToConnect " + error.ToString());
		failedIPs[currentIP] = Time.time;
		playingMultiplayer = false;
		lookingForMultiplayer = true;
		StartCoroutine(JoinOrHostMultiplayer(true));
	}
					
	/// <summary>
	/// The 3 s first wait gives the host list requested in MultiplayerButton time to arrive; a
	/// retry waits only 0.5 s.
	/// </summary>
	private IEnumerator JoinOrHostMultiplayer(bool retry)
	{
		if(retry)
		{
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			yield return new WaitForSeconds(3.0f);
		}
		// Expired keys are gathered first and removed afterwards, because a Dictionary cannot be
		// changed while it is being enumerated.
		Dictionary<string, float>.Enumerator dEnum = failedIPs.GetEnumerator();
		List<String> removeThese = new List<string>();
		while(dEnum.MoveNext())
		{
			if(Time.time > (dEnum.Current.Value + 30.0f)) //30 seconds
			{
				removeThese.Add(dEnum.Current.Key);
			}
		}
		
		for(int i = 0; i < removeThese.Count; i++)
		{
			if(failedIPs.ContainsKey(removeThese[i]))
			{
				failedIPs.Remove(removeThese[i]);
			}
		}
		removeThese.Clear();
		removeThese = null;
		
		bool foundOne = false;		
		// Joins the first host that is non-null, has a free player slot and whose first IP has not
		// failed in the last 30 seconds, then stops looking.
		for(int j = 0; j < MasterServer.PollHostList().Length; j++)
		{
			if(MasterServer.PollHostList()[j] != null)
			{
				if(MasterServer.PollHostList()[j].connectedPlayers < MasterServer.PollHostList()[j].playerLimit)
				{
					if(!failedIPs.ContainsKey(MasterServer.PollHostList()[j].ip[0]))
					{
						GoogleLogEvent("multiplayer-join", "join", 0);
						currentIP = MasterServer.PollHostList()[j].ip[0];
						Network.Connect(MasterServer.PollHostList()[j]);
						foundOne = true;	
						playingMultiplayer = true;
						lookingForMultiplayer = false;
						break;				
					}
				}
			}
		}
		
		// With no joinable host, this instance starts its own server and registers it so others
		// can find it.
		if(!foundOne)
		{
			GoogleLogEvent("multiplayer-host", "host", 0);
			lookingForMultiplayer = false;
			networkManager.HostServer();
			networkManager.RegisterServer();
			hostingMultiplayer = true;
		}
	}
	
	/// <summary>
	/// Shows the round intro: names on the first round, scores after that, a 3 s close-up of each
	/// archer, then control. If the match ended during a wait, it clears the text and goes back to
	/// the menu.
	/// </summary>
	public IEnumerator RoundStart()
	{
		canControl = false;
		RoundText.SetRoundText("Round " + (multiplayerRound + 1));
		if(multiplayerRound == 0)
		{
		 	RoundText.SetRoundSubText1(archerName + " vs");
			RoundText.SetRoundSubText2(enemyName);
		}
		else
		{
		 	RoundText.SetRoundSubText1(archerName + ": " + multiplayerRoundsWon);
			// After two rounds with one won, this shows 1 for each side (2 - 1 = 1 for the enemy).
			RoundText.SetRoundSubText2(enemyName + ": " + (multiplayerRound - multiplayerRoundsWon));
		}
		
		CameraManager.SetPlayerCloseUpCamera();		
		yield return new WaitForSeconds(3.0f);
		
		if(!playingMultiplayer)
		{
			RoundText.SetRoundText(String.Empty);
			RoundText.SetRoundSubText1(String.Empty);
			RoundText.SetRoundSubText2(String.Empty);
			
			Network.Disconnect();
			BackToMenu();
			yield break;
		}
		
		CameraManager.SetEnemyCloseUpCamera();
		yield return new WaitForSeconds(3.0f);
		
		if(!playingMultiplayer)
		{
			RoundText.SetRoundText(String.Empty);
			RoundText.SetRoundSubText1(String.Empty);
			RoundText.SetRoundSubText2(String.Empty);
			
			Network.Disconnect();
			BackToMenu();
			yield break;
		}
		
		CameraManager.SetPlayerCamera();
		RoundText.SetRoundText(String.Empty);
		RoundText.SetRoundSubText1(String.Empty);
		RoundText.SetRoundSubText2(String.Empty);
		canControl = true;
		
	}
	
	
	/// <summary>
	/// Best of three, with counters already updated by the round handlers. A win ends the match at
	/// two wins or on round 3; a loss ends it on round 3 or when the first two rounds are both
	/// lost.
	/// </summary>
	public IEnumerator RoundEnd(bool win)
	{
		canControl = false;
		bool fin = false;
		
		if(win)
		{
			if(multiplayerRound < 3 && multiplayerRoundsWon < 2)
			{
			 	RoundText.SetRoundText("You won the round!");
				RoundText.SetRoundSubText1("They exploded!");
				RoundText.SetRoundSubText2("That probably happens in archery");
			}
			else//won the game
			{
				fin = true;
				RoundText.SetRoundText("You won the match!");
				RoundText.SetRoundSubText1("You are better than your opponent");
				RoundText.SetRoundSubText2("in every way imaginable");
			}			
			CameraManager.SetEnemyCloseUpCamera();
		}
		else
		{
			// A first-round loss has multiplayerRound 1, so the match goes on; losing round 2 with
			// no wins makes it 2 and 0 and ends it.
			if(multiplayerRound == 3 || (multiplayerRound == 2 && multiplayerRoundsWon == 0))//lost the game				
			{
				fin = true;
				RoundText.SetRoundText("You lost the match!");
				RoundText.SetRoundSubText1("I'd blame the network code!");
				RoundText.SetRoundSubText2("This trash was made in just 7 days!");
			}
			else
			{
				RoundText.SetRoundText("You got blown up!");
				RoundText.SetRoundSubText1("Better luck next round...");
				RoundText.SetRoundSubText2(String.Empty);
			}		
			
			CameraManager.SetPlayerCloseUpCamera();
		}

		// The result stays on screen for 6 s before it is cleared.
		yield return new WaitForSeconds(6.0f);		
		RoundText.SetRoundText(String.Empty);
		RoundText.SetRoundSubText1(String.Empty);
		RoundText.SetRoundSubText2(String.Empty);		

		if(fin)
		{
			GoogleLogEvent("multiplayer-fin", "finished", multiplayerRound);
		}
		
		if(fin || !playingMultiplayer)
		{
			CameraManager.SetObserverCamera();
			Network.Disconnect();
			BackToMenu();			
		}
		else
		{
			// Only the server picks the next layout; it sends it as NewRoundDistance in the same
			// 12-byte format and then applies it locally.
			if(Network.isServer)
			{
				//distance for the archers everywhere
				float randDist = UnityEngine.Random.Range(15.0f,30.0f);
				float serverX = UnityEngine.Random.Range(0.0f, 10.0f);
				float clientX = UnityEngine.Random.Range(0.0f, 10.0f);
				
				byte[] bytes = new byte[4*3];
				Array.Copy(BitConverter.GetBytes(randDist), 0, bytes, 0, 4);
				Array.Copy(BitConverter.GetBytes(serverX), 0, bytes, 4, 4);
				Array.Copy(BitConverter.GetBytes(clientX), 0, bytes, 8, 4);
				
				NetworkManager.SendPacket(PacketType.NewRoundDistance, bytes);
				
				SceneSetup.SetupMultiplayerScene(randDist, serverX, clientX);
			}
			
			startRound = true;//both client and server reset the scene
			
			CameraManager.SetPlayerCamera();
		}
	}	
	
	/// <summary>
	/// Shows the single-player win text for 5 s, then returns to the menu with the observer camera.
	/// </summary>
	public IEnumerator FinishTargets()
	{
		RoundText.SetRoundText("WINNER!");		
		RoundText.SetRoundSubText1("Let us know if you like the game and");
		RoundText.SetRoundSubText2("we'll make a bigger version with more challenges...");
		yield return new WaitForSeconds(5.0f);
		RoundText.SetRoundText(String.Empty);
		RoundText.SetRoundSubText1(String.Empty);
		RoundText.SetRoundSubText2(String.Empty);
		
		CameraManager.SetObserverCamera();
		BackToMenu();
	}
		
	/// <summary>
	/// Draws the text three times in black, shifted one pixel left, down or both, then in yellow on
	/// top to give a dark edge.
	/// </summary>
	private void GUILabelFun(string text, float left, float top, float width, float height)
	{
		GUI.color = Color.black;
		GUI.Label(new Rect(left-1, top+1, width, height), text, labelStyle1);
		GUI.Label(new Rect(left-1, top, width, height), text, labelStyle1);
		GUI.Label(new Rect(left, top+1, width, height), text, labelStyle1);
		GUI.color = Color.yellow;
		GUI.Label(new Rect(left, top, width, height), text, labelStyle1);
	}
	
	private void OnGUI()
	{
		// Labels below use coordinates of a 1920-wide layout; x = 1521 lands near 1014 pixels on a
		// 1280-wide screen.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one*wRatio);
		
		if(hostingMultiplayer && !playingMultiplayer)
		{
			GUI.color = Color.black;
			// The style is built lazily here because GUI.skin can only be used inside OnGUI.
			if(labelStyle1 == null)
			{
				labelStyle1 = new GUIStyle(GUI.skin.GetStyle("Label"));
				labelStyle1.fontSize = 22;
			}
			GUILabelFun("Hosting Server. Waiting for opponent.", 1521,  6, 500, 50);
			GUILabelFun("Play Single Player while you wait...", 1521, 30, 500, 50);
			GUILabelFun("You may need to allow access through your Firewall. Check for Firewall Popup windows.", 1021, 54, 900, 50);
		}
		
		if(playing && !InMenu)
		{
			GUI.color = Color.black;
			if(labelStyle1 == null)
			{
				labelStyle1 = new GUIStyle(GUI.skin.GetStyle("Label"));
				labelStyle1.fontSize = 22;	
			}	
			GUILabelFun("Press Escape to show menu", 5,  5, 500, 50);
			string helpString = "Press 'H' to hide controls help";
			if(!showControls)
			{
				helpString = "Press 'H' to show controls help";
			}
			GUILabelFun(helpString                , 5, 29, 500, 50);
			if(showControls)
			{
				GUILabelFun("Mouse Move = Move Wrist"                                      , 5,  65, 500, 50);
				GUILabelFun("Hold Q + Mouse Move = Move Shoulder"                          , 5,  90, 500, 50);
				GUILabelFun("Hold E + Mouse Move = Move Elbow and Twist Arm"               , 5, 115, 700, 50);
				GUILabelFun("Hold Left Shift (+ Move Mouse / Q / E = Move Left Arm)"       , 5, 140, 700, 50);
				GUILabelFun("Hold Left Mouse Button = Grab and Hold Arrow"                 , 5, 165, 700, 50);
				GUILabelFun("Release Left Mouse Button = Release Arrow"                    , 5, 190, 700, 50);
				GUILabelFun("Hold Right Mouse Button = Notch and Draw Bow (when in range of string)",5, 215, 900, 50);
				GUILabelFun("F = Toggle Fullscreen"                                        , 5, 240, 700, 50);
				GUILabelFun("M = Toggle Music"                                             , 5, 265, 500, 50);
			}
			
			// Resets the scale before the early return, so the scale does not carry into other GUI
			// drawing.
			GUI.matrix = Matrix4x4.identity;
			return;
		}
		
		// The music and SSAO bar is drawn unscaled and placed 30 pixels above the bottom of the
		// camera.
		GUI.matrix = Matrix4x4.identity;
		GUI.color = Color.yellow;
		
		if(boxStyle1 == null)
		{
			boxStyle1 = new GUIStyle(GUI.skin.GetStyle("TextField"));
		}
		
		GUILayout.BeginArea(new Rect (5, Camera.main.pixelHeight - 30, 350, 30), boxStyle1);
		GUILayout.BeginHorizontal();
		
		MusicManager.MusicOn = GUILayout.Toggle (MusicManager.MusicOn, "Play Music");
		if(ssao)
		{
			ssao.enabled = GUILayout.Toggle(ssao.enabled, "Enable SSAO (goodbye frame rate)");
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// If a game is already running it resumes; otherwise it starts a new target run with the hit
	/// count at zero.
	/// </summary>
	public void SinglePlayerButton()
	{
		if(playingMultiplayer)
		{
			Network.Disconnect();
		}
		if(playing)//resuming game		
		{
			InMenu = false;
			if(FullScreen)
			{
				Screen.fullScreen = true;
			}
			canControl = true;
		}
		else//new game
		{
			GoogleLogEvent("singleplayer-start", "play", 0);
			
			TargetsHit = 0;
			InMenu = false;
			playing = true;
			CameraManager.SetPlayerCamera();
								
			SceneSetup.SetupTargetsScene();
			canControl = true;
		}
	}
	
	/// <summary>
	/// Logs how many targets were hit before the reset, then rebuilds the target scene like a new
	/// game.
	/// </summary>
	public void ResetButton()
	{
		GoogleLogEvent("singleplayer-reset", TargetsHit.ToString(), TargetsHit);
			
		TargetsHit = 0;
		InMenu = false;
		playing = true;
		CameraManager.SetPlayerCamera();
						
		SceneSetup.SetupTargetsScene();
		canControl = true;
	}
	
	/// <summary>
	/// Only starts a search from the menu when no match is being played, hosted or searched for, so
	/// repeat clicks do nothing.
	/// </summary>
	public void MultiplayerButton()
	{
		if(InMenu && !playingMultiplayer && !hostingMultiplayer && !lookingForMultiplayer)
		{
			networkManager.GetHostList();
			lookingForMultiplayer = true;
			StartCoroutine(JoinOrHostMultiplayer(false));
		}
	}
	
	/// <summary>
	/// During a game this leaves the match for the menu; from the menu it disconnects, resets and
	/// quits the application.
	/// </summary>
	public void ExitButton()
	{
		if(playing)
		{
			if(playingMultiplayer)
			{
				Network.Disconnect();
				hostingMultiplayer = false;
			}
			BackToMenu();
		}
		else
		{
			Network.Disconnect();
			BackToMenu();
			hostingMultiplayer = false;		
			Application.Quit();
		}
	}
	
	#region Names
	
	/// <summary>
	/// archerName joins one random prefix and one random suffix; each prefix ends in a space so the
	/// two read as separate words.
	/// </summary>
	private static String[] prefixNames = new String[]{"Broadhead ", "Ye Olde Fletchin' ", "Mad-Dog ", "Balloon-Headed ", "Master ", "Overstrung ", "Bent-bowed ", "Bullseyein' ", "Quiverin' "};
	
	private static String[] suffixNames = new String[]{"Archer", "Bowman", "Arrow Looser", "Target Hitter", "Arrow Dropper", "Arrow Swinger", "Ranger"};
	#endregion
	
	#region GoogleAnalytics
	
	/// <summary>
	/// The IP last passed to Network.Connect, used by OnFailedToConnect as the key in failedIPs.
	/// </summary>
	private static String currentIP = String.Empty;
	
	/// <summary>
	/// Identifiers passed with every analytics event by GoogleLogEvent.
	/// </summary>
	private static String gaStudio = "SoltaNix";
	private static String gaGameName = "ProbablyArchery";
	
	#endregion
}
#endregion
