/*
 * Tests NetworkManager dispatch, arrow packet size checks and segment distance, with no scene
 * loaded: Host.Reset clears the host, and each test builds only the objects it needs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class NoSceneTests
{
	[Fact]
	public void RpcrHandsTheBodyToEachRegisteredHandlerOnTheNextFrameAndDropsAnEmptyMessage()
	{
		Host.Reset();
		NetworkManager net = new GameObject("Net").AddComponent<NetworkManager>();
		List<byte[]> got = new List<byte[]>();
		net.RegisterPacketHandler(9, b => got.Add(b));
		// Two handlers for one type show that every registered handler is called.
		net.RegisterPacketHandler(9, b => got.Add(b));
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try { net.RPCR(new byte[0]); }
		finally { System.Console.SetOut(console); }
		Assert.Contains("bad byte count", log.ToString());
		net.RPCR(new byte[] { 9, 1, 2, 3 });
		Assert.Empty(got);
		// Handlers run only when the host steps a frame, and each gets the body without its type
		// byte.
		Host.Step(1f / 60f);
		Assert.Equal(2, got.Count);
		Assert.Equal(new byte[] { 1, 2, 3 }, got[0]);
	}

	[Fact]
	public void FireNetworkArrowRefusesAPacketThatIsNot44Bytes()
	{
		Host.Reset();
		new GameObject("Net").AddComponent<NetworkManager>();
		GameObject templates = new GameObject("Templates");
		// The template is inactive so FindObjectOfType cannot see its Rigidbody, and any Rigidbody
		// found must be a spawned arrow.
		templates.SetActive(false);
		GameObject arrow = new GameObject("Arrow");
		arrow.AddComponent<Rigidbody>();
		arrow.transform.parent = templates.transform;
		NetworkGame game = new GameObject("Game").AddComponent<NetworkGame>();
		game.enemyArrowPrefab = arrow;
		game.FireNetworkArrow(new byte[43]);
		game.FireNetworkArrow(new byte[45]);
		Host.Step(1f / 60f);
		Assert.Null(Object.FindObjectOfType(typeof(Rigidbody)));
	}

	[Fact]
	public void SegmentSegmentDistance()
	{
		Vector3 o = Vector3.zero, x = Vector3.right;
		// crossing, skew, parallel side by side, parallel and apart along their line
		Assert.Equal(0f, SegmentIntersection.SegmentSegmentDistance(-x, x, new Vector3(0, -1, 0), new Vector3(0, 1, 0)), 4);
		Assert.Equal(2f, SegmentIntersection.SegmentSegmentDistance(-x, x, new Vector3(0, -1, 2), new Vector3(0, 1, 2)), 4);
		Assert.Equal(1f, SegmentIntersection.SegmentSegmentDistance(o, x, Vector3.up, x + Vector3.up), 4);
		// The closest points are (1,0,0) and (3,1,0), 2 apart in x and 1 in y, so the distance is
		// √5.
		Assert.Equal(Mathf.Sqrt(5f), SegmentIntersection.SegmentSegmentDistance(o, x, new Vector3(3, 1, 0), new Vector3(4, 1, 0)), 4);
	}
}
