using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Mini-games and the remaining modes (J39-J47): the title boots, then the scene "Mini" (a Grid, StartTR at the
// origin and what the test builds) is entered the game's way, the party standing from StartTR to the right.
public class GameModeTests
{
	static PlayControllManager Pcm { get { return PlayControllManager.instance; } }
	static StringWriter log;

	static PlayerCharacter Enter(Action build, params string[] party)
	{
		// the static beat event still holds the last game's bombs
		typeof(RhythmGame).GetField("BaetFuncEvent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		Host.Boot();
		// A fresh writer each time, so Assert.Contains only sees this test's output.
		Console.SetOut(log = new StringWriter());
		if (party.Length > 0) Pcm.formATeam = party;
		// Registered before EnterScene, because the scene's builder runs on entry.
		StandIn.RegisterScene("Mini", () =>
		{
			Host.Obj("Grid").AddComponent<Grid>();
			Host.Obj("StartTR");
			if (build != null) build();
		});
		GameManager.instance.EnterScene("Mini", false);
		StandIn.Frame(30);
		return Pcm.currentPlayer;
	}

	static T At<T>(string name, float x, float y, bool trigger = false, string layer = null) where T : Component
	{
		var g = Host.Obj(name, null, layer ?? (trigger ? "Tile" : null));
		g.transform.position = new Vector3(x, y, 0);
		// The Rigidbody lets the trigger box get trigger messages from the player's collider.
		if (trigger) { Host.Box(g, true); g.AddComponent<Rigidbody>(); }
		// Transform cannot be added, so the one every GameObject has is returned.
		return typeof(T) == typeof(Transform) ? g.GetComponent<T>() : g.AddComponent<T>();
	}

	// holds the axis until the current player is half way into the last tile
	static void Walk(string axis, float v, int tiles = 1)
	{
		var p = Pcm.currentPlayer;
		Vector3 goal = p.transform.position + (axis == "Horizontal" ? Vector3.right : Vector3.up) * v * tiles;
		StandIn.SetAxis(axis, v);
		// Capped at 40 frames a tile, so a blocked player ends the walk instead of spinning
		// forever. 0.5 means half way into the last tile.
		for (int i = 0; i < 40 * tiles && Vector3.Distance(p.transform.position, goal) > 0.5f; i++) StandIn.Frame(1);
		StandIn.ReleaseAll();
		// After release the step finishes snapping to its tile.
		StandIn.Frame(40);
	}

	static void Keys(int frames, params KeyCode[] keys)
	{
		foreach (var k in keys) StandIn.SetKey(k, true);
		StandIn.Frame(frames);
		StandIn.ReleaseAll();
	}

	static void Until(Func<bool> done, int frames = 900)
	{
		for (int i = 0; i < frames && !done(); i++) StandIn.Frame(1);
		// Checked again after the loop, so running out of frames fails the test.
		Assert.True(done());
	}

	static void Press(string button)
	{
		StandIn.SetButton(button, true);
		// Held three frames and then released, so the game sees one press and one release edge.
		StandIn.Frame(3);
		StandIn.SetButton(button, false);
		StandIn.Frame(1);
	}

	static void Music(string name, float length)
	{
		SoundManager.instance.musicDictionary.Add(name, new SoundInfo { audioClip = new AudioClip(name, length) });
	}

	static void Event(string obj, string json)
	{
		// Single quotes keep the JSON readable here and are turned into double quotes for the
		// parser.
		StandIn.RegisterPrefab("EventData/Mini/" + obj, new TextAsset(json.Replace('\'', '"')) { name = obj });
	}

	// the Animator's integer parameter (the stand-in keeps it; the game never reads one back)
	static int Int(Animator a, string name)
	{
		var ints = (Dictionary<string, int>)typeof(Animator).GetField("ints", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(a);
		return ints.TryGetValue(name, out int v) ? v : 0;
	}

	static bool Took(Component c, string trigger) { return c.GetComponent<Animator>().StandInTakeTrigger(trigger); }

	static PlayerCharacter Play(string name)
	{
		var c = (PlayerCharacter)GameManager.instance.CharacterCache[name];
		Pcm.SelectPlayer(c);
		StandIn.Frame(5);
		return c;
	}

	// J46: the entry tile splits the party and seals the way; all on the goal end the dungeon; a respawn tile
	// keeps where a hit player comes back; a bomb reports what enters it
	[Fact]
	public void DungeonEntryAndExitTilesRespawnTileAndBombDamage()
	{
		YunseulDungeonEntryTile entry = null;
		YunseulDungeonExitTile exit = null;
		var main = Enter(() =>
		{
			entry = At<YunseulDungeonEntryTile>("Entry", -1, 0, true);
			entry.Blocks1 = new Collider[] { Host.Box(At<Transform>("Seal", 0, 1).gameObject) };
			exit = At<YunseulDungeonExitTile>("Exit", -3, 0);
			exit.sizeExtra = Vector3.one;
			exit.extraPos = new Vector3(1, -1, 0);
			exit.entryTile = entry;
			exit.Blocks = new Collider[] { Host.Box(At<Transform>("Door", -5, 0).gameObject) };
			At<RespawnTile>("Respawn", -2, 0, true);
			At<BombDamage>("Bomb", -2, -1, true);
		}, "Main cha!", "Barabin");
		// The seal must be open before the entry tile is stepped on, so the enabled check after
		// the walk shows the tile closed it.
		Assert.False(entry.Blocks1[0].enabled);
		Walk("Horizontal", -1);
		Assert.Equal(new Vector3(-1, 0, 0), main.transform.position);
		Assert.True(entry.endFlag);
		Assert.True(GameManager.instance.isDungeon);
		Assert.True(Pcm.isDontCombine);
		Assert.Equal(2, Pcm.groups.Count);
		Assert.True(entry.Blocks1[0].enabled && main.checkIceFlag);

		Walk("Horizontal", -1, 2);
		Assert.Equal(new Vector3(-3, 0, 0), main.transform.position);
		Assert.True(exit.enabled);
		var barabin = Play("Barabin");
		// Barabin starts a tile right of StartTR, so three tiles left ends at x -2, the respawn
		// tile.
		Walk("Horizontal", -1, 3);
		Assert.Equal(new Vector3(-2, 0, 0), barabin.transform.position);
		Assert.True(exit.enabled);
		// (-2, -1) is the exit's extra area: extraPos (1, -1) from the exit at x -3. It is also
		// the bomb tile, which logs the trigger hit.
		Walk("Vertical", -1);
		Assert.Equal(new Vector3(-2, -1, 0), barabin.transform.position);
		Assert.Contains("Enter Trigger RayHit", log.ToString());
		Assert.False(exit.enabled);
		Assert.False(GameManager.instance.isDungeon);
		Assert.False(Pcm.isDontCombine || main.checkIceFlag || entry.Blocks1[0].enabled);
		Assert.True(exit.Blocks[0].enabled);
		Assert.Single(Pcm.groups);

		// Barabin last touched the respawn tile at (-2, 0), so the hit brings it back there rather
		// than to the start.
		Pcm.HitRespwan(barabin);
		StandIn.Frame(40);
		Assert.Equal(new Vector3(-2, 0, 0), barabin.transform.position);
	}

	// 120 bpm over 10 s of music; bomb A goes off on beats 1 and 3, B on beat 2; the player steps on the button
	static RhythmGame Rhythm(out Animator bombA, out Animator bombB)
	{
		RhythmGame game = null;
		Animator a = null, b = null;
		Enter(() =>
		{
			var button = At<LaserButtonObject>("LaserButton", -1, 0);
			button.gameObject.AddComponent<SpriteRenderer>();
			game = button.rhythmGame = At<RhythmGame>("Rhythm", 5, 5);
			game.bpm = 120;
			game.musicName = game.saveLoadName = "Stage";
			a = At<Animator>("BombA", 5, 4);
			b = At<Animator>("BombB", 6, 4);
			game.BombBeats.Add(new BombBeat { target = a.gameObject });
			game.BombBeats.Add(new BombBeat { target = b.gameObject });
		});
		Music("Stage", 10);
		// The list is saved under saveLoadName, in the same order as BombBeats. Its timings are
		// deliberately unsorted and out of range.
		ES3.Save("Stage", new List<BombBeat> { new BombBeat { timing = { 3, 1 } }, new BombBeat { timing = { 2, 25 } } });
		StandIn.SetAxis("Horizontal", -1);
		Until(() => game.GetStageStared());
		StandIn.ReleaseAll();
		bombA = a;
		bombB = b;
		return game;
	}

	// J39: stepping on a laser button starts the rhythm stage; each bomb goes off on the beats Easy Save holds for it
	[Fact]
	public void ALaserButtonStartsTheRhythmStageAndBombsGoOffOnTheirSavedBeats()
	{
		var game = Rhythm(out var a, out var b);
		// The saved timing {3, 1} comes back sorted. B's saved 25 lies past the 20 beats and is
		// expected to be left out.
		Assert.Equal(new[] { 1, 3 }, game.BombBeats[0].timing);
		Assert.Equal(new[] { 2 }, game.BombBeats[1].timing);
		// 10 s of music at 120 bpm is 20 beats of 0.5 s each.
		Assert.Equal(20, game.beatCount);
		// Each 30 frames is one 0.5 s beat. The first 33 land just past beat 1, so A's trigger is
		// already there. Took clears the trigger, so each check only sees the beat since the last
		// one.
		StandIn.Frame(33);
		Assert.True(Took(a, "Bomb") && !Took(b, "Bomb"));
		StandIn.Frame(30);
		Assert.True(Took(b, "Bomb") && !Took(a, "Bomb"));
		StandIn.Frame(30);
		Assert.True(Took(a, "Bomb") && !Took(b, "Bomb"));
	}

	// J39: a frame longer than a beat skips the beats it spans and the next ones still come; when the music (a
	// whole number of beats) starts over, so do the beats
	[Fact]
	public void TheBeatsGoOnAfterALongFrameAndWhenTheMusicStartsOver()
	{
		Rhythm(out var a, out var b);
		// At timeScale 72, one frame covers 72 frames' time, 1.2 s, which spans the beats at 0.5 s
		// and 1.0 s. Only the last one, beat 2 (bomb B), is expected to fire. Setting it back to 1
		// straight after keeps the later counts in plain frames.
		Time.timeScale = 72;
		StandIn.Frame(1);
		Time.timeScale = 1;
		Assert.True(Took(b, "Bomb") && !Took(a, "Bomb"));
		StandIn.Frame(20);
		Assert.True(Took(a, "Bomb"));
		// 540 frames is 9 s, which brings the clock to about 10.5 s. The 10 s of music is 20 whole
		// beats, so it has started over and beat 1 (bomb A) comes again.
		StandIn.Frame(540);
		Assert.True(Took(a, "Bomb") && !Took(b, "Bomb"));
	}

	static YunseulThreeLeggedRace Racer(out YunseulThreeLeggedRaceTile hurdle)
	{
		YunseulThreeLeggedRace race = null;
		YunseulThreeLeggedRaceTile tile = null;
		Enter(() =>
		{
			Host.Obj("Party UI");
			race = At<YunseulThreeLeggedRace>("Racer", 10, 0, false, "PlayerBlock");
			race.tag = "Player";
			Host.Box(race.gameObject);
			race.gameObject.AddComponent<Animator>();
			race.gameObject.AddComponent<SpriteRenderer>();
			race.StartTrs = race.ReStartTrs = new[] { At<Transform>("Start", 10, 0) };
			race.StartPoint = At<Transform>("StartPoint", 10, 1);
			race.ArrivalPoint = At<Transform>("Arrival", 10, 8);
			race.camTarget = Host.Obj("CamTarget");
			race.basicCamTarget = race.bustCamTarget = race.failCamTarget = Host.Obj("Basic");
			race.flightTime = 0.6f;
			race.interaction = race.gameObject.AddComponent<InteractionObject>();
			Event("Racer", "{'list':{'arrive':{'interactionData':['RESULT_arrive']}},'eventResult':{'arrive':{'ResultCompleteEvent':['arrived']}}}");
			tile = At<YunseulThreeLeggedRaceTile>("Hurdle", 10, 4);
			tile.gameObject.AddComponent<Animator>();
			tile.gameObject.AddComponent<SpriteRenderer>();
		});
		hurdle = tile;
		return race;
	}

	// a step: the two keys of a side held for two frames, then a pause
	static void Step(bool outside)
	{
		Keys(2, outside ? new[] { KeyCode.A, KeyCode.F } : new[] { KeyCode.S, KeyCode.D });
		// The pause lets the keys be pressed again as a new step.
		StandIn.Frame(10);
	}

	// J40: alternate steps carry the racer on, a jump (all four keys, then the animation's Jump) clears a hurdle,
	// and reaching the arrival line ends the race
	[Fact]
	public void ThreeLeggedRaceStepsJumpsAHurdleAndArrives()
	{
		var race = Racer(out var hurdle);
		Assert.False(GameObject.Find("Party UI"));
		var start = race.transform.position;
		Step(true);
		Assert.True(Took(race, "Outside"));
		Assert.True(race.transform.position.y > start.y);
		// Stepping stops near y 1.5, short of the hurdle at y 4, so the jump starts before it.
		for (int i = 0; i < 9 && race.transform.position.y < 1.5f; i++) Step(i % 2 == 1);
		Keys(2, KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.F);
		Assert.True(Took(race, "Jump Flag"));
		// The Jump that the animation would call is called by hand.
		race.Jump();
		Until(() => !race.isJump, 120);
		// flightTime 0.6 carries the racer past the hurdle at y 4.
		Assert.True(race.transform.position.y > 5);
		Assert.False(race.isCrush);
		for (int i = 0; i < 40 && race.transform.position.y < 8; i++) Step(i % 2 == 0);
		StandIn.Frame(5);
		Assert.True(Took(race, "Reset"));
		Assert.Equal(0, race._speed);
		race.Arrive();
		Until(() => GameManager.instance.completedEvnets.ContainsKey("arrived"), 60);
	}

	// J40: two keys of different sides are a miss; running into a hurdle un-jumped breaks it and stops the
	// racer until ReStart puts the racer, camera and hurdles back
	[Fact]
	public void AMissSlowsAndAnUnjumpedHurdleCrashesTheRaceUntilReStart()
	{
		var race = Racer(out var hurdle);
		Step(true);
		Step(false);
		// A and S belong to different sides, which makes a miss.
		Keys(2, KeyCode.A, KeyCode.S);
		StandIn.Frame(2);
		Assert.True(Took(race, "Miss"));
		Assert.False(race.isFirstStep);
		for (int i = 0; i < 12 && !race.isCrush; i++) Step(i % 2 == 0);
		Assert.True(race.isCrush && Took(race, "Miss") && Took(hurdle, "Broken"));
		Assert.Equal(0, race._speed);
		float y = race.transform.position.y;
		Step(true);
		Step(false);
		Assert.Equal(y, race.transform.position.y);

		race.ReStart();
		Assert.False(race.isCrush);
		Assert.Equal(new Vector3(10, 0, 0), race.transform.position);
		Step(true);
		Assert.True(race.transform.position.y > 0);
	}

	// J41: talking to the ladder board shows it; a rung swaps the two lines' ends, a rung beside it breaks it,
	// the same rung again removes it; finishing hides the board
	[Fact]
	public void TheLadderGameLinksRungsAndReportsEachLinesEnd()
	{
		SadaryGame game = null;
		var p = Enter(() =>
		{
			game = At<SadaryGame>("Sadary", 0, -1, false, "Block");
			game.tag = "FO";
			Host.Box(game.gameObject);
			game.CanvasObj = Host.Obj("Board");
			foreach (var line in new[] { game.Line1, game.Line2, game.Line3 })
				for (int i = 0; i < 3; i++) line.Add(new SadaryNode());
		});
		Assert.False(game.CanvasObj.activeSelf);
		p.TurnToDirection(Vector2.down);
		Press("A Button");
		StandIn.Frame(5);
		Assert.True(game.CanvasObj.activeSelf);

		game.Link("(1,0)/(2,0)");
		Assert.Contains("1,0 - 2,0 - 2,1 - 2,2", log.ToString());
		Assert.Contains("2,0 - 1,0 - 1,1 - 1,2", log.ToString());
		// A rung beside (1,0)/(2,0) on (2,0) breaks the first, so Line1[0] links straight down
		// again.
		game.Link("(2,0)/(3,0)");
		Assert.Same(game.Line1[1], game.Line1[0].linkedNode);
		Assert.Same(game.Line3[0], game.Line2[0].linkedNode);
		Assert.Contains("3,0 - 2,0 - 2,1 - 2,2", log.ToString());
		// The same rung a second time removes it, leaving both lines straight.
		game.Link("(2,0)/(3,0)");
		Assert.Same(game.Line2[1], game.Line2[0].linkedNode);
		Assert.Same(game.Line3[1], game.Line3[0].linkedNode);

		game.ClickFinished();
		StandIn.Frame(2);
		Assert.False(game.CanvasObj.activeSelf);
	}

	// J42: once Mayo stands at the shooter's place the gallery starts: a pattern's targets slide, A Button shoots,
	// a hit scores on the board, and after the round the board, bullets and targets are reset; the manager stays
	// the one instance when it is switched off and on, and a second manager goes
	[Fact]
	public void TheShootingGalleryScoresAHitAndResetsAfterTheRound()
	{
		ShootMiniGameManager gm = null;
		ShootMiniGame_Target target = null;
		Enter(() =>
		{
			gm = Host.Obj("ShootingGame").AddComponent<ShootMiniGameManager>();
			gm.matoShooterTR = At<Transform>("MatoShooter", 3, 0);
			gm.camTR = At<Transform>("Cam", 3, 3);
			gm.leftTR = At<Transform>("Left", -3, 3);
			gm.rightTR = At<Transform>("Right", 5, 3);
			gm.shooter = At<ShootMiniGame_Shooter>("Shooter", 3, -2);
			gm.shooter.myAni = gm.shooter.gameObject.AddComponent<Animator>();
			gm.shooter.shootingSpeed = 1;
			var bullet = StandIn.NewPrefab("Bullet");
			bullet.AddComponent<Animator>();
			bullet.AddComponent<SpriteRenderer>();
			bullet.AddComponent<BoxCollider2D>().isTrigger = true;
			bullet.AddComponent<Rigidbody2D>();
			bullet.AddComponent<ShootMiniGame_Projectile>().speed = 0.5f;
			gm.shooter.bulletObj = new[] { bullet, bullet, bullet };
			var pattern = Host.Obj("Pattern");
			pattern.transform.position = new Vector3(-1, 1, 1);
			gm.easyPatterns.Add(new ShootMiniGamePattern { patterObj = pattern, delayTime = 2 });
			gm.easyPatternCnt = 1;
			target = Host.Obj("Target", pattern.transform).AddComponent<ShootMiniGame_Target>();
			target.transform.position = new Vector3(3, 3, 1);
			target.tag = "SHOOTER_TARGET";
			target.gameObject.AddComponent<Animator>();
			target.gameObject.AddComponent<BoxCollider2D>();
			Host.Obj("Mask", target.transform).AddComponent<SpriteMask>();
			target.speed = 0.05f;
			target.score = 10;
			target.bonusScore = 5;
			gm.ScoreBoard = new[] { Host.Obj("One").AddComponent<SpriteRenderer>(), Host.Obj("Ten").AddComponent<SpriteRenderer>(), Host.Obj("Hundred").AddComponent<SpriteRenderer>() };
			// Digit sprites are named by their value, so the board can be read back by name.
			gm.number = Enumerable.Range(0, 10).Select(i => new Sprite { name = i.ToString() }).ToArray();
		});
		var mayo = GameManager.instance.CharacterCache["Mayo"];
		StandIn.Frame(10);
		Assert.True(gm.GetisPlayingShootingGame());
		Assert.False(mayo.mySpriteRenderer.enabled);
		Assert.True(GameManager.instance.GetCRTLBlockFlag());
		// Wait until the target slides past the shooter's x 3, so the shot meets it.
		Until(() => target.transform.position.x > 3);
		Press("A Button");
		Assert.True(Took(gm.shooter, "Shoot"));
		StandIn.Frame(20);
		var shot = Object.FindObjectOfType<ShootMiniGame_Projectile>();
		Assert.Same(target.transform, shot.transform.parent);
		Assert.True(Took(target, "Hit") && Took(shot, "Fast Spread"));
		// A score of 10 reads 0, 1, 0 across the one, ten and hundred places.
		Assert.Equal(new[] { "0", "1", "0" }, gm.ScoreBoard.Select(r => r.sprite.name));

		Until(() => !target.enabled, 200);
		Assert.Equal(new Vector3(3, 3, 1), target.transform.position);
		Until(() => !shot, 200);
		Assert.Equal("0", gm.ScoreBoard[1].sprite.name);
		Assert.True(target.enabled);
		Assert.Contains("Obtained Score : 10", log.ToString());

		gm.gameObject.SetActive(false);
		gm.gameObject.SetActive(true);
		var second = Host.Obj("ShootingGame2").AddComponent<ShootMiniGameManager>();
		StandIn.Frame(1);
		// Switching the first manager off and on keeps it as the instance, and the second one is
		// removed.
		Assert.True(gm && !second);
		Assert.Same(gm, ShootMiniGameManager.instance);
	}

	static FishingMagnet Fishing(out FishingGM gm)
	{
		FishingGM fishing = null;
		FishingMagnet magnet = null;
		Enter(() =>
		{
			Music("Fish", 3);
			fishing = Host.Obj("FishingGM").AddComponent<FishingGM>();
			fishing.MusinName = "Fish";
			fishing.readyTime = 1;
			fishing.musicTime = 3;
			Animator Ani(string n) { return Host.Obj(n).AddComponent<Animator>(); }
			fishing.levelCrtlAni = Ani("Level");
			fishing.timer1 = Ani("T1"); fishing.timer2 = Ani("T2"); fishing.timer3 = Ani("T3");
			fishing.score1 = Ani("S1"); fishing.score2 = Ani("S2"); fishing.score3 = Ani("S3");
			fishing.score = new[] { "Red", "Blue", "Yellow" }.Select(n => Host.Obj(n).AddComponent<Text>()).ToArray();
			magnet = At<FishingMagnet>("Magnet", 20, 0);
			magnet.gameObject.AddComponent<Animator>();
			magnet.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			magnet.v1 = At<Transform>("V1", 20, 3);
			magnet.v2 = At<Transform>("V2", 20, -3);
			magnet.moveDestination = new Vector3(0, 2, 0);
			magnet.clickCount = 3;
			fishing.magets = new[] { magnet };
			// The hook at y 2.4 touches the magnet once it reaches its moveDestination at y 2.
			var hook = At<Rigidbody2D>("Hook", 20, 2.4f);
			hook.gameObject.AddComponent<BoxCollider2D>();
			hook.transform.SetParent(Host.Obj("Rod").AddComponent<FishingRod>().transform);
		});
		gm = fishing;
		return magnet;
	}

	static void Clicks(int n)
	{
		for (int i = 0; i < n; i++)
		{
			// Down and up on separate frames, so each loop is one click.
			StandIn.SetMouse(Vector3.zero, 0, true);
			StandIn.Frame(1);
			StandIn.SetMouse(Vector3.zero, 0, false);
			StandIn.Frame(1);
		}
	}

	// J43: after the ready time the music plays and the clock counts down to 0 and finishes the mini-game; a magnet
	// that comes in and touches the rod is reeled in by clicks: the catch is counted and the magnet goes back
	[Fact]
	public void FishingReelsInATouchedMagnetWithClicksAndCountsDown()
	{
		var magnet = Fishing(out var gm);
		var cam = CameraManager.instance.GetComponentInChildren<Animator>();
		Assert.True(cam.StandInTakeTrigger("Ready_Minigame"));
		Assert.False(gm.levelCrtlAni.enabled);
		StandIn.Frame(35);
		Assert.True(gm.levelCrtlAni.enabled && SoundManager.instance.CurrentMusic.IsPlaying);
		Assert.Equal(2, Int(gm.timer1, "Number"));

		gm.InMagnet(0);
		StandIn.Frame(30);
		Assert.Equal(2, magnet.transform.position.y, 3);
		Assert.True(Took(magnet, "Catch1"));
		Clicks(3);
		Assert.Equal("1", gm.score[0].text);
		Assert.Equal(1, Int(gm.score1, "Number"));
		StandIn.Frame(30);
		Assert.Equal(0, magnet.transform.position.y, 3);

		StandIn.Frame(90);
		Assert.Equal(0, Int(gm.timer1, "Number"));
		Assert.False(cam.GetBool("Finish_Minigame"));
		StandIn.Frame(60);
		Assert.True(cam.GetBool("Finish_Minigame"));
		Assert.Equal(0, Int(gm.timer1, "Number"));
	}

	// J43: a magnet left unreeled goes back after its time, and clicks after that catch nothing
	[Fact]
	public void AMagnetNotReeledInTimeGetsAway()
	{
		var magnet = Fishing(out var gm);
		gm.InMagnet(0);
		StandIn.Frame(30);
		Assert.True(Took(magnet, "Catch1"));
		// 640 frames is over 10 s, longer than the magnet waits to be reeled in.
		StandIn.Frame(640);
		Assert.Equal(0, magnet.transform.position.y, 3);
		Clicks(3);
		Assert.Equal(0, gm.totalScore);
		Assert.Equal("", gm.score[0].text ?? "");
	}

	// bpm 60; A on at beat 2, B (an attack over the player) on at 4, A off at 6; a beat n comes at n-1 seconds
	static BossStageSetting Boss(int startBeat, out GameObject a, out GameObject b)
	{
		BossStageSetting stage = null;
		GameObject pa = null, pb = null;
		Enter(() =>
		{
			Music("Boss", 20);
			stage = Host.Obj("Boss").AddComponent<BossStageSetting>();
			stage.bpm = 60;
			stage.musicName = "Boss";
			stage.startBeat = startBeat;
			stage.stopIndex = -2;
			pa = Host.Obj("A");
			pb = At<BossAttack>("B", 0, 0, true).gameObject;
			pa.SetActive(false);
			pb.SetActive(false);
			stage.PlayBossPatterns.Add(new BossPattern { Beat = 2, PatternObj = pa });
			stage.PlayBossPatterns.Add(new BossPattern { Beat = 4, PatternObj = pb });
			stage.StopBossPatterns.Add(new BossPattern { Beat = 6, PatternObj = pa });
		});
		a = pa;
		b = pb;
		return stage;
	}

	// J44: the boss stage holds the camera, plays its music and turns patterns on and off on their beats; a boss
	// attack over the player costs a heart once per resetTime
	[Fact]
	public void TheBossStageTurnsPatternsOnTheirBeatsAndAnAttackHitsOncePerResetTime()
	{
		var stage = Boss(0, out var a, out var b);
		Assert.True(Pcm.isHoldCamByDungeron);
		Assert.Same(stage.gameObject, CameraManager.instance.GetCamTarget());
		Assert.Equal(20, stage.beatCount);
		Assert.False(a.activeSelf);
		int life = Pcm.GetLife();
		// Enter already ran 30 frames, so 70 in all is about 1.17 s, past beat 2 at 1 s. The next
		// 120 bring it to about 3.17 s, past beat 4 at 3 s.
		StandIn.Frame(40);
		Assert.True(a.activeSelf && !b.activeSelf);
		StandIn.Frame(120);
		Assert.True(b.activeSelf);
		Assert.Equal(life - 1, Pcm.GetLife());
		// At about 3.67 s the attack is still inside its resetTime, so no second heart is lost. At
		// about 4.33 s one more is.
		StandIn.Frame(30);
		Assert.Equal(life - 1, Pcm.GetLife());
		StandIn.Frame(40);
		Assert.Equal(life - 2, Pcm.GetLife());
		// About 5.33 s is past beat 6 at 5 s, so A is switched off again.
		StandIn.Frame(60);
		Assert.False(a.activeSelf);
	}

	// J44: started at a later beat, the patterns before it are skipped and the later ones still come
	[Fact]
	public void ABossStageStartedLaterSkipsTheEarlierPatterns()
	{
		Boss(3, out var a, out var b);
		StandIn.Frame(10);
		// With startBeat 3, beat 2's pattern is never played, but beat 4's comes within 10 frames.
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);
	}

	// J44: a knock-back attack pushes the player a tile away and costs one heart, not one per physics step
	[Fact]
	public void AKnockBackAttackCostsOneHeart()
	{
		BossAttack attack = null;
		var p = Enter(() =>
		{
			attack = At<BossAttack>("Attack", 0, 0, true);
			attack.KnockBack = true;
			attack.KnockBackVec = Vector3.down;
			attack.gameObject.SetActive(false);
		});
		int life = Pcm.GetLife();
		attack.gameObject.SetActive(true);
		StandIn.Frame(60);
		Assert.Equal(new Vector3(0, -1, 0), p.transform.position);
		Assert.Equal(life - 1, Pcm.GetLife());
	}

	// J45: in the FPS test mode W walks, the mouse turns and pitches (within the limit), Mouse0 shoots a ray that
	// leaves a hit effect for 2 s, once a second; the NPC heads for the player; the camera's sort mode comes back
	[Fact]
	public void FpsModeWalksTurnsShootsAndTheNpcChases()
	{
		FpsPlayerCrtl fps = null;
		Fps_Npc npc = null;
		Camera eye = null;
		Enter(() =>
		{
			Camera.main.transparencySortMode = TransparencySortMode.CustomAxis;
			var g = Host.Obj("FpsPlayer");
			g.transform.position = new Vector3(50, 0, 0);
			g.AddComponent<Rigidbody>();
			fps = g.AddComponent<FpsPlayerCrtl>();
			eye = Host.Obj("Eye", g.transform).AddComponent<Camera>();
			Host.Serialized(fps, "walkSpeed", 3f);
			Host.Serialized(fps, "lookSensitivity", 2f);
			Host.Serialized(fps, "cameraRotationLimit", 45f);
			Host.Serialized(fps, "theCamera", eye);
			Host.Serialized(fps, "handleAni", g.AddComponent<Animator>());
			fps.audioSourse = g.AddComponent<AudioSource>();
			fps.hit_effect_prefab = StandIn.NewPrefab("HitEffect");
			fps.hit_effect_prefab.AddComponent<Animator>();
			Host.Box(At<Transform>("Wall", 50, 0).gameObject).center = new Vector3(0, 0, 10);
			npc = At<Fps_Npc>("Npc", 55, 0);
			npc.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
		});
		// The sort mode was set to CustomAxis while building the scene. The FPS controller
		// switches it to Default, and destroying the controller must put CustomAxis back.
		Assert.Equal(TransparencySortMode.Default, Camera.main.transparencySortMode);
		Keys(30, KeyCode.W);
		// walkSpeed 3 for 30 frames gives 1.5, so one frame here is 1/60 s. The frame counts in
		// the other tests rely on this.
		Assert.Equal(1.5f, fps.transform.position.z, 2);
		Assert.Equal(fps.transform.position, npc.GetComponent<UnityEngine.AI.NavMeshAgent>().destination);

		// The two presses come about 21 frames apart, inside the one-second shot cooldown, so only
		// one hit effect may exist.
		for (int i = 0; i < 2; i++) { StandIn.SetMouse(Vector3.zero, 0, true); StandIn.Frame(20); StandIn.SetMouse(Vector3.zero, 0, false); StandIn.Frame(1); }
		var hits = Object.FindObjectsOfType<Animator>().Where(x => x.name.StartsWith("HitEffect")).ToArray();
		Assert.Single(hits);
		// The ray from x 50 stops half a unit before the centre of the wall's box, which sits at z
		// 10.
		Assert.Equal(new Vector3(50, 0, 9.5f), hits[0].transform.position);
		Assert.InRange(Int(hits[0], "Random"), 0, 2);
		// The effect lives 2 s, and more than 120 frames have passed since it was made, so it must
		// be gone.
		StandIn.Frame(120);
		Assert.False(hits[0]);

		StandIn.SetAxis("Mouse X", 22.5f);
		StandIn.SetAxis("Mouse Y", 10);
		StandIn.Frame(3);
		StandIn.ReleaseAll();
		// Mouse X 22.5 × lookSensitivity 2 × 3 frames turns the body 135°. Mouse Y 10 × 2 × 3
		// would pitch 60°, but cameraRotationLimit clamps it to 45°, read back as 360 - 45 = 315.
		Assert.Equal(135, fps.transform.eulerAngles.y, 1);
		Assert.Equal(315, eye.transform.localEulerAngles.x, 1);
		Object.Destroy(fps.gameObject);
		StandIn.Frame(1);
		Assert.Equal(TransparencySortMode.CustomAxis, Camera.main.transparencySortMode);
	}

	static void Chord(KeyCode held, KeyCode key)
	{
		StandIn.SetKey(held, true);
		StandIn.Frame(1);
		StandIn.SetKey(key, true);
		StandIn.Frame(1);
		StandIn.ReleaseAll();
		StandIn.Frame(1);
	}

	// J47: holding LeftCtrl, K and L turns developer mode on; then Ctrl or Shift with K sets pixel snapping and
	// with L the frame pacing; the mouse drags what has a MouseTarget
	[Fact]
	public void DeveloperHotkeysAndTheMouseDrag()
	{
		PixelPerfectCamera ppc = null;
		TargetJoint2D joint = null;
		Enter(() =>
		{
			Host.Obj("DVPManager").AddComponent<DVPManager>();
			ppc = Host.Obj("PixelPerfect").AddComponent<PixelPerfectCamera>();
			joint = Host.Obj("Drag").AddComponent<TargetJoint2D>();
			joint.gameObject.AddComponent<MouseTarget>();
		});
		// Before developer mode is on, Ctrl+K leaves pixel snapping off.
		Chord(KeyCode.LeftControl, KeyCode.K);
		Assert.False(ppc.pixelSnapping);
		// K and L held while LeftControl comes down turns developer mode on. A is only a second
		// key for Chord and does nothing.
		StandIn.SetKey(KeyCode.K, true);
		StandIn.SetKey(KeyCode.L, true);
		StandIn.Frame(1);
		Chord(KeyCode.LeftControl, KeyCode.A);
		Chord(KeyCode.LeftControl, KeyCode.K);
		Assert.True(ppc.pixelSnapping);
		Chord(KeyCode.LeftShift, KeyCode.K);
		Assert.False(ppc.pixelSnapping);
		Chord(KeyCode.LeftControl, KeyCode.L);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(60, Application.targetFrameRate);
		Chord(KeyCode.LeftShift, KeyCode.L);
		Assert.Equal(1, QualitySettings.vSyncCount);

		// A point 192 pixels right of 960, 540 is expected 16/9 world units right of the camera.
		StandIn.SetMouse(new Vector3(960 + 192, 540, 0), 0, true);
		StandIn.Frame(2);
		Assert.Equal(Camera.main.transform.position.x + 16 / 9f, joint.target.x, 3);
	}

	// J47: in developer mode (GameManager.DVLMode) a talk runs without its typing and AUTO pauses
	[Fact]
	public void DeveloperModeSkipsTheTalksPauses()
	{
		var p = Enter(() =>
		{
			var npc = Host.Character<NonPlayerCharacter>("Worker");
			npc.tag = "NPC";
			npc.gameObject.AddComponent<InteractionObject>();
			npc.transform.position = new Vector3(0, -1, 0);
			Event("Worker", "{'list':{'hi':{'interactionData':['TALK_Worker_NORMAL_0.1_Hello@AUTO:3@Bye_0.1']}}}");
		});
		p.TurnToDirection(Vector2.down);
		// The count of "end Talk ballon" in the log is the number of talks finished.
		Func<int> ended = () => log.ToString().Split("end Talk ballon").Length - 1;
		Press("A Button");
		// The AUTO:3 pause holds the talk open past 120 frames without developer mode.
		StandIn.Frame(120);
		Assert.Equal(0, ended());
		Until(() => ended() == 1, 300);
		GameManager.instance.DVLMode();
		Press("A Button");
		Until(() => ended() == 2, 40);
	}
}
