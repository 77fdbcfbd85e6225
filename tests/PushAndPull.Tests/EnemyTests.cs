using System.Linq;
using UnityEngine;
using Xunit;
using static Fld;

// J30, J35-J38: guards, NPCs, the Lerserser, the hallway chase and the hide-and-seek seeker, in Fld scenes
// (party from StartTR at the origin to the right).
public class EnemyTests
{
	static Vector3 V(float x, float y) { return new Vector3(x, y, 0); }

	/// <summary>
	/// Runs frames until done holds, at most max of them. If done never holds, the assert fails.
	/// </summary>
	static void Until(System.Func<bool> done, int max = 600)
	{
		for (int i = 0; i < max && !done(); i++) StandIn.Frame();
		Assert.True(done());
	}

	// a Darimoon guard with its patrol event object and a sight cone of 90 degrees, 4 tiles deep
	static EnemyTestCharacter Guard(float x, float y)
	{
		var g = Host.Character<EnemyTestCharacter>("Guard");
		g.transform.position = V(x, y);
		g.patrollInteraction = g.gameObject.AddComponent<InteractionObject>();
		var sight = Host.Obj("Sight", g.transform).AddComponent<SightCtrl>();
		sight.ViewAngle = 90;
		sight.ViewDistance = 4;
		sight.viewMoveSpeed = 100;
		sight.Light2D = Host.Obj("Light", g.transform);
		return g;
	}

	/// <summary>
	/// The guard's "정찰" event walks it to (-8, -2) and then to (-3, -2), each MOVE ending in a
	/// WAIT.
	/// </summary>
	const string Patrol = "Guard:{'list':{'정찰':{'interactionData':['BRANCH_a','MOVE_Guard_WORLDPOS_(-8,-2)_WAIT','MOVE_Guard_WORLDPOS_(-3,-2)_WAIT','JUMP_a']}}}";

	// J30: the guard walks its "정찰" event; coming within sight of Main it stops, the siren sounds, every
	// guard runs at the player, and a heart is lost
	[Fact]
	public void AGuardPatrolsSeesThePlayerAndSoundsTheSiren()
	{
		EnemyTestCharacter guard = null;
		DarimoonSirenEvent siren = null;
		var main = Enter(() =>
		{
			siren = Host.Obj("Siren").AddComponent<DarimoonSirenEvent>();
			siren.sirenAnis = new[] { Host.Obj("Lamp").AddComponent<Animator>() };
			guard = Guard(-6, -2);
		}, Patrol);
		int life = PlayControllManager.instance.GetLife();
		// Starting at (-6, -2), the guard first walks west, away from Main, and no heart is lost
		// on the way.
		Until(() => guard.transform.position == V(-8, -2));
		Assert.Equal(life, PlayControllManager.instance.GetLife());
		Until(() => main.stopFlag);
		// Walking back east, the guard has Main at the origin inside its cone by (-3, -2). From
		// there Main is about 3.6 tiles off and 34 degrees from due east, within 4 tiles and 45
		// degrees either side.
		Assert.True(guard.transform.position.x > -4);
		Assert.True(main.myAnimator.GetBool("Sit Down") && siren.sirenAnis[0].GetBool("Siren"));
		Assert.True(GameManager.instance.CharacterCache["Barabin"].myAnimator.GetBool("Surprise"));
		// Seeing Main ends the patrol event.
		Assert.DoesNotContain("Guard 정찰", GameManager.instance.InProgressEventsNoCrtlBlock);
		StandIn.Frame(40);
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
		Assert.True(guard.applySuperRunFlag);
		Assert.True(Vector3.Distance(guard.transform.position, main.transform.position) < 3);
	}

	// J30 fault: while an event holds the game (the factory lever's way), a guard turning to walk on waits half a
	// second first; the wait time was misparsed into the half second after the start
	[Fact]
	public void AGuardWaitsAfterTurningWhileAnEventRuns()
	{
		EnemyTestCharacter guard = null;
		Enter(() => guard = Guard(-6, -2), Patrol);
		// An entry in EVTCallerCodeList holds the game as an event would.
		GameManager.instance.EVTCallerCodeList.Add(1);
		Until(() => guard.transform.position == V(-8, -2));
		// 20 frames after arriving, the guard is still on (-8, -2), inside its half-second wait.
		StandIn.Frame(20);
		Assert.Equal(V(-8, -2), guard.transform.position);
		Until(() => guard.transform.position.x > -8);
	}

	// J30 fault: another guard in a guard's view (its ray-hit child on PlayerBlock, as a member's) left the sight
	// no ray to cast, and it threw before it came to Main, who went unseen
	[Fact]
	public void AGuardSeesThePlayerPastAnotherGuard()
	{
		EnemyTestCharacter guard = null;
		// Asleep, neither guard walks. Turned right, the guard at (-3, 0) has the other one at
		// (-2, -1) on the edge of its 90-degree cone, and Main straight ahead 3 tiles off.
		Enter(() => { guard = Guard(-3, 0); guard.isSleep = true; Guard(-2, -1).isSleep = true; });
		guard.TurnToDirection(Vector3.right);
		StandIn.Frame(5);
		// A follow target means Main was seen.
		Assert.NotNull(guard.GetFollowTarget());
	}

	// J30: the sensor's view (switched on by its animation) is a fan of rays clipped by walls; Main stepping next
	// to the sensor lights it and wakes the sleeping guard, who sounds the siren
	[Fact]
	public void ASensorLightShowsItsConeAndAlertsItsGuard()
	{
		DarimoonSensorLight sensor = null;
		FieldOfView view = null;
		EnemyTestCharacter guard = null;
		var main = Enter(() =>
		{
			Host.Obj("Siren").AddComponent<DarimoonSirenEvent>();
			guard = Guard(-8, -4);
			guard.isSleep = true;
			var g = Host.Obj("Sensor");
			g.transform.position = V(-3, 0);
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			view = g.AddComponent<FieldOfView>();
			view.tr = g.transform;
			// Two rays give three ray ends, so with the sensor's own point the mesh has 4 vertices
			// and two triangles fanning from vertex 0.
			view.rayCount = 2;
			view.viewDistance = 3;
			view.startAngle = new Vector3(0, 0, -45);
			view.layermask = LayerMask.GetMask("Block");
			var wall = Host.Obj("Wall2D", null, "Block");
			// The wall's 1-unit BoxCollider2D spans y = -3 to -2, so the ray straight down stops
			// at y = -2 instead of running its full 3.
			wall.transform.position = V(-3, -2.5f);
			wall.AddComponent<BoxCollider2D>();
			var s = Host.Obj("Light", g.transform, "SensorLight");
			s.AddComponent<Animator>();
			// 3 wide round x = -3, the trigger spans x = -4.5 to -1.5, so Main walking left is
			// inside from x = -2 on.
			Host.Box(s, true).size = new Vector3(3, 1, 1);
			// Unity reports trigger contacts only when one of the two colliders has a Rigidbody.
			s.AddComponent<Rigidbody>();
			sensor = s.AddComponent<DarimoonSensorLight>();
			sensor.myNpcs = new[] { guard };
		});
		var renderer = view.GetComponent<MeshRenderer>();
		// The renderer stays off until TurnOnView.
		Assert.False(renderer.enabled);
		sensor.TurnOnView();
		StandIn.Frame();
		Assert.True(renderer.enabled);
		Vector3[] v = view.GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(4, v.Length);
		Assert.Equal(V(-3, -2), v[2]);
		// The first ray runs its full 3 at 45 degrees off vertical: x = -3 + 3 cos 45°.
		Assert.Equal(-3 + 3 * 0.70710677f, v[1].x, 4);
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, view.GetComponent<MeshFilter>().mesh.triangles);
		Assert.True(guard.myAnimator.GetBool("ActFreezing3"));

		StandIn.SetAxis("Horizontal", -1);
		Until(() => main.stopFlag);
		StandIn.ReleaseAll();
		Assert.True(main.transform.position.x <= -2);
		Assert.True(sensor.myAni.GetBool("Light"));
		Assert.True(guard.myAnimator.GetBool("Reset"));
		StandIn.Frame(60);
		// Woken, the guard has moved up from y = -4.
		Assert.True(guard.transform.position.y > -3);
	}

	// J30 fault: a sensor light that found a member stayed lit for good once the party walked on out of its area
	[Fact]
	public void ASensorLightGoesOutWhenThePartyWalksOn()
	{
		DarimoonSensorLight sensor = null;
		Enter(() =>
		{
			var g = Host.Obj("Sensor");
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			g.AddComponent<FieldOfView>();
			var s = Host.Obj("Light", g.transform, "SensorLight");
			s.transform.position = V(-3, 0);
			s.AddComponent<Animator>();
			Host.Box(s, true);
			s.AddComponent<Rigidbody>();
			sensor = s.AddComponent<DarimoonSensorLight>();
		});
		StandIn.SetAxis("Horizontal", -1);
		Until(() => sensor.myAni.GetBool("Light"));
		Hold("Horizontal", -1, 150);
		StandIn.Frame(90);
		Assert.False(sensor.myAni.GetBool("Light"));
	}

	// J30: a member left outside Main's group, near the screen's edge with a guard in plain view, gets the warning
	// icon on its party frame; a wall between, or a guard far off on the other side of x = 0, takes it away
	[Fact]
	public void AMemberLeftBehindInAGuardsViewGetsTheWarningIcon()
	{
		EnemyTestCharacter guard = null;
		Enter(() =>
		{
			guard = Guard(12, 0);
			guard.isSleep = true;
		});
		// made after the party settles: entering a scene builds the party twice (PCMSet in EnterSceneCor and in
		// GetInteractionData), and a checker in the scene keeps the first, destroyed Barabin
		Host.Obj("Checker").AddComponent<DarimoonWarningChecker>().playerName = "Barabin";
		var barabin = (PlayerCharacter)GameManager.instance.CharacterCache["Barabin"];
		// MyPlayerNumber counts from 1, the party frames from 0.
		GameObject icon = PlayControllManager.instance.pf[barabin.MyPlayerNumber - 1].waring.gameObject;
		barabin.transform.position = V(8, 0);
		StandIn.Frame(5);
		Assert.False(icon.activeSelf);
		GameManager.instance.isDungeon = true;
		// Once B splits Main off, Barabin is out of Main's group, at (8, 0) with the guard 4 tiles
		// east at (12, 0).
		Press("B Button", 10);
		Assert.True(icon.activeSelf);
		// This wall at (10, 0) stands between Barabin and the guard.
		Put("Wall", "Block", "Untagged", 10, 0);
		StandIn.Frame(5);
		Assert.False(icon.activeSelf);
		// The icon must stay off with the guard far west of x = 0 and Barabin east of it.
		guard.transform.position = V(-13, 0);
		StandIn.Frame(5);
		Assert.False(icon.activeSelf);
	}

	// J30 fault: a guard sent after a player beyond its path's reach dropped the target in a call that ignored
	// null, so it kept chasing for ever
	[Fact]
	public void AGuardTooFarFromItsTargetEndsTheChase()
	{
		EnemyTestCharacter guard = null;
		var main = Enter(() => { guard = Guard(-40, 0); guard.isSleep = true; });
		// The guard starts 40 tiles from Main.
		guard.Trace(main.gameObject);
		StandIn.Frame(30);
		Assert.Null(guard.GetFollowTarget());
		Assert.True(guard.myAnimator.GetBool("ActFreezing2"));
	}

	// J30 fault: a warning object never started watching the camera, so it never knew it was in view
	[Fact]
	public void AWarningObjectKnowsWhenItIsInView()
	{
		WarningEvent warning = null;
		Enter(() => warning = Host.Obj("Warning").AddComponent<WarningEvent>());
		// 40 tiles east of here, the warning object is out of view.
		Assert.True(warning.isInsideCam);
		warning.transform.position = V(40, 0);
		StandIn.Frame(2);
		Assert.False(warning.isInsideCam);
	}

	static NonPlayerCharacter Npc(string name, float x, float y)
	{
		var npc = Host.Character<NonPlayerCharacter>(name);
		npc.gameObject.AddComponent<InteractionObject>();
		npc.transform.position = V(x, y);
		return npc;
	}

	static bool Done(string condition) { return GameManager.instance.completedEvnets.ContainsKey(condition); }

	// J35: A on the cook runs its talk event, a song used on it its item event, Goma's voice item calls Goma Voice
	// from afar; walking into the cook while it follows pushes it aside, down the corridor
	[Fact]
	public void AnNpcTalksTakesAnItemAndIsPushedAsideWhileFollowing()
	{
		NonPlayerCharacter cook = null;
		var main = (MainCharacter)Enter(() =>
		{
			cook = Npc("Cook", 0, -1);
			Npc("Goma Voice", 9, 9);
			// Walls at x = -1 and 1 from y = -1 down to -11 leave a one-tile corridor at x = 0, so
			// the cook can only be pushed further down it.
			for (int y = -1; y > -12; y--) { Put("Wall", "Block", "Untagged", -1, y); Put("Wall", "Block", "Untagged", 1, y); }
		}, "Cook:{'list':{'hi':{'interactionData':['RESULT_hi']},'song':{'useItem':'노래1','interactionData':['RESULT_song']}}," +
			"'eventResult':{'hi':{'ResultCompleteEvent':['hi']},'song':{'ResultCompleteEvent':['song']}}}",
			"Goma Voice:{'list':{'call':{'interactionData':['RESULT_call']}},'eventResult':{'call':{'ResultCompleteEvent':['call']}}}");
		main.TurnToDirection(Vector3.down);
		Press("A Button");
		Assert.True(Done("hi") && !Done("song"));
		// The items are used one after the other with 90 frames each. The first matches the song
		// event's useItem on the cook; the second completes "call" on Goma Voice at (9, 9), far
		// from Main.
		foreach (string item in new[] { "노래1", "중요아이템1" })
		{
			main.item = InventoryManager.instance.itemInfos[item];
			main.StartCoroutine(main.UseItemCor());
			StandIn.Frame(90);
		}
		Assert.True(Done("song") && Done("call"));
		// Goma Voice's collider goes off once its call has run.
		Assert.False(GameManager.instance.CharacterCache["Goma Voice"].baseCollider.enabled);

		cook.SetFollowTarget(main.gameObject);
		StandIn.Frame(10);
		Hold("Vertical", -1, 150);
		Assert.True(cook.transform.position.y < -2, "cook at " + cook.transform.position);
		// Main stays above the cook: the cook was pushed ahead, not passed.
		Assert.True(main.transform.position.y < -1 && main.transform.position.y > cook.transform.position.y, main.transform.position + " " + cook.transform.position);
	}

	// J35 fault: an NPC switched off and on while following lost its follow for good (patrol started instead, and a
	// new follow request saw the dead one still running)
	[Fact]
	public void AnNpcSwitchedOffAndOnKeepsFollowing()
	{
		NonPlayerCharacter cook = null;
		var main = Enter(() =>
		{
			cook = Npc("Cook", 1, -1);
			// With a patrol point, the NPC has a patrol it could start when switched on again.
			cook.PatrolPos.Add(V(1, -4));
		});
		cook.SetFollowTarget(main.gameObject);
		StandIn.Frame(10);
		cook.gameObject.SetActive(false);
		cook.gameObject.SetActive(true);
		// A request right after switching back on must start a new follow.
		cook.SetFollowTarget(main.gameObject);
		Hold("Horizontal", -1, 120);
		Assert.True(cook.transform.position.x < 0, "cook at " + cook.transform.position);
	}

	// J35 fault: a following NPC meeting a height difference looked for a stair to its patrol point (none here: the
	// follow died of a bad index) instead of to its target, and took none from the stair's foot, where it stood itself
	[Fact]
	public void AFollowingNpcTakesTheStairAfterItsTarget()
	{
		NonPlayerCharacter cook = null;
		var main = Enter(() =>
		{
			cook = Npc("Cook", 0, -1);
			// This wall blocks the cook's direct way west, beside the stair.
			Put("Wall", "Block", "Untagged", -1, -1);
			var stair = Put("Stair", "Stair", "STAIR", -1, 0).AddComponent<StairObject>();
			stair.direct = MoveDirect.right;
			stair.moveLm = LayerMask.GetMask("Default", "Block", "PlayerBlock");
			Host.Obj("StairInfo").AddComponent<StairInfo>();
		});
		cook.SetFollowTarget(main.gameObject);
		StandIn.Frame(10);
		Hold("Horizontal", -1, 300);
		StandIn.Frame(60);
		Assert.Equal(-1, main.transform.position.z);
		// Both end on the stair's upper height, z = -1.
		Assert.Equal(-1, cook.transform.position.z);
	}

	// J36: boxed in, the Lerserser runs its puzzle event; with one way out it slides along it to the last free
	// tile; in a crossing corridor it slides to the player's right
	[Fact]
	public void TheLerserserSlidesAwayOrRunsItsEventWhenTrapped()
	{
		LerserserCharacter lss = null;
		GameObject below = null;
		var main = Enter(() =>
		{
			lss = Host.Character<LerserserCharacter>("Lss");
			lss.gameObject.AddComponent<InteractionObject>();
			lss.transform.position = V(0, -1);
			for (int y = -1; y > -4; y--) { Put("Wall", "Block", "Untagged", -1, y); Put("Wall", "Block", "Untagged", 1, y); }
			// With this tile walled, the walls at x = ±1 box the Lerserser in at (0, -1), below
			// Main.
			below = Put("Wall", "Block", "Untagged", 0, -2);
			Put("Wall", "Block", "Untagged", 0, -5);
			Put("Wall", "Block", "Untagged", 4, -4);
		}, "Lss:{'list':{'puzzle':{'interactionData':['RESULT_solved']}},'eventResult':{'solved':{'ResultCompleteEvent':['solved']}}}");
		main.TurnToDirection(Vector3.down);
		Press("A Button");
		Assert.True(Done("solved"));
		Assert.Equal(V(0, -1), lss.transform.position);

		Object.Destroy(below);
		// Object.Destroy takes effect at the end of the frame, so one frame passes before A.
		StandIn.Frame();
		Press("A Button", 120);
		// (0, -4) is the corridor's last free tile; the wall at (0, -5) ends it.
		Assert.Equal(V(0, -4), lss.transform.position);
		Assert.Equal(LayerMask.NameToLayer("Default"), lss.gameObject.layer);
		Hold("Vertical", -1, 150);
		// Main stops at (0, -3), where the corridor meets the open row y = -4.
		Assert.Equal(V(0, -3), main.transform.position);
		Press("A Button", 120);
		// Along y = -4, the wall at (4, -4) stops the slide at (3, -4).
		Assert.Equal(V(3, -4), lss.transform.position);
	}

	/// <summary>
	/// Set by each Hallway call, for the test that made it.
	/// </summary>
	static HallwayNpc chaser;
	static Hallway_BoxObject box;

	// a corridor y = 0 from x = -10 to -1, a box at (-3, 0), the chaser at its far end, two pattern slots
	static HallwayRunManager Hallway(int chaserX)
	{
		var m = Host.Obj("HallwayRunManager").AddComponent<HallwayRunManager>();
		m.playerName = "Main cha!";
		m.StartTime = 2;
		GameObject[] patterns = { Host.Obj("Pattern A"), Host.Obj("Pattern B") };
		m.pattern = new[] { 5, 9 }.Select(y => new HallwayRunManager.HallWayRandomPattern { patternPos = Host.Obj("Slot").transform, patterns = patterns }).ToArray();
		m.pattern[0].patternPos.position = V(-20, 5);
		m.pattern[1].patternPos.position = V(-20, 9);
		// Walls at y = ±1 from x = -10 to -1 make the corridor one tile high.
		for (int x = -10; x < 0; x++) { Put("Wall", "Block", "Untagged", x, 1); Put("Wall", "Block", "Untagged", x, -1); }
		var b = Put("Crate", "Default", "FO", -3, 0);
		b.AddComponent<Animator>();
		b.AddComponent<SpriteRenderer>();
		box = b.AddComponent<Hallway_BoxObject>();
		m.npc = chaser = Host.Character<HallwayNpc>("Chaser");
		chaser.transform.position = V(chaserX, 0);
		chaser.checkBox = LayerMask.GetMask("Default");
		chaser.startSprintTR = Host.Obj("Sprint").transform;
		chaser.startSprintTR.position = V(0, 100);
		for (int i = 0; i < 10; i++) chaser.hallwaySpeeds.Add(new HallwayNpc.hallwaySpeed { SprtintStart = 100 });
		return m;
	}

	// J37: each slot gets a different pattern; bumping the box shakes it, A along the corridor collapses it; the
	// chaser sets off after StartTime, smashes the box in its way, catches Main and a heart is lost
	[Fact]
	public void TheHallwayChaserSmashesBoxesAndCatchesThePlayer()
	{
		var main = Enter(() => Hallway(-9));
		int life = PlayControllManager.instance.GetLife();
		// Each pattern ends on a different slot row, 5 and 9.
		Assert.Equal(new[] { 5f, 9f }, GameObject.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Pattern")).Select(t => t.position.y).OrderBy(y => y));
		Hold("Horizontal", -1, 100);
		StandIn.Frame(20);
		// The box at (-3, 0) stops Main at (-2, 0).
		Assert.Equal(V(-2, 0), main.transform.position);
		Assert.True(box.ani.GetBool("Shake"));
		Assert.True(main.myAnimator.GetBool("Act2 Loop"));
		Press("A Button", 5);
		Assert.True(box.isCollapsed && box.ani.GetBool("Collpase") && box.tag == "Untagged");
		Until(() => main.myAnimator.GetBool("Sit Down"), 900);
		Assert.True(box.ani.GetBool("Break") && chaser.myAnimator.GetBool("Act1"));
		// The chaser stands where the box stood.
		Assert.Equal(V(-3, 0), chaser.transform.position);
		StandIn.Frame(30);
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
		// the restart rebuilds the scene: its chaser sets off again and catches Main once more
		Until(() => PlayControllManager.instance.GetLife() == life - 2, 1800);
	}

	// J37: a chaser ending its step off screen jumps towards Main until it is in view, then follows and catches him
	[Fact]
	public void AChaserOffScreenJumpsIntoViewAndCatchesThePlayer()
	{
		// The chaser starts 8 tiles below Main.
		var main = Enter(() => { Hallway(0); chaser.transform.position = V(0, -8); });
		Until(() => main.myAnimator.GetBool("Sit Down"), 900);
		// It ends next to Main, one tile below him.
		Assert.Equal(V(0, -1), chaser.transform.position);
	}

	static EnemyCharacter Seeker(float x, float y, params Vector3[] route)
	{
		Host.Obj("EnemyManager").AddComponent<EnemyManager>();
		var h = Host.Obj("HideAndSeek").AddComponent<HideAndSeekManager>();
		h.interaction = h.gameObject.AddComponent<InteractionObject>();
		var e = Host.Character<EnemyCharacter>("Seeker");
		e.transform.position = V(x, y);
		e.TraceRoute = route.ToList();
		e.chaseRandNumber = e.doubtRandNumber = 0;
		return e;
	}

	// J38: from the scene's start the seeker walks its route, ransacks a box beside it, runs to a loud noise, goes back
	// to the route and finishes it; the end of every seeker's route runs the hide-and-seek event
	[Fact]
	public void TheSeekerWalksItsRouteChecksANoiseAndEndsTheGame()
	{
		EnemyCharacter seeker = null;
		Enter(() =>
		{
			seeker = Seeker(-6, -4, V(-6, -6), V(-2, -6));
			// A row of VisualBlock at y = -2 stands between the route below it and the party at y
			// = 0.
			for (int x = -10; x < 6; x++) Put("Screen", "VisualBlock", "Untagged", x, -2);
			// The crate is one row below the route, beside (-4, -6).
			Crate(-4, -7);
		}, "HideAndSeek:{'list':{'end':{'interactionData':['RESULT_end']}},'eventResult':{'end':{'ResultCompleteEvent':['end']}}}");
		SoundManager.instance.soundDictionary.Add("Clang", new SoundInfo { audioClip = new AudioClip("Clang", 1), soundSize = 9 });
		Assert.Contains(seeker, EnemyManager.instance.AllEnemy);
		Until(() => seeker.transform.position == V(-6, -6));
		SoundManager.instance.PlaySound("Clang", V(-8, -7), true);
		Until(() => seeker.transform.position == V(-8, -7));
		Assert.Equal("DOUBT", seeker.aTraceType);
		Until(() => Done("end"), 900);
		// This is the route's last point.
		Assert.Equal(V(-2, -6), seeker.transform.position);
		Assert.True(seeker.myAnimator.GetBool("Ransack"));
	}

	// J38: walking its route towards the party, the seeker sees Main and leaves the route to chase it; next to
	// it Main is caught, control stops and a heart is lost
	[Fact]
	public void TheSeekerSeesChasesAndCatchesThePlayer()
	{
		EnemyCharacter seeker = null;
		var main = Enter(() => seeker = Seeker(-8, 0, V(-4, 0)));
		int life = PlayControllManager.instance.GetLife();
		Until(() => seeker.isCatching);
		Assert.Equal("CHASE", seeker.aTraceType);
		Assert.True(Vector3.Distance(seeker.transform.position, main.transform.position) < 2);
		Assert.True(main.myAnimator.GetBool("Surprise") && GameManager.instance.GetCRTLBlockFlag());
		StandIn.Frame(60);
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
	}

	// J38 fault: a route tile held by a standing NPC made the seeker retry it without looking at its flags, so it
	// stood there deaf to a loud noise beside it
	[Fact]
	public void ASeekerBlockedOnItsRouteStillChecksANoise()
	{
		EnemyCharacter seeker = null;
		Enter(() =>
		{
			seeker = Seeker(-6, -5, V(-6, -6), V(-2, -6));
			// The statue stands on the first route point, (-6, -6), right below the seeker at (-6,
			// -5).
			Npc("Statue", -6, -6);
			for (int x = -10; x < 6; x++) Put("Screen", "VisualBlock", "Untagged", x, -2);
		});
		SoundManager.instance.soundDictionary.Add("Clang", new SoundInfo { audioClip = new AudioClip("Clang", 1), soundSize = 9 });
		StandIn.Frame(30);
		// The noise is two tiles west of the seeker, on its own row.
		SoundManager.instance.PlaySound("Clang", V(-8, -5), true);
		Until(() => seeker.transform.position == V(-8, -5));
		Assert.Equal("DOUBT", seeker.aTraceType);
	}

	// J38 fault: the tiles the seeker searches round a noise were never tested for walls (the noise's own tile was
	// tested each time), so in a narrow corridor it walked into a wall tile and stuck there, never ending the game
	[Fact]
	public void TheSeekerSearchesOnlyFreeTilesRoundANoise()
	{
		EnemyCharacter seeker = null;
		Enter(() =>
		{
			seeker = Seeker(-10, -6, V(-2, -6));
			seeker.doubtRandNumber = 12;
			// The wall rows leave only y = -6 free between x = -12 and 0, a one-tile corridor.
			for (int x = -12; x <= 0; x++) foreach (int y in new[] { -8, -7, -5, -4 }) Put("Wall", "Block", "Untagged", x, y);
		}, "HideAndSeek:{'list':{'end':{'interactionData':['RESULT_end']}},'eventResult':{'end':{'ResultCompleteEvent':['end']}}}");
		SoundManager.instance.soundDictionary.Add("Clang", new SoundInfo { audioClip = new AudioClip("Clang", 1), soundSize = 10 });
		StandIn.Frame(5);
		SoundManager.instance.PlaySound("Clang", V(-6, -6), true);
		Until(() => Done("end"), 1500);
		Assert.Contains(V(-6, -6), seeker.goToNoise);
		// Every searched tile lies on the corridor's row.
		Assert.DoesNotContain(seeker.goToNoise, p => p.y != -6);
	}
}
