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
		Assert.InRange(archer.arrowStrength, 0.9f, 1f);
		Input.Release(KeyCode.Mouse0);
		Input.Release(KeyCode.Mouse1);
		TestScene.Seconds(1.5f);
		Assert.Equal(1, GameManager.TargetsHit);
		Assert.Equal("Balloon1", arrow.transform.parent.name);
		Assert.Equal("BalloonHit", arrow.transform.parent.GetComponent<Renderer>().sharedMaterial.name);
		Assert.False(archer.hasArrow);
	}
}
