using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryTests : PlayTest
{
	DungeonManager dungeon { get { return DungeonManager.instance; } }

	// From the clearing's middle to the way out on that side, around the filer
	static readonly Dictionary<string, KeyCode[]> toExit = new Dictionary<string, KeyCode[]>
	{
		{ "rock", new[] { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.UpArrow } },
		{ "paper", new[] { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.RightArrow } },
		{ "scissors", new[] { KeyCode.DownArrow, KeyCode.DownArrow } },
		{ "mana", new[] { KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.LeftArrow } },
	};

	static string kind(string cardID)
	{
		// The first matching prefix wins. Returns null when no prefix matches.
		foreach (string k in toExit.Keys) if (cardID.StartsWith(k)) return k;
		return null;
	}

	[Fact]
	public void TheLostWoodsLetThroughOnlyTheWayTheDecksOrderShows()
	{
		enterFloor("Dream", 1);
		Assert.Contains("Dark woods all around.", look());
		closeChat();
		// The front of the deck is its last entry, and that card's kind names the way out.
		string right = kind(dungeon.currentDeck[dungeon.currentDeck.Count - 1]);

		walk(toExit[right]);
		wait(2f);
		// The right way raises the woods index from 0 to 1 while the level index stays 1.
		Assert.Equal(1, LostWoodsLevelGenerator.currentWoodsIndex);
		Assert.Equal(1, dungeon.currentLevelIndex);
		// After the woods are rebuilt, the player must be registered on its own cell.
		Assert.Same(dungeon.player, dungeon.creatureAtPoint(dungeon.player.gridPos));
		Assert.Contains("@", Player.grid(dungeon));

		// the first card shows its way twice or more (its value); another way out, stepped on, starts over
		ActiveDungeonTile.Dir wrong = right == "scissors" ? ActiveDungeonTile.Dir.Up : ActiveDungeonTile.Dir.Down;
		// Down counts as a wrong way unless the right way is scissors, whose path leads down. In
		// that case Up is used.
		foreach (LostWoodsExit exit in Object.FindObjectsOfType<LostWoodsExit>()) if (exit.exitDirection == wrong) exit.activateTrap();
		wait(3f);
		// A wrong exit sends the woods index back to 0.
		Assert.Equal(0, LostWoodsLevelGenerator.currentWoodsIndex);
		Assert.Contains("Back where I started.", look());
		noErrors();
	}

	[Fact]
	public void ThreeTeleportsWakeThePlayerAtTheComputerAndTheDreamEnds()
	{
		enterFloor("Dream", 2);
		// One round of three steps right for each of the three teleports.
		for (int i = 0; i < 3; i++)
		{
			walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
			wait(0.5f);
		}
		wait(3f);
		Assert.Equal(3, dungeon.currentLevelIndex);
		Assert.Contains("I must have fallen asleep", look());
		closeChat();
		Assert.Contains("From: ??? Subject: Were you dreaming?", look());
		click("closeButtonPressed");
		wait(0.5f);
		// Closing the mail starts the transition, and the 4 s that follow let it reach the hub.
		Assert.Equal(DungeonManager.GameState.Transition, dungeon.currentState);
		wait(4f);

		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("Dream-complete"));
		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		// Once the dream is complete, Hub level 1 shows Legal.
		goTo("Hub", 1);
		Assert.Contains("FXI. Legal", look());
		noErrors();
	}

	[Fact]
	public void ATriggerTileAndAStoryNpcEachStartTheirStageSequence()
	{
		enterFloor("NarrativeTest", 1);
		walk(KeyCode.DownArrow, KeyCode.RightArrow);
		step(KeyCode.RightArrow);
		wait(2f);
		Assert.Contains("Wait there! I have something for you.", look());
		Assert.Equal(DungeonManager.GameState.Text, dungeon.currentState);
		key(KeyCode.Return);
		wait(3f);

		// The scene leaves the director NPC at (4,2), gives 25 money and clears (6,3).
		Assert.IsType<DungeonStageDirectorNPC>(dungeon.creatureAtPoint(new Vector2(4, 2)));
		Assert.Equal(25, dungeon.playerMoney);
		Assert.Null(dungeon.creatureAtPoint(new Vector2(6, 3)));
		Assert.Contains("A card approaches!", look());
		click("cardOneButton");
		wait(2f);
		Assert.Contains("rock_3", dungeon.currentDeck);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("met-narrator"));
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		step(KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Off you go, back to", look());
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal("NarrativeTest", DungeonManager.currentLevelSetName);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
		noErrors();
	}

	[Fact]
	public void AStoryEnemysSceneMovesFlipsAndAnimatesItThenItsDefeatStartsAnotherThatChangesTheLevel()
	{
		enterFloor("NarrativeTest", 1);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(1.5f);
		Assert.Contains("Prove you deserve it.", look());
		key(KeyCode.Return);
		wait(3f);
		DungeonTile rival = dungeon.creatureAtPoint(new Vector2(7, 1));
		Assert.IsType<DungeonStageDirectorNPCEnemy>(rival);
		// The scene sets flipX, Angry, the Shout state and Mood 2.
		Assert.True(rival.GetComponentInChildren<SpriteRenderer>().flipX);
		Assert.Equal(true, rival.GetComponentInChildren<Animator>().parameters["Angry"]);
		Assert.Equal("Shout", rival.GetComponentInChildren<Animator>().state);
		Assert.Equal(2, rival.GetComponentInChildren<Animator>().parameters["Mood"]);
		Assert.Contains("Battle this enemy?", look());

		// declined, he offers his battle again when talked to
		key(KeyCode.X);
		// After the refusal, walking back to him brings the battle offer up again.
		wait(1f);
		walk(KeyCode.RightArrow, KeyCode.DownArrow);
		readUntilBattleOffered();
		winBattle();
		Assert.Contains("Go home, it is late.", look());
		closeChat();
		// The scene that follows his defeat moves the player to level 2.
		wait(3f);
		Assert.Equal(2, dungeon.currentLevelIndex);
		noErrors();
	}

	[Fact]
	public void TheLegalFloorShakesAndTheAnvilPulsesWhileItsIntroSpeaks()
	{
		commaDecimals();
		enterFloor("Legal", 0);
		// The anvil at (3,2) pulses only while the intro chat is open.
		PulseShake pulse = dungeon.creatureAtPoint(new Vector2(3, 2)).GetComponent<PulseShake>();
		Assert.Contains("The whole floor shakes.", look());
		Assert.True(pulse.enabled);
		closeChat();
		Assert.False(pulse.enabled);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
		noErrors();
	}

	[Fact]
	public void TheOracleAppearsHandsOverTheTowerAndAsksForTheFight()
	{
		enterFloor("Tower2", 0);
		// With the tower enemy gone, the battle that starts below can only be the oracle's.
		dungeon.removeEnemy(dungeon.enemies.Find(e => e.battleEnemyID == "tower"));
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		wait(2f);
		Assert.IsType<DungeonNPCEnemy>(dungeon.creatureAtPoint(new Vector2(6, 2)));
		Assert.Contains("The oracle slips a card", look());
		key(KeyCode.Return);
		wait(2f);
		Assert.Contains("A card approaches!", look());
		click("cardOneButton");
		wait(2f);
		Assert.Contains("the_tower", dungeon.currentDeck);
		Assert.Contains("Battle this enemy?", look());
		key(KeyCode.Return);
		wait(3f);
		Assert.IsType<BattleTowerBossEnemy>(GameManager.instance.currentEnemy);
		noErrors();
	}

	[Fact]
	public void TheFinalFloorReplacesTheDeckAndShowsTheNewOne()
	{
		enterFloor("Finale", 0);
		Assert.Contains("Your deck has been replaced!", look());
		List<string> deck = new List<string>(dungeon.currentDeck);
		deck.Sort();
		// Sorting makes the check independent of the order the cards were dealt in.
		Assert.Equal(new List<string> { "heal_item", "mana_3", "paper_4", "paper_4", "rock_4", "rock_4", "scissors_4", "scissors_4" }, deck);
		closeChat();
		Assert.Contains("Contents of Deck", look());
		noErrors();
	}

	[Fact]
	public void TheCardReadingAndTheApartmentRunTheirOwnEvents()
	{
		commaDecimals();
		enterFloor("NarrativeTest", 2);
		// The 95 set here must be saved as both current money and start-of-day money.
		dungeon.playerMoney = 95;
		Assert.Contains("[card the_moon]", look());
		Assert.Contains("The cards don't lie.", look());
		closeChat();
		wait(1f);
		Assert.DoesNotContain("[card the_moon]", look());
		Assert.DoesNotContain("[card the_sun]", look());
		Assert.Contains("Tomorrow is another day.", look());

		// The day is set to 3 before leaving, and the apartment's night advances it to 4.
		GlobalManager.instance.setDayNumber(3);
		key(KeyCode.Space);
		wait(4f);
		Assert.Equal(3, dungeon.currentLevelIndex);
		Assert.Contains("Did you get the job?", look());
		DungeonTile phone = dungeon.floorAtPoint(new Vector2(4, 1));
		Assert.NotNull(phone.GetComponent<ObjShake>());
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal(4, dungeon.currentLevelIndex);
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(6f);
		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(0, dungeon.currentLevelIndex);
		Assert.Equal(4, GlobalManager.instance.dayNumber);
		Assert.Equal(4, SaveData.getDayNumber(GlobalManager.indexToSave));
		Assert.Equal(95, SaveData.getCurrentMoney(GlobalManager.indexToSave));
		Assert.Equal(95, SaveData.getMoneyAtStartOfDay(GlobalManager.indexToSave));
		noErrors();
	}

	[Fact]
	public void DavidCallsUpHisMonstersAndBanishesThem()
	{
		enterFloor("Legal", 1);
		Assert.Contains("So you found me.", look());
		closeChat();
		wait(3f);
		Assert.Contains("Gone, just like that.", look());
		// The three monsters on row 8, x 3 to 5, are gone.
		for (int x = 3; x <= 5; x++) Assert.Null(dungeon.creatureAtPoint(new Vector2(x, 8)));
		closeChat();
		step(KeyCode.UpArrow);
		Assert.Equal(new Vector2(4, 2), dungeon.player.gridPos);
		noErrors();
	}

	[Fact]
	public void TheBoardRoomBanishesTheMonsterAndTheHealingRestoresTheShadows()
	{
		enterFloor("Finale", 1);
		Assert.Contains("So the new hire made it", look());
		closeChat();
		closeChat();
		wait(3f);
		// The monster at (5,2) is banished, while the one at (6,1) stays.
		Assert.Null(dungeon.creatureAtPoint(new Vector2(5, 2)));
		Assert.NotNull(dungeon.creatureAtPoint(new Vector2(6, 1)));
		// The 10 s cover the healing before its chat appears.
		wait(10f);
		Assert.Contains("The light heals what", look());
		closeChat();
		Assert.Contains("And the other.", look());
		// The shadows at (2,3) and (8,3) are left with their animators off.
		Assert.False(dungeon.creatureAtPoint(new Vector2(2, 3)).GetComponentInChildren<Animator>().enabled);
		Assert.False(dungeon.creatureAtPoint(new Vector2(8, 3)).GetComponentInChildren<Animator>().enabled);
		closeChat();
		wait(3f);
		Assert.Equal(2, dungeon.currentLevelIndex);
		noErrors();
	}

	[Fact]
	public void TheEscortsBossFloorFadesTheOracleInAndHerFightCastsScottsSpells()
	{
		commaDecimals();
		enterFloor("Escort", 1);
		DungeonNPCEnemy oracle = dungeon.creatureAtPoint(new Vector2(3, 3)) as DungeonNPCEnemy;
		Assert.Equal("escort_boss", oracle.battleEnemyID);
		Assert.Contains("Now face me", look());
		closeChat();
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		// the boss fights with Scott's spells: with no shield up it raises one first, for 10 MP
		step(KeyCode.UpArrow);
		key(KeyCode.UpArrow);
		wait(1f);
		closeChat();
		key(KeyCode.Return);
		wait(4f);
		EscortBossEnemy boss = GameManager.instance.currentEnemy as EscortBossEnemy;
		Assert.Contains("MP:200/200", look());
		click("flavorText");
		wait(1f);
		click("rockAttackChosen");
		wait(4f);
		Assert.Equal(190, boss.mp);

		// her defeat leads on into the Dream
		boss.hp = 0;
		// At 0 HP she falls at the next round. Player HP is refilled each round so the player
		// cannot fall first.
		for (int i = 0; i < 30 && GameManager.instance.currentState != GameManager.GameState.Won; i++)
		{
			GameManager.instance.playerHp = GameManager.instance.maxPlayerHp;
			click("rockAttackChosen");
			wait(4f);
		}
		wait(2f);
		click("doneButtonPressed");
		wait(5f);
		Assert.Contains("the dream is not over", look());
		closeChat();
		wait(3f);
		Assert.Equal("Dream", DungeonManager.currentLevelSetName);
		noErrors();
	}

	// Reads the chats that come up one after another, as many as are given
	void readChats(int count)
	{
		// Each chat gets a wait for it to open, then two confirms to read it and close it.
		for (int i = 0; i < count; i++)
		{
			wait(2f);
			key(KeyCode.Return);
			wait(1f);
			key(KeyCode.Return);
		}
	}

	[Fact]
	public void TheEscortsBattlesGoThroughScottWhoLearnsTheBoltThenTheShield()
	{
		enterFloor("Escort", 0);
		Assert.Contains("Marketing wants us", look());
		closeChat();
		wait(4f);
		Assert.True(GameManager.instance.isEscortBattle);
		click("flavorText");
		wait(0.5f);

		// the first attack chosen hands the fight to Scott and his bolt
		click("rockAttackChosen");
		// Six chats come between the first attack and Scott's spell choice.
		readChats(6);
		Assert.Contains("MP:200/200", look());
		click("Bolt");
		readChats(2);
		Assert.Equal(GameManager.GameState.Won, GameManager.instance.currentState);
		// One bolt costs 20 MP: 200 becomes 180.
		Assert.Equal(180, EscortStageDirector.scottMp);
		click("doneButtonPressed");
		wait(6f);

		// the next enemy: the bolt leaves it standing, a second bolt is refused, the shield soaks the blow
		Assert.Equal("BattleScene", Engine.sceneName);
		click("flavorText");
		wait(0.5f);
		click("Bolt");
		readChats(3);
		// This enemy survives the bolt on 1 HP.
		Assert.Equal(1, GameManager.instance.currentEnemy.hp);
		click("Bolt");
		wait(1f);
		Assert.Contains("Another bolt will not save us.", look());
		readChats(1);
		click("Shield");
		readChats(2);
		Assert.Equal(GameManager.instance.maxPlayerHp, GameManager.instance.playerHp);
		// The shield took the blow: player HP stays at max and the shield's charge drops below 5.
		Assert.True(EscortStageDirector.instance.thunderShield.currentCharge < 5);
		noErrors();
	}
}
