// Starts the game on the stand-in: boots the title scene, presses New game (with the argument "title" it stays
// on the title), then reads one step a line from standard input: the axes and buttons held (Horizontal=1, Run,
// A_Button, key:1, Submit, ...) and the number of frames, e.g. "Horizontal=1 Run 30". As the EventSystem does,
// Vertical moves the selected button and Submit clicks it. After each step it prints where each party member stands,
// the button selected and the open inventory or notebook.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Boot();
		bool title = args.Contains("title");
		if (!title) Host.Click(); // New game
		StandIn.Frame(30);
		Print(title ? "title" : "New game");
		string line;
		while ((line = Console.ReadLine()) != null && !StandIn.QuitRequested)
		{
			string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length == 0) continue;
			int frames = int.TryParse(tokens[^1], out int n) ? n : 1;
			foreach (string t in tokens.Where(t => !int.TryParse(t, out _)))
			{
				string[] kv = t.Split('=');
				if (kv.Length == 2) StandIn.SetAxis(kv[0], float.Parse(kv[1]));
				else if (t.StartsWith("key:")) StandIn.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + t.Substring(4)), true);
				else StandIn.SetButton(t.Replace('_', ' '), true);
			}
			Host.Navigate(Input.GetAxisRaw("Vertical"));
			if (tokens.Contains("Submit")) Host.Click();
			StandIn.Frame(frames);
			StandIn.ReleaseAll();
			Print(line);
		}
	}

	static void Print(string step)
	{
		Console.WriteLine("== " + step + " (scenes: " + string.Join(", ", UnityEngine.SceneManagement.SceneManager.GetAllScenes().Select(s => s.name)) + ")");
		foreach (PlayerCharacter p in UnityEngine.Object.FindObjectsOfType<PlayerCharacter>().OrderBy(p => p.MyPlayerNumber))
			Console.WriteLine("   " + p.name + " at " + p.transform.position + (PlayControllManager.instance.currentPlayer == p ? " (playing)" : ""));
		var selected = UnityEngine.UI.Selectable.StandInSelected;
		if (selected && selected.gameObject.activeInHierarchy) Console.WriteLine("   selected: " + selected.name);
		var ui = UIManager.instance;
		if (ui.inventoryObj.activeSelf) Console.WriteLine("   inventory: " + string.Join(" | ", InventoryManager.instance.everySlots.Select(s => s.myName.text + " " + s.myText.text)) + ", hand: " + InventoryManager.instance.HandCount.text);
		if (ui.noteObj.activeSelf) Console.WriteLine("   notebook page " + ui.currentPage + ": " + string.Join(", ", ui.Pages.SelectMany(p => p.NoteInfos).Where(n => n.Value.activeInHierarchy).Select(n => n.Key)));
		foreach (DialogueBallon b in UnityEngine.Object.FindObjectsOfType<DialogueBallon>())
			if (b.currentBallonObj != null && b.currentBallonObj.DialogueText)
				Console.WriteLine("   says: " + b.currentBallonObj.NameText.text + ": " + b.currentBallonObj.DialogueText.text.Split("<color")[0]);
	}
}
