using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Xunit;
using static Fld;
using Object = UnityEngine.Object;

// Scenes for the field, NPC and mini-game tests: the title boots, then the scene "Fld" (a Grid, StartTR at the
// origin and what the test builds) is entered the game's way, the party standing from StartTR to the right.
// Event files are registered as EventData/Fld/<object> ("Name:{json}" with ' for ").
static class Fld
{
	/// <summary>
	/// A null party keeps the formATeam that booting set.
	/// </summary>
	public static PlayerCharacter Enter(Action build, params string[] events) { return Enter(null, build, events); }

	public static PlayerCharacter Enter(string[] party, Action build, params string[] events)
	{
		Host.Boot();
		foreach (string e in events)
		{
			// An entry splits at its first ':' into object name and JSON, so a name cannot contain
			// ':'. An entry without ':' makes IndexOf return -1, and Substring throws.
			string n = e.Substring(0, e.IndexOf(':'));
			StandIn.RegisterPrefab("EventData/Fld/" + n, new TextAsset(e.Substring(n.Length + 1).Replace('\'', '"')) { name = n });
		}
		// Each named member gets a prefab like a party member's: the PlayerBlock layer, an
		// Animator, a sprite, a Shadow child and a box. EggHead gets EggHeadCharacter, and every
		// other name gets BaraduCharacter.
		foreach (string n in party ?? new string[0])
		{
			var g = StandIn.NewPrefab(n);
			g.layer = LayerMask.NameToLayer("PlayerBlock");
			g.AddComponent<Animator>();
			g.AddComponent<SpriteRenderer>();
			var shadow = new GameObject("Shadow");
			shadow.transform.SetParent(g.transform);
			shadow.AddComponent<SpriteRenderer>();
			Host.Box(g);
			if (n == "EggHead") g.AddComponent<EggHeadCharacter>(); else g.AddComponent<BaraduCharacter>();
			// Registered in firendObjInfo so that the team can be formed from it.
			PlayControllManager.instance.firendObjInfo.Add(n, new FriendObjInfo { prefab = g, sprite = new Sprite() });
		}
		// formATeam is replaced only when a party is given.
		if (party != null) PlayControllManager.instance.formATeam = party;
		StandIn.RegisterScene("Fld", () =>
		{
			Host.Obj("Grid").AddComponent<Grid>();
			Host.Obj("StartTR");
			if (build != null) build();
		});
		GameManager.instance.EnterScene("Fld", false);
		// 30 frames let the entry settle, and only then is the current player read.
		StandIn.Frame(30);
		return PlayControllManager.instance.currentPlayer;
	}

	public static GameObject Put(string name, string layer, string tag, float x, float y, bool trigger = false, float z = 0)
	{
		var g = Host.Obj(name, null, layer);
		g.tag = tag;
		// z defaults to 0, and trigger makes a box that can be walked into.
		g.transform.position = new Vector3(x, y, z);
		Host.Box(g, trigger);
		return g;
	}

	public static T Tile<T>(float x, float y) where T : Component
	{
		// WaterTile goes on the Water layer, untagged. Every other T goes on the Ice layer with
		// the ICE tag.
		bool water = typeof(T) == typeof(WaterTile);
		return Put(typeof(T).Name, water ? "Water" : "Ice", water ? "Untagged" : "ICE", x, y, true).AddComponent<T>();
	}

	public static BoxObject Crate(float x, float y)
	{
		var b = Put("Crate", "Default", "FO", x, y);
		b.AddComponent<Animator>();
		b.AddComponent<SpriteRenderer>();
		var box = b.AddComponent<BoxObject>();
		// The crate's move layers; the stair test adds Stair to them.
		box.moveLm = LayerMask.GetMask("Default", "Block", "PlayerBlock");
		return box;
	}

	public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	public static void Hold(string axis, float v, int frames)
	{
		StandIn.SetAxis(axis, v);
		StandIn.Frame(frames);
		// After the release, two frames pass so that it is seen before the next input.
		StandIn.ReleaseAll();
		StandIn.Frame(2);
	}

	public static void Press(string button, int after = 60)
	{
		StandIn.SetButton(button, true);
		// Held for three frames, then after frames (60 by default) for whatever the press started.
		StandIn.Frame(3);
		StandIn.SetButton(button, false);
		StandIn.Frame(after);
	}

	// Plays a party member (ability icons as the frames hold them)
	public static T Member<T>(string name) where T : PlayerCharacter
	{
		var c = (T)GameManager.instance.CharacterCache[name];
		var info = PlayControllManager.instance.firendObjInfo[name];
		info.AbilityIcon1 = new GameObject("Icon1");
		info.AbilityIcon2 = new GameObject("Icon2");
		// as the number keys do: by the place in the groups
		var order = PlayControllManager.instance.groups.SelectMany(g => g).ToList();
		// Selection is one-based, so the first member of the first group is 1. A member in no
		// group gives IndexOf -1, so 0 is passed.
		PlayControllManager.instance.SelectPlayer(order.IndexOf(c) + 1);
		StandIn.Frame(5);
		return c;
	}
}

public class FieldTests
{
	static StairObject Stair(float x, float y, MoveDirect d, bool down = false)
	{
		var s = Put("Stair", "Stair", "STAIR", x, y).AddComponent<StairObject>();
		s.direct = d;
		s.isDown = down;
		s.moveLm = LayerMask.GetMask("Default", "Block", "PlayerBlock");
		return s;
	}

	static CCTVObject Cctv(float x, float y)
	{
		var c = Put("CCTV", "Default", "Untagged", x, y);
		c.AddComponent<Animator>();
		var cctv = c.AddComponent<CCTVObject>();
		cctv.spr = Host.Obj("Spr", c.transform).AddComponent<SpriteRenderer>();
		cctv.mayoSpr = Host.Obj("MayoSpr", c.transform).AddComponent<SpriteRenderer>();
		cctv.SightTR = Host.Obj("Sight", c.transform).transform;
		cctv.sightAnimator = cctv.SightTR.gameObject.AddComponent<Animator>();
		// ViewAngle 60 and ViewDistance 4, with PlayerBlock and Block as obstacles.
		cctv.ViewAngle = 60;
		cctv.ViewDistance = 4;
		cctv.ObstacleMask = LayerMask.GetMask("PlayerBlock", "Block");
		return cctv;
	}

	// J10: a step onto ice slides to the floor past it; a slide into water costs a heart
	[Fact]
	public void IceSlidesToTheFloorBeyondAndWaterSinksTheSlider()
	{
		var p = Enter(() =>
		{
			// Ice at x -1 to -3 and a wall at -6 leave -4 and -5 as floor, so a slide from -1 ends
			// at -4, the first floor tile.
			for (int x = -1; x >= -3; x--) Tile<IceTile>(x, 0);
			Put("Wall", "Block", "Untagged", -6, 0);
			// Ice at (-4,-1) carries a step down on into the water at (-4,-2).
			Tile<IceTile>(-4, -1);
			Tile<WaterTile>(-4, -2);
		});
		Hold("Horizontal", -1, 20);
		StandIn.Frame(120);
		Assert.Equal(new Vector3(-4, 0, 0), p.transform.position);
		Assert.False(p.isOnIce);

		int life = PlayControllManager.instance.GetLife();
		Hold("Vertical", -1, 20);
		StandIn.Frame(60);
		Assert.Equal(new Vector3(-4, -2, 0), p.transform.position);
		Assert.True(p.isIntoWater);
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
		// the restart returns the party to the scene's entry, free to walk
		StandIn.Frame(120);
		// The current player is read again after the restart.
		p = PlayControllManager.instance.currentPlayer;
		Assert.Equal(Vector3.zero, p.transform.position);
		// A step up from the entry shows that control is back.
		Hold("Vertical", 1, 20);
		StandIn.Frame(30);
		Assert.Equal(Vector3.up, p.transform.position);
	}

	// J8, J10: a box crossing cracked ice breaks it behind; a box pushed into water sinks and fills it
	[Fact]
	public void CrackedIceBreaksBehindABoxThatThenSinksInWater()
	{
		BoxObject box = null;
		Enter(() =>
		{
			box = Crate(-1, 0);
			// The crate stands on the cracked ice, with water one tile further left.
			Tile<CrackIceTile>(-1, 0);
			Tile<WaterTile>(-2, 0);
		});
		Hold("Horizontal", -1, 40);
		StandIn.Frame(60);
		Assert.Equal(new Vector3(-2, 0, 0), box.transform.position);
		var crack = Find<CrackIceTile>("CrackIceTile");
		// Once crossed, the cracked tile becomes water: it is on the Water layer and its WaterTile
		// is on.
		Assert.Equal(LayerMask.NameToLayer("Water"), crack.gameObject.layer);
		Assert.True(crack.GetComponent<WaterTile>().enabled);
		// The sunk crate is disabled and moved to Ignore Raycast.
		Assert.False(box.enabled);
		Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), box.gameObject.layer);
		// The filled water's collider is off.
		Assert.False(Find<Collider>("WaterTile").enabled);
	}

	// J8, J10: in the ice dungeon a slide knocks a box on the ice on to the end of the slide
	[Fact]
	public void ASlideChainPushesABoxOnTheIce()
	{
		BoxObject box = null;
		var p = Enter(() =>
		{
			// Floor under the crate at -1, ice from -2 to -5, and a wall at -7.
			for (int x = -2; x >= -5; x--) Tile<IceTile>(x, 0);
			Put("Wall", "Block", "Untagged", -7, 0);
			box = Crate(-1, 0);
		});
		// checkIceFlag is set as in the ice dungeon.
		p.checkIceFlag = true;
		Hold("Horizontal", -1, 40);
		StandIn.Frame(60);
		// The first push moves the crate onto the ice at -2, where it stays.
		Assert.Equal(new Vector3(-2, 0, 0), box.transform.position);
		Assert.True(box.isOnIce);
		Hold("Horizontal", -1, 60);
		StandIn.Frame(120);
		// The second push sends it sliding to -6, the last tile before the wall.
		Assert.Equal(new Vector3(-6, 0, 0), box.transform.position);
	}

	// J8: a box pushed onto a stair goes up it diagonally
	[Fact]
	public void ABoxPushedOntoAStairClimbsIt()
	{
		BoxObject box = null;
		var p = Enter(() =>
		{
			Stair(-2, 0, MoveDirect.right);
			box = Crate(-1, 0);
			box.moveLm |= LayerMask.GetMask("Stair");
		});
		Hold("Horizontal", -1, 40);
		StandIn.Frame(60);
		// The crate goes from (-2,0,0) one tile up onto z -1, ending at (-2,1,-1). The player
		// takes the crate's old tile.
		Assert.Equal(new Vector3(-2, 1, -1), box.transform.position);
		Assert.Equal(new Vector3(-1, 0, 0), p.transform.position);
	}

	// J9: StairInfo maps the walking distance from each stair's exit, around walls
	[Fact]
	public void StairInfoMapsDistancesFromTheStairExit()
	{
		StairObject stair = null;
		Enter(() =>
		{
			// A stair going up at (10,10); its exit is (10,11) at z -1.
			stair = Stair(10, 10, MoveDirect.up);
			// The wall shares the exit's z and stands straight above it.
			Put("Wall", "Block", "Untagged", 10, 12, false, -1);
			Host.Obj("StairInfo").AddComponent<StairInfo>();
		});
		Vector3 exit = new Vector3(10, 11, -1);
		Assert.Equal(0, stair.info[exit]);
		Assert.Equal(1, stair.info[exit + Vector3.left]);
		// Two up takes 4 steps around the wall: (10,11), (9,11), (9,12), (9,13), (10,13).
		Assert.Equal(4, stair.info[exit + Vector3.up * 2]);
	}

	// J8: a broken box comes back to its start after 2 s and moves the player standing there aside
	[Fact]
	public void ABrokenBoxRespawnsAndMovesThePlayerAside()
	{
		BoxObject box = null;
		var p = Enter(() => box = Crate(-1, 0));
		// The push leaves the crate at -2 and the player on its start tile at -1.
		Hold("Horizontal", -1, 40);
		StandIn.Frame(30);
		Assert.Equal(new Vector3(-1, 0, 0), p.transform.position);
		// Called as the animation event would be; the collider goes off at once.
		box.WhenBreakByAniEvent();
		Assert.False(box.baseCollider.enabled);
		StandIn.Frame(200);
		Assert.Equal(new Vector3(-1, 0, 0), box.transform.position);
		// After 200 frames the crate is back at -1, and the player who stood there is moved up one
		// tile.
		Assert.Equal(new Vector3(-1, 1, 0), p.transform.position);
		Assert.True(box.baseCollider.enabled && box.MoveCapability);
		Assert.False(GameManager.instance.GetCRTLBlockFlag());
	}

	// J12: Barabin digs up a hidden item, then digs through a tunnel to its linked end
	[Fact]
	public void BarabinDigsAnItemAndATunnel()
	{
		Enter(() =>
		{
			// The spot is at (1,0), Barabin's tile.
			Put("Spot", "DigableTile", "Untagged", 1, 0, true).AddComponent<HidenItemTile>()._item = "Gem";
			Put("Exit", "DigableTile", "Untagged", 8, -4, true).AddComponent<BarabinTunnel>();
		});
		InventoryManager.instance.itemInfos.Add("Gem", new ItemInfo { id = "Gem", name = "Gem", isConsumable = true });
		var b = Member<BarabinCharacter>("Barabin");
		Press("X Button", 120);
		Assert.Equal("Gem", InventoryManager.instance.itemSaveDatas.Single().name);

		// Destroy would wait until the end of the frame, leaving the spot on the tile where the
		// tunnel is put; DestroyImmediate removes it at once.
		Object.DestroyImmediate(GameObject.Find("Spot"));
		Put("Tunnel", "DigableTile", "Untagged", 1, 0, true).AddComponent<BarabinTunnel>().linkedTunnel = Find<BarabinTunnel>("Exit");
		Press("X Button", 120);
		Assert.Equal(new Vector3(8, -4, 0), b.transform.position);
		// Barabin leaves his group through the tunnel.
		Assert.Single(PlayControllManager.instance.GetMyGroup(b));
	}

	// J12: Baramil takes off, flies over a box and lands
	[Fact]
	public void BaramilFliesOverABoxAndLands()
	{
		BoxObject box = null;
		Enter(() => box = Crate(2, -1));
		var b = Member<BaramilCharacter>("Baramil");
		Press("X Button");
		Assert.True(b.myAnimator.GetBool("Fly"));
		b.ChangeFlightLayer(); // animation event
		Hold("Vertical", -1, 10);
		Hold("Vertical", -1, 40);
		StandIn.Frame(30);
		// From (2,0) he flies over the crate at (2,-1) to (2,-2), and the crate stays put.
		Assert.Equal(new Vector3(2, -2, 0), b.transform.position);
		Assert.Equal(new Vector3(2, -1, 0), box.transform.position);
		Press("X Button");
		b.ChangeGroundLayer(); // animation event
		Assert.False(b.isFlight || b.myAnimator.GetBool("Fly"));
	}

	// J12: Mayo aims at a CCTV in front and throws: the CCTV is blinded
	[Fact]
	public void MayoAimsAndThrowsAtACctv()
	{
		CCTVObject cctv = null;
		Enter(() => cctv = Cctv(3, -1));
		var m = Member<MayoCharacter>("Mayo");
		m.TurnToDirection(Vector3.down);
		(m.Aim = new GameObject("Aim")).SetActive(false);
		m.AimSilhouette = new GameObject("AimSilhouette");
		m.aimGrid = new[] { Host.Obj("Cell", Host.Obj("Grid", m.transform).transform).AddComponent<SpriteRenderer>() };
		m.colors = new[] { Color.red, Color.white };
		m.MayoBullet = StandIn.NewPrefab("Bullet");
		m.MayoBullet.AddComponent<Animator>();
		m.MayoBullet.AddComponent<SpriteRenderer>();
		// The throw's target layer is Default, the CCTV's layer.
		m.mayoTargetLayerMask = LayerMask.GetMask("Default");
		Press("X Button");
		// Mayo at (3,0) faces down, so the aim lands on the CCTV at (3,-1).
		Assert.Equal(new Vector3(3, -1, 0), m.Aim.transform.position);
		Press("A Button");
		Assert.True(cctv.isHit && cctv.sightAnimator.GetBool("Hit"));
	}

	// J12: EggHead breaks the breakable wall in front
	[Fact]
	public void EggHeadBreaksABreakableWall()
	{
		// EggHead alone makes up the party, at the origin, with the wall at (-1,0).
		var e = Enter(new[] { "EggHead" }, () =>
		{
			var wall = Put("Cracked wall", "Default", "BREAKABLE", -1, 0);
			Host.Obj("Crumble", wall.transform).AddComponent<Animator>();
		});
		e.TurnToDirection(Vector3.left);
		Press("X Button");
		Assert.False(Find<Collider>("Cracked wall").enabled);
		Assert.True(Find<Animator>("Crumble").GetBool("Break"));
	}

	static T Fo<T>(string name, float x, float y) where T : FieldObject
	{
		// A field object carries the FO tag, an Animator and an InteractionObject for its event
		// file.
		var g = Put(name, "Default", "FO", x, y);
		g.AddComponent<Animator>();
		g.AddComponent<InteractionObject>();
		return g.AddComponent<T>();
	}

	static bool Done(string condition) { return GameManager.instance.completedEvnets.ContainsKey(condition); }

	static PlayerCharacter Talk(string member, Vector3 facing)
	{
		var p = Member<PlayerCharacter>(member);
		p.TurnToDirection(facing);
		Press("A Button");
		return p;
	}

	// J29: keys open the co-op key box's locks, the box gives the boss key, the factory door wants all together
	[Fact]
	public void KeysOpenTheKeyBoxWhoseBossKeyOpensTheDoorWhenAllAreTogether()
	{
		Enter(() =>
		{
			// Key1 is set to be removed when it is taken.
			Fo<KeyObject>("Key1", 0, -1).isDestory = true;
			Fo<KeyObject>("Key2", 1, -1);
			var box = Fo<KeyBoxObject>("KeyBox", 2, 1);
			box.locks = new[] { Fo<KeyBoxLockObject>("Lock1", 0, 1), Fo<KeyBoxLockObject>("Lock2", 1, 1) };
			foreach (var l in box.locks) { l.keyBox = box; l.limitTime = 30; }
			Fo<DemoFactory_DoorObject>("Door", 2, -1);
		},
		"Key1:{'list':{'획득':{}}}", "Key2:{'list':{'획득':{}}}", "Lock1:{'list':{'사용':{}}}", "Lock2:{'list':{'사용':{}}}",
		"KeyBox:{'list':{'획득':{}}}",
		"Door:{'list':{'문열림':{'interactionData':['RESULT_o']},'잠긴문':{'interactionData':['RESULT_l']},'친구챙겨':{'interactionData':['RESULT_f']}}," +
		"'eventResult':{'o':{'ResultCompleteEvent':['opened']},'l':{'ResultCompleteEvent':['locked']},'f':{'ResultCompleteEvent':['friends']}}}");
		var door = Find<DemoFactory_DoorObject>("Door");
		// The party stands at x 0 to 3: Main cha!, Barabin, Baramil, Mayo. Baramil faces the door
		// at (2,-1) without a boss key, so 'locked' runs.
		var baramil = Talk("Baramil", Vector3.down);
		Assert.True(Done("locked"));

		// Main cha! and Barabin each take the key below them.
		Assert.True(Talk("Main cha!", Vector3.down).GetKey());
		Assert.Null(GameObject.Find("Key1"));
		Assert.True(Talk("Barabin", Vector3.down).GetKey());
		// Each opens the lock above him.
		Talk("Main cha!", Vector3.up);
		Talk("Barabin", Vector3.up);
		Assert.True(Find<KeyBoxLockObject>("Lock2").isOpenLock);
		// Baramil takes the boss key from the box above him. The keys are used up, and Lock1 is
		// shut again.
		Talk("Baramil", Vector3.up);
		Assert.True(baramil.GetBossKey());
		Assert.False(Find<KeyBoxLockObject>("Lock1").isOpenLock);
		Assert.DoesNotContain(Object.FindObjectsOfType<PlayerCharacter>(), c => c.GetKey());

		var mayo = (PlayerCharacter)GameManager.instance.CharacterCache["Mayo"];
		// With Mayo out of the group, the door asks for friends and stays shut.
		PlayControllManager.instance.GetOutOfGroup(mayo);
		Talk("Baramil", Vector3.down);
		Assert.True(Done("friends") && !door.isOpen);
		PlayControllManager.instance.CombineTeam(baramil, mayo);
		// With the group together again, the boss key opens the door and is used up.
		Talk("Baramil", Vector3.down);
		Assert.True(Done("opened") && door.isOpen && !door.baseCollider.enabled);
		Assert.False(baramil.GetBossKey());
	}

	static DarimoonSirenEvent Siren() { return Host.Obj("Siren").AddComponent<DarimoonSirenEvent>(); }

	// J30: talking to the hydrant after the heist sounds the siren: the talker tumbles and a heart is lost
	[Fact]
	public void TheHydrantSoundsTheSirenAfterTheHeist()
	{
		Enter(() => { Siren(); Fo<DarimoonFireHydrantObject>("Hydrant", 0, -1); }, "Hydrant:{'list':{'look':{}}}");
		int life = PlayControllManager.instance.GetLife();
		var main = Talk("Main cha!", Vector3.down);
		// Before the condition, the hydrant costs nothing.
		Assert.Equal(life, PlayControllManager.instance.GetLife());
		GameManager.instance.AddCondition("@대도방숙이");
		Press("A Button");
		// The talker stops and sits down, and a heart is lost.
		Assert.True(main.stopFlag && main.myAnimator.GetBool("Sit Down"));
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
	}

	// J30: a CCTV sees a player in its cone with nothing between: control stops and the siren sounds
	[Fact]
	public void ACctvSeesAPlayerInItsCone()
	{
		CCTVObject cctv = null;
		var main = Enter(() =>
		{
			Siren();
			cctv = Cctv(0, 3);
			// The sight is turned 180 degrees about z, towards the party below it.
			cctv.SightTR.eulerAngles = new Vector3(0, 0, 180);
		});
		// TargetMask is set only after entering, so detection starts now, and 5 frames are enough.
		cctv.TargetMask = LayerMask.GetMask("PlayerBlock");
		StandIn.Frame(5);
		Assert.True(main.stopFlag && GameManager.instance.GetCRTLBlockFlag());
		// The CCTV's own Animator stops.
		Assert.False(cctv.GetComponent<Animator>().enabled);
		Assert.True(GameManager.instance.CharacterCache["Barabin"].myAnimator.GetBool("Surprise"));
	}

	// J30: the museum window lets three members out one by one, then the next scene starts with them in order
	[Fact]
	public void ThreeMembersLeaveByTheWindowIntoTheNextScene()
	{
		Enter(() => Fo<DarimoonWindowObject>("Window", 0, -1).nextSceneName = "Outside",
			"Window:{'list':{'다리문 박물관 창문 이벤트':{},'다리문 박물관 창문 이벤트 비행중':{}}}");
		StandIn.RegisterScene("Outside", () => { Host.Obj("Grid").AddComponent<Grid>(); Host.Obj("StartTR"); });
		foreach (string n in new[] { "Barabin", "Mayo", "Main cha!" })
		{
			// Each member is put at the origin, above the window, and talks down to it.
			GameManager.instance.CharacterCache[n].transform.position = Vector3.zero;
			Talk(n, Vector3.down);
		}
		StandIn.Frame(120);
		Assert.Equal("Outside", UnityEngine.SceneManagement.SceneManager.GetAllScenes().Single().name);
		// formATeam lists the members in the order they left.
		Assert.Equal(new[] { "Barabin", "Mayo", "Main cha!" }, PlayControllManager.instance.formATeam);
	}

	// J30: the emergency stair takes each member who walks onto it; at the third the next scene starts
	[Fact]
	public void TheEmergencyStairTakesThreeMembersToTheNextScene()
	{
		Enter(() =>
		{
			var exit = Put("Emergency stair", "Ignore Raycast", "Untagged", -1, 0, true).AddComponent<DarimoonEmergencyStair>();
			exit.nextSceneName = "Outside";
		});
		StandIn.RegisterScene("Outside", () => { Host.Obj("Grid").AddComponent<Grid>(); Host.Obj("StartTR"); });
		Hold("Horizontal", -1, 40);
		StandIn.Frame(30);
		// Once taken, Main cha! is gone from CharacterCache.
		Assert.False(GameManager.instance.CharacterCache.ContainsKey("Main cha!"));
		for (int i = 0; i < 2; i++)
		{
			var p = PlayControllManager.instance.currentPlayer;
			// The next member is put at the origin and walks left onto the stair.
			p.transform.position = Vector3.zero;
			Hold("Horizontal", -1, 10);
			Hold("Horizontal", -1, 40);
			StandIn.Frame(30);
		}
		StandIn.Frame(60);
		Assert.Equal("Outside", UnityEngine.SceneManagement.SceneManager.GetAllScenes().Single().name);
		Assert.Equal(3, PlayControllManager.instance.formATeam.Length);
	}

	// J30: a box on the button turns the laser rhythmic; a player crossing it then loses a heart and respawns
	[Fact]
	public void ALaserButtonMakesTheBeamCostAHeartAndARespawn()
	{
		LaserObject laser = null;
		var main = Enter(() =>
		{
			// The crate is above the button, so pushing it down puts it on the button.
			Crate(0, -1);
			var button = Host.Obj("Button");
			button.transform.position = new Vector3(0, -2, 0);
			button.AddComponent<SpriteRenderer>();
			laser = Host.Obj("Laser").AddComponent<LaserObject>();
			laser.gameObject.AddComponent<Animator>();
			laser.layerMask = LayerMask.GetMask("PlayerBlock");
			laser.originalLight = Host.Obj("Light", laser.transform);
			laser.findingLight = Host.Obj("Finding", laser.transform);
			// One beam from (-1,2) to (-1,-3), along column x -1.
			laser.laserSet = new[] { new LaserObject.LaserSet { startTR = Host.Obj("From").transform, endTR = Host.Obj("To").transform, lazerLine = Host.Obj("Line") } };
			laser.laserSet[0].startTR.position = new Vector3(-1, 2, 0);
			laser.laserSet[0].endTR.position = new Vector3(-1, -3, 0);
			button.AddComponent<LaserButtonObject>().Lasers = new[] { laser };
		});
		Hold("Vertical", -1, 10);
		Hold("Vertical", -1, 40);
		StandIn.Frame(30);
		Assert.True(laser.isRhytme && laser.animator.GetBool("Rhytme"));
		int life = PlayControllManager.instance.GetLife();
		// From (0,-1), the player steps left into the beam.
		Hold("Horizontal", -1, 10);
		Hold("Horizontal", -1, 40);
		StandIn.Frame(60);
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
		// Respawned at the origin with control back, and the laser still on.
		Assert.Equal(Vector3.zero, main.transform.position);
		Assert.True(laser.enabled && !main.stopFlag);
	}

	static AdanDungeonTile Plate(float x, float y)
	{
		var g = Host.Obj("Plate");
		g.transform.position = new Vector3(x, y, 0);
		g.AddComponent<SpriteRenderer>();
		var t = g.AddComponent<AdanDungeonTile>();
		t.sprite1 = new Sprite();
		t.sprite2 = new Sprite();
		return t;
	}

	// J31: the dungeon door opens once a player and a box stand on its two plates, and the plates stay down
	[Fact]
	public void PlatesUnderAPlayerAndABoxOpenTheDungeonDoor()
	{
		AdanDungeonDoor door = null;
		Enter(() =>
		{
			Crate(-1, 0);
			door = Fo<AdanDungeonDoor>("Door", 5, 5);
			// One plate is under the player at the origin. The other is at -2, for the crate at -1
			// to be pushed onto.
			door.tiles = new[] { Plate(0, 0), Plate(-2, 0) };
		});
		// The player already presses the first plate.
		Assert.True(door.tiles[0].isPress);
		Assert.False(door.isOpen);
		Hold("Horizontal", -1, 40);
		StandIn.Frame(90);
		Assert.True(door.isOpen && door.ani.GetBool("Open"));
		Hold("Horizontal", 1, 40);
		StandIn.Frame(30);
		// Both plates stay pressed after the player walks off.
		Assert.True(door.tiles.All(t => t.isPress && t.spriteRenderer.sprite == t.sprite2));
	}

	// J31: a floor collapses under a player after its time; the hole beneath costs a heart
	[Fact]
	public void AFallingFloorOpensAndItsHoleCostsAHeart()
	{
		Enter(() =>
		{
			var ground = Host.Obj("Ground");
			ground.transform.position = new Vector3(-1, 0, 0);
			ground.AddComponent<Animator>();
			ground.AddComponent<FallingGround>();
			var hole = Put("Hole", "Ignore Raycast", "Untagged", -1, 0, true);
			hole.transform.SetParent(ground.transform);
			hole.AddComponent<FallingHole>();
			hole.GetComponent<Collider>().enabled = false;
		});
		int life = PlayControllManager.instance.GetLife();
		Hold("Horizontal", -1, 40);
		StandIn.Frame(40);
		Assert.True(Find<Animator>("Ground").GetBool("Open"));
		Find<Collider>("Hole").enabled = true; // the open animation's part
		StandIn.Frame(5);
		var main = PlayControllManager.instance.currentPlayer;
		// The player stops, falls and loses a heart.
		Assert.True(main.stopFlag && main.myAnimator.GetBool("Fall"));
		Assert.Equal(life - 1, PlayControllManager.instance.GetLife());
	}

	static void Set(object o, string field, object value)
	{
		// Reaches non-public instance fields too. A wrong name makes GetField return null, and
		// SetValue then throws.
		o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(o, value);
	}

	// J31: the stone gate holds the elevator until broken; empty it rises, loaded it sinks, the counterweight opposite;
	// the floor block on its upper stop (behind that floor's sound tile) gives way while it is up
	[Fact]
	public void TheWeightElevatorWaitsForTheStoneThenRisesEmptyAndSinksLoaded()
	{
		AdanElevatorObject elevator = null;
		AdanElevatorWeight weight = null;
		Collider block = null;
		var egg = Enter(new[] { "EggHead" }, () =>
		{
			// The sound tile and the floor block share (-2,0,-1), the elevator's upper stop.
			Put("Sound", "SoundTile", "Untagged", -2, 0, true, -1);
			block = Put("Floor block", "Block", "Untagged", -2, 0, false, -1).GetComponent<Collider>();
			var stone = Put("Stone", "Default", "BREAKABLE", 1, 0);
			elevator = Host.Obj("Elevator").AddComponent<AdanElevatorObject>();
			elevator.transform.position = new Vector3(-2, -1, 0);
			elevator.center = Vector3.zero;
			weight = Host.Obj("Weight").AddComponent<AdanElevatorWeight>();
			weight.gameObject.AddComponent<SpriteRenderer>();
			weight.transform.position = new Vector3(-5, 0, -1);
			elevator.ElevatorWeight = weight;
			var gate = Host.Obj("Gate").AddComponent<BreakingStoneBlockWeight>();
			gate.elevatorObject = elevator;
			gate.stoneCollider = stone.GetComponent<Collider>();
		});
		StandIn.Frame(30);
		// Held below while the stone stands.
		Assert.Equal(new Vector3(-2, -1, 0), elevator.transform.position);
		egg.TurnToDirection(Vector3.right);
		Press("X Button");
		StandIn.Frame(30);
		// Empty, it rises from (-2,-1,0) to (-2,0,-1), the weight sinks from (-5,0,-1) to
		// (-5,-1,0), and the floor block gives way.
		Assert.Equal(new Vector3(-2, 0, -1), elevator.transform.position);
		Assert.Equal(new Vector3(-5, -1, 0), weight.transform.position);
		Assert.False(block.enabled);

		// EggHead is put beside the raised elevator on its level and walks onto it.
		egg.transform.position = new Vector3(-1, 0, -1);
		Hold("Horizontal", -1, 10);
		Hold("Horizontal", -1, 40);
		StandIn.Frame(60);
		// Loaded, it sinks with him to (-2,-1,0), the weight goes back up, and the block returns.
		Assert.Equal(new Vector3(-2, -1, 0), elevator.transform.position);
		Assert.Equal(new Vector3(-2, -1, 0), egg.transform.position);
		Assert.Equal(new Vector3(-5, 0, -1), weight.transform.position);
		Assert.False(egg.stopFlag || GameManager.instance.GetCRTLBlockFlag());
		Assert.True(block.enabled);
	}

	// J31: a mine-rail tower is pushed along its rail carrying the box on top; a rail exception opens a side
	[Fact]
	public void AMineRailTowerRollsAlongItsRailCarryingItsLoad()
	{
		AdanMineRailTower tower = null;
		BoxObject load = null;
		Enter(() =>
		{
			var rail = Put("Rail", "Ignore Raycast", "Untagged", -2, 0, true);
			// The rail tile at (-2,0) has its left side open.
			rail.AddComponent<AdanMineRailForTower>().isOutLeft = true;
			AdanMineRailTower Tower(string n, float x)
			{
				var t = Fo<AdanMineRailTower>(n, x, 0);
				// type is set through Set, which also reaches non-public fields.
				Set(t, "type", ItemType.MainRailTower);
				t.childTR = Host.Obj("Blocks", t.transform).transform;
				t.moveLm = LayerMask.GetMask("Default", "Block", "PlayerBlock");
				return t;
			}
			tower = Tower("Tower", -1);
			var other = Tower("Other", 6);
			load = Crate(-1, 1);
			// The load sits on top of the tower, at z -1.
			load.transform.position = new Vector3(-1, 1, -1);
			var ex = Host.Obj("Exception").AddComponent<AdanRailExecption>();
			Set(ex, "tower1", tower);
			Set(ex, "tower2", other);
			// The exception ties the rail tile to the other tower, and tower1Box up opens the
			// tower's up side there.
			Set(ex, "mineRailExecptions", new System.Collections.Generic.List<AdanRailExecption.mineRailExecption> {
				new AdanRailExecption.mineRailExecption { tr1 = rail.transform, tr2 = other.transform, tower1Box = Direction.up } });
		});
		Hold("Horizontal", -1, 40);
		StandIn.Frame(60);
		// Pushed one tile left, the tower carries its load from (-1,1,-1) to (-2,1,-1).
		Assert.Equal(new Vector3(-2, 0, 0), tower.transform.position);
		Assert.Equal(new Vector3(-2, 1, -1), load.transform.position);
		// On the rail the left and up sides are open, and right and down stay closed.
		Assert.False(tower.leftBlock.enabled || tower.upBlock.enabled);
		Assert.True(tower.rightBlock.enabled && tower.downBlock.enabled);
	}

	// J32: the lever runs its machines (moving a player out of the way), the button lifts the bridge with its rider,
	// the machine room darkens around Barabin until the door opens, and leaving the factory lift makes a dungeon
	[Fact]
	public void TheFactoryLeverBridgeMachineRoomAndLiftWork()
	{
		FactoryMachine machine = null;
		DemoBridge bridge = null;
		MachineRoom room = null;
		Enter(() =>
		{
			machine = Fo<FactoryMachine>("Machine", 6, 6);
			machine.myAni = machine.GetComponent<Animator>();
			// The machine's gate blocks (1,3), and the check line runs down column x 1 from (1,2)
			// to (1,-2).
			machine.myCollider = Put("Gate", "Block", "Untagged", 1, 3).GetComponent<Collider>();
			(machine.checlkTR1 = Host.Obj("From").transform).position = new Vector3(1, 2, 0);
			(machine.checkTR2 = Host.Obj("To").transform).position = new Vector3(1, -2, 0);
			machine.checkLM = LayerMask.GetMask("PlayerBlock");
			// Players found on the check line are moved down.
			machine.avoidDirection = Vector3.down;
			Fo<FactoryMachineLever>("Lever", 0, -1).machines = new[] { machine };
			bridge = Host.Obj("Bridge").AddComponent<DemoBridge>();
			bridge.transform.position = new Vector3(3, 0, 0);
			bridge.center = Vector3.zero;
			Host.Obj("Spr", bridge.transform).AddComponent<SpriteRenderer>();
			Fo<DemoBridgeButton>("Button", 0, 1).bridge = bridge;
			Find<DemoBridgeButton>("Button").isUp = true;
			room = Put("Room", "Ignore Raycast", "Untagged", 2, 0, true).AddComponent<MachineRoom>();
			room.myCollider = room.GetComponent<Collider>();
			room.black = Host.Obj("Black");
			room.door = Fo<DarimoonEmergencyStairDoor>("Room door", 8, 8);
			Host.Obj("Lift").AddComponent<DemoFactory_DontGetOutOfParty>();
		});
		Talk("Main cha!", Vector3.down);
		// Barabin stood on the line at (1,0) and is moved to (1,-1).
		Assert.Equal(new Vector3(1, -1, 0), GameManager.instance.CharacterCache["Barabin"].transform.position);
		Assert.False(machine.myCollider.enabled);
		Assert.True(machine.myAni.GetBool("Operate"));

		Talk("Main cha!", Vector3.up);
		// The button at (0,1) lifts the bridge from (3,0,0) to (3,1,-1), along with Mayo standing
		// on it.
		Assert.Equal(new Vector3(3, 1, -1), bridge.transform.position);
		Assert.Equal(new Vector3(3, 1, -1), GameManager.instance.CharacterCache["Mayo"].transform.position);

		var baramil = GameManager.instance.CharacterCache["Baramil"];
		// Baramil is put in the room first; then Barabin is played and put there too.
		baramil.transform.position = new Vector3(2, 0, 0);
		Member<BarabinCharacter>("Barabin").transform.position = new Vector3(2, 0, 0);
		StandIn.Frame(5);
		Assert.True(room.black.activeSelf);
		room.door.isOpen = true;
		StandIn.Frame(2);
		// Once the door is open, the room is lit and the component is switched off.
		Assert.False(room.black.activeSelf || room.enabled);

		Assert.False(GameManager.instance.isDungeon);
		// Completing this condition makes the scene a dungeon.
		GameManager.instance.AddCondition("@데모 엘베아웃끝");
		Assert.True(GameManager.instance.isDungeon);
	}

	// J33: flying Baramil enters an outside vent and comes out in the shaft (dark, light dimmed, own mixer);
	// walking back to the inside vent takes him out flying again and the shaft is put away, also while another
	// member stays in the shaft
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BaramilGoesThroughTheVentsAndTheShaft(bool anotherStays)
	{
		VentilationShaft shaft = null;
		Light2D light = null;
		Enter(() =>
		{
			light = Host.Obj("Global Light 2D").AddComponent<Light2D>();
			shaft = Host.Obj("Shaft").AddComponent<VentilationShaft>();
			shaft.VentilationShaftTileMapObj = Host.Obj("Tiles");
			shaft.VisualBlockage = Host.Obj("Blockage");
			shaft.BlackTilemap = Host.Obj("Black");
			shaft.mixerGroup = new UnityEngine.Audio.AudioMixerGroup();
			// Outside vent at (2,-2) and inside vent at (10,10); each vent's start points at the
			// other.
			var outside = Fo<VentObject>("Vent", 2, -2);
			var inside = Fo<VentObject>("Inner vent", 10, 10);
			inside.isInsider = true;
			outside.ventStartTR = inside.transform;
			inside.ventStartTR = outside.transform;
			outside.myVS = inside.myVS = shaft;
		});
		var b = Member<BaramilCharacter>("Baramil");
		Press("X Button");
		b.ChangeFlightLayer(); // animation event
		Hold("Vertical", -1, 10);
		Hold("Vertical", -1, 40);
		// Baramil flies down to (2,-1), faces the vent and enters. He comes out walking, one tile
		// below the inside vent.
		Press("A Button", 200);
		Assert.Equal(new Vector3(10, 9, 0), b.transform.position);
		Assert.False(b.isFlight);
		Assert.Equal("Ceiling", b.mySpriteRenderer.sortingLayerName);
		Assert.True(shaft.BlackTilemap.activeSelf);
		// In the shaft the dark tilemap is on and the light is dimmed to 0.5.
		Assert.Equal(0.5f, light.intensity);

		// With anotherStays, Barabin is in the shaft as well, and the shaft must still be put away
		// below.
		if (anotherStays) shaft.AddPlayer((PlayerCharacter)GameManager.instance.CharacterCache["Barabin"]);
		b.TurnToDirection(Vector3.up);
		Press("A Button", 120);
		// He comes out one tile below the outside vent, flying again, with the light back at 1.2.
		Assert.Equal(new Vector3(2, -3, 0), b.transform.position);
		Assert.True(b.isFlight && b.mySpriteRenderer.enabled);
		Assert.False(shaft.BlackTilemap.activeSelf);
		Assert.Equal(1.2f, light.intensity);
	}

	// J34: a grass tile hides a character walking into it and shows it again when it walks out
	// (GrassTile.Hide has no caller in the game: the test makes the call each frame where the step would)
	[Fact]
	public void GrassHidesACharacterWhileItIsIn()
	{
		GrassTile grass = null;
		var main = Enter(() => Host.Box((grass = Host.Obj("Grass", null, "HideTile").AddComponent<GrassTile>()).gameObject, true).transform.position = new Vector3(-1, 0, 0));
		// The ray collider's layer shows whether the player is hidden.
		var ray = main.rayHitCollider.gameObject;
		void Walk()
		{
			StandIn.SetAxis("Horizontal", -1);
			StandIn.Frame(40);
			StandIn.ReleaseAll();
			StandIn.Frame(20);
		}
		Walk();
		Assert.Equal(new Vector3(-1, 0, 0), main.transform.position);
		Assert.True(main.isInGrass);
		// HiddenPlayerBlock while in the grass, and PlayerBlock again after leaving it.
		Assert.Equal(LayerMask.NameToLayer("HiddenPlayerBlock"), ray.layer);
		Walk();
		Assert.False(main.isInGrass);
		Assert.Equal(LayerMask.NameToLayer("PlayerBlock"), ray.layer);
	}

	// J34: walking into a damage object bounces the walker back to its tile, costs a heart (invincible after, as
	// for the other hits), and the object's event runs
	[Fact]
	public void ADamageObjectBouncesTheWalkerBackCostsAHeartAndRunsItsEvent()
	{
		var main = Enter(() => Put("Spikes", "Default", "FO", 0, -1).AddComponent<DamageObject>(),
			"Spikes:{'list':{'ouch':{'interactionData':['RESULT_hit']}},'eventResult':{'hit':{'ResultCompleteEvent':['hit']}}}");
		// Two downward holds walk into the spikes at (0,-1).
		Hold("Vertical", -1, 14);
		Hold("Vertical", -1, 10);
		StandIn.Frame(60);
		Assert.Equal(Vector3.zero, main.transform.position);
		Assert.Equal(2, PlayControllManager.instance.GetLife());
		// Two hearts are left, so the third heart's animator is off.
		Assert.False(PlayControllManager.instance.HeartAni[2].GetBool("On"));
		Assert.True(PlayControllManager.instance.GetInvincibility());
		Assert.True(GameManager.instance.completedEvnets.ContainsKey("hit"));
	}

	// J29: the ball key's cut scene: Barabin steps beside Main, turns into the ball Main carries, and Main
	// walks around the key before its event
	[Fact]
	public void TheBallKeyCutScene()
	{
		Enter(() =>
		{
			Fo<BallKeyObject>("Ball key", 0, -1);
			// Markers on both sides of the key at (0,-1), for the walk around it.
			Host.Obj("Main cha Right").transform.position = new Vector3(1, -1, 0);
			Host.Obj("Main cha Left").transform.position = new Vector3(-1, -1, 0);
		}, "Ball key:{'list':{'획득':{'interactionData':['RESULT_b']}},'eventResult':{'b':{'ResultCompleteEvent':['ball']}}}");
		var main = Talk("Main cha!", Vector3.down);
		StandIn.Frame(400);
		var barabin = GameManager.instance.CharacterCache["Barabin"];
		// Main cha! ends at (0,-3), below the key.
		Assert.Equal(new Vector3(0, -3, 0), main.transform.position);
		Assert.False(barabin.mySpriteRenderer.enabled);
		// Barabin is hidden and carried 10 units along z from Main cha!.
		Assert.Equal(main.transform.position + Vector3.forward * 10, barabin.transform.position);
		Assert.True(Done("ball"));
		Assert.False(GameManager.instance.GetCRTLBlockFlag());
	}

	// J10: a box that filled the water is walked over; a slide stops before a wall, and on ice facing the wall
	// the player tumbles in place
	[Fact]
	public void FilledWaterIsFloorAndIceFacingAWallTumbles()
	{
		var p = Enter(() =>
		{
			Crate(0, -1);
			Tile<WaterTile>(0, -2);
			Tile<IceTile>(-1, -3);
			Tile<IceTile>(-2, -3);
			Put("Wall", "Block", "Untagged", -3, -3);
		});
		// The first hold pushes the crate into the water at (0,-2), and the second walks over it
		// to (0,-3).
		Hold("Vertical", -1, 30);
		StandIn.Frame(30);
		Hold("Vertical", -1, 50);
		StandIn.Frame(30);
		Assert.Equal(new Vector3(0, -3, 0), p.transform.position);
		Assert.False(p.isIntoWater);
		Hold("Horizontal", -1, 30);
		StandIn.Frame(60);
		// The slide left stops at -2, before the wall at -3.
		Assert.Equal(new Vector3(-2, -3, 0), p.transform.position);
		Hold("Horizontal", -1, 30);
		// Facing the wall on ice, a step does not move him; he tumbles instead.
		Assert.Equal(new Vector3(-2, -3, 0), p.transform.position);
		Assert.True(p.isOnIce && p.myAnimator.GetBool("Tumble"));
	}

	// J29: refusals: a second key, a lock without a key, the box while a lock is shut or for a key holder
	[Fact]
	public void KeysLocksAndTheKeyBoxRefuseWithTheirOwnEvents()
	{
		Enter(() =>
		{
			Fo<KeyObject>("Key1", 0, -1);
			Fo<KeyObject>("Key2", 0, 1);
			var box = Fo<KeyBoxObject>("KeyBox", 1, -1);
			box.locks = new[] { Fo<KeyBoxLockObject>("Lock1", 2, -1) };
			box.locks[0].keyBox = box;
			box.locks[0].limitTime = 30;
		},
		"Key1:{'list':{'획득':{}}}", "Key2:{'list':{'획득':{'interactionData':['RESULT_k']}},'eventResult':{'k':{'ResultCompleteEvent':['second']}}}",
		"Lock1:{'list':{'사용':{},'사용불가':{'interactionData':['RESULT_u']}},'eventResult':{'u':{'ResultCompleteEvent':['nokey']}}}",
		"KeyBox:{'list':{'닫힘':{'interactionData':['RESULT_c']},'획득불가':{'interactionData':['RESULT_h']},'획득':{}},'eventResult':{'c':{'ResultCompleteEvent':['shut']},'h':{'ResultCompleteEvent':['holder']}}}");
		// Barabin at (1,0) faces the box while its lock is shut, so 'shut' runs.
		Talk("Barabin", Vector3.down);
		// Baramil at (2,0) faces the lock without a key, so 'nokey' runs.
		Talk("Baramil", Vector3.down);
		Assert.True(Done("shut") && Done("nokey"));
		var main = Talk("Main cha!", Vector3.down);
		// Holding Key1, Main cha! faces Key2 above him and is refused: Key2 stays and its event
		// does not run.
		Talk("Main cha!", Vector3.up);
		Assert.False(Done("second"));
		Assert.True(Find<KeyObject>("Key2") && main.GetKey());
		// Moved above the lock, his key opens it.
		main.transform.position = new Vector3(2, 0, 0);
		Talk("Main cha!", Vector3.down);
		Assert.True(Find<KeyBoxLockObject>("Lock1").isOpenLock);
		// Above the box, a key holder is refused: 'holder' runs and no boss key is given.
		main.transform.position = new Vector3(1, 0, 0);
		Talk("Main cha!", Vector3.down);
		Assert.True(Done("holder") && !main.GetBossKey());
	}
}
