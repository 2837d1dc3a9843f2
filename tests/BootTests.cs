/*
 * A fresh boot must reach the title scene, record save version 1 and write the private save file.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootReachesTitleAndSavesThePlayer()
	{
		Play.Start();
		Assert.Equal("Title", Host.SceneName);
		Assert.Equal(1, CloudPrefs.GetInt("saveVersion"));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Play.SaveDir, "PrivateProfile.bat")));
	}
}
