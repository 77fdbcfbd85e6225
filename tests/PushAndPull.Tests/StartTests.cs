/*
 * Checks the boot, where New game places the party, the scene helpers, the demo ending, the
 * opening, and quitting from the title. A module initializer points the persistent data path at a
 * folder for this process before any test code runs. Tests in the assembly run one at a time
 * because they all share the one StandIn world.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in is one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSaves
{
	// The tests' saves go to a folder of their own (Host.Boot empties it), never to the product's.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init() { StandIn.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PushAndPull-" + System.Environment.ProcessId); }
}

public class StartTests
{
	static string[] Scenes() { return SceneManager.GetAllScenes().Select(s => s.name).ToArray(); }

	[Fact]
	public void BootWakesTheManagersAndLoadsTheCharacterInfos()
	{
		Host.Boot();
		Assert.NotNull(GameManager.instance);
		Assert.NotNull(PlayControllManager.instance);
		Assert.NotNull(CameraManager.instance);
		Assert.NotNull(UIManager.instance);
		Assert.NotNull(InventoryManager.instance);
		Assert.Equal("바라빈", GameManager.instance.CharacterInfos["Barabin"].name);
		Assert.Equal(new[] { "Lobby" }, Scenes());
		Assert.Empty(Object.FindObjectsOfType<PlayerCharacter>());
	}

	[Fact]
	public void NewGameEntersTheSceneWithThePartyAtStartTR()
	{
		Host.Boot();
		Host.Lobby.NewGame();
		StandIn.Frame(30);
		Assert.Equal(new[] { "DemoFactoryScene" }, Scenes());
		// Sorting by MyPlayerNumber puts the party in the order that Host.Party lists.
		var party = Object.FindObjectsOfType<PlayerCharacter>().OrderBy(p => p.MyPlayerNumber).ToArray();
		Assert.Equal(Host.Party, party.Select(p => p.name));
		Vector3 start = GameObject.Find("StartTR").transform.position;
		for (int i = 0; i < party.Length; i++)
			Assert.Equal(start + new Vector3(i, 0, 0), party[i].transform.position);
		Assert.Same(party[0], PlayControllManager.instance.currentPlayer);
		Assert.Equal(10, PlayControllManager.instance.GetLife());
	}

	[Fact]
	public void SceneHelpersLoadAndRemoveScenes()
	{
		Host.Boot();
		Host.Lobby.NewGame();
		StandIn.Frame(30);
		StandIn.RegisterScene("Extra", () => new GameObject("ExtraThing"));
		bool saved = false;
		// The handler shows that EnterScene with true asks for a checkpoint. It is removed before
		// the asserts so it does not outlive the test.
		SaveManager.SaveEventFunc onSave = () => saved = true;
		SaveManager.SaveCheckPointEvent += onSave;
		GameManager.instance.EnterScene("Extra", true);
		StandIn.Frame(30);
		SaveManager.SaveCheckPointEvent -= onSave;
		Assert.Equal(new[] { "DemoFactoryScene", "Extra" }, Scenes());
		Assert.True(saved);
		GameManager.instance.RemoveScene("Extra");
		StandIn.Frame(2);
		Assert.Null(GameObject.Find("ExtraThing"));
		GameManager.instance.RemoveSceneAllScene();
		StandIn.Frame(2);
		// RemoveSceneAllScene leaves only EmptyScene loaded.
		Assert.Equal(new[] { "EmptyScene" }, Scenes());
	}

	[Fact]
	public void DemoEnddingReturnsToTheTitleAfterFiveSeconds()
	{
		Host.Boot();
		Host.Lobby.NewGame();
		StandIn.Frame(30);
		StandIn.RegisterScene("End", () => new GameObject("End").AddComponent<DemoEndding>());
		SceneManager.LoadScene("End");
		// At 60 frames a second, the End scene still stands after four seconds and has given way
		// to the title after six.
		StandIn.Frame(60 * 4);
		Assert.Equal(new[] { "End" }, Scenes());
		StandIn.Frame(60 * 2);
		Assert.Equal(new[] { "DemoLobbyScene" }, Scenes());
	}

	[Fact]
	public void TheOpeningGoesToItsNextSceneAndTheEndingLetsGoOfTheGame()
	{
		Host.Boot();
		var opening = new GameObject("Opening").AddComponent<SampleOpening>();
		opening.nextSc = "DemoFactoryScene";
		opening.NextSc();
		StandIn.Frame(2);
		Assert.Equal(new[] { "DemoFactoryScene" }, Scenes());
		new GameObject("Ending").AddComponent<SampleEndingScene>();
		StandIn.Frame(2);
		// == is used so that a destroyed Unity object, which compares equal to null, also counts
		// as gone.
		Assert.True(GameManager.instance == null);
	}

	[Fact]
	public void VerticalSelectsCloseGameAndSubmitQuits()
	{
		Host.Boot();
		// Three steps down from the first title button reach close game, and Click submits it.
		Host.Navigate(-1);
		Host.Navigate(-1);
		Host.Navigate(-1);
		Host.Click();
		Assert.True(StandIn.QuitRequested);
	}
}
