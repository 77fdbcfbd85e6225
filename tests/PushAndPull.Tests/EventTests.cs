/*
 * Runs event scripts end to end. Each test boots the host, registers inline JSON event files under
 * object names, builds a small scene through a callback, and enters it with
 * GameManager.EnterScene. It then drives buttons and axes frame by frame and checks completed
 * conditions, item counts, balloons, positions and flags. Enter or AtWorker must run first,
 * because they set up the singletons (GameManager, PlayControllManager, InventoryManager) that
 * every later helper reads. Press, Walk and Until are the only ways time moves forward. Tests that
 * hook static save or memory events remove their handlers in finally, so later tests never see
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Event data and the event script (J14-J21). Event files are written inline (' for ") and registered
// as Resources/EventData/Evt/<object>; the scene "Evt" is entered the game's way.
public class EventTests
{
	/// <summary>
	/// GameManager.instance is read again on every access, so after Host.Boot this points at the
	/// instance that is current now, not one captured earlier.
	/// </summary>
	static GameManager GM { get { return GameManager.instance; } }

	/// <summary>
	/// Uses Host.Party as the party when the test does not name one.
	/// </summary>
	static PlayerCharacter Enter(Action build, params (string obj, string json)[] events) { return Enter(build, Host.Party, events); }

	/// <summary>
	/// Boot runs first, then the party is set and the event files are registered, all before
	/// EnterScene. The scene builder always creates Grid and StartTR before the test's own objects.
	/// Thirty frames then pass before the current player is read and returned.
	/// </summary>
	static PlayerCharacter Enter(Action build, string[] party, params (string obj, string json)[] events)
	{
		Host.Boot();
		PlayControllManager.instance.formATeam = party;
		// Each apostrophe becomes a double quote, so {'list':{}} is read as {"list":{}}. A Worker
		// file is registered at EventData/Evt/Worker, and its TextAsset is named Worker.
		foreach (var e in events)
			StandIn.RegisterPrefab("EventData/Evt/" + e.obj, new TextAsset(e.json.Replace('\'', '"')) { name = e.obj });
		StandIn.RegisterScene("Evt", () =>
		{
			Host.Obj("Grid").AddComponent<Grid>();
			Host.Obj("StartTR");
			build();
		});
		GM.EnterScene("Evt", false);
		StandIn.Frame(30);
		return PlayControllManager.instance.currentPlayer;
	}

	// Worker, an NPC one tile below StartTR, where the player faces
	static PlayerCharacter AtWorker(string json, params string[] party)
	{
		// With no party names passed, Host.Party is used. The Worker stands one tile below the
		// start point, at (0,-1).
		var p = Enter(() => Npc("Worker", 0, -1), party.Length > 0 ? party : Host.Party, ("Worker", json));
		// Facing down points the player at the Worker's tile, which the A Button presses in the
		// tests rely on.
		p.TurnToDirection(Vector2.down);
		return p;
	}

	// the worker's balloon, once it shows a whole page and its next button
	static DialogueBallon WorkerPage()
	{
		DialogueBallon b = null;
		// The assignment inside the lambda keeps the latest balloon in b. Unity's bool conversion
		// is false while no balloon exists, so the check stops before reading isTalk or
		// nextButton.
		Until(() => (b = GameObject.Find("Worker").GetComponentInChildren<DialogueBallon>()) && b.isTalk && b.currentBallonObj.nextButton.gameObject.activeSelf);
		return b;
	}

	static NonPlayerCharacter Npc(string name, float x, float y)
	{
		// Besides the character component, an NPC gets the NPC tag and an InteractionObject, which
		// is what event files attach to.
		var npc = Host.Character<NonPlayerCharacter>(name);
		npc.tag = "NPC";
		npc.gameObject.AddComponent<InteractionObject>();
		npc.transform.position = new Vector3(x, y, 0);
		return npc;
	}

	static InteractionObject Io(string name) { return GameObject.Find(name).GetComponent<InteractionObject>(); }
	/// <summary>
	/// True once the condition has been completed at least once; the count is not checked.
	/// </summary>
	static bool Done(string condition) { return GM.completedEvnets.ContainsKey(condition); }

	/// <summary>
	/// The button is held for two frames and released for one, so two Press calls in a row count as
	/// two separate presses, not one long hold.
	/// </summary>
	static void Press(string button)
	{
		StandIn.SetButton(button, true);
		StandIn.Frame(2);
		StandIn.SetButton(button, false);
		StandIn.Frame(1);
	}

	/// <summary>
	/// done is checked before each frame, for at most frames steps (900 by default), and then
	/// asserted once more. A condition that never comes true therefore fails the test; with frames
	/// 60 it gives up after 60 frames.
	/// </summary>
	static void Until(Func<bool> done, int frames = 900)
	{
		for (int i = 0; i < frames && !done(); i++) StandIn.Frame(1);
		Assert.True(done());
	}

	static void AddKeyItem()
	{
		// Registers the item's info as consumable. Without it, AddItem and the item results in
		// these tests would have no info to work with.
		InventoryManager.instance.itemInfos.Add("열쇠", new ItemInfo { id = "열쇠", name = "열쇠", isConsumable = true });
	}

	static int Count(string item)
	{
		// Returns the count of the first saved entry with that name, or 0 when the inventory holds
		// none.
		var d = InventoryManager.instance.itemSaveDatas.FirstOrDefault(i => i.name == item);
		return d == null ? 0 : d.cnt;
	}

	// J14
	[Fact]
	public void EventFilesAttachToTheirObjectsAndConditionsSortTheEvents()
	{
		Enter(() =>
		{
			Npc("Worker", 0, -1);
			Host.Obj("Sign").AddComponent<InteractionObject>();
		},
		("Worker", "{'list':{'first':{'unEvent':['met']},'after':{'nEvent':['met']},'twice':{'morenEvent':{'met':2}},'once':{'lessnEvent':{'met':1}}}}"),
		("Sign", "{'list':{'key':{'nItem':['열쇠']},'nokey':{'unItem':['열쇠']},'use':{'useItem':'열쇠'},'ray':{'isRay':true}}}"));
		var worker = Io("Worker");
		var sign = Io("Sign");
		// With no conditions set, only 'first' (unEvent met) fits the Worker. With an empty
		// inventory, only 'nokey' (unItem) fits the Sign.
		Assert.Equal(new[] { "first" }, worker.satisfiedEvents.Select(e => e.Key));
		Assert.Equal(new[] { "nokey" }, sign.satisfiedEvents.Select(e => e.Key));
		// Item events and ray events are held in their own tables, not in satisfiedEvents.
		Assert.True(sign.satisfiedEventsByItem.ContainsKey("use"));
		Assert.True(sign.satisfiedEventsWithRayChecker.ContainsKey("ray"));

		// With met at 1: 'after' fits (nEvent), 'once' fits (lessnEvent met:1 accepts 1), and
		// 'twice' does not (morenEvent met:2). The keys are sorted so the check does not depend on
		// the order satisfiedEvents yields.
		GM.AddCondition("met");
		Assert.Equal(new[] { "after", "once" }, worker.satisfiedEvents.Select(e => e.Key).OrderBy(k => k));
		// With met at 2, 'once' drops out and 'twice' comes in, so both thresholds include the
		// boundary value.
		GM.AddCondition("met");
		Assert.Equal(new[] { "after", "twice" }, worker.satisfiedEvents.Select(e => e.Key).OrderBy(k => k));

		AddKeyItem();
		InventoryManager.instance.AddItem("열쇠");
		// Once the item is owned, 'nokey' fails and 'key' (nItem) fits.
		Assert.Equal(new[] { "key" }, sign.satisfiedEvents.Select(e => e.Key));
	}

	// J14: the shipped file Resources/EventData/DemoFactoryScene/Worker.json is read from disk and attached
	[Fact]
	public void TheDemoFactoryWorkerGetsItsShippedEvents()
	{
		Host.Boot();
		// NewGame enters the shipped scene rather than the Evt scene, so the Worker here is the
		// one set up by the game itself.
		Host.Lobby.NewGame();
		StandIn.Frame(30);
		Assert.Equal(new[] { "인사" }, Io("Worker").satisfiedEvents.Select(e => e.Key));
		GM.AddCondition("인사");
		// Completing 인사 swaps the Worker's fitting event from 인사 to 다시.
		Assert.Equal(new[] { "다시" }, Io("Worker").satisfiedEvents.Select(e => e.Key));
	}

	// J14: of the satisfied events the last one whose talker and group size fit runs
	[Fact]
	public void TheLastEventWhoseTalkerAndGroupFitIsTheOneThatRuns()
	{
		var main = Enter(() => Host.Obj("Sign").AddComponent<InteractionObject>(),
			("Sign", "{'list':{'plain':{'interactionData':['RESULT_plain']},'forMain':{'currentPlayer':'Main cha!','interactionData':['RESULT_main']}," +
			"'forFive':{'currentGroupLength':5,'interactionData':['RESULT_five']}}," +
			"'eventResult':{'plain':{'ResultCompleteEvent':['plain']},'main':{'ResultCompleteEvent':['main']},'five':{'ResultCompleteEvent':['five']}}}"));
		var io = Io("Sign");
		// Main cha! talks first. 'forMain' is the later event that fits this talker, so
		// RESULT_main runs.
		io.StartCoroutine(io.EventOccur(false, main));
		Until(() => Done("main"));
		// Barabin is not Main cha!, so 'forMain' does not fit and 'plain' runs instead.
		io.StartCoroutine(io.EventOccur(false, GameObject.Find("Barabin").GetComponent<PlayerCharacter>()));
		Until(() => Done("plain"));
		StandIn.Frame(10);
		// main still at 1 shows the second talk did not run it again. 'five' never runs, because
		// its group size did not fit either talker.
		Assert.Equal(1, GM.completedEvnets["main"]);
		Assert.False(Done("five"));
	}

	// J14: an empty talker and no group size ask for nothing, so the event runs for whoever talks
	[Fact]
	public void AnEventWithAnEmptyTalkerRunsForAnyone()
	{
		var main = Enter(() => Host.Obj("Sign").AddComponent<InteractionObject>(),
			("Sign", "{'list':{'any':{'currentPlayer':'','interactionData':['RESULT_any']}},'eventResult':{'any':{'ResultCompleteEvent':['any']}}}"));
		var io = Io("Sign");
		io.StartCoroutine(io.EventOccur(false, main));
		// A 60-frame budget is enough here, because the event has only a result line to run.
		Until(() => Done("any"), 60);
	}

	// J15
	[Fact]
	public void ANpcTalksPageByPageUnderItsNameAndWaitsForA()
	{
		// The TALK fields split on underscores: speaker, balloon type, typing speed, text, and
		// WAIT. @BREAK@ splits the text into the pages Hello and Bye. isCrtlBlock holds the
		// control block until the event ends.
		AtWorker("{'list':{'hi':{'isCrtlBlock':true,'interactionData':['TALK_Worker_NORMAL_0.1_Hello@BREAK@Bye_WAIT','RESULT_done']}},'eventResult':{'done':{'ResultCompleteEvent':['talked']}}}");
		Press("A Button");
		var b = WorkerPage();
		// The name shown is 작업자, not the object name Worker.
		Assert.Equal("작업자", b.currentBallonObj.NameText.text);
		// A finished page ends with an empty transparent color tag.
		Assert.Equal("Hello<color=#00000000></color>", b.currentBallonObj.DialogueText.text);
		Assert.True(GM.GetCRTLBlockFlag());
		// Even 60 frames later the page still starts with Hello, because a WAIT page stays up
		// until A is pressed.
		StandIn.Frame(60);
		Assert.StartsWith("Hello", b.currentBallonObj.DialogueText.text);

		Press("A Button");
		Until(() => b.currentBallonObj.nextButton.gameObject.activeSelf);
		Assert.Equal("Bye<color=#00000000></color>", b.currentBallonObj.DialogueText.text);
		// The RESULT line after the talk has not run yet, because the talk is still waiting on its
		// last page.
		Assert.False(Done("talked"));
		Press("A Button");
		// !b turns true once Unity has destroyed the balloon.
		Until(() => !b);
		Assert.True(Done("talked"));
		Assert.False(GM.GetCRTLBlockFlag());
	}

	// J15: THINK/SHOUT/CALL pick their balloons; a talk without WAIT goes away on its own
	[Fact]
	public void TalkTypesPickTheirBalloons()
	{
		AtWorker("{'list':{'hi':{'interactionData':['TALK_Worker_THINK_0.1_Hmm_WAIT','TALK_Worker_SHOUT_0.1_Hey_1']}}}");
		// The prefabs are set after entry but before A is pressed; they are picked up when the
		// talk lines run.
		GM.ThinkDialogueBallonPrefab = Host.Balloon<DialogueBallon>("Think");
		GM.ShoutDialogueBallonPrefab = Host.Balloon<DialogueBallon>("Shout");
		Press("A Button");
		var b = WorkerPage();
		Assert.StartsWith("Think", b.name);
		Press("A Button");
		// The THINK page waits for A. The SHOUT balloon then replaces it.
		Until(() => (b = GameObject.Find("Worker").GetComponentInChildren<DialogueBallon>()) && b.name.StartsWith("Shout"));
		Until(() => b.isTalk && b.currentBallonObj.DialogueText.text.StartsWith("Hey"));
		// The SHOUT line ends in 1 and has no WAIT, so its balloon goes away within 80 frames
		// without any input.
		Until(() => !b, 80);
	}

	// J15: the text after a line's last closing tag types on after it, the tags kept whole
	[Fact]
	public void TextAfterATagTypesOnAfterIt()
	{
		AtWorker("{'list':{'hi':{'interactionData':['TALK_Worker_NORMAL_0.1_<color=red>A</color> bc_WAIT']}}}");
		Press("A Button");
		var b = WorkerPage();
		// The tags around A stay whole, and " bc" follows them before the closing transparent tag.
		Assert.Equal("<color=red>A</color> bc<color=#00000000></color>", b.currentBallonObj.DialogueText.text);
	}

	// J16
	[Fact]
	public void AChoiceMovesWithVerticalAndJumpsToThePickedBranch()
	{
		// CHOICE fields: speaker, title, then label and branch pairs (Yes to yes, No to no). The
		// BREAK after RESULT_yes stops the yes branch from running on into BRANCH_no.
		AtWorker("{'list':{'ask':{'isCrtlBlock':true,'interactionData':['CHOICE_Worker_Pick one_Yes_yes_No_no','BRANCH_yes','RESULT_yes','BREAK','BRANCH_no','RESULT_no']}}," +
			"'eventResult':{'yes':{'ResultCompleteEvent':['yes']},'no':{'ResultCompleteEvent':['no']}}}");
		Press("A Button");
		SelectionBallon s = null;
		Until(() => (s = GameObject.Find("Worker").GetComponentInChildren<SelectionBallon>()) && s.currentBallonObj.selectionButton[0].gameObject.activeSelf);
		Assert.Equal("Pick one", s.currentBallonObj.NameText.text);
		// Each label is followed by a newline, including the last one.
		Assert.Equal("Yes\nNo\n", s.currentBallonObj.DialogueText.text);
		// When the choice opens, only the first row's marker is active.
		Assert.False(s.currentBallonObj.selectionButton[1].gameObject.activeSelf);
		StandIn.Frame(40);

		// Holding Vertical at -1 for 30 frames moves the marker down one row, from Yes to No.
		StandIn.SetAxis("Vertical", -1);
		StandIn.Frame(30);
		StandIn.ReleaseAll();
		Assert.False(s.currentBallonObj.selectionButton[0].gameObject.activeSelf);
		Assert.True(s.currentBallonObj.selectionButton[1].gameObject.activeSelf);
		StandIn.Frame(15);
		// Submit picks the marked row, so only the no branch's result runs.
		Press("Submit");
		Until(() => !s);
		StandIn.Frame(10);
		Assert.True(Done("no"));
		Assert.False(Done("yes"));
	}

	// J17: MOVE, ACT, JUMP, WAIT, FOLLOW, JUMPEVENT, BREAK
	[Fact]
	public void ScriptCommandsMoveTurnJumpWaitFollowAndBreak()
	{
		// In main: the Worker walks to (-2,-1), which the script waits for, then turns up. JUMP
		// skips RESULT_skipped and goes to BRANCH_later. WAIT_1 pauses, FOLLOW makes the Worker
		// trail Main cha!, and JUMPEVENT hands over to 'next'. In 'next', RESULT_a runs and then
		// BREAK stops before RESULT_b.
		var p = AtWorker("{'list':{'next':{'interactionData':['RESULT_a','BREAK','RESULT_b']}," +
			"'main':{'isCrtlBlock':true,'interactionData':['MOVE_Worker_WORLDPOS_(-2,-1)_WAIT','ACT_Worker_TurnToUp','JUMP_later','RESULT_skipped','BRANCH_later','WAIT_1','FOLLOW_Worker_Main cha!','JUMPEVENT_next']}}," +
			"'eventResult':{'a':{'ResultCompleteEvent':['a']},'b':{'ResultCompleteEvent':['b']},'skipped':{'ResultCompleteEvent':['skipped']}}}");
		var worker = GameObject.Find("Worker").GetComponent<NonPlayerCharacter>();
		Press("A Button");
		Until(() => worker.transform.position == new Vector3(-2, -1, 0) && worker.GetCurretDirect() == Vector3.up);
		float arrived = Time.time;
		Until(() => Done("a"));
		// The window of 1 to 1.3 seconds covers WAIT_1 plus the frames the jump takes.
		Assert.InRange(Time.time - arrived, 1f, 1.3f);
		Assert.Same(p.gameObject, worker.GetFollowTarget());
		StandIn.Frame(30);
		Assert.False(Done("skipped"));
		Assert.False(Done("b"));
		// The control block from main is released once the jumped-to event ends.
		Assert.False(GM.GetCRTLBlockFlag());
	}

	// J17: MOVE on an object that is no character places it (WORLDPOS) or shifts it (LOCALPOS)
	[Fact]
	public void MoveCommandsPlaceObjectsThatAreNoCharacters()
	{
		AtWorker("{'list':{'move':{'interactionData':['MOVE_Crate_WORLDPOS_(3,3)','MOVE_Barrel_LOCALPOS_(1,-2)','RESULT_moved']}},'eventResult':{'moved':{'ResultCompleteEvent':['moved']}}}");
		// Crate and Barrel are created after entry. The commands look them up only when they run.
		Host.Obj("Crate");
		Host.Obj("Barrel").transform.position = new Vector3(4, 1, 0);
		Press("A Button");
		Until(() => Done("moved"));
		Assert.Equal(new Vector3(3, 3, 0), GameObject.Find("Crate").transform.position);
		// WORLDPOS sets Crate to (3,3). LOCALPOS shifts Barrel from (4,1) by (1,-2), to (5,-1).
		Assert.Equal(new Vector3(5, -1, 0), GameObject.Find("Barrel").transform.position);
	}

	// J17: CAM_MOVE to a point waits until the camera is there, to an object with 0 it snaps, and the camera
	// goes back to the player when the event ends
	[Fact]
	public void CameraLinesMoveTheCameraWhichReturnsToThePlayerAtTheEnd()
	{
		var p = AtWorker("{'list':{'cam':{'isCrtlBlock':true,'interactionData':['CAM_MOVE_(5,3)_1_WAIT','RESULT_far','WAIT_0.5','CAM_MOVE_Worker_0','WAIT_0.5']}}," +
			"'eventResult':{'far':{'ResultCompleteEvent':['far']}}}");
		Press("A Button");
		Until(() => Done("far"));
		// RESULT_far only runs after the WAIT on the camera move, so by then the camera is within
		// one unit of (5,3).
		Assert.True(Vector2.Distance(Camera.main.transform.position, new Vector2(5, 3)) <= 1);
		Until(() => CameraManager.instance.GetCamTarget() == GameObject.Find("Worker"));
		// The camera first targets the Worker through CAM_MOVE_Worker_0, then goes back to the
		// player once the event ends.
		Until(() => CameraManager.instance.GetCamTarget() == p.gameObject);
	}

	// J18: conditions, items, memory, destroyed field objects, checkpoint
	[Fact]
	public void ResultsChangeConditionsItemsMemoryFieldObjectsAndSaveACheckpoint()
	{
		AtWorker("{'list':{'give':{'isCrtlBlock':true,'interactionData':['RESULT_all']}},'eventResult':{'all':{" +
			"'ResultCompleteEvent':['a','a','b','c'],'RemoveOneCompleteEvent':['a','c'],'RemoveAllCompleteEvent':['b']," +
			"'ResultAcquireItem':['열쇠:3'],'ResultRemoveItem':['열쇠'],'ResultAddMemory':['page1'],'ResultDestroyFo':['Crate'],'ResultSaveCheckPoint':true}}}");
		Host.Obj("Crate");
		AddKeyItem();
		string memory = null;
		int saved = 0;
		GameManager.AddMemoryEventFunc onMemory = m => memory = m;
		SaveManager.SaveEventFunc onSave = () => saved++;
		GameManager.AddMemoryEvent += onMemory;
		SaveManager.SaveCheckPointEvent += onSave;
		try
		{
			Press("A Button");
			// The checkpoint save is what the test waits for before checking the other results.
			Until(() => saved == 1);
		}
		finally
		{
			// Both events are static, so the handlers are removed even when the wait fails.
			GameManager.AddMemoryEvent -= onMemory;
			SaveManager.SaveCheckPointEvent -= onSave;
		}
		Assert.Equal(1, GM.completedEvnets["a"]);
		Assert.False(Done("b"));
		Assert.False(Done("c"));
		Assert.Equal(2, Count("열쇠"));
		Assert.Equal("page1", memory);
		Assert.Null(GameObject.Find("Crate"));
	}

	// J18: an NPC joins the party (becomes its PlayerCharacter) and leaves it again
	[Fact]
	public void ResultsTurnAnNpcIntoAPartyMemberAndBack()
	{
		// The party is only Main cha!, so Barabin starts as an NPC standing below the start point.
		var p = Enter(() => Npc("Barabin", 0, -1), new[] { "Main cha!" },
			("Barabin", "{'list':{'join':{'unEvent':['joined'],'interactionData':['RESULT_join']},'leave':{'nEvent':['joined'],'interactionData':['RESULT_leave']}}," +
			"'eventResult':{'join':{'ResultCompleteEvent':['joined'],'ResultFromNpcToPc':['Barabin']},'leave':{'ResultFromPcToNpc':['Barabin']}}}"));
		var barabin = GameObject.Find("Barabin");
		p.TurnToDirection(Vector2.down);
		Press("A Button");
		// Joining swaps the NonPlayerCharacter for a BarabinCharacter on the same GameObject.
		Until(() => barabin.GetComponent<BarabinCharacter>());
		StandIn.Frame(10);
		Assert.Null(barabin.GetComponent<NonPlayerCharacter>());
		Assert.Contains(barabin.GetComponent<BarabinCharacter>(), PlayControllManager.instance.GetMyGroup(p));

		// 'joined' is now completed, so 'leave' is the event that fits this talk.
		var io = barabin.GetComponent<InteractionObject>();
		io.StartCoroutine(io.EventOccur(false, p));
		Until(() => barabin.GetComponent<NonPlayerCharacter>());
		StandIn.Frame(10);
		Assert.Null(barabin.GetComponent<PlayerCharacter>());
		// After leaving, the group is back to the main character alone.
		Assert.Equal(new[] { p }, PlayControllManager.instance.GetMyGroup(p));
	}

	/// <summary>
	/// Builds an inactive telephone with the Animator, number text and first button that Dial uses,
	/// and registers it as GM.TelephoneObject.
	/// </summary>
	static Dial Telephone()
	{
		var g = Host.Obj("Telephone");
		var dial = g.AddComponent<Dial>();
		dial.ani = g.AddComponent<Animator>();
		dial.currentNumberText = Host.Obj("Number", g.transform).AddComponent<Text>();
		dial.firstButton = Host.Obj("1", g.transform).AddComponent<Button>();
		g.SetActive(false);
		GM.TelephoneObject = g;
		return dial;
	}

	/// <summary>
	/// DIAL options map numbers to targets: 123 to branch home, * to hangup, DEFALUT to branch
	/// wrong. BREAK ends the home branch before BRANCH_wrong.
	/// </summary>
	const string Call = "{'list':{'call':{'isCrtlBlock':true,'interactionData':['DIAL_TELEPHONE_123/home_*/hangup_DEFALUT/wrong','BRANCH_home','RESULT_home','BREAK','BRANCH_wrong','RESULT_wrong']}}," +
		"'eventResult':{'home':{'ResultCompleteEvent':['home']},'wrong':{'ResultCompleteEvent':['wrong']}}}";

	static void Dialing(Dial dial)
	{
		Press("A Button");
		// The keypad counts as up once its object is active and its animator is running. Five more
		// frames pass before any key is pressed.
		Until(() => dial.gameObject.activeSelf && dial.ani.enabled);
		StandIn.Frame(5);
	}

	// J19
	[Fact]
	public void TheTelephoneCallsTheNumberDialledAndJumpsToItsBranch()
	{
		AtWorker(Call);
		var dial = Telephone();
		Dialing(dial);
		dial.PressButton(1);
		dial.PressButton(2);
		// After 1 and 2 the number is still incomplete, so nothing is sent yet.
		Assert.False(dial.isSend);
		dial.PressButton(3);
		// Dashes are removed, so only the digits are compared.
		Assert.Equal("123", dial.currentNumberText.text.Replace("-", ""));
		Until(() => !GM.GetCRTLBlockFlag());
		Assert.True(Done("home"));
		Assert.False(Done("wrong"));
		// The dialled number is cleared once the call is handled.
		Assert.Equal("", dial.currentNumberString);
	}

	// J19: a number no option has goes to DEFALUT; hanging up on an empty number ends the event
	[Fact]
	public void AnUnknownNumberGoesToTheDefaultAndHangingUpEndsTheEvent()
	{
		AtWorker(Call);
		var dial = Telephone();
		Dialing(dial);
		// 9 matches no listed number, so the DEFALUT option's branch runs.
		dial.PressButton(9);
		dial.PressSend();
		Until(() => !GM.GetCRTLBlockFlag());
		Assert.True(Done("wrong"));
		Assert.False(Done("home"));

		StandIn.Frame(30);
		Dialing(dial);
		// Hanging up with nothing dialled ends the event without running any branch, so 'wrong'
		// stays at 1.
		dial.PressCandle();
		Until(() => !GM.GetCRTLBlockFlag());
		Assert.Equal(1, GM.completedEvnets["wrong"]);
		Assert.False(Done("home"));
	}

	// J19: the keypad keeps the numbers it was given, so a second call with the same list connects too
	[Fact]
	public void ASecondCallWithTheSameNumbersConnectsToo()
	{
		AtWorker(Call);
		var dial = Telephone();
		dial.gameObject.SetActive(true);
		// The same list object is passed to both calls.
		var numbers = new List<string> { "123" };
		for (int call = 0; call < 2; call++)
		{
			dial.StartCoroutine(dial.MakeCall(GameObject.Find("Worker"), numbers));
			StandIn.Frame(2);
			dial.PressButton(1);
			dial.PressButton(2);
			dial.PressButton(3);
			Assert.True(dial.isSend);
			StandIn.Frame(40);
			// Init resets the keypad between the two calls.
			dial.Init();
		}
	}

	// J20
	[Fact]
	public void UsingAnItemOnAnObjectOrAnNpcRunsItsItemEvent()
	{
		Enter(() =>
		{
			Npc("Worker", 0, -1);
			var safe = Host.Obj("Safe");
			safe.tag = "FO";
			safe.AddComponent<InteractionObject>();
			safe.AddComponent<FieldObject>();
		},
		("Safe", "{'list':{'open':{'useItem':'열쇠','interactionData':['RESULT_open']},'talk':{'interactionData':['RESULT_talk']}}," +
			"'eventResult':{'open':{'ResultCompleteEvent':['opened'],'ResultRemoveItem':['열쇠']},'talk':{'ResultCompleteEvent':['talk']}}}"),
		("Worker", "{'list':{'gift':{'useItem':'열쇠','unEvent':['gift'],'interactionData':['RESULT_gift']},'other':{'useItem':'돌','interactionData':['RESULT_other']}," +
			"'more':{'useItem':'열쇠','interactionData':['RESULT_more']}},'eventResult':{'gift':{'ResultCompleteEvent':['gift']},'other':{'ResultCompleteEvent':['other']},'more':{'ResultCompleteEvent':['more']}}}"));
		AddKeyItem();
		InventoryManager.instance.AddItem("열쇠");
		InventoryManager.instance.AddItem("열쇠");
		var main = UnityEngine.Object.FindObjectOfType<MainCharacter>();
		// The held item is what UseItem and AttempUseItem read for the main character.
		main.item = InventoryManager.instance.itemInfos["열쇠"];

		// The Safe's 'open' event runs on this key, not 'talk'. Its result uses up one of the two
		// keys, leaving 1.
		GameObject.Find("Safe").GetComponent<FieldObject>().UseItem(main);
		Until(() => Done("opened"));
		Assert.False(Done("talk"));
		Assert.Equal(1, Count("열쇠"));

		GameObject.Find("Worker").GetComponent<NonPlayerCharacter>().AttempUseItem(main);
		// gift, used up by its own result, leaves the loop going on to the next event of the same item
		Until(() => Done("more"));
		Assert.True(Done("gift"));
		// 'other' requires a different item, so it is skipped.
		Assert.False(Done("other"));
	}

	/// <summary>
	/// Builds an event tile at (x,y) on the Tile layer, with an InteractionObject for its event
	/// file and a T behaviour with isOne set.
	/// </summary>
	static GameObject Tile<T>(string name, float x, float y) where T : TileInterction
	{
		var g = Host.Obj(name, null, "Tile");
		g.transform.position = new Vector3(x, y, 0);
		Host.Box(g, true);
		g.AddComponent<InteractionObject>();
		g.AddComponent<T>().isOne = true;
		return g;
	}

	/// <summary>
	/// The axis is held for 20 frames and then released for 40. From the start point, a Horizontal
	/// value of -1 moves the player one tile, to (-1,0).
	/// </summary>
	static void Walk(string axis, float v)
	{
		StandIn.SetAxis(axis, v);
		StandIn.Frame(20);
		StandIn.ReleaseAll();
		StandIn.Frame(40);
	}

	// J21 (and SCENE_): stepping on an event tile runs its event, here into another scene
	[Fact]
	public void SteppingOnAnEventTileRunsItsEvent()
	{
		Enter(() => Tile<TileInterction>("Door", -1, 0),
			("Door", "{'list':{'step':{'interactionData':['RESULT_step','SCENE_Evt2']}},'eventResult':{'step':{'ResultCompleteEvent':['stepped']}}}"));
		// Evt2 is registered after Evt is entered but before the step, and its start point is
		// placed at (5,5).
		StandIn.RegisterScene("Evt2", () =>
		{
			Host.Obj("Grid").AddComponent<Grid>();
			Host.Obj("StartTR").transform.position = new Vector3(5, 5, 0);
		});
		StandIn.Frame(30);
		Assert.False(Done("stepped"));
		Walk("Horizontal", -1);
		// The player standing at Evt2's start point shows that SCENE_Evt2 ran after RESULT_step.
		Until(() => PlayControllManager.instance.currentPlayer && PlayControllManager.instance.currentPlayer.transform.position == new Vector3(5, 5, 0));
		Assert.Equal(1, GM.completedEvnets["stepped"]);
	}

	// J21: the checkpoint tile saves, presses its laser buttons, takes its keys away and hands out the
	// key box's boss key, once
	[Fact]
	public void TheCheckpointTileSavesAndHandsOutTheBossKeyOnce()
	{
		Enter(() =>
		{
			var cp = Tile<Darimoon1CheckPoint>("CheckPoint", -1, 0).GetComponent<Darimoon1CheckPoint>();
			// An empty array, so there are no laser buttons to press.
			cp.laserBtns = new LaserButtonObject[0];
			cp.keys = new[] { Host.Obj("Key") };
			var box = Host.Obj("KeyBox");
			box.transform.position = new Vector3(3, 3, 0);
			box.AddComponent<Animator>();
			cp.keyBox = box.AddComponent<KeyBoxObject>();
		},
		("CheckPoint", "{'list':{'cp':{'interactionData':['RESULT_cp']}},'eventResult':{'cp':{'ResultCompleteEvent':['cp'],'ResultSaveCheckPoint':true}}}"));
		int saved = 0;
		SaveManager.SaveEventFunc onSave = () => saved++;
		SaveManager.SaveCheckPointEvent += onSave;
		try
		{
			Walk("Horizontal", -1);
			Until(() => saved == 1);
			var p = PlayControllManager.instance.currentPlayer;
			Assert.True(p.GetBossKey());
			Assert.Null(GameObject.Find("Key"));
			// Stepping off returns the player to (0,0). Stepping back on puts them at (-1,0)
			// again, yet the save count and cp both stay at 1.
			Walk("Horizontal", 1);
			Assert.Equal(Vector3.zero, p.transform.position);
			Walk("Horizontal", -1);
			Assert.Equal(new Vector3(-1, 0, 0), p.transform.position);
			StandIn.Frame(60);
			Assert.Equal(1, GM.completedEvnets["cp"]);
			Assert.Equal(1, saved);
		}
		finally
		{
			SaveManager.SaveCheckPointEvent -= onSave;
		}
	}

	// J21: a ray event runs through EventOccur(true), then holds the ray flag until a move and 2 s
	[Fact]
	public void ARayEventRunsAndHoldsItsFlagUntilTheNextMoveAndTwoSeconds()
	{
		var p = Enter(() => Host.Obj("Camera Eye").AddComponent<InteractionObject>(),
			("Camera Eye", "{'list':{'old':{'isRay':true,'interactionData':['RESULT_old']},'seen':{'isRay':true,'interactionData':['RESULT_seen']}}," +
			"'eventResult':{'old':{'ResultCompleteEvent':['old']},'seen':{'ResultCompleteEvent':['seen']}}}"));
		var io = Io("Camera Eye");
		// EventOccur(false) runs neither ray event.
		io.StartCoroutine(io.EventOccur(false, p));
		StandIn.Frame(30);
		Assert.False(Done("seen"));
		// EventOccur(true) runs only 'seen', the later of the two ray events.
		io.StartCoroutine(io.EventOccur(true, p));
		Until(() => Done("seen"));
		Assert.False(Done("old"));
		// With no movement, the flag is still set after 180 frames.
		StandIn.Frame(180);
		Assert.True(io.recentOccuredEventByRayFlag);
		StandIn.SetAxis("Vertical", 1);
		StandIn.Frame(2);
		StandIn.ReleaseAll();
		// The move is a two-frame press. The flag is still set 100 frames later and clears within
		// 30 frames after that.
		StandIn.Frame(100);
		Assert.True(io.recentOccuredEventByRayFlag);
		StandIn.Frame(30);
		Assert.False(io.recentOccuredEventByRayFlag);
	}

	// J21: the ray fan finds the party members in its rays; its side rays do not reach past a wall beside it
	[Fact]
	public void TheRayFanStopsAtAWallBesideIt()
	{
		Enter(() =>
		{
			// The wall sits at (2,2), directly right of the eye at (1,2).
			Host.Box(Host.Obj("Wall", null, "VisualBlock")).transform.position = new Vector3(2, 2, 0);
			Host.Obj("Eye").transform.position = new Vector3(1, 2, 0);
		});
		var eye = GameObject.Find("Eye").AddComponent<RayChecker>();
		eye.Set(5, 4, Vector2.down, false);
		// The members come back in this order: Barabin, then Main cha!.
		Assert.Equal(new[] { "Barabin", "Main cha!" }, eye.Check().Select(p => p.name));
	}

	// J21: the hint over an "FO" shows while the current player stands next to it facing it, not during events
	[Fact]
	public void TheInteractionHintShowsWhileThePlayerFacesTheObject()
	{
		var p = Enter(() =>
		{
			var sign = Host.Obj("Sign");
			sign.tag = "FO";
			sign.transform.position = new Vector3(0, -1, 0);
			// AddInfomer adds the InteractionInformer child whose Animator carries the Inform
			// flag.
			sign.AddComponent<InteractionObject>().AddInfomer = true;
		},
		("Sign", "{'list':{'read':{'isCrtlBlock':true,'interactionData':['WAIT_1']}}}"));
		var hint = GameObject.Find("Sign").GetComponentInChildren<InteractionInformer>().GetComponent<Animator>();
		p.TurnToDirection(Vector2.down);
		// The hint shows once the player faces the Sign, which stands one tile below.
		Until(() => hint.GetBool("Inform"), 150);
		p.TurnToDirection(Vector2.up);
		StandIn.Frame(2);
		// Turning away clears Inform within two frames; facing the Sign again sets it.
		Assert.False(hint.GetBool("Inform"));
		p.TurnToDirection(Vector2.down);
		StandIn.Frame(2);
		Assert.True(hint.GetBool("Inform"));
		var io = Io("Sign");
		io.StartCoroutine(io.EventOccur(false, p));
		StandIn.Frame(20);
		// While the event's WAIT_1 runs under isCrtlBlock, the hint stays off even though the
		// player still faces the Sign.
		Assert.False(hint.GetBool("Inform"));
	}
}
