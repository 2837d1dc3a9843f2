// Cloud save, sign-in and leaderboards against the game server stand-in, and the local save files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using S = cCloudStatus.eStatus;

public class CloudTests
{
	/// <summary>
	/// Holds every variable that Server sets, so ClearEnv in each test's finally block can remove
	/// them all. The process environment is shared, so a leftover sign-in or server address would
	/// otherwise carry into the next test.
	/// </summary>
	static readonly string[] sEnv = { "GAME_SERVER_URL", "FB_USER_ID", "FB_USER_NAME", "FB_FRIENDS" };

	/// <summary>The server stand-in on a free port, with the game pointed at it, and the local player "Ann" (id 100) to sign in.</summary>
	static GameServer Server(string zFriends = null)
	{
		// Port 0 hands the choice of port to the server. Its Url is read only after Start and
		// becomes the address the game calls.
		GameServer s = new GameServer(0);
		s.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", s.Url);
		Environment.SetEnvironmentVariable("FB_USER_ID", "100");
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Ann");
		// A null list leaves FB_FRIENDS unset, so a sign-in loads no friends. Callers that need
		// friends pass comma-separated id:name pairs, and the ids become mFriendFBIDs in the same
		// order.
		Environment.SetEnvironmentVariable("FB_FRIENDS", zFriends);
		return s;
	}
	/// <summary>
	/// Setting a variable to null removes it from the process environment.
	/// </summary>
	static void ClearEnv() { foreach (string n in sEnv) Environment.SetEnvironmentVariable(n, null); }

	/// <summary>
	/// Reads the shared cloud status singleton live each time. Settled polls it until it leaves
	/// both started states, so it returns the first settled result: a success, a fail or idle.
	/// </summary>
	static S Status { get { return cCloudStatus.Instance.mStatus; } }
	/// <summary>The cloud status once the request in flight has answered.</summary>
	static S Settled() { Play.Until(() => Status != S.uploadStarted && Status != S.downloadStarted); return Status; }
	/// <summary>What the cloud icon shows: hidden, started, success or fail.</summary>
	static string Icon()
	{
		// The checks run outer to inner. An inactive cloud icon counts as hidden whatever its
		// children show. Fail wins over success, and an active icon with neither child showing
		// counts as started.
		cMessageDisplay d = cMessageDisplay.Instance;
		return !d.mCloud.gameObject.activeSelf ? "hidden" : d.mCloudFail.gameObject.activeSelf ? "fail" : d.mCloudSuccess.gameObject.activeSelf ? "success" : "started";
	}

	/// <summary>A player "Ann" who has won the tutorial quest, brought to zLevel with 3 XP and every hint seen, at the title of a new run.</summary>
	static void Hero(int zLevel)
	{
		Play.Returning("Ann", () => { cPlayer.Instance.mLevel = zLevel; cPlayer.Instance.mXP = 3; });
	}
	static void ToHub()
	{
		// Starting the game loads the hub scene "Obvitix". The 30 frames pass before its opening
		// dialogues are closed.
		Play.Press("cTitleScreen.StartGame");
		Play.Until(() => Host.SceneName == "Obvitix");
		Play.Frames(30);
		Play.CloseDialogues();
	}
	/// <summary>
	/// Reads the private save straight from disk and decompresses it into key-value pairs, so a
	/// test sees what was written rather than what is held in memory.
	/// </summary>
	static Dictionary<string, string> SavedPrivate() { return cServerProfiles.DecompressProfile(File.ReadAllBytes(Path.Combine(Play.SaveDir, "PrivateProfile.bat"))); }
	/// <summary>
	/// Each row is the position, name and score text joined by spaces and trimmed. With no position
	/// a row reads "Bob 1000000". With no name it reads "1  25000", with two spaces.
	/// </summary>
	static List<string> Rows() { return Host.FindAll<cLeaderboardEntry>().Select(e => (e.mPositionText.text + " " + e.mNameText.text + " " + e.mScoreText.text).Trim()).ToList(); }

	static void ToChallengeMode()
	{
		// Leaves the map on the challenge mode panel; callers then press start or open the board.
		Play.Press("cObvitix.ToMap");
		Play.Reach("Map");
		Play.CloseDialogues();
		Play.Press("cMapScreen.ChallengeMode");
	}

	[Fact]
	public void ASignedInPlayersUploadIsDownloadedByAFreshInstallAtTheSameLevel()
	{
		using GameServer s = Server();
		try
		{
			// Level 5 is set before sign-in and upload, so the cloud copy carries it.
			Hero(5);
			Play.Press("cTitleScreen.FacebookButton");
			Assert.True(FB.IsLoggedIn);
			// A signed-in title hides its sign-in button.
			Assert.False(cTitleScreen.Instance.mFacebookButton.gameObject.activeSelf);
			ToHub();
			Assert.True(cObvitix.Instance.mCloudSaveButton.gameObject.activeSelf);
			Play.Press("cObvitix.CloudSave");
			Assert.Equal(S.uploadSuccess, Settled());
			Assert.Equal("success", Icon());

			// A second Play.Start is a fresh install at level 1. Signing in and starting downloads
			// the cloud copy, which is ahead, so level 5 and the name come back and level 5 is
			// also written to the private save as the string "5".
			Play.Start();
			Assert.Equal(1, cPlayer.Instance.mLevel);
			Play.Press("cTitleScreen.FacebookButton");
			Play.Press("cTitleScreen.StartGame");
			Assert.Equal(S.downloadSuccess, Settled());
			Play.Until(() => Host.SceneName == "Obvitix");
			Assert.Equal(5, cPlayer.Instance.mLevel);
			Assert.Equal("Ann", cPlayer.Instance.mName);
			Assert.Equal("5", SavedPrivate()["playerLevel"]);
			Play.NoExceptions();
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void TheCloudCopyReplacesLocalProgressOnlyWhenItIsAheadAndANullReplyChangesNothing()
	{
		using GameServer s = Server();
		try
		{
			Hero(5);
			ToHub();
			Play.Press("cObvitix.FacebookButton");			// signing in at the hub downloads: the server answers `null` (no copy yet)
			Assert.Equal(S.downloadFail, Settled());
			Assert.Equal(5, cPlayer.Instance.mLevel);
			Play.Press("cOptionsScreen.Toggle");
			Assert.True(cOptionsScreen.Instance.mCloudSaveButton.gameObject.activeSelf);
			Play.Press("cOptionsScreen.CloudSave");		// the cloud copy: level 5, 3 XP
			Assert.Equal(S.uploadSuccess, Settled());
			cPlayer p = cPlayer.Instance;
			// In each case local progress is set, then a sign-out and sign-in starts a download,
			// and the flag says whether the cloud copy (level 5, 3 XP) wins. Equal progress is not
			// taken. The same level with 2.5 XP is taken. Level 6 with 0 XP stays local. Level 4
			// with 9 XP is taken. A copy that is not taken reports downloadFail.
			foreach ((int lLevel, float lXP, bool lbTaken) in new[] { (5, 3f, false), (5, 2.5f, true), (6, 0f, false), (4, 9f, true) })
			{
				// Waits for the previous round's status to return to idle, or Settled would read
				// the last result.
				Play.Until(() => Status == S.idle);
				p.mLevel = lLevel;
				p.mXP = lXP;
				Play.Press("cOptionsScreen.FacebookButton");	// sign out
				Play.Press("cOptionsScreen.FacebookButton");	// sign in again: the hub downloads
				Assert.Equal(lbTaken ? S.downloadSuccess : S.downloadFail, Settled());
				Assert.Equal(lbTaken ? 5 : lLevel, p.mLevel);
				Assert.Equal(lbTaken ? 3f : lXP, p.mXP);
			}
			Play.NoExceptions();
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void WithTheServerStoppedTheCloudIconShowsFailuresAndPlayGoesOn()
	{
		using GameServer s = Server();
		try
		{
			// Stopping the server before sign-in makes every request fail while the game keeps
			// running.
			s.Stop();
			Hero(5);
			Play.Press("cTitleScreen.FacebookButton");
			Play.Press("cTitleScreen.StartGame");
			Assert.Equal(S.downloadFail, Settled());
			Assert.Equal("fail", Icon());
			Play.Until(() => Host.SceneName == "Obvitix");
			Assert.Equal(5, cPlayer.Instance.mLevel);
			Play.CloseDialogues();
			// Host.Press returns whether the press reached its target. The icon reads started
			// right after the upload begins, before the failure comes in.
			Assert.True(Host.Press("cObvitix", "CloudSave"));
			Assert.Equal("started", Icon());
			Assert.Equal(S.uploadFail, Settled());
			Assert.Equal("fail", Icon());
			// The fail icon goes hidden again after these frames.
			Play.Frames(130);
			Assert.Equal("hidden", Icon());
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void TheSKeyUploadsASaveThatDownloadsBackWhole()
	{
		using GameServer s = Server();
		try
		{
			Hero(5);
			Play.Press("cTitleScreen.FacebookButton");
			ToHub();
			// The sign-in download must settle first, or Settled below could return its result
			// instead of the upload's.
			Play.Until(() => Status == S.idle);
			cPlayer p = cPlayer.Instance;
			// Stamps are set and saved locally so the upload carries them and the round trip can
			// be checked.
			p.mStamps = 4;
			p.SavePlayerData();
			Input.PressKey(KeyCode.S);
			Play.Frames(2);
			Assert.Equal(S.uploadSuccess, Settled());
			// DownloadProfile answers through a callback, so polling lCloud waits for the reply.
			cServerProfile lCloud = null;
			cServerManager.Instance.Profiles.DownloadProfile(c => lCloud = c);
			Play.Until(() => lCloud != null);
			// The public half of the cloud copy holds the same save time as the local prefs,
			// showing the upload carried the latest save.
			Assert.Equal(CloudPrefs.GetString("playerSaveTime"), lCloud.mPublicProfile["playerSaveTime"]);
			// Zeroing stamps first means 4 can only come from OnDownloaded applying the cloud
			// copy, which also sets downloadSuccess.
			p.mStamps = 0;
			p.OnDownloaded(lCloud);
			Assert.Equal(4, p.mStamps);
			Assert.Equal(S.downloadSuccess, Status);
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void ACancelledSignInChangesNothingASignInLoadsTheFriendsAndSignOutEndsIt()
	{
		using GameServer s = Server("200:Bob, 300:Cat");
		try
		{
			// With no user id the sign-in counts as cancelled: no login, the button stays, and the
			// log records the cancel.
			Environment.SetEnvironmentVariable("FB_USER_ID", null);
			Play.Start();
			Play.Press("cTitleScreen.FacebookButton");
			Assert.False(FB.IsLoggedIn);
			Assert.True(cTitleScreen.Instance.mFacebookButton.gameObject.activeSelf);
			Assert.Contains("User cancelled FB login", Host.Log);
			Environment.SetEnvironmentVariable("FB_USER_ID", "100");
			Play.Press("cTitleScreen.FacebookButton");
			Assert.Equal("100", cServerManager.Instance.mFBID);
			Assert.Equal(new[] { "200", "300" }, cServerManager.Instance.mFriendFBIDs);
			Assert.False(cTitleScreen.Instance.mFacebookButton.gameObject.activeSelf);
			// Once signed in, the options screen shows its cloud save button, and its Facebook
			// button then signs out.
			Play.Press("cOptionsScreen.Toggle");
			Assert.True(cOptionsScreen.Instance.mCloudSaveButton.gameObject.activeSelf);
			Play.Press("cOptionsScreen.FacebookButton");
			Assert.False(FB.IsLoggedIn);
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void AChallengeScorePostedAtTheEndOfARunShowsOnTheBoardWithAFriendsScore()
	{
		using GameServer s = Server("200:Bob");
		try
		{
			// A friend's challenge score is posted over HTTP before the run; the server answers
			// with an empty JSON object.
			using (HttpClient c = new HttpClient())
			{
				string lBody = "{\"LBID\":\"Challenge\",\"FBID\":\"200\",\"AccessToken\":\"t\",\"Score\":1000000}";
				Assert.Equal("{}", c.PostAsync(s.Url + "leaderboard/newScore", new StringContent(lBody, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
			}
			Hero(cConstants.ChallengeModeLevel);
			Play.Press("cTitleScreen.FacebookButton");
			ToHub();
			ToChallengeMode();
			Play.Press("cMapScreen.StartSpecialQuest");
			Play.Until(() => Host.SceneName == "Game" && cGame.Instance.mPhase == cGame.ePhase.playerInput);
			cPlayer.Instance.mDude.mHealth = 1;		// worn down by a long run
			// Runs at most 50 rounds. Each round closes a dialogue or drags the first two tiles of
			// the best chain, until the endless results phase comes.
			for (int t = 0; t < 50 && cGame.Instance.mPhase != cGame.ePhase.endlessResults; t++)
			{
				// Waits until a dialogue is up, the results phase is reached, or the board takes
				// input with nothing left moving.
				Play.Until(() => cMessageDisplay.Instance.mbDialogue || cGame.Instance.mPhase == cGame.ePhase.endlessResults || (cGame.Instance.mPhase == cGame.ePhase.playerInput && !cMessageDisplay.Instance.mbBlockInput && cGame.Instance.AllClear()), 6000);
				if (cMessageDisplay.Instance.mbDialogue) Play.CloseDialogues();
				else if (cGame.Instance.mPhase == cGame.ePhase.playerInput) { Play.Drag(Play.BestChain().Take(2).ToArray()); Play.Frames(30); }
			}
			// Both rows arrive once the board has loaded. The friend's higher score comes first.
			// The local player's row comes second, in green, without the top marker.
			Play.Until(() => Rows().Count == 2);
			Assert.Equal(new[] { "Bob 1000000", "Ann " + cPlayer.Instance.mScore }, Rows());
			cLeaderboardEntry[] lRows = Host.FindAll<cLeaderboardEntry>().ToArray();
			Assert.True(lRows[0].mTopObj.activeSelf && !lRows[1].mTopObj.activeSelf);
			Assert.Equal(Color.green, lRows[1].mNameText.color);
			// Asks the server directly whether the player's score was stored under id 100 on the
			// challenge board.
			Assert.Contains("\"100\":" + cPlayer.Instance.mScore, s.Handle("leaderboard", "{\"FBIDs\":[\"100\"],\"LBIDs\":[\"Challenge\"]}").Reply);
			Play.NoExceptions();
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void AWonQuestPostsItsScoreToThatQuestsBoardOnTheMapBesideAFriendsScore()
	{
		using GameServer s = Server("200:Bob");
		try
		{
			// The friend's score of 3 on that quest's board is posted before play and sits below
			// the won quest's score, so the local player ranks first.
			s.Handle("leaderboard/newScore", "{\"LBID\":\"A000Q0\",\"FBID\":\"200\",\"AccessToken\":\"t\",\"Score\":3}");
			Hero(10);
			Play.Press("cTitleScreen.FacebookButton");
			ToHub();
			HubTests.ToMap();
			HubTests.FirstQuest();
			Play.Battle();
			// The score is read right after the battle, the value the quest posts.
			int lScore = cPlayer.Instance.mScore;
			Play.ThroughResults();
			Play.CloseDialogues();
			HubTests.ToMap();
			Play.Press("cMapScreen.SelectAdventure", 0);
			Play.CloseDialogues();
			Play.Press("cMapScreen.DisplayLeaderboard", 0);
			Play.Until(() => Rows().Count == 2);
			Assert.Equal(new[] { "Ann " + lScore, "Bob 3" }, Rows());
			Play.NoExceptions();
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void TheChallengeBoardShowsTheLocalTopScoresWhenNotSignedIn()
	{
		// No server is started, so the board falls back to the local top scores. Their rows have
		// an empty name, hence the double spaces.
		try
		{
			Hero(cConstants.ChallengeModeLevel);
			ToHub();
			ToChallengeMode();
			Play.Press("cMapScreen.ChallengeModeLeaderboard");
			Assert.Equal(new[] { "1  25000", "2  20000", "3  15250", "4  10750", "5  6500", "6  2500" }, Rows());
		}
		finally { ClearEnv(); }
	}

	[Fact]
	public void TheSaveFilesAreRewrittenOnlyAfterAChange()
	{
		Play.Start();
		string lPublic = Path.Combine(Play.SaveDir, "PublicProfile.bat"), lPrivate = Path.Combine(Play.SaveDir, "PrivateProfile.bat");
		// With both files deleted, opening and closing options with no change must not recreate
		// them.
		File.Delete(lPublic);
		File.Delete(lPrivate);
		Play.Press("cOptionsScreen.Toggle");
		Play.Press("cOptionsScreen.Toggle");		// closing saves the options, unchanged
		Assert.False(File.Exists(lPrivate) || File.Exists(lPublic));
		Play.Press("cOptionsScreen.Toggle");
		// Turning SFX off is a change, so closing writes both files. The private file holds
		// optionsSFX as "0" and the public file is written with no entries.
		Play.Press("cOptionsScreen.SFX");
		Play.Press("cOptionsScreen.Toggle");
		Assert.Equal("0", SavedPrivate()["optionsSFX"]);
		Assert.Empty(cServerProfiles.DecompressProfile(File.ReadAllBytes(lPublic)));
		// Start(false) restarts and keeps the save files, so the option is read back from disk.
		Play.Start(false);
		Assert.False(cOptions.Instance.mbSFX);
	}

	[Fact]
	public void AHeroNamedWithAQuoteIsStillSavedAfterARestart()
	{
		// The quote in the name must survive the save format and be read back whole after a
		// restart.
		Play.Veteran("Al\"x");
		Play.Start(false);
		Assert.Equal("Al\"x", cPlayer.Instance.mName);
	}

	[Fact]
	public void AfterACorruptSaveFileTheNewSaveKeepsEveryOptionSetAtBoot()
	{
		Play.Start();
		// The private save is overwritten with text that is not a profile. The restart must still
		// save the default options, with SFX as "1".
		File.WriteAllText(Path.Combine(Play.SaveDir, "PrivateProfile.bat"), "not a profile");
		Play.Start(false);
		Assert.Equal("1", SavedPrivate()["optionsSFX"]);
	}

	[Fact]
	public void OldPlayerPrefsProgressIsKeptUntilItsSaveFilesAreWritten()
	{
		Play.Start();
		// An older save kept in PlayerPrefs as base64 of a compressed profile sets language 3,
		// which the last assert expects as italian.
		PlayerPrefs.SetString("PrivateProfile", Convert.ToBase64String(cServerProfiles.CompressProfile(new Dictionary<string, string> { { "optionsLanguage", "3" } })));
		string lPublic = Path.Combine(Play.SaveDir, "PublicProfile.bat");
		File.Delete(lPublic);
		File.Delete(Path.Combine(Play.SaveDir, "PrivateProfile.bat"));
		Directory.CreateDirectory(lPublic);		// the save file can't be written
		// The first restart cannot write the public file, so the PlayerPrefs copy must survive.
		// After the directory is removed, the second restart carries it over.
		Play.Start(false);
		Directory.Delete(lPublic);
		Play.Start(false);
		Assert.Equal(cText.eLanguage.italian, cOptions.Instance.mLanguage);
	}
}
