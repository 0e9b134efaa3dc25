using UnityEngine;

/// <summary>
/// Names for the packet types GameManager sends and handles; the values are NetworkGame's.
/// </summary>
public static class PacketType
{
	public const byte ClientLostRound = NetworkGame.PacketType_RoundLost;
	public const byte ClientWonRound = NetworkGame.PacketType_RoundWon;
	public const byte ArcherDistance = NetworkGame.PacketType_MultiplayerStart;
	public const byte ClientArcherName = NetworkGame.PacketType_MultiplayerClientName;
	public const byte ServerArcherName = NetworkGame.PacketType_MultiplayerServerName;
	public const byte SetArcherColour = NetworkGame.PacketType_MultiplayerEnemyColour;
	public const byte NewRoundDistance = NetworkGame.PacketType_MultiplayerSetup;
}
