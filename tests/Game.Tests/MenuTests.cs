/*
 * Drives the dungeon, battle and tutorial pause menus and the idle prompt with keys and with
 * clicks on named buttons. Each test then checks the screen text, the game state and the loaded
 * scene.
 */
using UnityEngine;
using Xunit;

public class MenuTests : PlayTest
{
	[Fact]
	public void ThePauseMenuResumesShowsTheOptionsAndQuitsToTheTitleOnConfirm()
	{
		enterFloor("Start", 2);
		key(KeyCode.Escape);
		wait(1f);
		Assert.Contains("Resume", look());
		click("resumeButtonPressed");
		wait(1f);
		Assert.DoesNotContain("Resume", look());
		Assert.Equal(DungeonManager.GameState.Running, DungeonManager.instance.currentState);

		click("pauseMenuButtonPressed");
		wait(1f);
		click("optionsButtonPressed");
		wait(0.5f);
		click("musicVolume25");
		wait(0.5f);
		// Clicking the 25 percent button stores 0.25 under musicVolume in PlayerPrefs.
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("musicVolume"));
		click("optionsBackPressed");
		wait(0.5f);
		click("quitButtonPressed");
		wait(0.5f);
		click("quitNoButtonPressed");
		wait(0.5f);
		// Answering no leaves the dungeon scene in place; only yes leaves for the title.
		Assert.Equal("DungeonScene", Engine.sceneName);
		click("quitButtonPressed");
		wait(0.5f);
		click("quitYesButtonPressed");
		wait(3f);

		Assert.Equal("TitleScene", Engine.sceneName);
		// This uses == because a destroyed Unity object equals null through Unity's overloaded
		// operator, even while the reference itself is not null.
		Assert.True(DungeonManager.instance == null);
		noErrors();
	}

	[Fact]
	public void TheBattlesPauseMenuOpensOnEscapeAndQuitsToTheTitle()
	{
		enterFloor("Start", 2);
		foreach (KeyCode k in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow }) step(k);
		key(KeyCode.Return);
		wait(3f);
		click("flavorText");
		wait(0.5f);
		Assert.False(Player.click("musicVolume75"));

		key(KeyCode.Escape);
		wait(1f);
		// The battle's pause menu lists these six entries, one per line, in this order.
		Assert.Contains("Resume\nDeck\nDiscard\nSpells\nOptions\nQuit", look());
		click("quitButtonPressed");
		wait(0.5f);
		click("quitYesButtonPressed");
		wait(3f);
		Assert.Equal("TitleScene", Engine.sceneName);
		noErrors();
	}

	[Fact]
	public void TheTutorialsEscapeAsksBeforeLeavingForTheTitle()
	{
		newGame();
		key(KeyCode.Return);
		wait(5f);
		closeChat();
		Assert.True(DungeonManager.instance.tutorialMode);
		key(KeyCode.Escape);
		wait(0.5f);
		Assert.Contains("Exit to title screen?", look());
		key(KeyCode.X);
		wait(0.5f);
		// Declining with X hands the tutorial battle back to the player's turn.
		Assert.Equal(GameManager.GameState.PlayerTurn, GameManager.instance.currentState);
		key(KeyCode.Escape);
		wait(0.5f);
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal("TitleScene", Engine.sceneName);
		noErrors();
	}

	[Fact]
	public void IdleForHalfAMinuteAsksToResetAndYesGoesToTheTitle()
	{
		enterFloor("Start", 2);
		wait(26f);
		Assert.DoesNotContain("Go back to the title?", look());
		// No prompt after 26 seconds but a prompt after 29 puts the idle limit between the two.
		wait(3f);
		Assert.Contains("Go back to the title?", look());
		Assert.Equal(DungeonManager.GameState.TimerPause, DungeonManager.instance.currentState);
		click("resetYesPressed");
		wait(3f);
		Assert.Equal("TitleScene", Engine.sceneName);
		noErrors();
	}
}
