// Test helper: boots the game through the host's scene table in a fresh save folder, as the player
// starts it, and drives it with frames, presses and taps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static string SaveDir;

	/// <summary>A new run of the player: statics the process keeps are forgotten, the save folder is kept unless zbFresh.</summary>
	public static void Start(bool zbFresh = true)
	{
		if (zbFresh || SaveDir == null)
		{
			SaveDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(SaveDir);
		}
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
		Host.LogWriter = null;
		Type lPrefs = typeof(CloudPrefs);
		lPrefs.GetField("isLoaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		lPrefs.GetField("profileChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		PlayerPrefs.Reload();
		typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
		typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
		Scenes.Register();
		Host.Exceptions.Clear();
		Host.Log.Clear();
		Host.Boot("_Bootstrap");
		Until(() => Host.SceneName == "Title", 120);
		Frames(180);
	}

	public static void Frames(int zCount) { Host.Frames(zCount); }

	/// <summary>Runs frames until the condition holds; fails the test after zMax frames.</summary>
	public static void Until(Func<bool> zCondition, int zMax = 3000)
	{
		for (int i = 0; i < zMax; i++)
		{
			if (zCondition()) return;
			Host.Frame();
		}
		Assert.Fail("Condition not met after " + zMax + " frames in scene " + Host.SceneName + "; last log: " + string.Join("\n", Host.Log.GetRange(Math.Max(0, Host.Log.Count - 15), Math.Min(15, Host.Log.Count))));
	}

	/// <summary>Waits for a scene to open and its objects to start.</summary>
	public static void Reach(string zScene)
	{
		Until(() => Host.SceneName == zScene);
		Frames(60);
	}

	public static void Press(string zHandler, object zArg = null)
	{
		string[] p = zHandler.Split('.');
		Assert.True(Host.Press(p[0], p[1], zArg), "No active " + zHandler);
		Frames(30);
	}

	public static void Load(string zScene)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(zScene);
		Until(() => Host.SceneName == zScene, 10);
		Frames(60);
	}

	/// <summary>Closes the dialogues on screen, as the player taps them away.</summary>
	public static void CloseDialogues()
	{
		for (int i = 0; i < 20 && cMessageDisplay.Instance != null && cMessageDisplay.Instance.mbDialogue; i++) Press("cMessageDisplay.CloseDialogue");
	}

	/// <summary>A new player picks hero zIndex and a name at character select and sets off on the tutorial quest.</summary>
	public static void NewHero(int zIndex, string zName)
	{
		Press("cTitleScreen.StartGame");
		Reach("Character Select");
		CloseDialogues();
		Press("cCharSelect.SelectChar", zIndex);
		Press("cCharSelect.Next");
		Press("cMessageDisplay.RequesterYes");
		Host.Type(zName);
		Press("cMessageDisplay.EnterName");
		Until(() => Host.SceneName == "Game");
	}

	/// <summary>Presses on the first object, moves over the others and lets go, through Input, the camera and Physics.</summary>
	public static void Drag(params Component[] zPath)
	{
		foreach (Component c in zPath) { Input.SetMouse(Camera.main.WorldToScreenPoint(c.transform.position), true); Frames(3); }
		Input.SetMouse(Camera.main.WorldToScreenPoint(zPath[zPath.Length - 1].transform.position), false);
		Frames(3);
	}

	/// <summary>The longest run of linked glyphs of one element the player may cast, as a player looks for one.</summary>
	public static List<cGlyph> BestChain()
	{
		List<cGlyph> lBest = new List<cGlyph>();
		foreach (cGlyph g in Host.FindAll<cGlyph>()) Extend(new List<cGlyph> { g }, lBest);
		return lBest;
	}
	static bool Castable(cGlyph g) { return g.mInvalid == 0 && g.mState == cGlyph.eState.idle && g.mType < cGlyph.eType.numElementTypes && g.GetComponent<Collider>().enabled; }
	static void Extend(List<cGlyph> zPath, List<cGlyph> zBest)
	{
		cGlyph lLast = zPath[zPath.Count - 1];
		if (!Castable(lLast)) return;
		if (zPath.Count > zBest.Count) { zBest.Clear(); zBest.AddRange(zPath); }
		if (zPath.Count >= cPlayer.Instance.mSpellLength) return;
		foreach (cGlyph n in lLast.mLinks)
			if (!zPath.Contains(n) && n.mType == lLast.mType) { zPath.Add(n); Extend(zPath, zBest); zPath.RemoveAt(zPath.Count - 1); }
	}

	/// <summary>Plays the battle to its end: each turn the dialogues are closed and the best chain is cast.</summary>
	public static void Battle(int zMaxTurns = 60)
	{
		for (int t = 0; t < zMaxTurns && Host.SceneName == "Game"; t++)
		{
			Until(() => Host.SceneName != "Game" || cMessageDisplay.Instance.mbDialogue || (cGame.Instance.mPhase == cGame.ePhase.playerInput && !cMessageDisplay.Instance.mbBlockInput && cGame.Instance.AllClear()), 6000);
			if (Host.SceneName != "Game") return;
			if (cMessageDisplay.Instance.mbDialogue) { CloseDialogues(); t--; continue; }
			List<cGlyph> lChain = BestChain();
			if (lChain.Count < 2) lChain.Add(lChain[0].mLinks.Find(Castable));
			Drag(lChain.ToArray());
			Until(() => Host.SceneName != "Game" || cGame.Instance.mPhase != cGame.ePhase.playerInput, 600);
		}
	}

	/// <summary>A tap on the middle of the screen.</summary>
	public static void Tap()
	{
		Input.SetMouse(new Vector3(540, 960, 0), true);
		Frames(2);
		Input.SetMouse(new Vector3(540, 960, 0), false);
		Frames(2);
	}

	/// <summary>Taps through the results screen, closing its dialogues, until the hub opens.</summary>
	public static void ThroughResults()
	{
		Until(() => Host.SceneName == "Results Screen");
		for (int i = 0; i < 400 && Host.SceneName != "Obvitix"; i++)
		{
			CloseDialogues();
			Tap();
			Frames(20);
		}
		Reach("Obvitix");
	}

	/// <summary>A new player who has won the tutorial quest and stands in the hub.</summary>
	public static void Veteran(string zName = "Vet")
	{
		Start();
		NewHero(0, zName);
		Battle();
		ThroughResults();
		// The first visit's dialogues end by sending the player to the inn.
		CloseDialogues();
		Frames(120);
		CloseDialogues();
		if (Host.SceneName == "Player Screen")
		{
			Press("cPlayerScreen.BackButton");
			Reach("Obvitix");
			CloseDialogues();
		}
	}

	/// <summary>A player who won the tutorial quest, every hint seen (unless told otherwise), set up, saved,
	/// then a new run of the game at its title.</summary>
	public static void Returning(string zName, Action zSetup = null, bool zbSeen = true)
	{
		Veteran(zName);
		for (int i = 0; zbSeen && i < (int)cTutorial.eType.numTutorials; i++) CloudPrefs.SetInt("tutorial" + i.ToString("D2"), 1);
		if (zSetup != null) zSetup();
		cPlayer.Instance.SavePlayerData();
		Frames(1);
		Start(false);
	}

	/// <summary>Casts, the hero on his last breath, until the battle is lost.</summary>
	public static void Lose()
	{
		cGame g = cGame.Instance;
		while (g.mPhase != cGame.ePhase.defeat && g.mPhase != cGame.ePhase.endlessResults)
		{
			Until(() => g.mPhase == cGame.ePhase.defeat || cMessageDisplay.Instance.mbDialogue || (g.mPhase == cGame.ePhase.playerInput && !cMessageDisplay.Instance.mbBlockInput && g.AllClear()), 6000);
			if (cMessageDisplay.Instance.mbDialogue) { CloseDialogues(); continue; }
			if (g.mPhase == cGame.ePhase.defeat) break;
			cPlayer.Instance.mDude.mHealth = 0.01f;
			Drag(BestChain().ToArray());
			Until(() => g.mPhase != cGame.ePhase.playerInput, 600);
		}
	}

	public static void NoExceptions()
	{
		Assert.True(Host.Exceptions.Count == 0, Host.Exceptions.Count == 0 ? "" : Host.Exceptions[0].ToString());
	}
}
