// The start's scenes: builds in code the objects and references that the game's scripts expect, in
// place of the engine's scene and prefab files. Art is blank: named materials, no meshes, clips or sounds.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds each level's objects directly through the engine calls: helpers create named objects,
/// materials, kinematic bodies and GUI elements, and the level builders wire the references between
/// the scripts.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// A cache by name, so every object showing the same material name shares one Material
	/// instance. Being static, it lives across both levels.
	/// </summary>
	static Dictionary<string, Material> materials = new Dictionary<string, Material>();

	public static void Register(string masterServer)
	{
		// Level 0 keeps the master server address in the closure; each level is built only when
		// Host loads it.
		Host.RegisterLevel(0, () => BuildBootstrap(masterServer));
		Host.RegisterLevel(1, BuildGame);
	}

	/// <summary>
	/// Parent is set first and the local pose afterwards, so localPosition is an offset from the
	/// parent. With a null parent it is the world position.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = localPosition;
		g.transform.localRotation = Quaternion.identity;
		return g;
	}

	static Material Mat(string name)
	{
		// Creates the material on first use; later calls return that same instance.
		if (!materials.ContainsKey(name)) materials[name] = new Material(name);
		return materials[name];
	}

	static void Show(GameObject g, string material) { g.AddComponent<MeshRenderer>().sharedMaterial = Mat(material); }

	/// <summary>
	/// Bodies start kinematic and without gravity, so joints and archers stay where their scripts
	/// put them. Arrow templates turn gravity back on.
	/// </summary>
	static Rigidbody Body(GameObject g)
	{
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		return body;
	}

	// Level 0: the managers that live through every load, and the templates they instantiate.
	static void BuildBootstrap(string masterServer)
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		GameObject net = new GameObject("NetworkManager");
		net.AddComponent<NetworkView>();
		net.AddComponent<NetworkManager>().masterServerIP = masterServer;
		GameObject prefabs = new GameObject("Prefabs");
		// The templates hang under an inactive root, so by activeInHierarchy neither they nor
		// their behaviours are live in the scene.
		prefabs.SetActive(false);
		// Kept through level loads, so the flag and arrow templates handed to GameManager and
		// NetworkGame still exist in level 1, where Archer.GrabArrow instantiates arrowPrefab.
		Object.DontDestroyOnLoad(prefabs);
		GameObject flag = Make("Flag", prefabs.transform, Vector3.zero);
		Show(flag, "Flag");
		new GameObject("GameManager").AddComponent<GameManager>().flagPrefab = flag;
		NetworkGame game = new GameObject("NetworkGame").AddComponent<NetworkGame>();
		// Player and enemy arrows are built the same way and differ only by name.
		game.arrowPrefab = ArrowTemplate("Arrow", prefabs.transform);
		game.enemyArrowPrefab = ArrowTemplate("EnemyArrow", prefabs.transform);
		GameObject music = new GameObject("MusicManager");
		AudioSource source = music.AddComponent<AudioSource>();
		// The source is already playing when MusicManager is added and receives it.
		source.Play();
		music.AddComponent<MusicManager>().musicSource = source;
	}

	/// <summary>
	/// Arrow layout: the root holds a 0.04 mass body, the Arrow script and two audio sources.
	/// Program.Look finds an arrow by its "Shaft" renderer and reads the parent and the Trail
	/// child, so renaming either changes that output.
	/// </summary>
	static GameObject ArrowTemplate(string name, Transform prefabs)
	{
		GameObject a = Make(name, prefabs, Vector3.zero);
		Body(a).useGravity = true;
		a.rigidbody.mass = 0.04f;
		GameObject shaft = Make("Shaft", a.transform, Vector3.zero);
		Show(shaft, "Arrow");
		CapsuleCollider col = shaft.AddComponent<CapsuleCollider>();
		// Direction 2 lays the capsule along local z. Height 0.8 centred at z 0.4 makes it run
		// from the root to 0.8 ahead.
		col.direction = 2;
		col.height = 0.8f;
		col.radius = 0.02f;
		col.center = new Vector3(0f, 0f, 0.4f);
		Make("Trail", a.transform, Vector3.zero).AddComponent<TrailRenderer>().sharedMaterial = Mat("Trail");
		Arrow arrow = a.AddComponent<Arrow>();
		arrow.flyAudio = a.AddComponent<AudioSource>();
		arrow.impactAudio = a.AddComponent<AudioSource>();
		arrow.rendererObject = shaft;
		return a;
	}

	// Level 1: the field, both archers, the menu and the scene's behaviours.
	static void BuildGame()
	{
		// Level templates also sit under an inactive root. This one is not kept through loads,
		// unlike level 0's.
		GameObject prefabs = new GameObject("LevelPrefabs");
		prefabs.SetActive(false);
		GameObject main = new GameObject("Main Camera") { tag = "MainCamera" };
		Camera mainCamera = main.AddComponent<Camera>();
		// SSAO starts off; Look reports its state through GameManager.ssao.
		main.AddComponent<SSAOEffect>().enabled = false;
		GameObject close = new GameObject("Close Camera");
		Camera closeCamera = close.AddComponent<Camera>();
		// The close camera renders layer 8 only (mask 256).
		closeCamera.cullingMask = 1 << 8;
		// SetObjectParent moves the close camera under the main camera and resets its local
		// position.
		SetObjectParent toMain = close.AddComponent<SetObjectParent>();
		toMain.newParent = main.transform;
		toMain.resetLocalPosition = true;

		GameObject observer = Make("Observer", null, new Vector3(-14f, 9f, -52f));
		observer.transform.rotation = Quaternion.Euler(15f, -15f, 0f);
		ObserveCameraMovement bob = observer.AddComponent<ObserveCameraMovement>();
		bob.speed = 0.05f;
		// A linear curve from (0,0) to (1,1).
		bob.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

		// Both archers share x -26.2 and stand 21.2 apart along z, the player at -31.2 and the
		// enemy at -10.
		GameObject player = BuildArcher("PlayerArcher", true, new Vector3(-26.2f, 0f, -31.2f));
		GameObject enemy = BuildArcher("EnemyArcher", false, new Vector3(-26.2f, 0f, -10f));

		CameraManager cameras = new GameObject("CameraManager").AddComponent<CameraManager>();
		cameras.mainCameraTransform = main.transform;
		cameras.mainCamera = mainCamera;
		cameras.closeCamera = closeCamera;
		cameras.observerTransform = observer.transform;

		GameObject scenery = new GameObject("MenuScenery");
		Make("NameBox", scenery.transform, Vector3.zero).AddComponent<NameTextBox>().rect = new Rect(1300f, 30f, 580f, 90f);
		Make("JoinError", scenery.transform, new Vector3(-26f, 3f, -26f)).AddComponent<TNAutoJoinError>();

		SceneSetup setup = new GameObject("SceneSetup").AddComponent<SceneSetup>();
		setup.playerArcher = player;
		setup.enemyArcher = enemy;
		// SceneSetup receives the balloon group as an inactive template.
		setup.targetsPrefab = Targets(prefabs.transform);
		GameObject explosion = Make("Explosion", prefabs.transform, Vector3.zero);
		explosion.AddComponent<Explosion>().particleSystem = explosion.AddComponent<ParticleSystem>();
		setup.explosionPrefab = explosion;
		setup.menuParent = scenery;

		BuildMenu();
		RoundText round = new GameObject("RoundText").AddComponent<RoundText>();
		// Each round line is a one-element array of GUIText at a viewport position: the title at
		// 0.62 high in size 90, and two subtitles below it in size 45.
		round.guiRoundText = new GUIText[] { Text("RoundTitle", round.transform, new Vector3(0.5f, 0.62f, 0f), 90) };
		round.guiRoundSubText1 = new GUIText[] { Text("RoundSub1", round.transform, new Vector3(0.5f, 0.52f, 0f), 45) };
		round.guiRoundSubText2 = new GUIText[] { Text("RoundSub2", round.transform, new Vector3(0.5f, 0.46f, 0f), 45) };

		GameObject logo = Make("Logo", null, new Vector3(0.5f, 0.9f, 0f));
		// The inset is centred on the anchor, 600 by 120 at x 0.5, y 0.9 of the screen.
		logo.AddComponent<GUITexture>().pixelInset = new Rect(-300f, -60f, 600f, 120f);
		logo.AddComponent<ManagedGUITexture>();

		GameObject ground = new GameObject("Ground");
		BoxCollider floor = ground.AddComponent<BoxCollider>();
		// A 1-unit-thick box centred at y -0.5, so its top face lies at y 0, where the archers
		// stand; it spans 400 by 400.
		floor.center = new Vector3(0f, -0.5f, 0f);
		floor.size = new Vector3(400f, 1f, 400f);
		Show(ground, "Grass");
		GameObject sky = new GameObject("Sky");
		Show(sky, "Sky");
		sky.AddComponent<RotateAround>();

		GameObject crate = Make("TestCube", null, new Vector3(-36f, 1f, -22f));
		// The crate carries the Finish tag.
		crate.tag = "Finish";
		crate.AddComponent<BoxCollider>();
		Show(crate, "Crate");
		crate.AddComponent<testcollision>();
		crate.AddComponent<testcuberotation>();
		GameObject sight = Make("SightTest", null, new Vector3(-36f, 1f, -28f));
		sight.AddComponent<TestHS>().castPoint = sight.transform;

		GameObject floating = Make("MenuBalloon", prefabs.transform, Vector3.zero);
		Show(floating, "Balloon");
		floating.AddComponent<BalloonMovement>();
		// The spawner gets the inactive MenuBalloon as its prefab.
		Make("BalloonSpawner", null, new Vector3(-40f, 3f, -24f)).AddComponent<TNAutoCreate>().prefab = floating;
	}

	static GameObject Targets(Transform prefabs)
	{
		GameObject targets = Make("Targets", prefabs, Vector3.zero);
		// Eight target positions, heights 1.2 to 2.6 and z from -19 to -7, named Balloon1 to
		// Balloon8 below.
		Vector3[] at = {
			new Vector3(-26.5f, 1.3f, -19f), new Vector3(-22f, 1.8f, -17f), new Vector3(-31f, 1.6f, -16f), new Vector3(-25f, 2.6f, -14f),
			new Vector3(-19f, 1.5f, -12f), new Vector3(-34f, 1.2f, -11f), new Vector3(-28f, 2.4f, -9f), new Vector3(-23f, 1.7f, -7f) };
		for (int i = 0; i < at.Length; i++)
		{
			GameObject balloon = Make("Balloon" + (i + 1), targets.transform, at[i]);
			Show(balloon, "Balloon");
			balloon.AddComponent<SphereCollider>().radius = 0.5f;
			// Every balloon shares the one cached "BalloonHit" material as its hit material.
			balloon.AddComponent<TargetHit>().hitMaterial = Mat("BalloonHit");
			balloon.AddComponent<BalloonMovement>();
		}
		return targets;
	}

	static void BuildMenu()
	{
		GameObject menu = new GameObject("Menu");
		MenuButtons buttons = menu.AddComponent<MenuButtons>();
		// The four main buttons stack at x 0.2, from y 0.7 down to 0.4 in steps of 0.1, each 480
		// px wide. The reset button keeps its GameObject rather than its label.
		buttons.spText = new GUIText[] { Label(Button<ButtonSinglePlayer>(menu, "SinglePlayer", 0.2f, 0.7f, 480f), "SINGLE PLAYER") };
		buttons.mpText = new GUIText[] { Label(Button<ButtonMultiplayer>(menu, "Multiplayer", 0.2f, 0.6f, 480f), "MULTIPLAYER") };
		buttons.exitText = new GUIText[] { Label(Button<ButtonExit>(menu, "Exit", 0.2f, 0.5f, 480f), "EXIT GAME") };
		buttons.resetButton = Button<ButtonReset>(menu, "Reset", 0.2f, 0.4f, 480f);
		Label(buttons.resetButton, "RESET");
		Color[] colours = { Color.red, Color.green, Color.blue, Color.yellow, Color.white };
		string[] names = { "Red", "Green", "Blue", "Yellow", "White" };
		// Parallel arrays of five: button i sits at x 0.1 + 0.05i (0.1, 0.15 … 0.3), 80 px wide,
		// named after names[i] and giving colours[i].
		for (int i = 0; i < colours.Length; i++)
			Button<ChangePlayerColourButton>(menu, names[i], 0.1f + 0.05f * i, 0.25f, 80f).GetComponent<ChangePlayerColourButton>().buttonColour = colours[i];
	}

	static GameObject Button<T>(GameObject menu, string name, float x, float y, float width) where T : ButtonAction
	{
		GameObject b = Make(name + "Button", menu.transform, new Vector3(x, y, 0f));
		// The inset is centred on the anchor point: width by 80 px, with x from -width/2 and y
		// from -40.
		b.AddComponent<GUITexture>().pixelInset = new Rect(-width / 2f, -40f, width, 80f);
		b.AddComponent<T>();
		b.AddComponent<GuiTextureButton>();
		return b;
	}

	static GUIText Label(GameObject button, string text)
	{
		// The label is a child of the button at its anchor, named after it, so SinglePlayerButton
		// gets SinglePlayerButtonText in size 40.
		GUIText label = Text(button.name + "Text", button.transform, Vector3.zero, 40);
		label.text = text;
		return label;
	}

	static GUIText Text(string name, Transform parent, Vector3 position, int size)
	{
		GameObject g = Make(name, parent, position);
		GUIText text = g.AddComponent<GUIText>();
		text.fontSize = size;
		g.AddComponent<ResizeGUIText>();
		return text;
	}

	// An archer: body, camera anchors and name, and the arm rig the mouse and keys pose.
	static GameObject BuildArcher(string name, bool owned, Vector3 position)
	{
		GameObject root = Make(name, null, position);
		Archer archer = root.AddComponent<Archer>();
		archer.owned = owned;
		root.AddComponent<Animation>();
		CapsuleCollider body = root.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0f, 0.9f, 0f);
		body.height = 1.8f;
		body.radius = 0.3f;
		Show(root, "ArcherBody");
		GameObject head = Make("Head", root.transform, new Vector3(0f, 1.75f, 0f));
		Show(head, "ArcherHead");
		// Body and head are the renderers Archer.SetColour tints.
		archer.colouredRenderers = new Renderer[] { root.GetComponent<Renderer>(), head.GetComponent<Renderer>() };
		archer.cameraPosition = Make("CameraPosition", root.transform, new Vector3(0.5f, 1.9f, -1.6f)).transform;
		archer.closeUpCameraPosition = Make("CloseUpCameraPosition", root.transform, new Vector3(0f, 1.7f, 2.5f)).transform;
		// The close-up anchor is 2.5 ahead of the archer and turned 180° to face back at it.
		archer.closeUpCameraPosition.localRotation = Quaternion.Euler(0f, 180f, 0f);
		GameObject nameObject = Make("Name", root.transform, new Vector3(0f, 2.3f, 0f));
		archer.nameMesh = nameObject.AddComponent<TextMesh>();
		nameObject.AddComponent<Resize3DText>();

		GameObject arms = Make("Arms", root.transform, new Vector3(0f, 1.45f, 0f));
		// Key sets shared by the joints: Q alone, E alone, and both, which the hands use as
		// ignoreIfKey.
		KeyCode[] q = { KeyCode.Q }, e = { KeyCode.E }, neither = { KeyCode.Q, KeyCode.E };

		// Right (drawing) arm: mouse = wrist, Q = shoulder, E = elbow and twist.
		GameObject rightArm = Make("RightArm", arms.transform, new Vector3(0.15f, 0f, 0f));
		Body(rightArm);
		rightArm.AddComponent<RightArmBase>();
		RightArmPullBack pull = rightArm.AddComponent<RightArmPullBack>();
		pull.parentArcher = archer;
		pull.pullBackSpeed = 1f;
		// Right arm chain clavicle → shoulder → elbow → hand, each one a child of the previous
		// one, with updateIndex 0 to 3. The left arm uses 4 to 7.
		JointHinge clavicle = Joint("RightClavicle", rightArm.transform, new Vector3(0.1f, 0f, 0f), archer, 0, q);
		clavicle.rightClav = true;
		JointHinge shoulder = Joint("RightShoulder", clavicle.transform, new Vector3(0.1f, 0f, 0f), archer, 1, q);
		shoulder.rightShoulder = true;
		// Set after Joint, which zeroes the twist speed, so only the shoulder twists, at 60 and
		// only with E.
		shoulder.angleTwistChangeSpeed = 60f;
		shoulder.twistRequiresKey = e;
		JointHinge elbow = Joint("RightElbow", shoulder.transform, new Vector3(0f, 0f, 0.28f), archer, 2, e);
		elbow.rightElbow = true;
		JointHinge hand = Joint("RightHand", elbow.transform, new Vector3(0f, 0f, 0.28f), archer, 3, new KeyCode[0]);
		hand.rightHand = true;
		hand.ignoreIfKey = neither;
		// Both space flags go on every right-arm joint in one pass.
		foreach (JointHinge j in new JointHinge[] { clavicle, shoulder, elbow, hand }) j.ignoreIfSpace = j.twistIgnoreIfSpace = true;
		GameObject holder = Make("ArrowHold", hand.transform, new Vector3(0f, 0f, 0.08f));
		// The FixedJoint sits 0.08 ahead of the hand; Archer.GrabArrow spawns each arrow at this
		// transform and connects it here.
		archer.handJoint = holder.AddComponent<FixedJoint>();
		ArrowHold hold = holder.AddComponent<ArrowHold>();
		hold.rightHand = hand.transform;
		hold.parentArcher = archer;

		// Left (bow) arm: the same with Left Shift held.
		GameObject leftArm = Make("LeftArm", arms.transform, new Vector3(-0.15f, 0f, 0f));
		leftArm.AddComponent<LeftArmOffset>();
		JointHinge leftClavicle = Joint("LeftClavicle", leftArm.transform, new Vector3(-0.1f, 0f, 0f), archer, 4, q);
		leftClavicle.leftClav = true;
		JointHinge leftShoulder = Joint("LeftShoulder", leftClavicle.transform, new Vector3(-0.1f, 0f, 0f), archer, 5, q);
		leftShoulder.leftShoulder = true;
		JointHinge leftElbow = Joint("LeftElbow", leftShoulder.transform, new Vector3(0f, 0f, 0.28f), archer, 6, e);
		leftElbow.leftElbow = true;
		GameObject forearm = Make("LeftForearm", leftElbow.transform, new Vector3(0f, 0f, 0.1f));
		Body(forearm);
		JointTwist twist = forearm.AddComponent<JointTwist>();
		twist.parentArcher = archer;
		twist.requiresShift = true;
		JointHinge leftHand = Joint("LeftHand", forearm.transform, new Vector3(0f, 0f, 0.18f), archer, 7, new KeyCode[0]);
		leftHand.leftHand = true;
		leftHand.ignoreIfKey = neither;
		// All four left-arm joints require Left Shift.
		foreach (JointHinge j in new JointHinge[] { leftClavicle, leftShoulder, leftElbow, leftHand }) j.requiresShift = true;

		// The bow faces the left hand's forward; its trigger is the notch zone.
		GameObject grip = Make("BowGrip", leftHand.transform, new Vector3(0f, 0f, 0.35f));
		// The grip turns 90° about y, so the bow's local frame is rotated relative to the hand.
		grip.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		GameObject bow = Make("Bow", grip.transform, Vector3.zero);
		bow.AddComponent<LookParentDirection>();
		Show(bow, "Bow");
		SphereCollider notch = bow.AddComponent<SphereCollider>();
		notch.isTrigger = true;
		// A trigger sphere of radius 0.25 around the bow; ArrowNotchTrigger uses it for the notch
		// zone.
		notch.radius = 0.25f;
		bow.AddComponent<ArrowNotchTrigger>().parentArcher = archer;
		// A point 10 units ahead of the bow; ArrowHold uses it to aim the arrow.
		hold.arrowDirectionHelper = Make("ArrowDirection", bow.transform, new Vector3(0f, 0f, 10f)).transform;
		pull.bowDirectionTransform = bow.transform;
		GameObject bowString = Make("String", bow.transform, Vector3.zero);
		Show(bowString, "String");
		RopeMesh rope = bowString.AddComponent<RopeMesh>();
		rope.ropeRadius = 0.005f;
		// Three rope points: ends 0.6 above and below the bow at z -0.1, and the nock between them
		// further back at -0.15.
		rope.ropePoints = new Transform[] {
			Make("StringEnd1", bow.transform, new Vector3(0f, 0.6f, -0.1f)).transform,
			Make("StringNock", bow.transform, new Vector3(0f, 0f, -0.15f)).transform,
			Make("StringEnd2", bow.transform, new Vector3(0f, -0.6f, -0.1f)).transform };

		arms.AddComponent<JointUpdater>();
		return root;
	}

	/// <summary>
	/// Every joint gets a kinematic body, the x axis, its key set and a zero twist speed. Callers
	/// set the per-joint flags afterwards.
	/// </summary>
	static JointHinge Joint(string name, Transform parent, Vector3 position, Archer archer, int index, KeyCode[] keys)
	{
		GameObject g = Make(name, parent, position);
		Body(g);
		JointHinge joint = g.AddComponent<JointHinge>();
		joint.parentArcher = archer;
		joint.updateIndex = index;
		joint.xAxis = true;
		joint.requiresKey = keys;
		joint.angleTwistChangeSpeed = 0f;
		// One empty array is assigned to both capsule lists.
		joint.dependentCapsules = joint.collidingCapsules = new JointHinge[0];
		return joint;
	}
}
