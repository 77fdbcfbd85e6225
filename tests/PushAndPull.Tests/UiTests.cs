/*
 * Tests the in-game UI the way a player uses it: the inventory and item window, hearts and
 * invincibility, the system menu, the pause and manual screens, the memory notebook, prompts, the
 * camera, and the JSON file helpers. Each Press holds a button or key for one frame, releases it
 * and runs more frames, so input read on a pressed frame sees exactly one press. Give installs a
 * JSON event list on the factory's Worker, and Run starts script lines on it as an event. Open and
 * Choose reach items through the system menu and the item window, the route a player takes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenvaria.JsonFileDataSystem;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 10: inventory and items, hearts, menus, notebook, prompts, camera, JsonFileSystem.
public class UiTests
{
	static InventoryManager Inv { get { return InventoryManager.instance; } }
	static PlayControllManager Pcm { get { return PlayControllManager.instance; } }
	static UIManager Ui { get { return UIManager.instance; } }
	/// <summary>
	/// Fade is the first Animator under the main camera. The tests read its triggers to see fade,
	/// black out and game over.
	/// </summary>
	static Animator Fade { get { return Camera.main.GetComponentInChildren<Animator>(); } }

	static void NewGame()
	{
		Host.Boot();
		Host.Lobby.NewGame();
		StandIn.Frame(30);
	}

	static void Press(string button, int after = 2)
	{
		StandIn.SetButton(button, true);
		StandIn.Frame(1);
		StandIn.SetButton(button, false);
		StandIn.Frame(after);
	}

	static void Press(KeyCode key, int after = 2)
	{
		StandIn.SetKey(key, true);
		StandIn.Frame(1);
		StandIn.SetKey(key, false);
		StandIn.Frame(after);
	}

	// Runs script lines the way an event does, on the factory's Worker.
	static void Run(params string[] lines)
	{
		var io = GameObject.Find("Worker").GetComponent<InteractionObject>();
		// Three frames let lines that finish at once get done before the caller asserts.
		GameManager.instance.StartCoroutine(GameManager.instance.EventHandler(lines.ToList(), "ui", io.gameObject, io));
		StandIn.Frame(3);
	}

	static void Give(string json)
	{
		// Newtonsoft accepts the unquoted keys and single-quoted strings used in these JSON
		// literals.
		GameObject.Find("Worker").GetComponent<InteractionObject>().SetInteraction(JsonConvert.DeserializeObject<EventList>(json));
	}

	// The inventory as the player meets it: the system menu's Inventory button (below Save), the slot selected,
	// A opens the item window, Submit clicks a button.
	static void Open(int slot)
	{
		Press("System");
		Host.Navigate(-1);
		Host.Click();
		StandIn.Frame(1);
		// Selecting the slot's button directly puts the cursor on that slot without stepping
		// through the others.
		Inv.everySlots[slot].myBtn.Select();
	}

	static void Choose(string button)
	{
		Press("A Button");
		// The window must open from the slot that Open left selected. Choose then picks a button
		// inside it by child name.
		Assert.True(Inv.ClickItemWindow.activeSelf);
		Inv.ClickItemWindow.transform.Find(button).GetComponent<Button>().Select();
		Host.Click();
		StandIn.Frame(5);
	}

	static void OpenAndClick(int slot, string button)
	{
		Open(slot);
		Choose(button);
	}

	[Fact] // J25
	public void ItemsFillSlotsAndTheSlotsCloseTheirGaps()
	{
		NewGame();
		// 돌 gets a consumable info only in this test. 없는아이템 has no info and adds nothing, not even
		// save data.
		Inv.itemInfos.Add("돌", new ItemInfo { id = "돌", name = "돌", isConsumable = true });
		Inv.AddItem("아이템1");
		Inv.AddItem("아이템1");
		Inv.AddItem("노래1");
		Inv.AddItem("돌");
		Inv.AddItem("중요아이템1");
		Inv.AddItem("없는아이템");
		// The two 아이템1 stack in slot 0 as 2, and 노래1 and 돌 take slots 1 and 2. 중요아이템1 goes to
		// everySlots[5], not to consumable slot 3.
		Assert.Equal(new[] { 2, 1, 1, 0 }, Inv.consumableItemSlots.Take(4).Select(s => s.count));
		Assert.Equal("2", Inv.consumableItemSlots[0].myText.text);
		Assert.Equal("노래", Inv.consumableItemSlots[1].myName.text);
		Assert.Same(Inv.itemInfos["중요아이템1"], Inv.everySlots[5].info);
		Assert.Equal(new[] { "아이템1:2", "노래1:1", "돌:1", "중요아이템1:1" }, Inv.itemSaveDatas.Select(d => d.name + ":" + d.cnt));
		// Removing both 아이템1 empties slot 0, and the later items move up to close the gap. The
		// freed last slot shows blank text and a hidden icon, and the save list drops the name in
		// the same order.
		Inv.RemoveItem("아이템1");
		Inv.RemoveItem("아이템1");
		Assert.Equal(new[] { "노래1", "돌", null }, Inv.consumableItemSlots.Take(3).Select(s => s.info?.id));
		Assert.Equal(new[] { 1, 1, 0 }, Inv.consumableItemSlots.Take(3).Select(s => s.count));
		Assert.Equal(new[] { "노래 1 True", "돌 1 True", "  False" }, Inv.consumableItemSlots.Take(3).Select(s => s.myName.text + " " + s.myText.text + " " + s.img.enabled));
		Assert.Equal(new[] { "노래1", "돌", "중요아이템1" }, Inv.itemSaveDatas.Select(d => d.name));
		// A new item takes the first free slot, now 2, not slot 0.
		Inv.AddItem("아이템1");
		Assert.Same(Inv.itemInfos["아이템1"], Inv.consumableItemSlots[2].info);
	}

	[Fact] // J25, J12: the item window's hand button and its Use, which heals with 아이템1
	public void ItemWindowHoldsAndUsesTheSelectedItem()
	{
		NewGame();
		Inv.AddItem("아이템1");
		Inv.AddItem("아이템1");
		// The hit first takes life to 9, so Use has a heart to restore.
		Pcm.Hit();
		OpenAndClick(0, "HandOn");
		Assert.Equal("회복약", Inv.currItemName.text);
		Assert.Same(Inv.itemInfos["아이템1"].sprite, Inv.HandImg.sprite);
		Assert.Equal("2", Inv.HandCount.text);
		// B closes the item window and hands the selection back to the slot that opened it.
		Press("B Button");
		Assert.False(Inv.ClickItemWindow.activeSelf);
		Assert.Same(Inv.everySlots[0].myBtn, Selectable.StandInSelected);
		Press("A Button"); // the A after closing the window with B opens it again
		Assert.True(Inv.ClickItemWindow.activeSelf);

		GameObject.Find("Worker").transform.position = new Vector3(0, -1, 0);
		Object.FindObjectOfType<MainCharacter>().TurnToDirection(Vector3.down);
		Choose("Use"); // 아이템1 is not used on what Main faces
		// Life is back at 10, so HeartAni[9], the tenth heart, is on again. The hand count falls
		// from 2 to 1, and a Use closes the inventory.
		Assert.Equal(10, Pcm.GetLife());
		Assert.True(Pcm.HeartAni[9].GetBool("On"));
		Assert.Equal("1", Inv.HandCount.text);
		Assert.False(Ui.inventoryObj.activeSelf);
		StandIn.Frame(30);
		OpenAndClick(0, "HandOn"); // after a Use, the next A opens the window too
	}

	[Fact] // J25, J26: the system menu's Inventory button opens it (the party holds still), Vertical picks an item, B closes it
	public void TheSystemMenuOpensTheInventoryWhereVerticalPicksAndBCloses()
	{
		NewGame();
		Inv.AddItem("아이템1");
		Inv.AddItem("노래1");
		Open(0);
		Assert.True(Ui.inventoryObj.activeSelf);
		Assert.True(GameManager.instance.isOpenUI);
		Host.Navigate(-1);
		Assert.Equal("노래", Inv.currItemName.text);
		Press("B Button", 30);
		Assert.False(Ui.inventoryObj.activeSelf);
		Assert.False(GameManager.instance.isOpenUI);
		Host.Click(); // Submit no longer reaches the hidden slot
		Assert.False(Inv.ClickItemWindow.activeSelf);
	}

	[Fact] // J12: an item Main uses while facing an NPC or a field object runs their item event
	public void HeldItemReachesWhatMainFaces()
	{
		NewGame();
		var main = Object.FindObjectOfType<MainCharacter>();
		GameObject.Find("Worker").transform.position = new Vector3(0, -1, 0);
		main.TurnToDirection(Vector3.down);
		Inv.AddItem("노래1");
		OpenAndClick(0, "Use"); // the worker's shipped song event: a line, then 노래1 is used up
		StandIn.Frame(60);
		Press("Submit", 60);
		// Submit ends the song's line, and the event then uses up 노래1, leaving the save list
		// empty.
		Assert.Empty(Inv.itemSaveDatas);

		// The crate is a field object tagged FO, one tile left of Main.
		var crate = Host.Obj("Crate", null, "Block");
		crate.tag = "FO";
		crate.transform.position = new Vector3(-1, 0, 0);
		Host.Box(crate);
		crate.AddComponent<FieldObject>();
		StandIn.Frame(2);
		// Its 노래 entry answers 노래1 with RESULT_흔들, whose result completes the condition checked
		// below.
		crate.GetComponent<InteractionObject>().SetInteraction(JsonConvert.DeserializeObject<EventList>(
			"{list:{'노래':{useItem:'노래1',interactionData:['RESULT_흔들']}},eventResult:{'흔들':{ResultCompleteEvent:['상자 흔들림']}}}"));
		main.TurnToDirection(Vector3.left);
		main.item = Inv.itemInfos["노래1"];
		// This starts UseItemCor directly with Main's item set, skipping the inventory route used
		// above.
		main.StartCoroutine(main.UseItemCor());
		StandIn.Frame(10);
		Assert.True(GameManager.instance.completedEvnets.ContainsKey("상자 흔들림"));
	}

	[Fact] // J12: 중요아이템1 makes Goma Voice talk wherever it is
	public void KeyItemCallsGomaVoice()
	{
		NewGame();
		var goma = Host.Character<NonPlayerCharacter>("Goma Voice");
		goma.gameObject.AddComponent<InteractionObject>();
		// Goma Voice stands far off at (5,−3) and nobody faces it, so only the key item's call can
		// complete 고마 대답.
		goma.transform.position = new Vector3(5, -3, 0);
		StandIn.Frame(2);
		goma.GetComponent<InteractionObject>().SetInteraction(JsonConvert.DeserializeObject<EventList>(
			"{list:{'부름':{interactionData:['RESULT_부름']}},eventResult:{'부름':{ResultCompleteEvent:['고마 대답']}}}"));
		Inv.AddItem("중요아이템1");
		// Slot 5 holds 중요아이템1, where the slot test found it.
		OpenAndClick(5, "Use");
		StandIn.Frame(10);
		Assert.True(GameManager.instance.completedEvnets.ContainsKey("고마 대답"));
	}

	[Fact] // J13
	public void HeartsFollowHitsHealsAndHeartUps()
	{
		NewGame();
		var main = Object.FindObjectOfType<MainCharacter>();
		main.transform.position = new Vector3(3, -1, 0);
		// From 10 hearts HitRespwan returns true and turns the tenth heart off. The Hit right
		// after fails, so after 40 frames Main is at StartTR with 9.
		Assert.True(Pcm.HitRespwan(main));
		Assert.False(Pcm.HeartAni[9].GetBool("On"));
		Assert.False(Pcm.Hit());
		StandIn.Frame(40);
		Assert.Equal(GameObject.Find("StartTR").transform.position, main.transform.position);
		Assert.Equal(9, Pcm.GetLife());

		// The restart costs a heart, 9 to 8, and fires Fade Out. After 120 frames the
		// invincibility has ended.
		Pcm.HitAndRestart(null);
		Assert.Equal(8, Pcm.GetLife());
		Assert.True(Fade.StandInTakeTrigger("Fade Out"));
		StandIn.Frame(120);
		Assert.False(Pcm.GetInvincibility());

		Assert.True(Pcm.HitByBoss());
		Assert.True(Pcm.Hill());
		Assert.True(Pcm.HeartAni[Pcm.GetLife() - 1].GetBool("On"));
		// HeartUp adds one to the maximum. The new heart, HeartAni[max], starts off and fires its
		// Use trigger.
		int max = Pcm.GetCurrMaxLife();
		Pcm.HeartUp();
		Assert.Equal(max + 1, Pcm.GetCurrMaxLife());
		Assert.False(Pcm.HeartAni[max].GetBool("On"));
		Assert.True(Pcm.HeartAni[max].StandInTakeTrigger("Use"));
	}

	[Fact] // J13: a hit that leaves hearts, the boss's too, makes invincible for a second only
	public void AHitMakesInvincibleForASecond()
	{
		NewGame();
		// From 10, Hit gives 9 and a second Hit in the same second fails. After 70 frames Hit
		// gives 8, and 70 later HitByBoss gives 7 and blocks the next Hit in the same way. A last
		// Hit gives 6.
		Assert.True(Pcm.Hit());
		Assert.False(Pcm.Hit());
		StandIn.Frame(70);
		Assert.True(Pcm.Hit());
		StandIn.Frame(70);
		Assert.True(Pcm.HitByBoss());
		Assert.False(Pcm.Hit());
		StandIn.Frame(70);
		Assert.True(Pcm.Hit());
		Assert.Equal(6, Pcm.GetLife());
	}

	[Fact] // J13: hearts stop at the limits
	public void HeartsStopAtTheirLimits()
	{
		NewGame();
		// Hill fails at full life. After three HeartUps the maximum is 12, so Hill works twice, 10
		// to 11 to 12, and then fails at the cap.
		Assert.False(Pcm.Hill());
		for (int i = 0; i < 3; i++) Pcm.HeartUp();
		Assert.Equal(12, Pcm.GetCurrMaxLife());
		Assert.True(Pcm.Hill());
		Assert.True(Pcm.Hill());
		Assert.False(Pcm.Hill());
		Pcm.SetLife(1);
		// From 1, HitByBoss reaches 0 and returns false, and Game Over fires instead of a restart.
		Assert.False(Pcm.HitByBoss());
		Assert.Equal(0, Pcm.GetLife());
		Assert.True(Fade.StandInTakeTrigger("Game Over"));
	}

	[Fact] // J26
	public void SystemMenuOpensOnSystemAndClosesOnBOrOpensTheMap()
	{
		NewGame();
		Press("System");
		Assert.True(Ui.SystemObj.activeSelf);
		// The menu opens with Save selected, which is why Open's one step down reaches Inventory.
		Assert.Same(Ui.saveBtn, Selectable.StandInSelected);
		Assert.True(GameManager.instance.isOpenUI);
		StandIn.Frame(5);
		Assert.Equal(0, Time.timeScale); // the open menu pauses the game
		Press("B Button", 10);
		Assert.False(Ui.SystemObj.activeSelf);
		Assert.False(GameManager.instance.isOpenUI);
		Assert.Equal(1, Time.timeScale);
		Press("System");
		// Map replaces the open menu with the notebook, and the game stays paused.
		Press("Map");
		Assert.False(Ui.SystemObj.activeSelf);
		Assert.True(Ui.noteObj.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Press("B Button", 10);
		Assert.Equal(1, Time.timeScale);
		Assert.False(GameManager.instance.isOpenUI);
		// The inventory opened through the menu pauses the game as well.
		Open(0);
		StandIn.Frame(5);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact] // J26
	public void EscapePausesAndTheManualOpens()
	{
		NewGame();
		Press(KeyCode.Escape);
		Assert.True(Ui.DemoSystemObj.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.True(GameManager.instance.isOpenUI);
		// A click at this screen point selects the Manual button, and Submit opens the manual.
		StandIn.SetMouse(new Vector3(950, 520, 0), 0, true);
		StandIn.Frame(1);
		StandIn.SetMouse(new Vector3(950, 520, 0), 0, false);
		Assert.Equal("Manual", Selectable.StandInSelected.name);
		Host.Click();
		StandIn.Frame(3);
		Assert.True(Ui.DemoInfoObj.activeSelf);
		// Escape closes the manual, leaving the pause menu. SetDemoSystemActive(0) then resumes
		// play.
		Press(KeyCode.Escape);
		Assert.False(Ui.DemoInfoObj.activeSelf);
		Ui.SetDemoSystemActive(0);
		StandIn.Frame(3);
		Assert.False(Ui.DemoSystemObj.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.False(GameManager.instance.isOpenUI);

		// Tab opens the manual only while isDungeon is set.
		Press(KeyCode.Tab);
		Assert.False(Ui.DemoInfoObj.activeSelf);
		GameManager.instance.isDungeon = true;
		Press(KeyCode.Tab);
		Assert.True(Ui.DemoInfoObj.activeSelf);
		// SetDemoSystemActive(2) requests a quit.
		Ui.SetDemoSystemActive(2);
		Assert.True(StandIn.QuitRequested);
	}

	[Fact] // J26: a memory fills its notebook page; the page-turn animation's end swaps the halves
	public void MemoryFillsItsPageAndAPageTurnEnds()
	{
		NewGame();
		Give("{list:{},eventResult:{'기억':{ResultAddMemory:['창고 기억']}}}");
		Run("RESULT_기억");
		UIPage first = Ui.Pages[0], second = Ui.Pages[1];
		// The added 창고 기억 is on page 1, which becomes enabled. Page 0 lacks its 공장 기억 and stays
		// disabled.
		Assert.False(first.isEnabled);
		Assert.True(second.isEnabled);
		Assert.True(second.NoteInfos["창고 기억"].activeSelf);
		Assert.False(first.NoteInfos["공장 기억"].activeSelf);

		Ui.currentPage = 1;
		Ui.tempPage = 0;
		Ui.noteObj.SetActive(true); // the open notebook, both pages shown while one turns
		first.gameObject.SetActive(true);
		second.gameObject.SetActive(true);
		var fun = second.leftPageTR.gameObject.AddComponent<NoteAnimationFun>();
		// EndNext is the page-turn animation's end event, called by hand. Afterwards page 1's
		// halves hang under the current left and right anchors, page 0's left half is back under
		// its own page, and only page 1's buttons are enabled.
		fun.EndNext();
		StandIn.Frame(3);
		Assert.Same(Ui.currLeftPageTR, second.leftPageTR.parent);
		Assert.Same(Ui.currRightPageTR, second.rightPageTR.parent);
		Assert.Same(first.myPageTR, first.leftPageTR.parent);
		Assert.DoesNotContain(first.btns, b => b.enabled);
		Assert.True(second.btns.All(b => b.enabled));
	}

	[Fact] // J26: Map opens the notebook at its page; Horizontal turns to the next or previous page with a memory; B closes
	public void TheNotebookShowsItsPageAndTurnsToPagesWithMemories()
	{
		NewGame();
		Give("{list:{},eventResult:{'창고':{ResultAddMemory:['창고 기억']},'공장':{ResultAddMemory:['공장 기억']}}}");
		Run("RESULT_창고");
		UIPage first = Ui.Pages[0], second = Ui.Pages[1];
		// Each call holds Horizontal for three frames and then releases it, which is one turn.
		void Turn(float h) { StandIn.SetAxis("Horizontal", h); StandIn.Frame(3); StandIn.ReleaseAll(); StandIn.Frame(2); }
		Press("System");
		Press("Map");
		Assert.True(first.leftPageTR.gameObject.activeInHierarchy);
		Assert.True(GameManager.instance.isOpenUI);
		Turn(1);
		Assert.True(second.NoteInfos["창고 기억"].activeInHierarchy);
		Assert.False(first.leftPageTR.gameObject.activeInHierarchy);
		// Left from page 1 stays put while page 0 has no memory. Once 공장 기억 is added, left reaches
		// page 0.
		Turn(-1);
		Assert.Equal(1, Ui.currentPage);
		Run("RESULT_공장");
		Turn(-1);
		Assert.True(first.NoteInfos["공장 기억"].activeInHierarchy);
		Assert.False(second.rightPageTR.gameObject.activeInHierarchy);
		Press("B Button", 30);
		Assert.False(Ui.noteObj.activeSelf);
		Assert.False(GameManager.instance.isOpenUI);
	}

	[Fact] // J27
	public void MsgShowsAPromptUntilItsInputIsGiven()
	{
		NewGame();
		Transform tr = Ui.sysMsgIndicter.tr;
		Run("MSG_ABUTTON_WAIT");
		// MSG_ABUTTON_WAIT places a clone of the ABUTTON prompt under the indicator. Its End flag
		// stays false until Submit, and four seconds after End the prompt is gone.
		Assert.Equal("Msg ABUTTON(Clone)", tr.GetChild(0).name);
		StandIn.Frame(30);
		Assert.False(tr.GetChild(0).GetComponent<Animator>().GetBool("End"));
		Press("Submit");
		Assert.True(tr.GetChild(0).GetComponent<Animator>().GetBool("End"));
		StandIn.Frame(60 * 4);
		Assert.Equal(0, tr.childCount);
	}

	[Fact] // J27: the prompts that end by themselves or by the party's shape
	public void PromptsEndByTimeOrByTheGroup()
	{
		NewGame();
		Transform tr = Ui.sysMsgIndicter.tr;
		Run("MSG_TABFORMANUAL");
		StandIn.Frame(60 * 2);
		// MSG_TABFORMANUAL ends by time: it is not over at 120 frames and has ended by 240.
		Assert.False(tr.GetChild(0).GetComponent<Animator>().GetBool("End"));
		StandIn.Frame(60 * 2);
		Assert.True(tr.GetChild(0).GetComponent<Animator>().GetBool("End"));

		Run("MSG_TOGETHER");
		// MSG_TOGETHER ends at once while the party is together. MSG_SEPARATE waits until a
		// member, here the fourth, leaves the group.
		Assert.True(tr.GetChild(1).GetComponent<Animator>().GetBool("End"));
		Run("MSG_SEPARATE");
		var last = tr.GetChild(2).GetComponent<Animator>();
		StandIn.Frame(10);
		Assert.False(last.GetBool("End"));
		Pcm.GetOutOfGroup(Pcm.GetAllPlayer()[3]);
		StandIn.Frame(2);
		Assert.True(last.GetBool("End"));
	}

	[Fact] // J28
	public void CameraFollowsItsTargetAndItsSection()
	{
		NewGame();
		Transform cam = Camera.main.transform;
		// The camera sits at z −10, and every later position keeps that depth.
		Assert.Equal(new Vector3(0, 0, -10), cam.position);
		var spot = Host.Obj("Spot");
		spot.transform.position = new Vector3(3, 1, 0);
		CameraManager.instance.SetCamTarget(spot); // no section yet: a snap
		Assert.Equal(new Vector3(3, 1, -10), cam.position);
		spot.transform.position = new Vector3(5, 1, 0);
		StandIn.Frame(2);
		// Two frames after the spot moves from 3 to 5, the camera is between them, so it eases
		// rather than snaps.
		Assert.InRange(cam.position.x, 3.1f, 4.9f);
		StandIn.Frame(120);
		Assert.InRange(Vector2.Distance(cam.position, spot.transform.position), 0f, 0.5f);
		Assert.Equal(-10, cam.position.z);

		spot.transform.position = new Vector3(40, 1, 0);
		StandIn.Frame(1);
		// The camera was near 5 when the spot jumped to 40, and halfway is 22.5.
		Assert.InRange(cam.position.x, 22f, 23f); // far off screen: half way at once

		var section = Host.Obj("Section", null, "CamerSection");
		section.transform.position = new Vector3(60, 0, 0);
		// The section collider is centered at (60,0) and 20 wide, so it spans x 50 to 70. The spot
		// at 55 falls inside it, and the section's anchor becomes the target, with the camera
		// snapping to (62,2).
		section.AddComponent<BoxCollider2D>().size = new Vector2(20, 10);
		var anchor = Host.Obj("Anchor");
		anchor.transform.position = new Vector3(62, 2, 0);
		section.AddComponent<CameraTarget>().target = anchor;
		spot.transform.position = new Vector3(55, 0, 0);
		CameraManager.instance.SetCamTarget(spot);
		Assert.Same(anchor, CameraManager.instance.GetCamTarget());
		Assert.Equal(new Vector3(62, 2, -10), cam.position);
	}

	[Fact] // J28
	public void CameraBlacksOutFadesShakesZoomsAndMarksMiniGames()
	{
		NewGame();
		var cm = CameraManager.instance;
		// Any waiting Fade In is taken first, so the later check passes only on a new one.
		Fade.StandInTakeTrigger("Fade In");
		// A null target blacks the screen out. A new target fades it back in on the next frame.
		cm.SetCamTarget(null);
		Assert.True(Fade.StandInTakeTrigger("Black Out"));
		cm.SetCamTarget(Pcm.currentPlayer.gameObject);
		StandIn.Frame(1);
		Assert.True(Fade.StandInTakeTrigger("Fade In"));

		var seen = new HashSet<Vector3>();
		// Over 30 frames the shake gives more than two positions and is finished. After 120 more
		// frames the camera is back within 0.5 of the origin.
		cm.ShakeCam(4f, 5, 0.05f);
		for (int i = 0; i < 30; i++) { StandIn.Frame(1); seen.Add(Camera.main.transform.position); }
		Assert.True(seen.Count > 2);
		Assert.False(cm.isShakeCam);
		StandIn.Frame(120);
		Assert.InRange(Vector2.Distance(Camera.main.transform.position, Vector2.zero), 0f, 0.5f);

		cm.StartCoroutine(cm.ZoomCamCoroutine(0.5f, 4, 0f));
		StandIn.Frame(20);
		Assert.Equal(7f, Camera.main.orthographicSize);

		// Both mini-game calls set their own trigger on the fade animator.
		cm.ReadyMiniGame();
		cm.FinishMiniGame();
		Assert.True(Fade.StandInTakeTrigger("Ready_Minigame"));
		Assert.True(Fade.StandInTakeTrigger("Finish_Minigame"));
	}

	/// <summary>
	/// Note gives the JSON helpers a plain type with a string and a list to write and read back.
	/// </summary>
	public class Note { public string title; public List<string> lines; }

	[Fact] // J48
	public void JsonFileSystemSavesLoadsConvertsAndListsFolders()
	{
		Host.Boot();
		// Files go under Resources/EventData inside Application.dataPath. The finally block
		// deletes this folder and the copies whatever the asserts do.
		string folder = Path.Combine(Application.dataPath, "Resources", "EventData", "UiTestScene");
		try
		{
			JsonFileSystem.SaveJsonFile("EventData/UiTestScene", "Door", new Note { title = "문", lines = new List<string> { "열기", "닫기" } });
			JsonFileSystem.SaveJsonFile("EventData/UiTestScene", "Sign", "{\"title\":\"열기 표지\"}");
			// Saving to Inner creates that nested folder, and the listings below find its Lamp.
			JsonFileSystem.SaveJsonFile("EventData/UiTestScene/Inner", "Lamp", "{\"title\":\"등\"}");
			Assert.True(File.Exists(Path.Combine(folder, "Door.json")));
			// Each save also leaves a copy whose name starts with the file's name and an
			// underscore in the persistent data path.
			Assert.Contains(Directory.GetFiles(Application.persistentDataPath), f => Path.GetFileName(f).StartsWith("Door_"));
			Note door = JsonFileSystem.LoadJsonFile<Note>("EventData/UiTestScene", "Door");
			Assert.Equal(new[] { "열기", "닫기" }, door.lines);
			Assert.Equal("문", JsonFileSystem.JsonToOject<Note>(JsonFileSystem.ObjectToJson(door)).title);
			// A missing file loads as null.
			Assert.Null(JsonFileSystem.LoadJsonFile<Note>("EventData/UiTestScene", "None"));

			// Convert prefixes the listed line 열기 in Door with 구지_ and leaves 닫기 as it was.
			JsonFileSystem.Convert("EventData/UiTestScene", "Door", new List<string> { "열기" });
			Assert.Equal(new[] { "구지_열기", "닫기" }, JsonConvert.DeserializeObject<Note>(File.ReadAllText(Path.Combine(folder, "Door.json"))).lines);

			// The result holds folder paths and bare file names together, as the two Contains
			// checks show.
			List<string> all = JsonFileSystem.GetAllDirectory("EventData");
			Assert.Contains("EventData/UiTestScene", all);
			Assert.Contains("Worker", all);
			// a nested folder's files are listed too
			Assert.Equal(new[] { "Door", "Lamp", "Sign" }, JsonFileSystem.CheckDirectory("EventData/UiTestScene").OrderBy(n => n));
			Assert.Equal(3, JsonFileSystem.CheckDirectory<Note>("EventData/UiTestScene").Count);
			Assert.Equal(new[] { "Door", "Lamp", "Sign" }, JsonFileSystem.LoadAllJsonFile<Note>("EventData/UiTestScene").Keys.OrderBy(n => n));
		}
		finally
		{
			Directory.Delete(folder, true);
			foreach (string name in new[] { "Door_*", "Sign_*", "Lamp_*" })
				foreach (string copy in Directory.GetFiles(Application.persistentDataPath, name)) File.Delete(copy);
		}
	}
}
