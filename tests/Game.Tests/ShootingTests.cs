/*
 * Walks the player's bow through take, notch, draw and loose, and checks that the wrist joint
 * undoes a bend that would push it into another capsule.
 */
using UnityEngine;
using Xunit;

public class ShootingTests
{
	[Fact]
	public void ArrowTakenNotchedDrawnAndLoosedSticksInTheFirstBalloon()
	{
		TestScene.SinglePlayer();
		Archer archer = TestScene.TakeArrow();
		Assert.True(archer.hasArrow);
		Arrow arrow = archer.currentArrow;
		TestScene.NotchAndDraw(6);
		Assert.True(archer.arrowNotched);
		// Drawing for 6 steps gives a strength between 0.9 and 1.
		Assert.InRange(archer.arrowStrength, 0.9f, 1f);
		Input.Release(KeyCode.Mouse0);
		Input.Release(KeyCode.Mouse1);
		TestScene.Seconds(1.5f);
		Assert.Equal(1, GameManager.TargetsHit);
		Assert.Equal("Balloon1", arrow.transform.parent.name);
		Assert.Equal("BalloonHit", arrow.transform.parent.GetComponent<Renderer>().sharedMaterial.name);
		Assert.False(archer.hasArrow);
	}

	[Fact]
	public void NotchedWristBentIntoAnotherCapsuleIsRolledBack()
	{
		TestScene.SinglePlayer();
		Archer archer = TestScene.TakeArrow();
		TestScene.NotchAndDraw(6);
		Input.Release(KeyCode.Mouse1);
		Transform tip = archer.handJoint.transform;
		JointHinge hand = tip.parent.GetComponent<JointHinge>(), elbow = hand.transform.parent.GetComponent<JointHinge>();
		// Where a 40 degree bend takes the wrist's tip, seen from the elbow.
		Input.Move(0f, -4f);
		TestScene.Frames(1);
		GameObject block = new GameObject("Block");
		block.transform.parent = elbow.transform;
		// A block placed where the 40-degree bend took the tip, and parented to the elbow, stays
		// in that spot relative to the arm.
		block.transform.position = tip.position;
		Input.Move(0f, 4f);
		TestScene.Frames(1);
		hand.capsuleStart = hand.transform;
		hand.capsuleEnd = tip;
		// The elbow's capsule shrinks to a point at the block, so only the wrist's bend can reach
		// it.
		elbow.capsuleStart = elbow.capsuleEnd = block.transform;
		hand.capsuleRadius = elbow.capsuleRadius = 0.01f;
		hand.collidingCapsules = new JointHinge[] { elbow };
		float angle = hand.currentAngle;
		Input.Move(0f, -4f);
		TestScene.Frames(1);
		Assert.True(archer.arrowNotched);
		// The bend back into the block is undone: the angle stays unchanged and the arrow stays
		// notched.
		Assert.Equal(angle, hand.currentAngle);
		Input.Move(0f, -1f);
		TestScene.Frames(1);
		// A 1-unit move bends 10 degrees (4 units gave 40), stopping short of the block, so it is
		// kept.
		Assert.Equal(angle + 10f, hand.currentAngle, 3);
	}
}
