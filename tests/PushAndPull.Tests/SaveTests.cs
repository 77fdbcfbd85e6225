/*
 * Checks that checkpoints are written to slot 66 and come back after a later boot, a lost heart or
 * a game over. It drives the title's buttons and the save manager directly. Boot registers the
 * factory scene builder, which adds a SaveFieldObject to the Box, so the box's position is part of
 * each checkpoint. Reboot boots again with the saves kept, as a fresh start of the game would.
 * Press clicks a title button by index and then runs frames so the scene change can finish; the
 * tests use 0 for New game and 1 for Load game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J2 title New/Load game, J22 checkpoints written to slot 66, J23 loading, J13 restart and game over.
public class SaveTests
{
	// The title with no save in slot 66 (Host.Boot empties the tests' save folder); the game scene's box is
	// kept by SaveFieldObject.
	static void Boot(bool keepSaves = false)
	{
		Host.Boot(keepSaves);
		StandIn.RegisterScene("DemoFactoryScene", () =>
		{
			Host.BuildDemoFactory();
			GameObject.Find("Box").AddComponent<SaveFieldObject>();
		});
	}

	// The title again, as at the next start of the game.
	static void Reboot() { Boot(true); }

	static void Press(int button, int frames)
	{
		// Calls onClick directly, so no selection or input is involved and the index alone picks
		// the action.
		Host.Lobby.buttons[button].onClick.Invoke();
		StandIn.Frame(frames);
	}

	/// <summary>
	/// Comparing with a one-name array checks that one scene replaced the other rather than being
	/// loaded beside it.
	/// </summary>
	static string[] Scenes() { return SceneManager.GetAllScenes().Select(s => s.name).ToArray(); }
	/// <summary>
	/// Single throws on no match or on two matches, so a party duplicated by a load fails the test
	/// here.
	/// </summary>
	static PlayerCharacter Player(string name) { return Object.FindObjectsOfType<PlayerCharacter>().Single(p => p.name == name); }
	static Vector3 Start() { return GameObject.Find("StartTR").transform.position; }

	[Fact]
	public void NewGameStartsWithoutASaveAndWarnsBeforeOverwritingOne()
	{
		Boot();
		Press(0, 30);
		Assert.Equal(new[] { "DemoFactoryScene" }, Scenes());
		// This saves at the scene's entry so the next boot finds slot 66 taken.
		SaveManager.instance.SaveCheckPoint();
		Assert.True(SaveManager.instance.CheckExistOfSaveData(66));

		Reboot();
		// With a save present, New game does not start: the warning at exception[0] shows, the
		// title's base panel hides and the scene stays Lobby.
		Press(0, 2);
		Assert.True(Host.Lobby.exception[0].activeSelf);
		Assert.False(Host.Lobby.baseObj.activeSelf);
		Assert.Equal(new[] { "Lobby" }, Scenes());
		Host.Lobby.closeException1();
		Assert.False(Host.Lobby.exception[0].activeSelf);
		Assert.True(Host.Lobby.baseObj.activeSelf);
	}

	[Fact] // the worker's greeting takes the checkpoint that the scene's DemoSave writes to slot 66
	public void TalkingToTheWorkerIsSavedAndLoadGameGoesOnFromThere()
	{
		Boot();
		Press(0, 30);
		// Main walks left for 14 frames. Then there are three A taps, each held 2 frames and
		// followed by 90 frames for that step of the talk to play out.
		StandIn.SetAxis("Horizontal", -1);
		StandIn.Frame(14);
		for (int i = 0; i < 3; i++)
		{
			StandIn.SetButton("A Button", true);
			StandIn.Frame(2);
			StandIn.ReleaseAll();
			StandIn.Frame(90);
		}
		Reboot();
		// The Load game button restores the worker's satisfied events from slot 66, so only the
		// key left by the greeting is there.
		Press(1, 60);
		Assert.Equal(new[] { "다시" }, GameObject.Find("Worker").GetComponent<InteractionObject>().satisfiedEvents.Select(e => e.Key));
	}

	[Fact]
	public void LoadGameWithoutASaveStartsANewGame()
	{
		Boot();
		// Load reports NODATA on an empty slot, the case where Load game falls back to New game:
		// Main is at StartTR and in control.
		Assert.Equal(LoadFlag.NODATA, SaveManager.instance.Load(66));
		Press(1, 30);
		Assert.Equal(new[] { "DemoFactoryScene" }, Scenes());
		Assert.Equal(Start(), Player("Main cha!").transform.position);
		Assert.Same(Player("Main cha!"), PlayControllManager.instance.currentPlayer);
	}

	[Fact]
	public void ACheckpointWrittenToSlot66IsRestoredByLoadGame()
	{
		Boot();
		Press(0, 30);
		// Every kind of state a checkpoint holds is changed before saving: the controlled player,
		// a player's and the box's positions, a condition, an item and the life.
		PlayControllManager.instance.SelectPlayer(2);
		Player("Barabin").transform.position = new Vector3(3, -1, 0);
		GameObject.Find("Box").transform.position = new Vector3(5, -1, 0);
		GameManager.instance.AddCondition("BoxMoved");
		InventoryManager.instance.AddItem("아이템1");
		PlayControllManager.instance.SetLife(7);
		SaveManager.instance.SaveCheckPoint();

		Reboot();
		Press(1, 60);
		Assert.Equal(new[] { "DemoFactoryScene" }, Scenes());
		Assert.Equal(new Vector3(3, -1, 0), Player("Barabin").transform.position);
		Assert.Same(Player("Barabin"), PlayControllManager.instance.currentPlayer);
		Assert.Equal(new Vector3(5, -1, 0), GameObject.Find("Box").transform.position);
		Assert.True(GameManager.instance.completedEvnets.ContainsKey("BoxMoved"));
		Assert.Equal(1, InventoryManager.instance.itemSaveDatas.Single(i => i.name == "아이템1").cnt);
		Assert.Equal(7, PlayControllManager.instance.GetLife());
		// Once the load has finished the flag reads false again.
		Assert.False(SaveManager.instance.isLoaded);
	}

	[Fact]
	public void LosingAHeartRestartsAtTheCheckpointAndGameOverWaitsForSubmit()
	{
		Boot();
		Press(0, 30);
		// The checkpoint is taken at StartTR with 10 hearts, and the move, condition and item
		// after it must all be undone.
		SaveManager.instance.SaveCheckPoint();
		Player("Main cha!").transform.position = new Vector3(4, -1, 0);
		GameManager.instance.AddCondition("AfterCheckpoint");
		InventoryManager.instance.AddItem("아이템1");

		// The restart costs one heart, 10 to 9. Within 120 frames it restores the checkpoint's
		// position and conditions and leaves the inventory empty.
		PlayControllManager.instance.HitAndRestart("");
		StandIn.Frame(120);
		Assert.Equal(9, PlayControllManager.instance.GetLife());
		Assert.Equal(Start(), Player("Main cha!").transform.position);
		Assert.False(GameManager.instance.completedEvnets.ContainsKey("AfterCheckpoint"));
		Assert.Empty(InventoryManager.instance.itemSaveDatas);

		PlayControllManager.instance.SetLife(1);
		Player("Main cha!").transform.position = new Vector3(4, -1, 0);
		// With one heart left this hit reaches 0. After 300 frames Main has not moved, because the
		// game over waits for Submit.
		PlayControllManager.instance.HitAndRestart("");
		StandIn.Frame(300);
		Assert.Equal(new Vector3(4, -1, 0), Player("Main cha!").transform.position);
		StandIn.SetButton("Submit", true);
		StandIn.Frame(1);
		StandIn.ReleaseAll();
		StandIn.Frame(120);
		// After Submit, life is set to 5, not the saved 10. Main goes back to the checkpoint.
		Assert.Equal(5, PlayControllManager.instance.GetLife());
		Assert.Equal(Start(), Player("Main cha!").transform.position);
	}

	// J23: an item used up after the checkpoint is back in its slot, icon shown, when the checkpoint loads
	[Fact]
	public void AnItemUsedUpAfterTheCheckpointComesBackWithItsIcon()
	{
		Boot();
		Press(0, 30);
		InventoryManager.instance.AddItem("아이템1");
		SaveManager.instance.SaveCheckPoint();
		InventoryManager.instance.RemoveItem("아이템1");
		PlayControllManager.instance.HitAndRestart("");
		StandIn.Frame(120);
		// The slot's count and its enabled icon show that the slot itself was redrawn, not only
		// the save list.
		var slot = InventoryManager.instance.consumableItemSlots[0];
		Assert.Equal(1, slot.count);
		Assert.True(slot.img.enabled);
	}

	// J13 after New game: the scene's entry is the checkpoint
	[Fact]
	public void AfterNewGameHitAndRestartReturnsToTheEntry()
	{
		Boot();
		Press(0, 30);
		Player("Main cha!").transform.position = new Vector3(4, -1, 0);
		PlayControllManager.instance.HitAndRestart("");
		StandIn.Frame(120);
		Assert.Equal(Start(), Player("Main cha!").transform.position);
	}

	[Fact]
	public void AfterNewGameGameOverAndSubmitReturnToTheEntry()
	{
		Boot();
		Press(0, 30);
		PlayControllManager.instance.SetLife(1);
		Player("Main cha!").transform.position = new Vector3(4, -1, 0);
		// Hit rather than HitAndRestart takes the last heart, so game over is reached through an
		// ordinary hit as well.
		PlayControllManager.instance.Hit();
		StandIn.Frame(300);
		StandIn.SetButton("Submit", true);
		StandIn.Frame(1);
		StandIn.ReleaseAll();
		StandIn.Frame(120);
		Assert.Equal(Start(), Player("Main cha!").transform.position);
	}

	[Fact]
	public void ACheckpointAskedForDuringAnEventIsTakenWhenTheEventEnds()
	{
		Boot();
		Press(0, 30);
		// Deleting the entry's file lets CheckExistOfSaveData tell whether the requested
		// checkpoint has been written yet.
		System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "SaveData66.es3")); // the entry's checkpoint
		GameObject worker = GameObject.Find("Worker");
		GameManager.instance.StartCoroutine(GameManager.instance.EventHandler(new List<string> { "WAIT_1" }, "Wait", worker, worker.GetComponent<InteractionObject>(), null, true));
		SaveManager.instance.SaveCheckPointByEventHandler();
		StandIn.Frame(30);
		// At 30 frames the WAIT_1 event is still running and no file exists. By 90 frames it has
		// ended and the held request has been saved.
		Assert.False(SaveManager.instance.CheckExistOfSaveData(66));
		StandIn.Frame(60);
		Assert.True(SaveManager.instance.CheckExistOfSaveData(66));
	}
}
