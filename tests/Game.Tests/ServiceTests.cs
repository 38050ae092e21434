/*
 * Runs each service by stepping to it, confirming its chat and clicking in its window. It then
 * checks the deck, money, HP, MP, spell slots and what is left on the grid. The last test uses the
 * computers on the IT floor instead.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The service floor, Test 4: printer, shredder, microwave, filer, coffee, water cooler, spell computer, chest and
// locked door along the top; the traps and the NPCs that ask for a card along the bottom.
public class ServiceTests : PlayTest
{
	/// <summary>
	/// The property is read anew on every use, so it follows the manager of the latest load.
	/// </summary>
	DungeonManager dungeon { get { return DungeonManager.instance; } }

	void enterServiceFloor(params string[] extraCards)
	{
		enterFloor("Test", 4);
		// Extra cards are appended to the list, and updateDeck runs after the change; 100 money
		// covers each paid service here.
		dungeon.currentDeck.AddRange(extraCards);
		dungeon.deck.updateDeck();
		dungeon.playerMoney = 100;
	}

	// Faces the service and reads its chat to the end
	void talk(KeyCode facing)
	{
		step(facing);
		// The first Return opens the chat, the wait lets it show, and the second Return moves past
		// it.
		key(KeyCode.Return);
		wait(3f);
		key(KeyCode.Return);
		wait(1f);
	}

	/// <summary>
	/// Counts the copies of one ID, so 0 means every copy is gone.
	/// </summary>
	int count(string cardID) { return dungeon.currentDeck.FindAll(id => id == cardID).Count; }

	[Fact]
	public void ThePrinterOffersThreeCardsAndTheChosenOneJoinsTheDeck()
	{
		enterServiceFloor();
		int deckSize = dungeon.currentDeck.Count;
		talk(KeyCode.UpArrow);
		Assert.Contains("Print a card? 3 uses left", look());
		key(KeyCode.Return);
		wait(1.5f);
		Assert.Contains("Print a card!", look());
		// The card is read before the click so the test knows which card must join the deck.
		string chosen = dungeon.addCardWindow.cardID3;

		click("cardThreeButton");
		wait(1.5f);
		click("closeAddWindowButtonPressed");
		wait(1f);

		Assert.Equal(deckSize + 1, dungeon.currentDeck.Count);
		Assert.Contains(chosen, dungeon.currentDeck);
		// The printer at (1,5) goes from 3 uses to 2 after one print.
		Assert.Equal(2, ((DungeonPrinter)dungeon.creatureAtPoint(new Vector2(1, 5))).numUses);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		key(KeyCode.Escape);
		wait(1f);
		click("deckButtonPressed");
		wait(1f);
		Assert.Contains("Contents of Deck", look());
		Assert.Contains("[card " + chosen + "]", look());
		noErrors();
	}

	[Fact]
	public void TheShredderTakesOnlyShreddableCardsAndOnlyWhenPaid()
	{
		enterServiceFloor("monster_card");
		dungeon.playerMoney = 10;
		step(KeyCode.RightArrow);
		// With 10 money the shredder shows no window and play keeps running; the price is 20,
		// since 100 becomes 80 below.
		talk(KeyCode.UpArrow);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		dungeon.playerMoney = 100;
		talk(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1.5f);
		Assert.Contains("Shred a card!", look());
		Assert.Contains("[card rock_2]", look());
		// monster_card is left out of the list because it cannot be shredded.
		Assert.DoesNotContain("[card monster_card]", look());
		int deckSize = dungeon.currentDeck.Count;
		click("rock_2");
		wait(1.5f);
		click("closeDeleteWindowButtonPressed");
		wait(1f);

		Assert.Equal(deckSize - 1, dungeon.currentDeck.Count);
		// The deck held one rock_2, so one shred leaves none and makes the deck one card shorter.
		Assert.Equal(0, count("rock_2"));
		Assert.Equal(80, dungeon.playerMoney);
		noErrors();
	}

	[Fact]
	public void TheMicrowaveRanksACardUpAndTheMoveTrapPutsOneInFront()
	{
		enterServiceFloor();
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		talk(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1.5f);
		Assert.DoesNotContain("[card mana_3]", look());
		click("rock_2");
		wait(1.5f);
		click("closeUpgradeWindowButtonPressed");
		wait(1f);
		Assert.Equal(0, count("rock_2"));
		// The rock_2 becomes rock_3 and joins the one rock_3 already in the deck.
		Assert.Equal(2, count("rock_3"));

		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		// The third step lands on the move trap, which opens its swap window without a confirm.
		Assert.Contains("Swap a card!", look());
		click("paper_2");
		wait(2.5f);
		// The swapped card sits at the end of currentDeck, which is the top of the deck.
		Assert.Equal("paper_2", dungeon.currentDeck[dungeon.currentDeck.Count - 1]);
		Assert.Null(dungeon.floorAtPoint(new Vector2(3, 1)));
		noErrors();
	}

	[Fact]
	public void TheSpellComputerZapsTheEnemyAndOnceItsBattleHurtsCoffeeAndWaterAreSold()
	{
		enterServiceFloor();
		DungeonEnemy enemy = dungeon.enemies[0];
		int enemyHp = enemy.hp;
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		talk(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1.5f);
		Assert.Equal(9, dungeon.playerMp);
		// The spell computer takes 1 MP (10 to 9) and 1 HP from the floor's first enemy.
		Assert.Equal(enemyHp - 1, enemy.hp);

		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(4f);
		click("flavorText");
		wait(0.5f);
		GameManager.instance.currentEnemy.chanceOfSpawningReward = 0f;
		// With the enemy picking paper, every rock duel is lost, so the loop ends at the first HP
		// the player loses.
		enemyPicks(GameManager.AttackType.Paper);
		for (int i = 0; i < 30 && GameManager.instance.playerHp == GameManager.instance.maxPlayerHp; i++)
		{
			click("rockAttackChosen");
			wait(3f);
		}
		// At 1 HP and picking rock, the enemy loses to paper; HP is held one below max so the
		// player leaves the battle hurt.
		GameManager.instance.currentEnemy.hp = 1;
		enemyPicks(GameManager.AttackType.Rock);
		for (int i = 0; i < 30 && GameManager.instance.currentState != GameManager.GameState.Won; i++)
		{
			GameManager.instance.playerHp = GameManager.instance.maxPlayerHp - 1;
			click("paperAttackChosen");
			wait(3f);
		}
		wait(2f);
		click("doneButtonPressed");
		wait(5f);
		int hp = dungeon.playerHp;
		dungeon.playerMoney = 100;
		walk(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow);
		talk(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1f);
		// Coffee heals 3 up to the max, so with a max of 10 an HP of 8 becomes 10, not 11; it
		// costs 50 of the 100.
		Assert.Equal(System.Math.Min(hp + 3, dungeon.maxPlayerHp), dungeon.playerHp);
		Assert.Equal(50, dungeon.playerMoney);

		step(KeyCode.RightArrow);
		talk(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1f);
		// Water brings MP back from 9 to 10 and costs money.
		Assert.Equal(10, dungeon.playerMp);
		Assert.True(dungeon.playerMoney < 50);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
		noErrors();
	}

	[Fact]
	public void AChestsSpellTakesTheSlotChosenWhenThreeAreCarried()
	{
		enterServiceFloor();
		dungeon.spellID1 = "a_attack_1";
		dungeon.spellID2 = "s_flee";
		// All three slots are full, so the chest must ask which one to replace.
		dungeon.spellID3 = "s_mind_read";
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		step(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1f);
		Assert.Contains("Spend MP to have a drink.", look());

		click("closeButtonPressed");
		wait(1f);
		click("spellSlot2Selected");
		wait(0.5f);
		click("spellConfirmPressed");
		wait(1.5f);

		Assert.Equal(new[] { "a_attack_1", "s_drink", "s_mind_read" }, new[] { dungeon.spellID1, dungeon.spellID2, dungeon.spellID3 });
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		key(KeyCode.Escape);
		wait(1f);
		click("spellsButtonPressed");
		wait(0.5f);
		Assert.Contains("Drink", look());
		noErrors();
	}

	[Fact]
	public void TheClerkTradesAKeyForScissorsAndTheKeyOpensTheDoor()
	{
		enterServiceFloor();
		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		talk(KeyCode.DownArrow);
		Assert.Contains("A scissors card?", look());
		click("rock_3");
		wait(0.3f);
		// A rock card is refused, and the window waits for another pick.
		Assert.Contains("That's not it!", look());
		wait(1.5f);
		click("scissors_2");
		wait(3f);
		Assert.Contains("Take this key", look());
		key(KeyCode.Return);
		wait(0.5f);
		key(KeyCode.Return);
		wait(1.5f);
		// cardOneButton takes the key the clerk offers in place of the scissors.
		click("cardOneButton");
		wait(1.5f);
		Assert.Equal(0, count("scissors_2"));
		Assert.Contains("key", dungeon.currentDeck);

		walk(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		talk(KeyCode.UpArrow);
		Assert.Contains("Use a KEY?", look());
		click("key");
		wait(3f);

		// Using the key removes both the door at (9,5) and the key card.
		Assert.Null(dungeon.creatureAtPoint(new Vector2(9, 5)));
		Assert.DoesNotContain("key", dungeon.currentDeck);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
	}

	[Fact]
	public void TheSecretaryAndTheBlacksmithHandTheGridBackAfterTheCardTheyAskedFor()
	{
		enterServiceFloor("monster_card");
		walk(KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		// Walking into the secretary opens their chat without a Return, and closeChat reads it
		// before the question.
		closeChat();
		Assert.Contains("Prove you're a monster?", look());
		key(KeyCode.Return);
		wait(1f);
		click("monster_card");
		wait(3f);
		Assert.Contains("Oh! Go right in, sir monster.", look());
		key(KeyCode.Return);
		wait(1f);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		walk(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow);
		talk(KeyCode.DownArrow);
		click("rock_3");
		wait(3f);
		// The blacksmith wants paper, so rock_3 is refused and the grid is handed back.
		Assert.Contains("That isn't paper.", look());
		key(KeyCode.Return);
		wait(1f);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);
	}

	[Fact]
	public void TheEvenAndOddComputersDestroyTheEnemiesOfTheirKind()
	{
		enterFloor("IT", 0);
		List<DungeonEnemy> enemies = new List<DungeonEnemy>(dungeon.enemies);
		// HP 10, 11, 12 and 13 give even HP to indices 0 and 2, which the even computer removes,
		// leaving 1 and 3; the odd computer then takes the rest.
		for (int i = 0; i < enemies.Count; i++) enemies[i].hp = 10 + i;

		step(KeyCode.RightArrow);
		talk(KeyCode.UpArrow);
		Assert.Contains("Destroy enemies with even HP for 1 MP?", look());
		key(KeyCode.Return);
		wait(2f);
		Assert.Equal(new List<DungeonEnemy> { enemies[1], enemies[3] }, dungeon.enemies);

		step(KeyCode.RightArrow);
		talk(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(2f);
		Assert.Empty(dungeon.enemies);
		// Each computer costs 1 MP, which takes 10 to 8.
		Assert.Equal(8, dungeon.playerMp);
		noErrors();
	}
}
