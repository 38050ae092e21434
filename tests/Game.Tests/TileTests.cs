/*
 * Plays the special tiles, bosses and NPCs of several departments end to end through helpers built
 * on PlayTest. talk and readChat face someone and page through a chat, returning its last page;
 * beatSage and winBattle settle battles; crossTheCorner picks a row free of hidden teleporters.
 * The tests check screen text, tile types at grid points, deck order and DungeonManager counters,
 * and most end with noErrors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The tile kinds where a player meets them on their floors
public class TileTests : PlayTest
{
	/// <summary>
	/// The property is read anew on each use, so it follows the manager that each level load
	/// creates.
	/// </summary>
	DungeonManager dungeon { get { return DungeonManager.instance; } }

	// Bumps the sage, reads its chat, beats it and takes its card
	void beatSage(params KeyCode[] steps)
	{
		// steps may be empty when the sage has already been bumped; cardOneButton takes the card
		// offered after the battle.
		walk(steps);
		readUntilBattleOffered();
		winBattle();
		click("cardOneButton");
		wait(2f);
	}

	// Crosses the minesweeper floor's corner from the start to its right column by a row that the hidden teleporters
	// leave free, and gives that row
	int crossTheCorner()
	{
		List<DungeonEnemy> teleporters = dungeon.enemies.FindAll(e => e is DungeonEncounterWarpTeleporter);
		// Starts from row 4 and moves down a row while any teleporter sits on it. With teleporters
		// on rows 4 and 3 this gives row 2, so the walk is three right, two down and four right.
		int row = 4;
		while (teleporters.Exists(t => t.gridPos.y == row)) row--;
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		for (int y = 4; y > row; y--) step(KeyCode.DownArrow);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		return row;
	}

	[Fact]
	public void TheGhostWonPastTheMinesJoinsTheSagesWhoSealTheNetworkingBossAndNetworkingIsDone()
	{
		start(true);
		// Dev mode shows the test-data button and Return confirms it. restart then reopens the
		// game on the same save folder with static fields reset, so slot 1 loads that data.
		click("loadTestDataButtonPressed");
		key(KeyCode.Return);
		restart();
		click("slot1ButtonPressed");
		wait(3f);
		// Networking 1: the ghost waits past the corner's hidden teleporters, which read no clue once it is won
		for (int y = crossTheCorner(); y < 4; y++) step(KeyCode.UpArrow);
		beatSage();
		Assert.Contains("ghost_card", dungeon.currentDeck);
		((DungeonEncounterWarp)dungeon.enemies.Find(e => e is DungeonEncounterWarpTeleporter)).activateTrap();
		wait(4f);
		Assert.Equal(new Vector2(1, 4), dungeon.player.gridPos);
		Assert.DoesNotContain("Back at the start!", look());
		// This time the walk goes down to row 1, and the Return that follows leads on to level 2.
		for (int y = crossTheCorner(); y > 1; y--) step(KeyCode.DownArrow);
		key(KeyCode.Return);
		wait(3f);

		Assert.Equal(2, dungeon.currentLevelIndex);
		Assert.Single(Object.FindObjectsOfType<NetworkingCircle>());
		step(KeyCode.RightArrow);
		beatSage(KeyCode.RightArrow);
		walk(KeyCode.DownArrow, KeyCode.RightArrow);
		winBattle();
		beatSage(KeyCode.DownArrow);
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		beatSage(KeyCode.DownArrow);
		Assert.Contains("tom_card", dungeon.currentDeck);
		Assert.Contains("snake_card", dungeon.currentDeck);
		// The three sages, with a plain battle between them, are beaten in turn, and each sage's
		// card joins the deck.
		Assert.Contains("fire_card", dungeon.currentDeck);

		talk(KeyCode.RightArrow);
		Assert.IsType<NetworkingBossPrereqEnemy>(dungeon.creatureAtPoint(new Vector2(5, 2)));
		talk(KeyCode.RightArrow);
		wait(1f);
		// Talking to the prerequisite enemies leaves both in place; they are not fought here.
		Assert.IsType<NetworkingBossPrereqEnemy>(dungeon.creatureAtPoint(new Vector2(5, 3)));

		// The filer puts two sages and the ghost on top of the deck; drawn together, they seal the boss
		step(KeyCode.LeftArrow);
		// talk returns the last page shown, so the filer's question can be checked after its chat
		// closes.
		Assert.Contains("Move a card up front?", talk(KeyCode.DownArrow));
		foreach (string sage in new[] { "tom_card", "snake_card", "ghost_card" })
		{
			click(sage);
			wait(2f);
		}
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		wait(4f);
		click("infoText");
		wait(0.5f);
		Assert.True(GameManager.instance.currentEnemy.blocking);
		for (int i = 0; i < 3; i++)
		{
			click("drawCard");
			wait(1f);
			closeChat();
		}
		Assert.Contains("Their magic seals the monster!", look());
		closeChat();
		Assert.False(GameManager.instance.currentEnemy.blocking);
		click("rockAttackChosen");
		wait(3f);
		// With the seal broken, one rock attack wins the battle.
		Assert.Equal(GameManager.GameState.Won, GameManager.instance.currentState);
		wait(2f);
		click("doneButtonPressed");
		wait(5f);

		// Past the floor's ghost enemy to the done tile and the elevator: the night saves Networking done
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		winBattle();
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow);
		Assert.Contains("Leave this department?", look());
		key(KeyCode.Return);
		wait(3f);
		closeChat();
		wait(5f);
		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		// The game was played from slot1ButtonPressed, and its triggers are read back from
		// SaveData slot 0.
		Assert.Contains("Networking-complete", SaveData.getSequenceTriggers(0));
		noErrors();
	}

	[Fact]
	public void TheITBossThrowsBackUntilItsArmsAreBeatenAndTheRebootRestoresTheEquipment()
	{
		enterFloor("IT", 1);
		walk(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow);
		Assert.Contains("A blast of static", look());
		closeChat();
		// Three steps up meet a static blast that throws the player back to (5,3).
		Assert.Equal(new Vector2(5, 3), dungeon.player.gridPos);

		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow);
		talk(KeyCode.UpArrow);
		click("cardOneButton");
		wait(1.5f);
		click("closeAddWindowButtonPressed");
		wait(1f);
		DungeonPrinter printer = (DungeonPrinter)dungeon.findTileWithID("it_printer");
		Assert.Equal(2, printer.numUses);
		walk(KeyCode.DownArrow, KeyCode.DownArrow);
		Assert.Contains("Reboot deck to reboot all equipment?", talk(KeyCode.RightArrow));
		Assert.Equal(3, printer.numUses);
		// The reboot puts the printer back to 3 uses and the deck back to the one held in
		// savedFloorCurrentDeck.
		Assert.Equal(dungeon.savedFloorCurrentDeck, dungeon.currentDeck);

		walk(KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		readUntilBattleOffered();
		winBattle();
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		readUntilBattleOffered();
		winBattle();
		walk(KeyCode.UpArrow, KeyCode.UpArrow);
		readUntilBattleOffered();
		winBattle();
		Assert.Empty(dungeon.enemies);
		walk(KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("IT-complete"));
		noErrors();
	}

	// Faces the boss, reads its chat and fights it
	void fightAccountingBoss(bool win)
	{
		step(KeyCode.DownArrow);
		readUntilBattleOffered();
		// When win is false, winBattle sets the player to 1 HP and the boss to 99 and has it pick
		// paper against rock, so the battle is lost.
		winBattle(win);
	}

	[Fact]
	public void TheAccountingBossFallsOnlyWhenTheBattlesWonAndLostBalance()
	{
		enterFloor("Accounting", 2);
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		talk(KeyCode.RightArrow);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		fightAccountingBoss(true);
		Assert.Contains("These books do not balance.", readChat());
		fightAccountingBoss(false);
		// The loss keeps the 1 HP that winBattle gave the player.
		Assert.Equal(1, dungeon.playerHp);
		fightAccountingBoss(true);
		Assert.Contains("Closer", readChat());
		fightAccountingBoss(false);
		fightAccountingBoss(false);
		fightAccountingBoss(true);
		Assert.Equal(3, dungeon.battlesWon);
		// The results go win, loss, win, loss, loss, win. After 1-0 the books don't balance, after
		// 2-1 it is closer, and at 3-3 the boss at (6,1) is gone.
		Assert.Equal(3, dungeon.battlesLost);
		Assert.Null(dungeon.creatureAtPoint(new Vector2(6, 1)));
		noErrors();
	}

	[Fact]
	public void ProductionsManaRushesAndItsSummonerTakesHisCirclesWithHim()
	{
		enterFloor("Production", 1);
		dungeon.currentDeck.Add("mana_3");
		dungeon.deck.updateDeck();
		step(KeyCode.RightArrow);
		Assert.Contains("A fountain of raw mana!", look());
		closeChat();
		// mana_3 is added first so it can be given to the NPC below; stepping right onto the
		// fountain sets manaOverdose.
		Assert.True(dungeon.manaOverdose);

		step(KeyCode.DownArrow);
		talk(KeyCode.DownArrow);
		Assert.Contains("Your mana source?", look());
		click("rock_2");
		wait(2f);
		Assert.IsType<ManaOverdoseNPC>(dungeon.creatureAtPoint(new Vector2(2, 1)));
		click("mana_3");
		wait(3f);
		Assert.Contains("Enjoy the rush while it lasts.", readChat());
		// rock_2 is refused and the NPC stays at (2,1); mana_3 is taken and the NPC leaves.
		Assert.Null(dungeon.creatureAtPoint(new Vector2(2, 1)));

		// The burnout's HP is one rock power plus the power of each rock, paper or scissors card.
		// With rock 2 and paper 3, a deck of two rocks and one paper gives 2 + 2 + 2 + 3 = 9.
		int power = dungeon.playerRockPower;
		foreach (string id in dungeon.currentDeck)
		{
			if (id.StartsWith("rock")) power += dungeon.playerRockPower;
			if (id.StartsWith("paper")) power += dungeon.playerPaperPower;
			if (id.StartsWith("scissors")) power += dungeon.playerScissorsPower;
		}
		DungeonEnemy burnout = (DungeonEnemy)dungeon.creatureAtPoint(new Vector2(3, 3));
		Assert.Equal(power, burnout.hp);
		walk(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.Contains(dungeon.enemies, enemy => enemy is DungeonSummonCircle);
		step(KeyCode.UpArrow);
		readUntilBattleOffered();
		winBattle();
		wait(2f);
		Assert.DoesNotContain(dungeon.enemies, enemy => enemy is DungeonSummonCircle || enemy is DungeonSummonerNPCEnemy);
		// Beating the summoner removes him and all his circles but leaves the burnout.
		Assert.Contains(burnout, dungeon.enemies);
	}

	// Takes the contract offered and reads the blacksmith's last word
	void takeContract()
	{
		wait(1f);
		click("cardOneButton");
		wait(2f);
		readChat();
		// The deck and discard lists are refreshed before currentDeck is read for the contract.
		dungeon.updateDeckAndDiscardLists();
	}

	[Fact]
	public void LegalsDavidIntroducesHimselfAndPaysTheBudgetAndItsBlacksmithsTradeHpAndMpForContracts()
	{
		enterFloor("Legal", 0);
		closeChat();
		// Day 2 is set before the next step triggers the introduction.
		GlobalManager.instance.setDayNumber(2);
		step(KeyCode.RightArrow);
		Assert.Contains("I am David", readChat());

		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.Contains("Here is $300", talk(KeyCode.RightArrow));
		Assert.Equal(300, dungeon.playerMoney);

		dungeon.playerHp = 3;
		walk(KeyCode.LeftArrow, KeyCode.LeftArrow);
		// At 3 HP the trade is refused as too little.
		Assert.Contains("too little", talk(KeyCode.LeftArrow));
		dungeon.playerHp = 10;
		Assert.Contains("Trade 3/4 of your HP for a contract?", talk(KeyCode.LeftArrow));
		takeContract();
		// 3/4 of 10 is taken as 7, which leaves 3.
		Assert.Equal(3, dungeon.playerHp);
		Assert.Contains("heal_contract_item", dungeon.currentDeck);

		walk(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		Assert.Contains("Trade 3 MP for a contract?", talk(KeyCode.RightArrow));
		takeContract();
		// Taking 3 of the starting 10 MP leaves 7.
		Assert.Equal(7, dungeon.playerMp);
		Assert.Contains("shield_contract_item", dungeon.currentDeck);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
		noErrors();
	}

	[Fact]
	public void TheTowerOracleSlipsTheTowerOnTopOfTheDeckAndFadesAway()
	{
		enterFloor("Tower2", 0);
		dungeon.removeEnemy(dungeon.enemies.Find(e => e.battleEnemyID == "tower"));
		Assert.IsType<DungeonExtendedWall>(dungeon.creatureAtPoint(new Vector2(5, 1)));
		// Removing the tower enemy leaves one wall object covering both (5,1) and (6,1).
		Assert.Same(dungeon.creatureAtPoint(new Vector2(5, 1)), dungeon.creatureAtPoint(new Vector2(6, 1)));
		step(KeyCode.DownArrow);
		Assert.Contains("Your future needs a little push.", talk(KeyCode.DownArrow));
		wait(1f);
		click("cardOneButton");
		wait(2f);
		Assert.Contains("The Tower lies on top of your deck now.", look());
		Assert.Contains("She is gone", readChat());
		Assert.Null(dungeon.creatureAtPoint(new Vector2(1, 1)));
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
		dungeon.updateDeckAndDiscardLists();
		// After the refresh, the last entry of currentDeck is the top card.
		Assert.Equal("the_tower", dungeon.currentDeck[dungeon.currentDeck.Count - 1]);
		noErrors();
	}

	[Fact]
	public void TheFinaleChestForcesItsSpellTheLibraryReturnsHRsAndThePossessedPrinterBlowsUp()
	{
		start(true);
		click("part3ButtonPressed");
		wait(3f);
		HubIntro.haveShownIntroAlready = true;
		goTo("Finale", 0);
		readChat();
		click("closeButtonPressed");
		wait(1f);
		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.Contains("Spend MP to raise all your powers", talk(KeyCode.RightArrow));
		click("closeButtonPressed");
		wait(1f);
		walk(KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow);
		Assert.Contains("Spend MP to have a drink.", talk(KeyCode.RightArrow));
		click("closeButtonPressed");
		wait(1f);
		// No slot was picked, yet the two spells filled slots 2 and 3, so these chests place their
		// spells without asking.
		Assert.Equal(new[] { "a_attack_1", "s_increase_all", "s_drink" }, new[] { dungeon.spellID1, dungeon.spellID2, dungeon.spellID3 });
		Assert.Contains("You already know All Up.", talk(KeyCode.LeftArrow));

		goTo("IT", 1);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow);
		talk(KeyCode.UpArrow);
		wait(1f);
		click("cardOneButton");
		wait(3f);
		Assert.Null(dungeon.creatureAtPoint(new Vector2(9, 3)));
		// The printer at (9,3) is gone and an ash object stands at (10,3); Unity names
		// instantiated copies with a (Clone) suffix.
		Assert.Equal("ash(Clone)", dungeon.creatureAtPoint(new Vector2(10, 3)).name);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
		noErrors();
	}

	[Fact]
	public void TheKnockBackComputerPushesEveryEnemyThatCanMoveForItsMp()
	{
		enterFloor("IT", 0);
		Vector2[] before = dungeon.enemies.ConvertAll(enemy => enemy.gridPos).ToArray();
		Assert.Contains("Push all enemies RIGHT for 2 MP?", talk(KeyCode.UpArrow));
		wait(3f);
		// Every enemy moves one cell right, in list order, and the push costs 2 of the 10 MP.
		Assert.Equal(System.Array.ConvertAll(before, point => point + Vector2.right), dungeon.enemies.ConvertAll(enemy => enemy.gridPos).ToArray());
		Assert.Equal(8, dungeon.playerMp);
		noErrors();
	}

	[Fact]
	public void TheDungeonsPilesCountTheirCardsTheReturnKeyShowsPressedAndTheCardReadingMovesOnWithSpace()
	{
		enterFloor("Start", 2);
		// Pile counts are written with two digits, so 7 cards show as x07; an empty discard pile
		// shows no x00.
		Assert.Contains(string.Format("x{0:00}", dungeon.deck.deckList.Count), look());
		Assert.DoesNotContain("x00", look());
		dungeon.deck.discardList.Add(dungeon.deck.deckList[0]);
		dungeon.deck.deckList.RemoveAt(0);
		wait(0.1f);
		Assert.Contains(string.Format("x{0:00}", dungeon.deck.deckList.Count), look());
		// After one card moves from the deck to the discard pile, the deck shows its new count and
		// the discard pile shows x01.
		Assert.Contains("x01", look());
		KeyPressSymbol symbol = Object.FindObjectsOfType<KeyPressSymbol>()[0];
		Input.setKey(KeyCode.Return, true);
		wait(0.1f);
		Assert.Same(symbol.downSprite, symbol.GetComponent<SpriteRenderer>().sprite);
		Input.setKey(KeyCode.Return, false);
		wait(0.1f);
		// The Return symbol's sprite follows the held key across frames.
		Assert.Same(symbol.upSprite, symbol.GetComponent<SpriteRenderer>().sprite);

		goTo("NarrativeTest", 2);
		wait(5f);
		Assert.DoesNotContain("HP:", look());
		key(KeyCode.Space);
		wait(3f);
		// This narrative level hides the HP display, and Space moves on to level 3.
		Assert.Equal(3, dungeon.currentLevelIndex);
		noErrors();
	}

	// Faces the one to talk to, talks and reads the chat to its end; what it last showed
	string talk(KeyCode facing)
	{
		step(facing);
		key(KeyCode.Return);
		// readChat starts with a one-second wait after this Return, which gives the chat time to
		// open.
		return readChat();
	}

	// The open chat read to its end, as it last showed, then closed
	string readChat()
	{
		wait(1f);
		string screen = look();
		// At most six Returns are pressed, and the screen is read before each one. The text
		// returned is therefore the last page shown before the chat closed, or the first look if
		// the chat was never up.
		for (int i = 0; i < 6 && dungeon.chatWindow.isUp; i++)
		{
			screen = look();
			key(KeyCode.Return);
			wait(1f);
		}
		return screen;
	}
}
