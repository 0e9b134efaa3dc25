/*
 * Configures the master server and NAT facilitator endpoints, hosts or lists duel games, and
 * carries typed byte packets between peers over one RPC. SendPacket puts a one-byte type in front
 * of the payload and calls RPCR on every other peer through the NetworkView. RPCR strips the type
 * and queues the packet, and Update drains the queue and calls the handler chain registered for
 * that type. The static instance is set in OnEnable, so the static send methods need an enabled
 * instance. The object survives scene loads and disconnects when it is disabled, destroyed or the
 * application quits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NetworkManager : MonoBehaviour
{
	public delegate void PacketHandler(byte[] packedBytes);

	
	public const string GameNameString = "PA";
	public const string GameTypeString_Duel = "1";
	
	/// <summary>
	/// Must equal the name of the RPCR method, because the RPC is invoked by this string.
	/// </summary>
	public const string RPCReceiveString = "RPCR";
	
	private NetworkView netView;
	
	public string masterServerIP = "127.0.0.1";// set by the start
	private int masterServerPort = 23466;	
	private string natFacilitatorServerIP = "203.0.113.10";
	private int natFacilitatorServerPort = 50005;
	private int hostServerPort = 23465;// server listen port (for incoming client connections)
	
	private static NetworkManager networkManager;
	
	private Dictionary<byte, Delegate> packetHandlers = new Dictionary<byte, Delegate>();
	private Queue<ReceivedPacket> handlePackets = new Queue<ReceivedPacket>();
	
	public void ConnectToMasterServer()
	{
		Network.natFacilitatorIP = natFacilitatorServerIP;
		Network.natFacilitatorPort = natFacilitatorServerPort;
		MasterServer.ipAddress = masterServerIP;
		MasterServer.port = masterServerPort;
	}
	
	/// <summary>
	/// Accepts one incoming connection and uses NAT punch-through only when this machine has no
	/// public address.
	/// </summary>
	public void HostServer()
	{
		bool useNAT = !Network.HavePublicAddress();
		Network.InitializeServer(1, hostServerPort, useNAT);
	}
	
	public void RegisterServer()
	{
		// GetHostList requests this same game type, so clients see only hosts registered here.
		MasterServer.RegisterHost(GameTypeString_Duel, GameNameString);
	}
	
	public void GetHostList()
	{
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(GameTypeString_Duel);
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
	}
	
	void OnEnable()
	{
		networkManager = this;
		ConnectToMasterServer();
		
		netView = GetComponent<NetworkView>();
		if (netView == null)
		{
			netView = (NetworkView)gameObject.AddComponent<NetworkView>();
		}
	}
	
	void OnDisable()
	{
		Network.Disconnect();
	}

	void OnDestroy()
	{
		Network.Disconnect();
	}
	
	void OnApplicationQuit()
	{
		GameManager.GoogleLogEvent("quit", Time.time.ToString(), GameManager.TargetsHit);
		Network.Disconnect(5);
	}
	
	public static void SendPacket(byte type)
	{
		SendPacket(type, new byte[0]);
	}
	
	public static void SendPacket(byte type, byte[] packetBytes)
	{
		// For example, type 4 with 12 payload bytes becomes a 13-byte message whose first byte is
		// 4.
		byte[] messageBytes = new byte[packetBytes.Length + 1];
		messageBytes[0] = type;
		Array.Copy(packetBytes, 0, messageBytes, 1, packetBytes.Length);
		networkManager.DoSendPacket(messageBytes);
	}
	
	public void DoSendPacket(byte[] packetBytes)
	{
		// With RPCMode.Others the sender does not receive its own packet.
		netView.RPC(RPCReceiveString, RPCMode.Others, new object[] { packetBytes });
	}
	
	[RPC]
	public void RPCR(byte[] messageBytes)
	{
		// An empty message has no type byte; a one-byte message still goes through with an empty
		// payload.
		if (messageBytes.Length < 1)
		{
			Debug.LogError("Received bad byte count from network.");
			return;
		}
		
		byte msgByte = messageBytes[0];
		byte[] newBytes = new byte[messageBytes.Length - 1];
		Array.Copy(messageBytes, 1, newBytes, 0, newBytes.Length);
		
		lock(handlePackets)
		{
			handlePackets.Enqueue(new ReceivedPacket(msgByte, newBytes));
		}
	}
	
	void Update()
	{
		// Handlers run here in arrival order while the queue lock is held.
		lock (handlePackets)
		{
			while (handlePackets.Count > 0)
			{
				ReceivedPacket toHandle = handlePackets.Dequeue();
				HandlePacket(toHandle.messageType, toHandle.messageBytes);
			}
		}
	}
	
	void HandlePacket(byte packetType, byte[] packedBytes)
	{
		// Packets whose type has no registered handler are dropped.
		if (packetHandlers.ContainsKey(packetType))
		{
			PacketHandler ph = (PacketHandler)packetHandlers[packetType];
			if (ph!=null)
			{
				ph(packedBytes);
			}
		}
	}
	
	public void RegisterPacketHandler(byte packetType, PacketHandler packetHandlerDel)
	{
		lock(packetHandlers)
		{
			if (!packetHandlers.ContainsKey(packetType))
				packetHandlers.Add(packetType, null);
				
			// Handlers for one type are chained as a multicast delegate, starting from null.
			// Registering the same handler again replaces it, so it runs once per packet.
			packetHandlers[packetType] = (PacketHandler)(packetHandlers[packetType]) - packetHandlerDel + packetHandlerDel;
		}
	}
}
