// The options panel (sound, language, credits, feedback, reset, flee, the cheat kill) and the debug and test scenes.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Facebook.Unity;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests
{
	/// <summary>
	/// Shorthand for the options panel singleton, whose fields the tests read after each press has
	/// run its handler.
	/// </summary>
	static cOptionsScreen Panel { get { return cOptionsScreen.Instance; } }
	/// <summary>
	/// The flee row counts as shown when the parent object of the flee button's text is active.
	/// </summary>
	static bool FleeShown { get { return Panel.mFleeButtonText.transform.parent.gameObject.activeSelf; } }

	/// <summary>A player who has won the tutorial quest and seen every hint, back in the hub on a new run.</summary>
	static void Hub()
	{
		// Play.Returning wins the tutorial quest, marks every hint as seen, saves, and restarts
		// while keeping the save folder. The start button then loads the hub.
		Play.Returning("Ann");
		Play.Press("cTitleScreen.StartGame");
		Play.Until(() => Host.SceneName == "Obvitix");
		// Gives the hub's objects 30 frames to start before the options panel is toggled.
		Play.Frames(30);
	}
	/// <summary>
	/// Posts a JSON body to the test server and blocks on .Result until the reply text arrives.
	/// zPath is appended to s.Url unchanged, so callers pass paths with no leading slash.
	/// </summary>
	static string Post(GameServer s, string zPath, string zBody)
	{
		using (HttpClient c = new HttpClient())
			return c.PostAsync(s.Url + zPath, new StringContent(zBody, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
	}
	/// <summary>
	/// Puts the label in Host.GuiClick and runs frames so the immediate-mode GUI code sees a click
	/// on the button with that label. The default is two frames.
	/// </summary>
	static void Click(string zLabel, int zFrames = 2) { Host.GuiClick = zLabel; Play.Frames(zFrames); }

	[Fact]
	public void SoundAndLanguageChosenInTheMenusAreSavedAndSurviveARestart()
	{
		// The flow is: a language is picked at the title, music is toggled off, music is brought
		// back by a slider, and SFX is muted by a slider. After a restart every choice must come
		// back.
		Play.Start();
		Play.Press("cTitleScreen.LanguageSelectButton");
		Play.Press("cTitleScreen.SelectLanguage", 3);
		// The language is captured after selection so it can be compared after the restart. The
		// later check that it is not English shows a real change was saved.
		cText.eLanguage lLanguage = cOptions.Instance.mLanguage;
		Play.Press("cOptionsScreen.Toggle");
		Play.Press("cOptionsScreen.Music");
		Assert.False(cOptions.Instance.mbMusic);
		Host.Slide("mMusicSlider", 0.25f);
		// Runs with the slider at 0.25, so the audio source volume is expected to equal the slider
		// value.
		Play.Press("cOptionsScreen.SetMusicVolume");		// a volume above 0 turns the music back on
		Assert.True(cOptions.Instance.mbMusic);
		Assert.Equal(0.25f, cAudio.Instance.mMusicAudioSource[0].volume);
		// A volume of exactly 0 is expected to turn SFX off and colour its label red.
		Host.Slide("mSFXSlider", 0f);
		Play.Press("cOptionsScreen.SetSFXVolume");
		Assert.False(cOptions.Instance.mbSFX);
		Assert.Equal(Color.red, Panel.mSFXText.color);
		Play.Press("cOptionsScreen.Toggle");
		// Start(false) reuses the save folder and resets the CloudPrefs and PlayerPrefs statics,
		// so only values that were written to disk can pass the checks below.
		Play.Start(false);
		Assert.Equal(lLanguage, cOptions.Instance.mLanguage);
		Assert.NotEqual(cText.eLanguage.english, lLanguage);
		Assert.True(cOptions.Instance.mbMusic);
		Assert.False(cOptions.Instance.mbSFX);
		Assert.Equal(0f, cOptions.Instance.mSFXVolume);
		// The panel is reopened so that its music slider shows the saved 0.25.
		Play.Press("cOptionsScreen.Toggle");
		Assert.Equal(0.25f, Panel.mMusicSlider.value);
		Play.NoExceptions();
	}

	[Fact]
	public void TheDevicesLanguageChosenAtFirstLaunchIsKeptAfterARestart()
	{
		try
		{
			// The device language is set to French before the first launch. The finally block
			// restores English so that later tests, which run one at a time, start from English.
			Application.systemLanguage = SystemLanguage.French;
			Play.Start();
			// The second start keeps the save folder, so the language read here comes from the
			// first launch's save.
			Play.Start(false);
			Assert.Equal(cText.eLanguage.french, cOptions.Instance.mLanguage);
		}
		finally { Application.systemLanguage = SystemLanguage.English; }
	}

	[Fact]
	public void CreditsCloseBeforeThePanelFeedbackOpensTheHelpPageAndRestoreIsAskedOnce()
	{
		Play.Start();
		Play.Press("cOptionsScreen.Toggle");
		// While the panel is open, input behind it is blocked.
		Assert.True(cMessageDisplay.Instance.mbBlockInput);
		Assert.False(Panel.mRestorePurchasesButton.gameObject.activeSelf);	// offered on iPhone only
		Play.Press("cOptionsScreen.Credits");
		// With the credits open, Toggle closes only the credits, so the panel stays active.
		Play.Press("cOptionsScreen.Toggle");
		Assert.True(Panel.mbActive);
		Play.Press("cOptionsScreen.Feedback");
		// Feedback is expected to write an OpenURL line with the help page address to the host
		// log.
		Assert.Contains("OpenURL: https://feedback.example/help", Host.Log);
		Play.Press("cOptionsScreen.RestorePurchases");
		// Pressed twice, yet exactly one "Restore purchases finished" line must appear in the log.
		Play.Press("cOptionsScreen.RestorePurchases");
		Assert.Single(Host.Log, l => l.StartsWith("Restore purchases finished"));
		// Closing the panel lifts the input block again.
		Play.Press("cOptionsScreen.Toggle");
		Assert.False(Panel.mbActive);
		Assert.False(cMessageDisplay.Instance.mbBlockInput);
	}

	[Fact]
	public void NextOpensTheMapAndFleeingAQuestEndsItAsAFailureBackInTheHub()
	{
		Hub();
		// In the hub the flee row is hidden. The panel is closed again before Next is pressed.
		Play.Press("cOptionsScreen.Toggle");
		Assert.False(FleeShown);
		Play.Press("cOptionsScreen.Toggle");
		Play.Press("cOptionsScreen.Next");
		Play.Reach("Map");
		Play.CloseDialogues();
		// Argument 0 picks the first adventure on the map.
		Play.Press("cMapScreen.SelectAdventure", 0);
		Play.CloseDialogues();
		// Select is pressed twice before the test waits for the Game scene to reach its
		// player-input phase.
		Play.Press("cQuestButton.Select");
		Play.Press("cQuestButton.Select");
		Play.Until(() => Host.SceneName == "Game" && cGame.Instance.mPhase == cGame.ePhase.playerInput);
		Play.CloseDialogues();
		// The failure count is taken before fleeing so the test can demand exactly one more.
		int lFailed = cProgressManager.Instance.mQuestsFailed;
		Play.Press("cOptionsScreen.Toggle");
		Assert.True(FleeShown);
		// Fleeing closes the panel, returns to the hub, counts one failed quest and leaves no
		// quest XP.
		Play.Press("cOptionsScreen.Flee");
		Assert.False(Panel.mbActive);
		Play.Until(() => Host.SceneName == "Obvitix");
		Assert.Equal(lFailed + 1, cProgressManager.Instance.mQuestsFailed);
		Assert.Equal(0, cPlayer.Instance.mQuestXP);
		Play.NoExceptions();
	}

	[Fact]
	public void InstaKillIsOfferedOnlyInCheatModeAndEndsTheWave()
	{
		Play.Start();
		// A fresh start followed by NewHero places a new player in the tutorial quest.
		Play.NewHero(0, "Kit");
		cQuestManager q = cQuestManager.Instance;
		// The test waits until wave 1 has finished spawning and the game awaits player input, so
		// the panel opens mid-wave.
		Play.Until(() => q.mWave == 1 && !q.mbSpawning && cGame.Instance.mPhase == cGame.ePhase.playerInput);
		Play.CloseDialogues();
		Play.Press("cOptionsScreen.Toggle");
		// Without cheat mode the kill button is hidden.
		Assert.False(Panel.mKillButton.gameObject.activeSelf);
		Assert.False(FleeShown);					// no fleeing the tutorial quest
		Play.Press("cOptionsScreen.Toggle");
		// Cheat mode is set directly and the panel is reopened, so the kill button is checked as
		// the panel opens.
		cPlayer.Instance.mbCheatMode = true;
		Play.Press("cOptionsScreen.Toggle");
		Assert.True(Panel.mKillButton.gameObject.activeSelf);
		// The cheat kill closes the panel, and the quest must go on to wave 2.
		Play.Press("cOptionsScreen.InstaKill");
		Assert.False(Panel.mbActive);
		Play.Until(() => q.mWave == 2);
		Play.NoExceptions();
	}

	[Fact]
	public void ResetFromThePanelClearsTheHeroButKeepsTheOptions()
	{
		// The Veteran run leaves a hero on disk, and Start(false) restarts at the title with that
		// save.
		Play.Veteran("Ann");
		Play.Start(false);
		Play.Press("cOptionsScreen.Toggle");
		// Music volume is set to 0.5 before the reset so the test can check that options survive
		// it.
		Host.Slide("mMusicSlider", 0.5f);
		Play.Press("cOptionsScreen.SetMusicVolume");
		// The panel was opened from the title, so waiting on the scene name alone would pass at
		// once. The test also waits for a new title screen instance.
		cTitleScreen lOld = cTitleScreen.Instance;
		Play.Press("cOptionsScreen.ResetGame");
		Play.Until(() => Host.SceneName == "Title" && (object)cTitleScreen.Instance != lOld);
		Play.Frames(60);
		// After another restart from disk the hero type is none and the name is empty, but the
		// music volume is still 0.5.
		Play.Start(false);
		Assert.Equal(cAvatarManager.eType.none, cPlayer.Instance.mCharacterType);
		Assert.Equal(string.Empty, CloudPrefs.GetString("playerName"));
		Assert.Equal(0.5f, cOptions.Instance.mMusicVolume);
		Play.Press("cTitleScreen.StartGame");
		// With no hero saved, the start button goes to character select as it would for a new
		// player.
		Play.Until(() => Host.SceneName == "Character Select");
		Play.NoExceptions();
	}

	[Fact]
	public void DebugSelectKeepsItsLevelsInRangeAndStartsAQuestOfTheChosenLevelAndEnvironment()
	{
		// Calls ShopTests.Town with level 1 and zero gold and gems before the debug scene is
		// loaded.
		ShopTests.Town(1, 0, 0);
		Play.Load("Debug Select");
		cDebugSelect d = Host.FindAll<cDebugSelect>()[0];
		// A change of +60 and one of -5 must clamp to quest level 50 and player level 1. The
		// opposite changes below must clamp to 0 and 50.
		Play.Press("cDebugSelect.ChangeLevel", 60);
		Play.Press("cDebugSelect.PlayerLevel", -5);
		Assert.Equal(new[] { "Quest Level 50", "Player Level 1" }, new[] { d.mLevelText.text, d.mPlayerLevelText.text });
		Play.Press("cDebugSelect.ChangeLevel", -99);
		Play.Press("cDebugSelect.PlayerLevel", 60);
		Assert.Equal(new[] { "Quest Level 0", "Player Level 50" }, new[] { d.mLevelText.text, d.mPlayerLevelText.text });
		// The environment dropdown is expected to hold 14 options.
		Assert.Equal(14, d.mEnvironmentSelect.options.Count);
		// A quest started at quest level 0 leads to the Level Up Screen.
		Play.Press("cDebugSelect.StartGame");
		Play.Until(() => Host.SceneName == "Level Up Screen");
		Play.Load("Debug Select");
		// The dropdown value is set from the desert enum value, so the dropdown's order is taken
		// to follow the enum.
		Host.FindAll<cDebugSelect>()[0].mEnvironmentSelect.value = (int)cMonsterManual.eMonsterEnvironment.desert;
		// Starting from level 0 in the freshly loaded scene, +5 gives the quest level 5 that is
		// checked below.
		Play.Press("cDebugSelect.ChangeLevel", 5);
		Play.Press("cDebugSelect.StartGame");
		Play.Until(() => Host.SceneName == "Game" && cGame.Instance.mTargetMonster != null);
		Assert.Equal(5, cQuestManager.Instance.mQuest.mLevel);
		// Every target monster in the quest must list desert among its environments.
		Assert.All(cMonsterManual.Instance.GetAllTargets(), m => Assert.Contains(cMonsterManual.eMonsterEnvironment.desert, m.mEnvironment));
		Play.Battle();
		// The battle may end at the results screen or, if it was not won, back in the hub.
		Play.Until(() => Host.SceneName == "Results Screen" || Host.SceneName == "Obvitix");
		Play.NoExceptions();
	}

	[Fact]
	public void TheServerDebugPanelSignsInUploadsDownloadsPostsAndShowsTheBoard()
	{
		using GameServer s = new GameServer(0);
		// The server is disposed by the using declaration after the finally block clears the
		// environment variables.
		s.Start();
		try
		{
			// These variables point the game at the test server, sign in as user 100, and give one
			// friend, 200, named Bob.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", s.Url);
			Environment.SetEnvironmentVariable("FB_USER_ID", "100");
			Environment.SetEnvironmentVariable("FB_FRIENDS", "200:Bob");
			// Bob's profile is a compressed dictionary with level 9. It is base64-encoded so it
			// fits in the JSON string fields.
			string lBob = Convert.ToBase64String(cServerProfiles.CompressProfile(new System.Collections.Generic.Dictionary<string, string> { { "level", "9" } }));
			// Bob's profile and a score of 50 are seeded straight over HTTP, and each reply must
			// be an empty JSON object.
			Assert.Equal("{}", Post(s, "profiles/save", "{\"FBID\":\"200\",\"AccessToken\":\"t\",\"PrivateProfile\":\"" + lBob + "\",\"PublicProfile\":\"" + lBob + "\"}"));
			Assert.Equal("{}", Post(s, "leaderboard/newScore", "{\"LBID\":\"testlb\",\"FBID\":\"200\",\"AccessToken\":\"t\",\"Score\":50}"));
			Play.Start();
			Play.Load("Server Debug");
			// Login gets 30 frames to finish.
			Click("FB Login", 30);
			Assert.True(FB.IsLoggedIn);
			Click("Upload Profile");
			// The test polls the server's handler each frame until a profile request for user 100
			// gets a reply, which shows the upload arrived.
			Play.Until(() => s.Handle("profiles", "{\"FBID\":\"100\"}").Reply != null);
			Click("Download Profile");
			// The downloaded public and private values are expected to be the ones the panel
			// uploaded.
			Play.Until(() => Host.Log.Contains("Public: hello"));
			Assert.Contains("Private: private", Host.Log);
			Click("Get Public Profiles");
			Play.Until(() => Host.Log.Contains("200: level"));
			Click("Post Score");
			// The test polls the leaderboard until player 100 shows a score of 0 on the test
			// board.
			Play.Until(() => s.Handle("leaderboard", "{\"FBIDs\":[\"100\"],\"LBIDs\":[\"testlb\"]}").Reply.Contains("\"100\":0"));
			Click("Get Leaderboard");
			Play.Until(() => Host.GuiLabels.Contains("Player: 0"));
			// Only labels that hold ": " are compared. Bob's 50 must be listed before the player's
			// 0.
			Assert.Equal(new[] { "Bob: 50", "Player: 0" }, Host.GuiLabels.Where(l => l.Contains(": ")).ToArray());
			Play.NoExceptions();
		}
		finally { foreach (string n in new[] { "GAME_SERVER_URL", "FB_USER_ID", "FB_FRIENDS" }) Environment.SetEnvironmentVariable(n, null); }
	}

	[Fact]
	public void TheFacebookExampleMenusShowTheirResults()
	{
		try
		{
			// Play.Start clears FB.IsInitialized and the current access token, so the example
			// scene opens logged out.
			Play.Start();
			Play.Load("Facebook Example");
			Click("Refresh Access Token");
			// Refreshing the token with no login must log "Not logged in" and show the error
			// label.
			Assert.Equal("Error Response:\nNot logged in", LogView.Lines.Last());
			Assert.Contains("Error - Check log for details", Host.GuiLabels);
			Click("Log FB App Event");
			Assert.Contains("Logged FB.AppEvent", Host.GuiLabels);
			Assert.Contains(Host.Log, l => l.StartsWith("FB.LogAppEvent fb_mobile_achievement_unlocked") && l.Contains("Clicked 'Log AppEvent' button"));
			Assert.Equal("You may see results showing up at https://www.facebook.com/analytics/0", LogView.Lines.Last());
			Click("Get App Link");
			Assert.Equal("Success Response:\n{}", LogView.Lines.Last());
			// A user ID is set and the Facebook button is pressed, so the next refresh succeeds
			// with user_id 100.
			Environment.SetEnvironmentVariable("FB_USER_ID", "100");
			Play.Press("cServerManager.FacebookButton");
			Click("Refresh Access Token");
			Assert.StartsWith("Success Response:\n{\"user_id\":\"100\"", LogView.Lines.Last());
		}
		finally { Environment.SetEnvironmentVariable("FB_USER_ID", null); }
	}

	[Fact]
	public void FpsShowsTheFrameTimeAndInfoTabulatesMonsterFrequencies()
	{
		Play.Start();
		Play.Load("FPS");
		// After 200 frames the label is expected to read 16.7 ms, which is 1000 / 60 at 60 fps.
		Play.Frames(200);
		Assert.Contains("16.7 ms (60 fps)", Host.GuiLabels);
		Play.Load("Info");
		cInfo i = Host.FindAll<cInfo>()[0];
		int n = (int)cMonsterManual.eMonsterEnvironment.numEnvironments;
		// The header has one child per environment plus one more. The grid has 49 rows of n + 1
		// cells each.
		Assert.Equal(n + 1, i.mTerrainHeader.childCount);
		Assert.Equal(49 * (n + 1), i.mInfoGrid.childCount);
		for (int r = 1; r < 50; r++)
			for (int e = 0; e < n; e++)
			{
				// Each row starts with one cell that is skipped by the +1, then holds one cell per
				// environment. For r = 2 and e = 0 the index is n + 2, the first frequency cell of
				// the second row. Row r reads frequency column r - 1.
				Text t = i.mInfoGrid.GetChild((r - 1) * (n + 1) + 1 + e).GetComponent<Text>();
				int f = cMonsterManual.Instance.mMonsterFrequency[e, r - 1];
				Assert.Equal(f.ToString(), t.text);
				// A cell is red exactly when its frequency is zero.
				Assert.Equal(f == 0, t.color == Color.red);
			}
	}

	[Fact]
	public void TheDemoScenesAnswerTheirButtonsAndKeys()
	{
		Play.Start();
		Play.Load("Familiar Demo");
		Play.Press("cFamiliarDemo.Evolve");
		Assert.Equal("Make Them Evolve", Host.FindAll<cFamiliarDemo>()[0].mText.text);
		Play.Load("Gear Upgrade Demo");
		cGearUpgradeDemo g = Host.FindAll<cGearUpgradeDemo>()[0];
		Assert.Equal("Be A Mage", g.mText.text);
		// Space advances the caption, and C starts a cast. Frames(2) lets Update read each key.
		Input.PressKey(KeyCode.Space);
		Play.Frames(2);
		Assert.Equal("Upgrade Your Gear", g.mText.text);
		Input.PressKey(KeyCode.C);
		Play.Frames(2);
		Animator a = g.mAvatar.GetComponent<Animator>();
		Assert.Equal("Cast Powerful Spells", g.mText.text);
		// Right after C, the charge effect is shown, Cast is set and Attack is not yet set.
		Assert.True(g.mChargeEffectObj.activeSelf && a.GetBool(Animator.StringToHash("Cast")) && !a.GetBool(Animator.StringToHash("Attack")));
		// After 180 frames the attack is expected to have begun.
		Play.Frames(180);
		Assert.True(a.GetBool(Animator.StringToHash("Attack")));
		Play.Load("Skunkworks");
		cSkunkworks k = Host.FindAll<cSkunkworks>()[0];
		Play.Press("cSkunkworks.SpawnObject");
		// Exactly one clone of the effect object must exist after one spawn.
		Assert.Single(Host.FindAll<Transform>(), t => t.name == k.mEffectObj.name + "(Clone)");
		Play.Press("cSkunkworks.PlayGame");
		Play.Until(() => Host.SceneName == "Title");
		Play.NoExceptions();
	}

}
