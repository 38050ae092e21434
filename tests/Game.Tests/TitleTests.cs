/*
 * Drives the title screen through the PlayTest helpers. Each test first seeds or leaves SaveData
 * as it is, then calls start. It clicks named button handlers or presses keys and waits, then
 * asserts on the visible text, the scene name and the state of the managers. Seeded saves are
 * written with finishSave before start so the title screen can list them.
 */
using UnityEngine;
using Xunit;

public class TitleTests : PlayTest
{
	[Fact]
	public void ANewGameInAFreeSlotStartsTheDungeon()
	{
		start();
		Assert.Contains("1. New Game", look());

		click("slot1ButtonPressed");
		wait(2f);

		Assert.Equal("DungeonScene", Engine.sceneName);
		Assert.Equal("Start", DungeonManager.currentLevelSetName);
		Assert.Contains("@", Player.grid(DungeonManager.instance));
		// The first button on screen maps to SaveData index 0, because slot labels start at one
		// and indices start at zero.
		Assert.True(SaveData.isSlotInUse(0));
		noErrors();
	}

	[Fact]
	public void AUsedSlotShowsItsPlayTimeAndContinuesWhereItWasSaved()
	{
		// Seeding index 1 fills the slot the title lists as "2.".
		SaveData.justStartedGame(1);
		SaveData.setCurrentWorld(1, "Hub");
		SaveData.setCurrentMoney(1, 120);
		SaveData.setTotalPlayTime(1, 3725f);
		SaveData.finishSave();
		start();
		// The 3725 seconds split as 1 hour, 2 minutes (120 s) and 5 seconds, which shows as
		// "1:02:05".
		Assert.Contains("2. Continue (1:02:05 Played)", look());

		click("slot2ButtonPressed");
		wait(2f);

		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(120, DungeonManager.instance.playerMoney);
		noErrors();
	}

	[Fact]
	public void DeletingASlotAsksFirstAndFreesIt()
	{
		SaveData.justStartedGame(0);
		SaveData.finishSave();
		start();

		click("deleteSlot1Pressed");
		wait(0.5f);
		Assert.Contains("Delete Slot 1?", look());
		click("confirmNoPressed");
		Assert.True(SaveData.isSlotInUse(0));

		click("deleteSlot1Pressed");
		// Return answers the same confirmation prompt that confirmNoPressed dismissed above, this
		// time accepting it.
		key(KeyCode.Return);
		Assert.Contains("1. New Game", look());
		// This reads the raw "0-slotInUse" key, so deleting removes it rather than only clearing a
		// flag.
		Assert.False(new SaveDict().HasKey("0-slotInUse"));
		noErrors();
	}

	[Fact]
	public void TheDevelopersStartsLoadTheTestSavesAndBeginLaterParts()
	{
		start(true);
		click("loadTestDataButtonPressed");
		key(KeyCode.Return);
		wait(1f);
		Assert.Equal(2, SaveData.getDayNumber(1));

		click("part3ButtonPressed");
		wait(2f);

		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(350, DungeonManager.instance.playerMoney);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("auxDeckActive"));
		noErrors();
	}

	[Fact]
	public void OptionsAreSavedAndReadBackOnTheNextRun()
	{
		start();
		click("optionsButtonPressed");
		click("musicVolume25");
		click("sfxVolume75");
		click("windowDeToggleButtonPressed");
		click("optionsBackPressed");
		// Music volume is in PlayerPrefs as soon as the options screen is left, before any
		// restart.
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("musicVolume"));

		restart();
		// After restart, both the sfx volume and the window-mode toggle are read back from stored
		// options.
		Assert.Equal(0.75f, GlobalAudio.instance.sfxVolume);
		Assert.True(Screen.fullScreen);
		noErrors();
	}

	[Fact]
	public void QuitEndsTheGame()
	{
		start();
		click("quitButtonPressed");
		Assert.True(Engine.quitRequested);
	}
}
