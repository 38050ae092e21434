/*
 * Battle scenes are driven end to end through the PlayTest helpers. enterBattle walks the first
 * office floor of the Start level set into its enemy and confirms the fight, and closeInfoWindow
 * dismisses the enemy's info window so the player has the turn. Each test then clicks controls by
 * name, waits out the animations and checks GameManager, DungeonManager and the text from look().
 * Changes the battle must see as it opens, such as spells, deck or dungeon hp, go through
 * enterBattle's callback; changes to the running fight go through battle after closeInfoWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests : PlayTest
{
	// The first office floor's enemy bumped into and the battle confirmed; the enemy's info window is up
	void enterBattle(System.Action beforeBattle = null)
	{
		enterFloor("Start", 2);
		// Two steps down and four right bring the player onto the enemy; the pause after each key
		// gives the move time to finish before the next key is read.
		foreach (KeyCode k in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow })
		{
			key(k);
			wait(0.4f);
		}
		// The callback runs after the walk but before Return confirms, so anything it changes on
		// DungeonManager is already in place when the battle scene loads.
		if (beforeBattle != null) beforeBattle();
		Assert.Contains("Battle this enemy?", look());
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal("BattleScene", Engine.sceneName);
	}

	/// <summary>
	/// The info window holds the battle in the Text state; clicking its flavor text hands the turn
	/// to the player, which every test here does before it acts.
	/// </summary>
	void closeInfoWindow()
	{
		click("flavorText");
		wait(0.5f);
		Assert.Equal(GameManager.GameState.PlayerTurn, GameManager.instance.currentState);
	}

	GameManager battle { get { return GameManager.instance; } }

	// A bonus tile of that kind on the floor just above the enemy to be fought
	static BonusTile bonusBesideTheEnemy(string kind)
	{
		// The spawned object is cast to BonusTile, so kind must name a bonus tile in Levels.tiles
		// or the cast throws; tests keep the result and later find it equal to null once the tile
		// is gone.
		return (BonusTile)DungeonTile.spawnTile(Levels.tiles[kind], DungeonManager.instance.enemies[0].gridPos + new Vector2(0, 1), DungeonManager.instance.transform);
	}

	void duelUntil(GameManager.GameState end)
	{
		// The player always throws rock here, so an enemy rigged to scissors loses every round and
		// one rigged to paper wins every round.
		enemyPicks(end == GameManager.GameState.Won ? GameManager.AttackType.Scissors : GameManager.AttackType.Paper);
		// At most 30 rounds of 3 seconds each; the loop stops at the wanted state, and the assert
		// after it fails if 30 rounds were not enough.
		for (int i = 0; i < 30 && battle.currentState != end; i++)
		{
			click("rockAttackChosen");
			wait(3f);
		}
		Assert.Equal(end, battle.currentState);
	}

	[Fact]
	public void ABeatenEnemyLeavesTheFloorAndTheBattlesResultsComeBack()
	{
		enterBattle();
		Assert.Contains("(Basic monster)", look());
		closeInfoWindow();
		// One hit point and no chance of a reward card end the battle on the first won round with
		// the plain result window, whose done button is pressed below.
		battle.currentEnemy.hp = 1;
		battle.currentEnemy.chanceOfSpawningReward = 0f;

		duelUntil(GameManager.GameState.Won);
		int hp = battle.playerHp;
		wait(2f);
		Assert.Contains("Okay!", look());
		click("doneButtonPressed");
		wait(4f);

		Assert.Equal("DungeonScene", Engine.sceneName);
		Assert.Equal(hp, DungeonManager.instance.playerHp);
		Assert.Equal(1, DungeonManager.instance.battlesWon);
		Assert.Empty(DungeonManager.instance.enemies);
		Assert.Equal(DungeonManager.GameState.Running, DungeonManager.instance.currentState);
		noErrors();
	}

	[Fact]
	public void ALostBattleStartsTheLevelSetOver()
	{
		enterBattle();
		closeInfoWindow();
		battle.playerHp = 1;
		battle.currentEnemy.hp = 99;

		duelUntil(GameManager.GameState.Lost);
		Assert.Contains("Dang!", look());
		click("doneButtonPressed");
		wait(6f);

		Assert.Equal("DungeonScene", Engine.sceneName);
		// A loss sends the player back to level 0 of the set with hp refilled to the maximum,
		// standing at (1,2).
		Assert.Equal(0, DungeonManager.instance.currentLevelIndex);
		Assert.Equal(DungeonManager.instance.maxPlayerHp, DungeonManager.instance.playerHp);
		Assert.Equal(new Vector2(1, 2), DungeonManager.instance.player.gridPos);
		noErrors();
	}

	[Fact]
	public void AFleeSpellRetreatsAndTheEnemyStays()
	{
		enterBattle(() => DungeonManager.instance.spellID1 = "s_flee");
		closeInfoWindow();

		Assert.True(GlobalAudio.instance.isBattleMusicPlaying());
		float full = GlobalAudio.instance.battleAudio.volume;
		click("castSpell1");
		// Polls in 0.02 second steps, up to 200 of them or 4 seconds, for the fade to begin; 0.1
		// second later the volume must lie strictly between 0.01 and full less 0.01, so both a cut
		// to silence and an unchanged volume fail.
		for (int i = 0; i < 200 && !GlobalAudio.instance.fadingOutBattleAudio; i++) wait(0.02f);
		wait(0.1f);
		Assert.InRange(GlobalAudio.instance.battleAudio.volume, 0.01f, full - 0.01f);
		wait(4f);

		Assert.Equal("DungeonScene", Engine.sceneName);
		// The spell-mode test finds 10 mana at the start of a battle, so 8 back in the dungeon
		// means the spell's cost was paid and kept. Here castSpell1 casts without switchModes.
		Assert.Equal(8, DungeonManager.instance.playerMp);
		Assert.Single(DungeonManager.instance.enemies);
		Assert.Equal(0, DungeonManager.instance.battlesWon + DungeonManager.instance.battlesLost);
		noErrors();
	}

	[Fact]
	public void CardsAreDrawnIntoSlotsBurnedPushedPulledAndDiscarded()
	{
		enterBattle(() =>
		{
			// Draws take from the end of the deck list, as the front-file test shows, so this
			// added heal_item is the first card drawn.
			DungeonManager.instance.currentDeck.Add("heal_item");
			GlobalManager.instance.justSawSequenceTrigger("auxDeckActive");
		});
		closeInfoWindow();
		int deckSize = battle.deck.cardList.Count;

		click("drawCard");
		wait(1f);
		Assert.True(battle.cardSlots[0].ourCard.GetComponent<Card>() is HealItemCard);
		Assert.Equal(1, battle.cardsDrawn);
		Assert.Equal(deckSize - 1, battle.deck.cardList.Count);
		Assert.Contains(string.Format("x{0:00}", deckSize - 1), look());
		battle.playerHp = 5;
		click("cardSlot1");
		wait(1.5f);
		Assert.Equal(8, battle.playerHp);
		Assert.False(battle.cardSlots[0].hasCard);

		click("drawCard");
		wait(1f);
		string drawn = battle.cardSlots[0].ourCard.GetComponent<Card>().cardID;
		click("pushButtonPressed");
		wait(1f);
		Assert.False(battle.cardSlots[0].hasCard);
		// Pushing empties the slot and takes mana from 10 to 9; pulling then brings the same card
		// back.
		Assert.Equal(9, battle.playerMp);
		click("pullButtonPressed");
		wait(1f);
		Assert.Equal(drawn, battle.cardSlots[0].ourCard.GetComponent<Card>().cardID);

		battle.currentEnemy.hp = 99;
		click("rockAttackChosen");
		wait(4f);
		Assert.Equal(new List<string> { drawn }, battle.discardPile.cardIDList);
		Assert.Contains("x01", look());
		click("showDiscardContents");
		wait(1f);
		Assert.Contains("Contents of Discard Pile", look());
		noErrors();
	}

	[Fact]
	public void SpellModeCastsTheCarriedSpellsForTheirMana()
	{
		enterBattle(() =>
		{
			DungeonManager.instance.spellID1 = "a_attack_1";
			DungeonManager.instance.spellID2 = "s_drink";
		});
		closeInfoWindow();
		int enemyHp = battle.currentEnemy.hp;

		click("castSpell1");
		wait(1f);
		// Outside spell mode the click casts nothing, so mana is still at its starting 10.
		Assert.Equal(10, battle.playerMp);
		click("switchModes");
		wait(1f);
		Assert.Equal(GameManager.ActionMode.Spell, battle.currentActionMode);
		click("castSpell1");
		wait(4f);

		Assert.Equal(8, battle.playerMp);
		Assert.Equal(enemyHp - 2, battle.currentEnemy.hp);
		noErrors();
	}

	[Fact]
	public void TheFrontFileSpellMovesTheChosenCardToTheTopOfTheDeck()
	{
		enterBattle(() => DungeonManager.instance.spellID1 = "s_front_file");
		closeInfoWindow();
		click("switchModes");
		wait(1f);
		click("castSpell1");
		wait(2f);
		Assert.Contains("Swap a card!", look());
		// Index 0 is the bottom of the deck; after the swap the card sits at the last index, the
		// top, where draws come from.
		string chosen = battle.deck.cardList[0].cardID;
		click(chosen);
		wait(3f);
		Assert.Equal(chosen, battle.deck.cardList[battle.deck.cardList.Count - 1].cardID);
		Assert.DoesNotContain("Swap a card!", look());
		noErrors();
	}

	[Fact]
	public void AWinPaysTheRewardAndTheChosenCardJoinsTheDeck()
	{
		BonusTile bonus = null;
		enterBattle(() =>
		{
			bonus = bonusBesideTheEnemy("bonusCash");
		});
		closeInfoWindow();
		battle.currentEnemy.hp = 1;
		battle.currentEnemy.chanceOfSpawningReward = 1f;
		click("drawCard");
		wait(1f);
		enemyPicks(GameManager.AttackType.Rock);
		for (int i = 0; i < 30 && battle.currentState != GameManager.GameState.Won; i++)
		{
			click("paperAttackChosen");
			wait(3f);
		}
		wait(4f);

		// base money less 5 a card drawn, 10 more a point of karma
		int money = 20 - 5 + 10 * battle.karma;
		// For example, karma 0 gives $15 and karma 2 gives $35.
		Assert.Contains(string.Format("${0} Reward", money), look());
		Assert.Equal(money, battle.playerMoney);
		string reward = battle.firstRewardSlot.targetObject.GetComponent<Card>().cardID;
		// Deck plus discard before the pick; back in the dungeon the total is one more and the
		// picked card is in the deck.
		int deckSize = battle.deck.cardList.Count + battle.discardPile.cardList.Count;
		click("firstRewardSlot");
		wait(4f);

		Assert.Equal("DungeonScene", Engine.sceneName);
		Assert.Equal(deckSize + 1, DungeonManager.instance.currentDeck.Count + DungeonManager.instance.currentDiscard.Count);
		Assert.Contains(reward, DungeonManager.instance.currentDeck);
		Assert.Equal(50 + money, DungeonManager.instance.playerMoney);
		Assert.True(bonus == null);
		noErrors();
	}

	[Fact]
	public void AWinWithoutADuelWonPaysTheHealthBonus()
	{
		BonusTile bonus = null;
		enterBattle(() =>
		{
			DungeonManager.instance.spellID1 = "a_attack_1";
			DungeonManager.instance.playerHp = 5;
			bonus = bonusBesideTheEnemy("bonusHealth");
		});
		closeInfoWindow();
		battle.currentEnemy.hp = 1;
		battle.currentEnemy.chanceOfSpawningReward = 0f;
		click("switchModes");
		wait(1f);
		click("castSpell1");
		wait(6f);
		click("doneButtonPressed");
		wait(4f);

		Assert.Equal(7, DungeonManager.instance.playerHp);
		Assert.True(bonus == null);
		noErrors();
	}

	[Fact]
	public void TheEnemysInfoShowsAtTheStartAndOnTheInfoButton()
	{
		enterBattle();
		Assert.Equal(GameManager.GameState.Text, battle.currentState);
		Assert.Contains("(Basic monster)", look());
		closeInfoWindow();
		Assert.DoesNotContain("(Basic monster)", look());

		click("activateEnemyInfoWindow");
		wait(0.5f);
		Assert.Contains("(Basic monster)", look());
		noErrors();
	}

	[Fact]
	public void AnEnemyKindFromTheTableFightsAsItsClassSays()
	{
		commaDecimals();
		enterBattle(() => DungeonManager.instance.enemies[0].battleEnemyID = "decay");
		Assert.Contains("(Decay)", look());
		closeInfoWindow();
		Assert.IsType<BattleDecayEnemy>(battle.currentEnemy);
		// a level 2 enemy gains half a power point a level over the first, rounded down
		Assert.Contains("R (2}):", look());
		int hp = battle.currentEnemy.hp;

		click("rockAttackChosen");
		wait(4f);

		Assert.Equal(hp - 1, battle.currentEnemy.hp);
		noErrors();
	}

	[Fact]
	public void BurnedCardsActWhenTheirBurnEnds()
	{
		enterBattle(() => DungeonManager.instance.currentDeck = new List<string> { "burn_contract_item", "heal_contract_item" });
		closeInfoWindow();
		int enemyHp = battle.currentEnemy.hp;
		int rockPower = battle.currentEnemy.rockPower;
		// 4 hp leaves room under the maximum, so the end value of max - 3 shows the heal filled hp
		// before the burn took its 3.
		battle.playerHp = 4;

		click("drawCard");
		wait(1f);
		click("drawCard");
		wait(1f);
		click("cardSlot1");
		wait(3f);
		click("cardSlot1");
		wait(3f);

		// the heal contract went first; the burn then hits both sides
		Assert.Equal(enemyHp - 3, battle.currentEnemy.hp);
		Assert.Equal(battle.maxPlayerHp - 3, battle.playerHp);
		Assert.Equal(rockPower * 2, battle.currentEnemy.rockPower);
		Assert.False(battle.cardSlots[0].hasCard);
		noErrors();
	}
}
