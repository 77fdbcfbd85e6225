// The host's part: what Unity does at start. It builds the objects that the title scene and its prefabs
// hold (the scenes themselves are not written), registers the builder of the game scene that "New game"
// enters, and runs frames. Art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	public static readonly string[] Party = { "Main cha!", "Barabin", "Baramil", "Mayo" };
	public static DemoLobby Lobby;

	// Resets the stand-in, registers the prefabs and scenes and loads the title scene. A save folder set for
	// the run (StandIn.PersistentDataPath: the tests') is emptied unless kept, so that each boot starts with no save.
	public static void Boot(bool keepSaves = false)
	{
		StandIn.Reset();
		// the project's physics settings: a sensor light (layer SensorLight) is touched by the members' ray-hit
		// children on PlayerBlock, not by their bodies on Default
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("SensorLight"));
		if (!keepSaves && System.IO.Directory.Exists(StandIn.PersistentDataPath)) System.IO.Directory.Delete(StandIn.PersistentDataPath, true);
		StandIn.RegisterScene("Lobby", () => { BuildManagers(); BuildTitle(); });
		StandIn.RegisterScene("DemoLobbyScene", BuildTitle);
		StandIn.RegisterScene("DemoFactoryScene", BuildDemoFactory);
		StandIn.RegisterScene("EmptyScene", () => { });
		StandIn.LoadFirstScene("Lobby");
		StandIn.Frame(2);
	}

	public static GameObject Obj(string name, Transform parent = null, string layer = null)
	{
		var g = new GameObject(name);
		if (parent) g.transform.SetParent(parent, false);
		if (layer != null) g.layer = LayerMask.NameToLayer(layer);
		return g;
	}

	static T Ui<T>(string name, Transform parent) where T : Component
	{
		var g = Obj(name, parent);
		g.AddComponent<RectTransform>();
		return g.AddComponent<T>();
	}

	static Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction click)
	{
		var b = Ui<Button>(name, parent);
		if (click != null) b.onClick.AddListener(click);
		return b;
	}

	// What the scene file sets in a private [SerializeField] field.
	public static void Serialized(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	public static BoxCollider Box(GameObject g, bool trigger = false)
	{
		var c = g.AddComponent<BoxCollider>();
		c.isTrigger = trigger;
		return c;
	}

	// A character the way its prefab holds it: sprite, shadow, animator, base collider (on Default), a ray-hit
	// child on PlayerBlock, a player's "Point" animator and a Canvas with the four balloon anchors.
	public static T Character<T>(string name, Transform parent = null) where T : CharacterObject
	{
		var g = Obj(name, parent);
		g.AddComponent<Animator>();
		g.AddComponent<SpriteRenderer>();
		Obj("Shadow", g.transform).AddComponent<SpriteRenderer>();
		Box(g);
		Box(Obj("RayHit", g.transform, "PlayerBlock"));
		var canvas = Obj("Canvas", g.transform);
		canvas.AddComponent<Canvas>();
		foreach (string a in new[] { "BalloonLeftUp", "BalloonRightUp", "BalloonLeftDown", "BalloonRightDown" })
			Obj(a, canvas.transform).transform.localPosition = new Vector3(a.Contains("Left") ? -1 : 1, a.Contains("Up") ? 1 : -1, 0);
		var c = g.AddComponent<T>();
		if (c is PlayerCharacter p) p.PointAC = Obj("Point", g.transform).AddComponent<Animator>();
		return c;
	}

	// A balloon prefab: four balloons, each with a name and a dialogue text, three images and a button.
	public static GameObject Balloon<T>(string name) where T : DialogueBallon
	{
		var g = StandIn.NewPrefab(name);
		g.AddComponent<RectTransform>();
		var d = g.AddComponent<T>();
		BallonObjs Part(string n)
		{
			var p = Obj(n, g.transform);
			p.AddComponent<RectTransform>();
			p.AddComponent<Animator>();
			Ui<Text>("Name", p.transform);
			Ui<Text>("Dialogue", p.transform);
			foreach (string i in new[] { "OnePixel", "DownFrame", "UpFrame" }) Ui<Image>(i, p.transform);
			Ui<Button>("Next", p.transform);
			for (int o = 1; typeof(T) == typeof(SelectionBallon) && o < 4; o++) Ui<Button>("Option " + o, p.transform);
			return new BallonObjs { obj = p };
		}
		d.RightUpBallon = Part("RightUp");
		d.LeftUpBallon = Part("LeftUp");
		d.RightDownBallon = Part("RightDown");
		d.LeftDownBallon = Part("LeftDown");
		return g;
	}

	// The first scene, "Lobby", holds the managers (kept across scenes) and the title.
	static void BuildManagers()
	{
		var gm = Obj("GameManager").AddComponent<GameManager>();
		Transform root = gm.transform;
		var canvas = Ui<CanvasScaler>("Canvas", root);
		gm.canvasScaler = new[] { canvas };
		gm.DialogueBallonPrefab = gm.ThinkDialogueBallonPrefab = gm.ShoutDialogueBallonPrefab = gm.TeleDialogueBallonPrefab = Balloon<DialogueBallon>("Balloon");
		gm.LongDialogueBallonPrefab = gm.ThinkLongDialogueBallonPrefab = gm.ShoutLongDialogueBallonPrefab = gm.TeleLongDialogueBallonPrefab = Balloon<DialogueBallon>("LongBalloon");
		gm.SelectBallonPrefab = gm.SelectLongBallonPrefab = Balloon<SelectionBallon>("SelectBalloon");

		var pcm = Obj("PlayControllManager", root).AddComponent<PlayControllManager>();
		pcm.formATeam = Party;
		var frames = new List<PartyFrame>();
		var flags = new List<Image>();
		foreach (string n in Party)
		{
			var prefab = n == "Main cha!" ? Prefab<MainCharacter>(n) : n == "Barabin" ? Prefab<BarabinCharacter>(n) : n == "Baramil" ? Prefab<BaramilCharacter>(n) : Prefab<MayoCharacter>(n);
			pcm.firendObjInfo.Add(n, new FriendObjInfo { prefab = prefab, sprite = new Sprite() });
			var f = Ui<PartyFrame>("Frame " + n, canvas.transform);
			f.ani = f.gameObject.AddComponent<Animator>();
			f.LinkerObj = Obj("Linker", f.transform);
			f.myFrame = Ui<Image>("Frame", f.transform);
			f.myImg = Ui<Image>("Img", f.transform);
			f.key = Ui<Image>("Key", f.transform);
			f.bossKey = Ui<Image>("BossKey", f.transform);
			f.waring = Ui<Image>("Warning", f.transform);
			frames.Add(f);
			flags.Add(Ui<Image>("Flag " + n, canvas.transform));
		}
		pcm.pf = frames.ToArray();
		pcm.flag = flags.ToArray();
		for (int i = 0; i < 12; i++)
		{
			var heart = Ui<Image>("Heart " + i, canvas.transform);
			pcm.HeartImgs.Add(heart);
			pcm.HeartAni.Add(heart.gameObject.AddComponent<Animator>());
		}

		var ui = Obj("UIManager", root).AddComponent<UIManager>();
		ui.ingameObj = Obj("InGame UI Panel", canvas.transform);
		ui.ingameObj.AddComponent<Animator>();
		ui.inventoryObj = Obj("Inventory", canvas.transform);
		ui.SystemObj = Obj("System", canvas.transform);
		ui.lodingPanelObj = Obj("Loading", canvas.transform);
		ui.noteObj = Obj("Note", canvas.transform);
		ui.DemoInfoObj = Obj("DemoInfo", canvas.transform);
		ui.DemoSystemObj = Obj("DemoSystem", canvas.transform);
		ui.DemoInfoObj.SetActive(false);
		ui.DemoSystemObj.SetActive(false);
		string[] pause = { "Resume", "Manual", "Quit" };
		for (int i = 0; i < pause.Length; i++)
		{
			int n = i;
			Btn(pause[i], ui.DemoSystemObj.transform, () => ui.SetDemoSystemActive(n)).transform.position = new Vector3(960, 700 - 200 * i, 0);
		}
		ui.saveBtn = Btn("Save", ui.SystemObj.transform, null);
		Btn("Inventory", ui.SystemObj.transform, ui.OpenInventory);
		ui.nullBtn = Btn("Null", canvas.transform, null);
		foreach (string t in new[] { "NextLeft", "NextRight", "CurrLeft", "CurrRight" }) Obj(t, ui.noteObj.transform);
		ui.nextLeftPageTR = ui.noteObj.transform.Find("NextLeft");
		ui.nextRightPageTR = ui.noteObj.transform.Find("NextRight");
		ui.currLeftPageTR = ui.noteObj.transform.Find("CurrLeft");
		ui.currRightPageTR = ui.noteObj.transform.Find("CurrRight");
		ui.sysMsgIndicter = Obj("SystemMessage", canvas.transform).AddComponent<SystemMessageIndicater>();
		ui.sysMsgIndicter.tr = ui.sysMsgIndicter.transform;
		foreach (SystemMessages m in Enum.GetValues(typeof(SystemMessages)))
		{
			var msg = StandIn.NewPrefab("Msg " + m);
			msg.AddComponent<Animator>();
			ui.sysMsgIndicter.systemMessagePrfabs.Add(m, msg);
		}
		// the notebook: two pages, each with its halves and one memory note
		foreach (string memory in new[] { "공장 기억", "창고 기억" })
		{
			var page = Obj("Page " + memory, ui.noteObj.transform).AddComponent<UIPage>();
			page.myPageTR = page.transform;
			page.leftPageTR = Ui<Image>("Page Left", page.transform).transform;
			page.rightPageTR = Ui<Image>("Page Right", page.transform).transform;
			page.leftPageTR.gameObject.AddComponent<Animator>();
			page.rightPageTR.gameObject.AddComponent<Animator>();
			page.NoteInfos.Add(memory, Obj(memory, page.leftPageTR));
			Btn("Note " + memory, page.rightPageTR, null);
			ui.Pages.Add(page);
		}

		var inv = Obj("InventoryManager", root).AddComponent<InventoryManager>();
		inv.currItemName = Ui<Text>("ItemName", ui.inventoryObj.transform);
		inv.currItemExplanation = Ui<Text>("ItemExplanation", ui.inventoryObj.transform);
		inv.ClickItemWindow = Obj("ClickItemWindow", ui.inventoryObj.transform);
		inv.useBtn = Btn("Use", inv.ClickItemWindow.transform, inv.UseItem);
		Btn("HandOn", inv.ClickItemWindow.transform, inv.HandOnItem);
		inv.nullBtn = Btn("NullItem", inv.ClickItemWindow.transform, null);
		inv.ClickItemWindow.SetActive(false);
		inv.HandImg = Ui<Image>("Hand", canvas.transform);
		inv.HandCount = Ui<Text>("HandCount", canvas.transform);
		for (int i = 0; i < 6; i++)
		{
			var slot = Ui<InventorySlot>("Slot " + i, ui.inventoryObj.transform);
			slot.img = slot.gameObject.AddComponent<Image>();
			slot.myBtn = slot.gameObject.AddComponent<Button>();
			slot.myText = Ui<Text>("Count", slot.transform);
			slot.myName = Ui<Text>("Name", slot.transform);
			slot.myBtn.onClick.AddListener(inv.OpenItemSelectWindow);
			inv.everySlots.Add(slot);
			if (i < 5) inv.consumableItemSlots.Add(slot);
		}
		ui.firstItemBtn = inv.everySlots[0].myBtn;
		// 아이템1 heals, 노래1 is sung at what Main faces, 중요아이템1 (kept in the last slot) calls Goma Voice
		inv.itemInfos.Add("아이템1", new ItemInfo { name = "회복약", explanation = "하트 하나를 채운다", maxCount = 9, sprite = new Sprite(), isConsumable = true });
		inv.itemInfos.Add("노래1", new ItemInfo { name = "노래", explanation = "앞에 있는 것에게 노래한다", sprite = new Sprite(), isConsumable = true, isInteractable = true });
		inv.itemInfos.Add("중요아이템1", new ItemInfo { name = "고마 목소리", explanation = "고마를 부른다", maxCount = 1, sprite = new Sprite() });
		Serialized(inv.itemInfos["중요아이템1"], "slot", inv.everySlots[5]);
		// the hint a field object with AddInfomer shows beside itself: a trigger over its four neighbours
		var informer = StandIn.NewPrefab("InteractionInformer");
		informer.AddComponent<Animator>();
		Box(informer, true).size = new Vector3(3, 3, 1);
		informer.AddComponent<InteractionInformer>();
		StandIn.RegisterPrefab("InteractionInformer", informer);

		Obj("SoundManager").AddComponent<SoundManager>();
		Obj("SaveManager").AddComponent<SaveManager>();

		var cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		var cm = cam.AddComponent<CameraManager>();
		cm.myCam = cam.GetComponent<Camera>();
		Serialized(cm, "camMoveSpeed", 0.1f);
		Obj("Fade", cam.transform).AddComponent<Animator>();
	}

	// The title: New game, Load game, Close game and the overwrite warning.
	static void BuildTitle()
	{
		var lobby = Lobby = Obj("DemoLobby").AddComponent<DemoLobby>();
		lobby.canvasScaler = Ui<CanvasScaler>("Lobby Canvas", lobby.transform);
		lobby.baseObj = Obj("Base", lobby.canvasScaler.transform);
		var warning = Obj("Overwrite Warning", lobby.canvasScaler.transform);
		lobby.exception = new[] { warning };
		lobby.buttons = new[]
		{
			Btn("New game", lobby.baseObj.transform, lobby.NewGame),
			Btn("Load game", lobby.baseObj.transform, lobby.LoadGame),
			Btn("Close game", lobby.baseObj.transform, lobby.CloseGame),
			Btn("Overwrite", warning.transform, lobby.StartGame),
		};
		Btn("Back", warning.transform, lobby.closeException1);
		warning.SetActive(false);
	}

	static GameObject Prefab<T>(string name) where T : PlayerCharacter
	{
		var c = Character<T>(name);
		StandIn.RegisterPrefab("Characters/" + name, c.gameObject);
		return c.gameObject;
	}

	// DemoFactoryScene: StartTR, a Grid, a wall row above the start, a box to its right and an NPC
	// whose event file is Resources/EventData/DemoFactoryScene/Worker.json.
	public static void BuildDemoFactory()
	{
		Obj("Grid").AddComponent<Grid>();
		Obj("PlayerWalkSoundManager").AddComponent<PlayerWalkSoundManager>();
		Obj("StartTR").transform.position = new Vector3(0, 0, 0);
		for (int x = -2; x <= 6; x++)
			Box(Obj("Wall", null, "Block")).transform.position = new Vector3(x, 2, 0);
		var box = Obj("Box", null, "Block");
		box.tag = "FO";
		box.transform.position = new Vector3(6, 0, 0);
		Box(box);
		box.AddComponent<BoxObject>();
		var npc = Character<NonPlayerCharacter>("Worker");
		npc.gameObject.AddComponent<InteractionObject>();
		npc.transform.Find("RayHit").tag = "NPC";
		npc.transform.position = new Vector3(-1, 0, 0);
		Obj("DemoSave").AddComponent<DemoSave>();
	}

	// The EventSystem's part: Submit clicks the selected button if it is active and enabled.
	public static void Click()
	{
		var b = Selectable.StandInSelected as Button;
		if (b && b.isActiveAndEnabled) b.onClick.Invoke();
	}

	// Its navigation: Vertical moves the selection to the next active button beside it (down) or the one before (up).
	public static void Navigate(float vertical)
	{
		var b = Selectable.StandInSelected;
		if (!b || !b.gameObject.activeInHierarchy || vertical == 0) return;
		Button[] row = Array.FindAll(b.transform.parent.GetComponentsInChildren<Button>(), x => x.transform.parent == b.transform.parent);
		int i = Array.IndexOf(row, b) + (vertical < 0 ? 1 : -1);
		if (i >= 0 && i < row.Length) row[i].Select();
	}
}
