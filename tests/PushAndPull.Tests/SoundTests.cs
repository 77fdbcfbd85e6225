/*
 * Checks sound through SoundManager. It covers tile sounds whose loudness reaches an enemy seeker,
 * music with fades, cross-fades and mixer groups, the MUSIC_ and SOUND_ script lines, and per-step
 * walk sounds. Add creates a named AudioClip and registers it with its soundSize in one of the
 * manager's dictionaries. The clips are therefore added after the boot or scene entry that creates
 * the manager. Run starts script lines as an event on the factory's Worker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// J24 sounds, music and walk sounds through SoundManager and the Eazy Sound Manager replacement; J17 MUSIC_/SOUND_ lines.
public class SoundTests
{
	static SoundManager Sm { get { return SoundManager.instance; } }

	static AudioClip Add(StringSoundInfoDic dictionary, string name, float length, float soundSize = 0)
	{
		var clip = new AudioClip(name, length);
		dictionary.Add(name, new SoundInfo { audioClip = clip, soundSize = soundSize });
		return clip;
	}

	static void NewGame()
	{
		Host.Boot();
		Host.Lobby.NewGame();
		StandIn.Frame(30);
	}

	static void Run(params string[] lines)
	{
		GameObject worker = GameObject.Find("Worker");
		GameManager.instance.StartCoroutine(GameManager.instance.EventHandler(new List<string>(lines), "Sound", worker, worker.GetComponent<InteractionObject>()));
	}

	[Fact]
	public void SoundTileSoundsPlayOnceAtATimeAndOnlyPlayersReachTheSeeker()
	{
		NewGame();
		AudioClip creak = Add(Sm.soundDictionary, "Creak", 0.5f, 6);
		new GameObject("EnemyManager").AddComponent<EnemyManager>();
		var seeker = Host.Character<EnemyCharacter>("Seeker");
		seeker.transform.position = new Vector3(0, -3, 0);
		// The tile is called through Sound with a mover and a direction, not by walking a body
		// across it, until the last step of this test.
		var tile = Host.Obj("SoundTile", null, "SoundTile").AddComponent<SoundTile>();
		tile.transform.position = new Vector3(0, -1, 0);
		Host.Box(tile.gameObject, true);
		tile.enterSound.name = "Creak";
		tile.exitSound.name = tile.arrivalSound.name = tile.passSound.name = "";
		GameObject enemy = Host.Character<NonPlayerCharacter>("Guard").gameObject;
		enemy.transform.position = new Vector3(-1, -1, 0);
		StandIn.Frame(5);
		enemy.tag = "ENEMY";

		GameObject player = Player("Main cha!");

		// An enemy entering sounds the creak, but the seeker hears nothing.
		tile.Sound(enemy, Vector3.right);
		Assert.Same(creak, tile.enterSound.sound.AudioSource.clip);
		Assert.True(tile.enterSound.sound.IsPlaying);
		Assert.Equal(0, seeker.lastSoundSize);
		tile.Sound(enemy, Vector3.left);

		// The 0.5 second creak is still playing here, and the player's calls leave the seeker at 0
		// too. After 40 more frames the creak has stopped.
		tile.Sound(player, Vector3.down);
		Assert.Equal(0, seeker.lastSoundSize);
		tile.Sound(player, Vector3.up);
		StandIn.Frame(40);
		Assert.False(tile.enterSound.sound.IsPlaying);
		// Main steps onto the tile: its creak reaches the seeker
		StandIn.SetAxis("Vertical", -1);
		StandIn.Frame(50);
		StandIn.ReleaseAll();
		// Both tile tests fit soundSize minus distance. Here 6 − 2 = 4, with the tile at y −1 and
		// the seeker at y −3. In the pushed-box test 6 − 3 = 3, with the tile at x 0 and the
		// seeker at x 3.
		Assert.Equal(4, seeker.lastSoundSize);
		// An unknown sound name returns null.
		Assert.Null(Sm.PlaySound("Nothing", Vector3.zero, true));
	}

	static GameObject Player(string name) { return GameObject.Find(name); }

	// A box the player pushes across a sound tile sounds it on entering and leaving, heard by enemies
	[Fact]
	public void APushedBoxSoundsTheSoundTilesItCrosses()
	{
		SoundTile tile = null;
		EnemyCharacter seeker = null;
		BoxObject box = null;
		Fld.Enter(() =>
		{
			box = Fld.Crate(0, -1);
			tile = Fld.Put("SoundTile", "SoundTile", "Untagged", 0, -2, true).AddComponent<SoundTile>();
			new GameObject("EnemyManager").AddComponent<EnemyManager>();
			(seeker = Host.Character<EnemyCharacter>("Seeker")).transform.position = new Vector3(3, -2, 0);
		});
		AudioClip creak = Add(Sm.soundDictionary, "Creak", 0.2f, 6), clack = Add(Sm.soundDictionary, "Clack", 0.2f);
		tile.enterSound.name = "Creak";
		tile.exitSound.name = "Clack";
		tile.arrivalSound.name = tile.passSound.name = "";
		// Forty frames of down push the box one tile onto the sound tile. The enter creak plays,
		// and no exit sound has been created yet.
		Fld.Hold("Vertical", -1, 40);
		Assert.Equal(new Vector3(0, -2, 0), box.transform.position);
		Assert.Same(creak, tile.enterSound.sound.AudioSource.clip);
		Assert.Equal(3, seeker.lastSoundSize);
		Assert.Null(tile.exitSound.sound);
		// A second push takes the box off the tile, which plays the exit clack.
		Fld.Hold("Vertical", -1, 30);
		StandIn.Frame(30);
		Assert.Equal(new Vector3(0, -3, 0), box.transform.position);
		Assert.Same(clack, tile.exitSound.sound.AudioSource.clip);
	}

	[Fact]
	public void MusicFadesInCrossFadesChangesVolumeMixerAndStops()
	{
		NewGame();
		Add(Sm.musicDictionary, "Theme", 100);
		Add(Sm.musicDictionary, "Boss", 100);
		// An unknown music name also gives null.
		Assert.Null(Sm.PlayMusic("None", 1));

		// A new track starts looping at volume 0 and reaches the requested 1 after 61 frames of
		// fading.
		AudioSource theme = Sm.PlayMusic("Theme", 1);
		Assert.True(theme.isPlaying && theme.loop);
		Assert.Equal(0f, theme.volume);
		StandIn.Frame(61);
		Assert.Equal(1f, theme.volume);

		var vent = new AudioMixerGroup();
		Sm.ChangeMusicMixer(vent);
		// The new track takes the mixer group set just before it. After 30 frames both tracks
		// play, the old one fading down and the new one up. After 61 frames the old one has
		// stopped.
		AudioSource boss = Sm.PlayMusic("Boss", 1);
		Assert.Same(vent, boss.outputAudioMixerGroup);
		StandIn.Frame(30);
		Assert.True(theme.isPlaying && theme.volume < 1f && boss.volume > 0f);
		StandIn.Frame(31);
		Assert.False(theme.isPlaying);
		Assert.Equal(1f, boss.volume);
		Sm.ResetMusicMixer();
		Assert.Null(boss.outputAudioMixerGroup);

		// AudioVolumeChanged fades the current track to 0.5 over the same span. StopNoFadeOut
		// stops it at once.
		Sm.AudioVolumeChanged(0.5f, 1);
		StandIn.Frame(61);
		Assert.Equal(0.5f, boss.volume);
		Sm.StopNoFadeOut();
		Assert.False(boss.isPlaying);
	}

	[Fact]
	public void MusicAndSoundScriptLinesDriveTheSoundManager()
	{
		NewGame();
		Add(Sm.musicDictionary, "Theme", 100);
		Add(Sm.musicDictionary, "Boss", 100);
		AudioClip bang = Add(Sm.soundDictionary, "Bang", 0.5f);

		// The number after a sound's name becomes the volume on its AudioSource, 0.5 here. OBJ_
		// names the object it plays on.
		Run("MUSIC_Theme_1_WAIT", "SOUND_Bang_0.5_OBJ_Worker");
		StandIn.Frame(90);
		AudioSource theme = Sm.CurrentMusic.AudioSource;
		Assert.Equal("Theme", theme.clip.name);
		Assert.Equal(1f, theme.volume);
		Assert.Equal(0.5f, Sm.soundDictionary["Bang"].audio.AudioSource.volume);

		// MUSIC_VOLUME_ fades the current track to 0.3. MUSIC_Boss_0 then changes track with a
		// time of 0, and the theme has stopped within the 90 frames.
		Run("MUSIC_VOLUME_0.3_1_WAIT", "MUSIC_Boss_0");
		StandIn.Frame(90);
		Assert.Equal(0.3f, theme.volume, 3);
		Assert.False(theme.isPlaying);
		Assert.Equal("Boss", Sm.CurrentMusic.AudioSource.clip.name);
		Assert.True(Sm.CurrentMusic.IsPlaying);

		// POS_(1,1) plays the sound at a point instead of on an object, and MUSIC_TURNOFF stops
		// the current music.
		Run("SOUND_Bang_0.2_POS_(1,1)", "MUSIC_TURNOFF");
		StandIn.Frame(90);
		Assert.Equal(0.2f, Sm.soundDictionary["Bang"].audio.AudioSource.volume);
		Assert.False(Sm.CurrentMusic.IsPlaying);
	}

	// Each step of the player asks PlayerWalkSoundManager for the walk sound of the tile it steps onto (the step
	// count picks the clip); where tile infos overlap, the lower priority wins; off them there is none.
	[Fact]
	public void AStepPlaysTheWalkSoundOfTheFirstSoundTileThere()
	{
		Host.Boot();
		// Grass has two clips for the step count to pick from. Wood has one.
		Sm.walkSoundDictionary.Add(WalkSoundEnum.GRASS, new List<SoundInfo> { new SoundInfo { audioClip = new AudioClip("Grass L", 0.2f) }, new SoundInfo { audioClip = new AudioClip("Grass R", 0.2f) } });
		Sm.walkSoundDictionary.Add(WalkSoundEnum.WOOD, new List<SoundInfo> { new SoundInfo { audioClip = new AudioClip("Wood", 0.2f) } });
		StandIn.RegisterScene("Walk", () =>
		{
			Host.Obj("Grid").AddComponent<Grid>();
			Host.Obj("StartTR");
			Host.Obj("PlayerWalkSoundManager").AddComponent<PlayerWalkSoundManager>();
			var wood = Host.Obj("Wood").AddComponent<SoundTileInfo>();
			wood.walkSound = WalkSoundEnum.WOOD;
			wood.priority = 1;
			wood.tiles.AddRange(new[] { new Vector3Int(0, -1, 0), new Vector3Int(0, -2, 0) });
			var grass = Host.Obj("Grass").AddComponent<SoundTileInfo>();
			grass.walkSound = WalkSoundEnum.GRASS;
			// Grass keeps its default priority, and it wins the shared tile (0,−1) over wood's 1.
			grass.tiles.Add(new Vector3Int(0, -1, 0));
		});
		GameManager.instance.EnterScene("Walk", false);
		StandIn.Frame(30);
		var main = PlayControllManager.instance.currentPlayer;
		var heard = new List<string>();
		StandIn.SetAxis("Vertical", -1);
		// The loop stops at (0,−3) or after 300 frames. It records only changes of clip, so the
		// list reads none, Grass L on the shared tile, Wood on (0,−2), then none again.
		for (int i = 0; i < 300 && main.transform.position != new Vector3(0, -3, 0); i++)
		{
			StandIn.Frame();
			string clip = main.walkSound == null ? "-" : main.walkSound.audio.AudioSource.clip.name;
			if (heard.Count == 0 || heard[heard.Count - 1] != clip) heard.Add(clip);
		}
		Assert.Equal(new[] { "-", "Grass L", "Wood", "-" }, heard);
	}
}
