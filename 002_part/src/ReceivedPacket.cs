/*
 * Pairs a message type byte with its payload bytes, stored as given.
 */
using UnityEngine;

public class ReceivedPacket {
	public byte messageType;
	public byte[] messageBytes;
	
	public ReceivedPacket (byte type, byte[] message) {
		messageType = type;
		messageBytes = message;
	}
}
