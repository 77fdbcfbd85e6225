using System.Linq;
using UnityEngine;
using Xunit;

// J4-J9, J11, J35: the characters' movement on CharacterObject. The title boots, then the scene "Chars" is
// entered the game's way: the party stands at (0..3, 0), a wall row runs at y = 2, the NPC "Worker" at (0, -2).
public class CharacterTests
{
	/// <summary>
	/// Builds the scene and returns the party ordered by MyPlayerNumber, so index 0 is the member
	/// in control at the start. Every test begins after 30 frames of the scene entry.
	/// </summary>
	static PlayerCharacter[] Game()
	{
		Host.Boot();
		StandIn.RegisterScene("Chars", () =>
		{
			Host.Obj("Grid").AddComponent<Grid>();
			Host.Obj("StartTR");
			// This wall row at y = 2 stops a walk north from the party's row after one tile, on y
			// = 1.
			for (int x = -2; x <= 6; x++) Wall(V(x, 2));
			Host.Character<NonPlayerCharacter>("Worker").transform.position = V(0, -2);
		});
		GameManager.instance.EnterScene("Chars", false);
		StandIn.Frame(30);
		// FindObjectsOfType gives no order to rely on, hence the sort.
		return Object.FindObjectsOfType<PlayerCharacter>().OrderBy(p => p.MyPlayerNumber).ToArray();
	}

	/// <summary>
	/// Each input is either "axis=value" or a button name. "Vertical=1" sets the axis Vertical to
	/// 1, and anything without exactly one '=' is pressed as a button.
	/// </summary>
	static void Hold(int frames, params string[] inputs)
	{
		foreach (string i in inputs)
		{
			string[] kv = i.Split('=');
			if (kv.Length == 2) StandIn.SetAxis(kv[0], float.Parse(kv[1]));
			else StandIn.SetButton(i, true);
		}
		StandIn.Frame(frames);
		// Releasing and idling 2 frames makes every call a separate press, which the
		// turn-then-step rule counts.
		StandIn.ReleaseAll();
		StandIn.Frame(2);
	}

	// runs frames until the character stands there (at most 600)
	static void Reaches(Component c, Vector3 pos)
	{
		// Stops after 600 frames, so a character that never arrives fails the assert below instead
		// of hanging the test.
		for (int i = 0; i < 600 && c.transform.position != pos; i++) StandIn.Frame();
		Assert.Equal(pos, c.transform.position);
	}

	static Vector3 V(float x, float y, float z = 0) { return new Vector3(x, y, z); }

	static GameObject Put(string name, string layer, string tag, Vector3 pos, bool trigger = false)
	{
		var g = Host.Obj(name, null, layer);
		g.tag = tag;
		g.transform.position = pos;
		Host.Box(g, trigger);
		return g;
	}

	static void Wall(Vector3 pos) { Put("Wall", "Block", "Untagged", pos); }

	// J4: the first press after selection is swallowed, a new direction only turns, the faced one steps, a wall stops
	[Fact]
	public void WalkTurnsFirstThenStepsUntilAWall()
	{
		var p = Game()[0];
		// The first press is swallowed, so there is no turn yet.
		Hold(12, "Vertical=1");
		Assert.Equal(V(0, 0), p.GetCurretDirect());
		// A second short press only turns.
		Hold(3, "Vertical=1");
		Assert.Equal(V(0, 0), p.transform.position);
		Assert.Equal(V(0, 1), p.GetCurretDirect());
		// 90 frames could cover several tiles, but the wall at (0, 2) ends the walk on (0, 1).
		Hold(90, "Vertical=1");
		Assert.Equal(V(0, 1), p.transform.position);
		Assert.False(p.isWalk);
	}

	// J4: a step takes 24 sub-steps, Run halves them, and more than 5 steps in a row switch to running
	[Fact]
	public void RunAndAutoRunCoverMoreTiles()
	{
		var p = Game()[0];
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(80, "Horizontal=-1");
		// The idle frames let the last step end, so the position lies on a tile.
		StandIn.Frame(30);
		Assert.Equal(V(-3, 0), p.transform.position);
		Hold(80, "Horizontal=-1", "Run");
		StandIn.Frame(30);
		// In the same 80 frames Run covers 6 tiles, against 3 when walking.
		Assert.Equal(V(-9, 0), p.transform.position);
		Hold(200, "Horizontal=-1");
		StandIn.Frame(30);
		Assert.Equal(V(-18, 0), p.transform.position);
	}

	// J5: the followers walk the leader's trail and close up behind it
	[Fact]
	public void FollowersWalkTheLeadersTrail()
	{
		var party = Game();
		Hold(12, "Vertical=1");
		Hold(60, "Vertical=1");
		Hold(120, "Horizontal=-1");
		StandIn.Frame(150);
		Assert.Equal(new[] { V(-5, 1), V(-4, 1), V(-3, 1), V(-2, 1) }, party.Select(p => p.transform.position));
		// prevPath[0] is the tile the leader left last, where the second member now stands.
		Assert.Equal(V(-4, 1), party[0].prevPath[0]);
	}

	// J5: walking into its own followers, the leader sends each one aside and passes; they fall in behind again
	[Fact]
	public void TheLeaderWalksThroughItsFollowersWhoFallInBehind()
	{
		var party = Game();
		Hold(150, "Horizontal=1");
		StandIn.Frame(300);
		Assert.Equal(new[] { V(5, 0), V(4, 0), V(3, 0), V(2, 0) }, party.Select(p => p.transform.position));
	}

	// J5: a tile only the leader may cross (layer InaccessibleBlockWhenFollow) holds no follower for good: once
	// the leader has moved on, they go round it and close up behind him
	[Fact]
	public void FollowersGoRoundATileOnlyTheLeaderMayCross()
	{
		var party = Game();
		Put("NoFollow", "InaccessibleBlockWhenFollow", "Untagged", V(-2, 0));
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(150, "Horizontal=-1");
		StandIn.Frame(300);
		Assert.Equal(new[] { V(-6, 0), V(-5, 0), V(-4, 0), V(-3, 0) }, party.Select(p => p.transform.position));
	}

	/// <summary>
	/// The assert needs the coroutine to have cleared gtdCor, so the frames must cover the whole
	/// walk. 5 frames are enough only for requests refused at the start.
	/// </summary>
	static MoveError Go(CharacterObject c, Vector3 dest, int frames = 150)
	{
		c.gtdCor = c.StartCoroutine(c.GoToDestination(dest));
		StandIn.Frame(frames);
		Assert.Null(c.gtdCor);
		return c.mvResult;
	}

	// J5: GoToDestination walks the shortest path round walls and says why it cannot
	[Fact]
	public void GoToDestinationWalksRoundWallsAndReportsWhyNot()
	{
		Game();
		var npc = (NonPlayerCharacter)GameManager.instance.CharacterCache["Worker"];
		for (int x = -1; x <= 1; x++) Wall(V(x, -3));
		Assert.Equal(MoveError.SUCCESS, Go(npc, V(0, -4), 250));
		Assert.Equal(V(0, -4), npc.transform.position);
		// The last tile left, (-1, -4), shows the path went round the west end of the wall.
		Assert.Equal(V(-1, -4), npc.prevPath[0]);

		Assert.Equal(MoveError.FAR, Go(npc, V(40, -4), 5));
		Assert.Equal(MoveError.DEFFENTHEIGHT, Go(npc, V(0, -6, -1), 5));
		foreach (Vector3 d in new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right }) Wall(V(5, -8) + d);
		Assert.Equal(MoveError.NOPATH, Go(npc, V(5, -8), 5));

		// With a wall on the destination, the walk ends next to it on (0, -5) and reports BLOCK.
		// Asked again from there, the request is refused with DONTUSE.
		Wall(V(0, -6));
		Assert.Equal(MoveError.BLOCK, Go(npc, V(0, -6)));
		Assert.Equal(V(0, -5), npc.transform.position);
		Assert.Equal(MoveError.DONTUSE, Go(npc, V(0, -6), 5));
	}

	// J5: pushed back during a step, a path walk ends on the tile it left instead of cutting across to the next one
	[Fact]
	public void APathWalkPushedBackMidStepEndsOnTheTileLeft()
	{
		Game();
		var npc = GameManager.instance.CharacterCache["Worker"];
		npc.gtdCor = npc.StartCoroutine(npc.GoToDestination(V(1, -3)));
		// After 8 frames the NPC is partway through its first step.
		StandIn.Frame(8);
		npc.isMoveBackByAttack = true;
		StandIn.Frame(100);
		Assert.Null(npc.gtdCor);
		Assert.Equal(V(0, -2), npc.transform.position);
	}

	// J5: a member found on the tile where a step ends goes to the tile the walker left
	[Fact]
	public void AMemberOnTheTileAStepEndsOnMovesToTheTileLeft()
	{
		var party = Game();
		GameManager.instance.isDungeon = true;
		// B in a dungeon takes the leader out of the group, so the others stay where they are.
		Hold(5, "B Button");
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		StandIn.SetAxis("Horizontal", -1);
		StandIn.Frame(6);
		StandIn.ReleaseAll();
		// Placed mid-step on the very tile the leader's step ends on.
		party[3].transform.position = V(-1, 0);
		StandIn.Frame(90);
		Assert.Equal(V(-1, 0), party[0].transform.position);
		Assert.Equal(V(0, 0), party[3].transform.position);
	}

	// J6: key 2 selects Barabin, who walks with the camera on it and Main cha! following; R Button goes on to the
	// next in the party's order (the old leader, now second)
	[Fact]
	public void SwitchingHandsTheControlsToAnotherMember()
	{
		var party = Game();
		StandIn.SetKey(KeyCode.Alpha2, true);
		StandIn.Frame(2);
		StandIn.ReleaseAll();
		StandIn.Frame(5);
		Assert.Same(party[1], PlayControllManager.instance.currentPlayer);
		Assert.Same(party[1].gameObject, CameraManager.instance.GetCamTarget());
		Hold(12, "Vertical=-1");
		Hold(20, "Vertical=-1");
		StandIn.Frame(60);
		Assert.Equal(V(1, -1), party[1].transform.position);
		Assert.Equal(V(1, 0), party[0].transform.position);
		Hold(5, "R Button");
		StandIn.Frame(5);
		Assert.Same(party[0], PlayControllManager.instance.currentPlayer);
	}

	// J6: a member selected by itself (as a vent or a leaving member does) is found wherever a selection put it
	[Fact]
	public void SelectingAMemberFindsItsPlaceInTheGroup()
	{
		var party = Game();
		var pcm = PlayControllManager.instance;
		pcm.SelectPlayer(3);
		pcm.SelectPlayer(party[0]);
		StandIn.Frame(5);
		Assert.Same(party[0], pcm.currentPlayer);
	}

	// J7: in a dungeon B takes the player out of its group, A on another member merges the groups (the merger's
	// pointer, then each merged one's), a long B splits all
	[Fact]
	public void GroupsSplitAndMergeInADungeon()
	{
		var party = Game();
		var pcm = PlayControllManager.instance;
		GameManager.instance.isDungeon = true;
		Hold(5, "B Button");
		Assert.Equal(2, pcm.groups.Count);
		Assert.Single(pcm.GetMyGroup(party[0]));
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(20, "Horizontal=-1");
		StandIn.Frame(40);
		Assert.Equal(V(-1, 0), party[0].transform.position);
		Assert.Equal(V(1, 0), party[1].transform.position);

		Hold(3, "Horizontal=1");
		Hold(20, "Horizontal=1");
		StandIn.Frame(40);
		Hold(5, "A Button");
		// The merged group lists the members in party order.
		Assert.Equal(party, pcm.groups.Single());
		StandIn.Frame(45);
		Assert.True(party[0].PointAC.StandInTakeTrigger("MergeOther"));
		Assert.All(party.Skip(1), p => Assert.True(p.PointAC.StandInTakeTrigger("Merged")));
		// Held for 80 frames, B is a long press and puts every member in a group of its own.
		Hold(80, "B Button");
		Assert.Equal(4, pcm.groups.Count);
	}

	// J8: walking into a box pushes it a tile and follows it; a wall behind the box stops both
	[Fact]
	public void PushingABoxMovesItATileUntilAWallStopsIt()
	{
		var p = Game()[0];
		var box = Put("Crate", "Default", "FO", V(-1, 0)).AddComponent<BoxObject>();
		box.moveLm = LayerMask.GetMask("Default", "Block", "PlayerBlock");
		// The wall leaves the box room for one push only, from (-1, 0) to (-2, 0).
		Wall(V(-3, 0));
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(20, "Horizontal=-1");
		StandIn.Frame(40);
		Assert.Equal(V(-2, 0), box.transform.position);
		Assert.Equal(V(-1, 0), p.transform.position);
		Assert.False(p.isPushing);
		Hold(60, "Horizontal=-1");
		StandIn.Frame(40);
		Assert.Equal(V(-2, 0), box.transform.position);
		Assert.Equal(V(-1, 0), p.transform.position);
	}

	// J9, J5: the leader steps diagonally up a stair; the followers, told of a tile on the other height, take the
	// stair StairInfo ranks best as a waypoint and climb after it
	[Fact]
	public void TheLeaderClimbsAStairAndTheFollowersTakeItAfterIt()
	{
		var party = Game();
		var stair = Put("Stair", "Stair", "STAIR", V(-1, 0)).AddComponent<StairObject>();
		stair.direct = MoveDirect.right;
		stair.moveLm = LayerMask.GetMask("Default", "Block", "PlayerBlock");
		Host.Obj("StairInfo").AddComponent<StairInfo>();
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(100, "Horizontal=-1");
		StandIn.Frame(300);
		// All four end one row up and at z = -1, the height the stair leads to.
		Assert.Equal(new[] { V(-4, 1, -1), V(-3, 1, -1), V(-2, 1, -1), V(-1, 1, -1) }, party.Select(p => p.transform.position));
	}

	static DoorObject Door(Vector3 pos, Vector2 outward)
	{
		var door = Put("Door", "Door", "FO", pos).AddComponent<DoorObject>();
		door.directOfDoor = outward;
		// the prefab's inspector value
		typeof(FieldObject).GetField("type", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(door, ItemType.Door);
		return door;
	}

	// J11: walking into a door takes the whole group to the linked door, from where they walk out into the room
	[Fact]
	public void ARoomDoorTakesTheGroupToTheLinkedDoor()
	{
		var party = Game();
		var door = Door(V(-2, 0), Vector2.right);
		door.enterDoor = Door(V(10, -5), Vector2.down);
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(60, "Horizontal=-1");
		StandIn.Frame(400);
		// Out of the linked door facing down, the leader ends four tiles below it at (10, -9), and
		// the last member right below it at (10, -6).
		Assert.Equal(new[] { V(10, -9), V(10, -8), V(10, -7), V(10, -6) }, party.Select(p => p.transform.position));
		Assert.False(GameManager.instance.GetCRTLBlockFlag());
		Assert.Same(party[0].gameObject, CameraManager.instance.GetCamTarget());
	}

	// J11: a door with no linked door (the way back to the previous scene) fades back in, closes and gives control back
	[Fact]
	public void ADoorWithoutALinkedDoorClosesAndGivesControlBack()
	{
		var party = Game();
		var door = Door(V(-2, 0), Vector2.right);
		var fade = Camera.main.GetComponentInChildren<Animator>();
		// Takes any Fade In already set, so the check at the end sees only the one the door sets.
		fade.StandInTakeTrigger("Fade In");
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(60, "Horizontal=-1");
		StandIn.Frame(200);
		Assert.False(GameManager.instance.GetCRTLBlockFlag());
		Assert.False(door.isOpen || door.isPushing);
		Assert.True(fade.StandInTakeTrigger("Fade In"));
	}

	// J35: an NPC walks its patrol points round and round, leaves them to follow a player two tiles behind, and
	// goes back to them when let go
	[Fact]
	public void AnNpcPatrolsFollowsAPlayerAndReturnsToItsPatrol()
	{
		var main = Game()[0];
		var npc = Host.Character<NonPlayerCharacter>("Guard");
		npc.transform.position = V(-3, -3);
		npc.PatrolPos.AddRange(new[] { V(-3, -5), V(-1, -5) });
		npc.gameObject.SetActive(false);
		// Switching the object off and on starts its patrol with the points added above.
		npc.gameObject.SetActive(true);
		Reaches(npc, V(-3, -5));
		Reaches(npc, V(-1, -5));
		// Back at the first point, which shows the patrol loops.
		Reaches(npc, V(-3, -5));

		GameManager.instance.isDungeon = true;
		// Split off alone, Main walks without the party, and the NPC follows him instead.
		Hold(5, "B Button");
		npc.SetFollowTarget(main.gameObject);
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		Hold(100, "Horizontal=-1");
		StandIn.Frame(200);
		Assert.Equal(V(-4, 0), main.transform.position);
		// The NPC stands two tiles behind Main.
		Assert.Equal(V(-2, 0), npc.transform.position);
		npc.SetFollowTarget(null);
		Reaches(npc, V(-1, -5));
		Reaches(npc, V(-3, -5));
	}

	// J4: pressing back during a step walks the character back to the tile it left
	[Fact]
	public void PressingBackMidStepReturnsToTheTileLeft()
	{
		var p = Game()[0];
		Hold(12, "Horizontal=-1");
		Hold(3, "Horizontal=-1");
		StandIn.SetAxis("Horizontal", -1);
		StandIn.Frame(8);
		Assert.True(p.transform.position.x < 0);
		Hold(3, "Horizontal=1");
		StandIn.Frame(30);
		Assert.Equal(V(0, 0), p.transform.position);
		// Nothing of the abandoned step is left: no trail and no block collider.
		Assert.Empty(p.prevPath);
		Assert.False(p.blockCollider.enabled);
	}

	// J5, J17: a path walk waits while an event runs unless the event guides it, and a new path ends it after the step
	[Fact]
	public void APathWalkWaitsOutEventsUnlessGuidedAndYieldsToANewPath()
	{
		Game();
		var npc = GameManager.instance.CharacterCache["Worker"];
		// An entry in EVTCallerCodeList counts as an event running.
		GameManager.instance.EVTCallerCodeList.Add(1);
		npc.gtdCor = npc.StartCoroutine(npc.GoToDestination(V(0, -4)));
		StandIn.Frame(60);
		Assert.Equal(V(0, -2), npc.transform.position);
		GameManager.instance.EVTCallerCodeList.Clear();
		Reaches(npc, V(0, -4));

		GameManager.instance.EVTCallerCodeList.Add(1);
		// The second argument marks the walk as guided by the event, so it moves while the event
		// runs.
		npc.StartCoroutine(npc.GoToDestination(V(4, -4), true));
		StandIn.Frame(10);
		npc.newPathFlag = true;
		StandIn.Frame(200);
		// The guided walk still arrives with newPathFlag set. The unguided one below stops after
		// its current step, at (3, -4).
		Assert.Equal(V(4, -4), npc.transform.position);
		GameManager.instance.EVTCallerCodeList.Clear();
		npc.StartCoroutine(npc.GoToDestination(V(0, -4)));
		StandIn.Frame(10);
		npc.newPathFlag = true;
		StandIn.Frame(200);
		Assert.Equal(V(3, -4), npc.transform.position);
	}
}
