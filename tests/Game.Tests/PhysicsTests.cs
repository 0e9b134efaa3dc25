/*
 * Fires arrows straight through NetworkGame's prefab and Arrow.Fire, bypassing the archer's hands,
 * then checks where they end up. The tests cover sticking in balloons, flying out of the owner,
 * the notch zone and arrows built from a network payload. They also check that two scene test
 * scripts run without writing errors.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PhysicsTests
{
	static Arrow Shoot(Archer owner, Vector3 from, Vector3 forward)
	{
		NetworkGame game = (NetworkGame)UnityEngine.Object.FindObjectOfType(typeof(NetworkGame));
		Arrow arrow = ((GameObject)UnityEngine.Object.Instantiate(game.arrowPrefab, from, Quaternion.identity)).GetComponent<Arrow>();
		// The owner is set before Fire, and the own-archer test relies on it to fly out of the
		// archer's body.
		arrow.owningArcher = owner;
		arrow.Fire(1f, from, forward);
		return arrow;
	}

	[Fact]
	public void ArrowSticksInABalloonThatCountsOnlyItsFirstHit()
	{
		TestScene.SinglePlayer();
		Transform balloon = TestScene.Find<TargetHit>("Balloon1").transform;
		Arrow first = Shoot(Archery.playerArcher, balloon.position + Vector3.back * 3f, Vector3.forward);
		TestScene.Frames(10);
		Assert.Equal(1, GameManager.TargetsHit);
		Assert.Equal(balloon, first.transform.parent);
		// An arrow that sticks loses its Rigidbody and is parented to what it hit.
		Assert.Null(first.GetComponent<Rigidbody>());
		Arrow second = Shoot(Archery.playerArcher, balloon.position + Vector3.right * 3f, Vector3.left);
		TestScene.Frames(10);
		Assert.Equal(balloon, second.transform.parent);
		// A second arrow in the same balloon still sticks but adds no hit.
		Assert.Equal(1, GameManager.TargetsHit);
	}

	[Fact]
	public void ArrowFiredFromInsideItsOwnArcherFliesOn()
	{
		TestScene.SinglePlayer();
		Archer archer = Archery.playerArcher;
		Vector3 from = archer.transform.position + Vector3.up;
		Arrow arrow = Shoot(archer, from, Vector3.back);
		TestScene.Frames(6);
		Assert.NotNull(arrow.GetComponent<Rigidbody>());
		Assert.Null(arrow.transform.parent);
		// After 6 frames the arrow is still free and has moved over 2 units back from its start.
		Assert.True(from.z - arrow.transform.position.z > 2f);
	}

	[Fact]
	public void HeldArrowBroughtToTheBowEntersTheNotchZoneAndLiftedOnLeavesIt()
	{
		TestScene.SinglePlayer();
		Archer archer = TestScene.TakeArrow();
		Assert.False(archer.arrowInNotchZone);
		Lift();
		// Each lift moves the held arrow across the zone's edge, so the state alternates in, then
		// out.
		Assert.True(archer.arrowInNotchZone);
		Lift();
		Assert.False(archer.arrowInNotchZone);
	}

	static void Lift()
	{
		// Q held with a downward mouse move for one frame lifts the hand; three frames follow for
		// the zone to update.
		Input.Press(KeyCode.Q);
		Input.Move(0f, -4f);
		TestScene.Frames(1);
		Input.Release(KeyCode.Q);
		TestScene.Frames(3);
	}

	[Fact]
	public void NetworkArrowFliesFromTheReceivedPoseAlongTheReceivedForward()
	{
		TestScene.SinglePlayer();
		Vector3 pos = new Vector3(-20f, 2f, -25f), forward = new Vector3(0.6f, 0f, 0.8f);
		Quaternion q = Quaternion.LookRotation(forward);
		float[] values = { pos.x, pos.y, pos.z, q.x, q.y, q.z, q.w, 1f, forward.x, forward.y, forward.z };
		// The payload is 11 floats (44 bytes) with no type byte, which matches what RPCR passes to
		// handlers.
		byte[] data = new byte[44];
		for (int i = 0; i < values.Length; i++) BitConverter.GetBytes(values[i]).CopyTo(data, i * 4);
		int before = GameManager.arrows.Count;
		((NetworkGame)UnityEngine.Object.FindObjectOfType(typeof(NetworkGame))).FireNetworkArrow(data);
		GameObject arrow = GameManager.arrows[before];
		TestScene.Frames(10);
		Vector3 moved = arrow.transform.position - pos;
		Assert.True(Vector3.Dot(moved, forward) > 3f);
		// After 10 frames the arrow has gone more than 3 units along forward and drifted less than
		// 0.5 across it.
		Assert.True(Vector3.Cross(moved, forward).magnitude < 0.5f);
	}

	[Fact]
	public void TestCubeLogsCollisionAndTestHSRaycastsWithoutError()
	{
		TestScene.SinglePlayer();
		Assert.NotNull(TestScene.Find<TestHS>("SightTest"));
		TextWriter output = Console.Out, errors = Console.Error;
		StringWriter log = new StringWriter(), errorLog = new StringWriter();
		Console.SetOut(log);
		Console.SetError(errorLog);
		try
		{
			Shoot(Archery.playerArcher, new Vector3(-36f, 1f, -25f), Vector3.forward);
			TestScene.Frames(10);
		}
		finally { Console.SetOut(output); Console.SetError(errors); }
		// The collision must be logged to standard output with nothing written to standard error.
		Assert.Contains("Collision", log.ToString());
		Assert.Equal("", errorLog.ToString());
	}
}
