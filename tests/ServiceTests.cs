/*
 * Checks how player profiles are stored. The compressed byte form must round-trip a dictionary,
 * and a null profile must come back empty. A profile left in the legacy PlayerPrefs keys must be
 * moved into the save folder on the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TinyJson;
using UnityEngine;
using Xunit;

public class ServiceTests
{
	[Fact]
	public void ProfileSurvivesCompressionAndABodyOfNullParsesToNull()
	{
		Dictionary<string, string> lProfile = new Dictionary<string, string> { { "playerLevel", "7" }, { "playerName", "Ann" } };
		// Compressing and then decompressing must give back the same keys and values.
		Dictionary<string, string> lBack = cServerProfiles.DecompressProfile(cServerProfiles.CompressProfile(lProfile));
		Assert.Equal(lProfile, lBack);
		// A JSON body of the literal text null parses to null, not to an empty dictionary.
		Assert.Null("null".FromJson<Dictionary<string, string>>());
		Assert.Empty(cServerProfiles.DecompressProfile(cServerProfiles.CompressProfile(null)));
	}

	[Fact]
	public void LegacyPlayerPrefsProfileMovesIntoTheSaveFilesOnce()
	{
		Play.Start();
		Dictionary<string, string> lPrivate = new Dictionary<string, string> { { "legacyKey", "42" } };
		// The legacy form is the compressed profile stored as a Base64 string under a PlayerPrefs
		// key.
		PlayerPrefs.SetString("PrivateProfile", Convert.ToBase64String(cServerProfiles.CompressProfile(lPrivate)));
		PlayerPrefs.SetString("PublicProfile", Convert.ToBase64String(cServerProfiles.CompressProfile(new Dictionary<string, string>())));
		// The second start is the one that must find the legacy keys and carry their values into
		// CloudPrefs.
		Play.Start(false);
		Assert.Equal(42, CloudPrefs.GetInt("legacyKey"));
		// The legacy key is emptied after the move, so the move cannot happen a second time.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("PrivateProfile"));
		Dictionary<string, string> lFile = cServerProfiles.DecompressProfile(File.ReadAllBytes(Path.Combine(Play.SaveDir, "PrivateProfile.bat")));
		Assert.Equal("42", lFile["legacyKey"]);
	}
}
