/*
 * Plays each tutorial through to its end. newGame or enterFloor places the player, Return and
 * closeChat step through dialogue, and clicks pick attacks, cards, push, pull and spells. Waits
 * separate each action from the assertions on scene, level index, battle numbers, earned spells
 * and seen sequence triggers. The battle shortcut and beatEnemy are shared by the two floor tests.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : PlayTest
{
	[Fact]
	public void ANewGameTeachesTheAttacksInAFakeBattleThenTheInternSendsThePlayerOn()
	{
		newGame();
		Assert.Contains("Let me show you how we", look());
		key(KeyCode.Return);
		wait(5f);
		Assert.Equal("BattleScene", Engine.sceneName);
		Assert.Equal(0, GameManager.instance.playerRockPower);
		Assert.True(GameManager.instance.holeOverlay.topSquare.enabled);
		closeChat();
		Assert.False(GameManager.instance.holeOverlay.topSquare.enabled);

		// the enemy answers the first attack with the one that beats it
		click("rockAttackChosen");
		wait(4f);
		// The losing exchange leaves the player at 8 HP.
		Assert.Equal(8, GameManager.instance.playerHp);
		Assert.Contains("draw a card", look());
		closeChat();
		click("drawCard");
		wait(2f);
		closeChat();
		click("rockAttackChosen");
		wait(4f);
		closeChat();
		click("scissorsAttackChosen");
		wait(4f);
		Assert.Contains("Back to", look());
		closeChat();
		wait(3f);

		Assert.Equal("DungeonScene", Engine.sceneName);
		Assert.Contains("The boss wants to see", look());
		// The NPC that sends the player on stands at tile (4, 2).
		Assert.IsType<DungeonNPC>(DungeonManager.instance.creatureAtPoint(new Vector2(4, 2)));
		closeChat();
		wait(2f);
		// Closing that chat moves the player on from level 0 to level 1.
		Assert.Equal(1, DungeonManager.instance.currentLevelIndex);
		noErrors();
	}

	GameManager battle { get { return GameManager.instance; } }

	// Rock until the enemy of the moment has fallen
	void beatEnemy()
	{
		// At 1 HP a single winning rock exchange ends the enemy. The cap of 10 rounds stops the
		// loop when rock keeps tying or losing.
		battle.currentEnemy.hp = 1;
		for (int i = 0; i < 10 && battle.currentEnemy.hp > 0; i++)
		{
			click("rockAttackChosen");
			wait(4f);
		}
		// The extra wait lets the next enemy or the result screen arrive before the caller
		// asserts.
		wait(3f);
	}

	[Fact]
	public void TheMonstersTutorialTakesThePowerAwayAndTheFirstSpellBeatsTheBoss()
	{
		enterFloor("Start", 1);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Deal with my staff first.", look());
		Assert.Equal(5, DungeonManager.instance.enemies.Count);
		key(KeyCode.Return);
		wait(5f);
		closeChat();

		// the boss's healer keeps the player standing
		battle.playerHp = 5;
		click("rockAttackChosen");
		wait(6f);
		// The player starts the round at 5 HP and ends it at full.
		Assert.Equal(battle.maxPlayerHp, battle.playerHp);
		beatEnemy();
		Assert.Equal("basic_intro", battle.currentEnemy.enemyID);
		beatEnemy();
		// Up to five chats are closed while a speaker name is on screen.
		for (int i = 0; i < 5 && (look().Contains("Derek:") || look().Contains("Monster Boss:")); i++) closeChat();
		Assert.Equal("tutorial_boss", battle.currentEnemy.enemyID);
		Assert.Equal(0, battle.playerRockPower);
		Assert.True(GlobalManager.instance.haveWeEarnedSpell("a_attack_1"));

		// Setting 2 HP lets the first spell finish the boss in one cast.
		battle.currentEnemy.hp = 2;
		click("castSpell1");
		wait(4f);
		Assert.Equal(GameManager.GameState.Won, battle.currentState);
		click("doneButtonPressed");
		wait(8f);
		Assert.Contains("Fortune-499", look());
		Assert.Empty(DungeonManager.instance.enemies);
		noErrors();
	}

	[Fact]
	public void TheSleeveTutorialTeachesPushingPullingAndTheDrinkThenMovesOn()
	{
		enterFloor("Test", 2);
		key(KeyCode.Return);
		wait(5f);
		Assert.Contains("only have eyes for each", look());
		closeChat();
		wait(4f);
		Assert.Equal(0, battle.playerMp);
		Assert.Equal(0, battle.playerPaperPower);
		closeChat();
		click("drawCard");
		wait(2f);
		// The drawn card brings MP from 0 to 3. Pushing then moves one card into auxDeck and
		// spends 1 MP (3 to 2), and pulling empties auxDeck again.
		Assert.Equal(3, battle.playerMp);

		closeChat();
		click("pushButtonPressed");
		wait(2f);
		Assert.Single(battle.auxDeck.cardList);
		Assert.Equal(2, battle.playerMp);
		closeChat();
		click("pullButtonPressed");
		wait(2f);
		Assert.Empty(battle.auxDeck.cardList);

		closeChat();
		click("castSpell1");
		wait(2f);
		Assert.Contains("Love is in the air.", look());
		closeChat();
		wait(4f);
		Assert.Equal("DungeonScene", Engine.sceneName);
		// The drink spell ends the battle, and the dungeon resumes at level index 3.
		Assert.Equal(3, DungeonManager.instance.currentLevelIndex);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("auxDeckActive"));
		noErrors();
	}
}
