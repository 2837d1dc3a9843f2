/*
 * Covers the flow from the title to a new hero. The tests check language choice, the route to
 * character select, naming, and starting on the tutorial quest, then reset and quitting from the
 * title. Each test starts fresh and checks both live singletons and saved CloudPrefs keys.
 */
using UnityEngine;
using Xunit;

public class TownTests
{
	[Fact]
	public void TitleLanguageIsSavedAndStartGoesToCharacterSelect()
	{
		Play.Start();
		Play.Press("cTitleScreen.LanguageSelectButton");
		// Button index 1 selects French, and the saved option is 2, one above the index.
		Play.Press("cTitleScreen.SelectLanguage", 1);
		Assert.Equal(cText.eLanguage.french, cOptions.Instance.mLanguage);
		Assert.Equal(2, CloudPrefs.GetInt("optionsLanguage"));
		Assert.Equal("Français", cTitleScreen.Instance.mLangText.text);
		Play.Press("cTitleScreen.StartGame");
		Play.Until(() => Host.SceneName == "Character Select");
		Play.NoExceptions();
	}

	[Fact]
	public void NewHeroIsNamedWithinFifteenLettersAndSetsOffOnTheTutorialQuest()
	{
		Play.Start();
		// Hero index 3 is the warlock, and it is saved as character 4.
		Play.NewHero(3, "Annabelle the Brave Mage");
		Assert.Equal(cAvatarManager.eType.warlock, cPlayer.Instance.mCharacterType);
		// Names are cut to 15 characters: "Annabelle the Brave Mage" becomes "Annabelle the B".
		Assert.Equal("Annabelle the B", cPlayer.Instance.mName);
		Assert.True(cQuestManager.Instance.mQuest.mbTutorial);
		Assert.Equal(1, cGearManager.Instance.mHelmLevel[3]);
		// The starting helm for hero index 3 is the one at gear index 3, at level 1.
		Assert.Equal(3, cPlayer.Instance.mGearIndex[0]);
		Assert.Equal(4, CloudPrefs.GetInt("playerCharacter"));
	}

	[Fact]
	public void TheNameEntryShowsTheHerosNameAndConfirmingKeepsIt()
	{
		Play.Start();
		Play.Press("cTitleScreen.StartGame");
		Play.Reach("Character Select");
		Play.CloseDialogues();
		Play.Press("cCharSelect.SelectChar", 1);
		Play.Press("cCharSelect.Next");
		Play.Press("cMessageDisplay.RequesterYes");
		// The name field opens filled with the chosen hero's class name.
		Assert.Equal("Mystic", Host.FindAll<UnityEngine.UI.InputField>()[0].textComponent.text);
		Play.Press("cMessageDisplay.EnterName");
		Assert.Equal("Mystic", cPlayer.Instance.mName);
	}

	[Fact]
	public void AnEmptyNameTakesTheHerosNameAndResetClearsTheSave()
	{
		Play.Start();
		Play.NewHero(6, "");
		// An empty entry falls back to the class name of hero index 6.
		Assert.Equal("Pyromancer", cPlayer.Instance.mName);
		Play.Load("Title");
		Play.Press("cTitleScreen.ResetGame");
		Play.Until(() => Host.SceneName == "Title");
		Play.Frames(60);
		Assert.Equal(cAvatarManager.eType.none, cPlayer.Instance.mCharacterType);
		// Reset clears the saved character back to 0 as well as the live one.
		Assert.Equal(0, CloudPrefs.GetInt("playerCharacter"));
		// Escape on the title screen requests quit.
		Input.PressKey(KeyCode.Escape);
		Play.Frames(2);
		Assert.True(Host.QuitRequested);
	}
}
