/*
 * The hub between floors is tested: the elevator's department list, the gym, the office computer,
 * the end of a day with the save it writes, and the final battle. startPart begins a run, picks a
 * part button, marks the hub intro as shown so it does not interrupt, then jumps to a floor with
 * goTo. Static flags such as HubIntro.haveShownIntroAlready and BattleFinalEnemy.playerWon outlive
 * scene changes, and saves are read back through SaveData at GlobalManager.indexToSave. Each test
 * ends with noErrors(), so any error logged along the way fails it.
 */
using UnityEngine;
using Xunit;

public class HubTests : PlayTest
{
	DungeonManager dungeon { get { return DungeonManager.instance; } }

	// A developer's start (part 3: day 2, $350, Test done), then the floor of that level set
	void startPart(string part, string set, int index)
	{
		start(true);
		click(part);
		wait(3f);
		HubIntro.haveShownIntroAlready = true;
		goTo(set, index);
	}

	[Fact]
	public void TheElevatorListsTheDepartmentsTheDayOpensTakesThePlayerThereAndMovesOnOnceOneIsDone()
	{
		startPart("part3ButtonPressed", "Hub", 1);
		Assert.IsType<ElevatorInteriorTile>(dungeon.floorAtPoint(new Vector2(3, 1)));
		Assert.Contains("B2. Gym (improve stats)", look());
		Assert.Contains("F4. Production", look());
		// On part 3's day the list holds B2 and F4 but not F3 or F22.
		Assert.DoesNotContain("F3. HR Department", look());
		Assert.DoesNotContain("F22. Accounting", look());

		click("B1. Security Desk");
		wait(3f);
		Assert.Equal("Tower2", DungeonManager.currentLevelSetName);
		Assert.Equal(0, dungeon.currentLevelIndex);

		// the floor before a department's elevator marks it done, and the elevator moves on
		goTo("Legal", 1);
		closeChat();
		wait(3f);
		closeChat();
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("Legal-complete"));
		goTo("Hub", 1);
		Assert.Contains("F500. Executive Suite", look());
		noErrors();
	}

	[Fact]
	public void LegalsStairsLeadToItsLastFloorWhoseEndOpensTheExecutiveSuiteTheNextDay()
	{
		startPart("part3ButtonPressed", "Legal", 0);
		// Day 4 is set up front, so finishing Legal opens the Executive Suite on day 5.
		GlobalManager.instance.setDayNumber(4);
		closeChat();
		step(KeyCode.RightArrow);
		closeChat();
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal(1, dungeon.currentLevelIndex);
		closeChat();
		wait(3f);
		closeChat();
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("Legal-complete"));
		key(KeyCode.Return);
		wait(3f);
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(6f);
		Assert.Equal(0, dungeon.currentLevelIndex);
		Assert.Contains("Inbox (11)", look());
		click("closeButtonPressed");
		wait(1f);
		// The same route as the office-door test, from the desk to the elevator door.
		walk(KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(3f);
		click("F500. Executive Suite");
		wait(3f);
		Assert.Equal("Finale", DungeonManager.currentLevelSetName);
		noErrors();
	}

	[Fact]
	public void TheGymSellsWorkoutsWhileTheMoneyLastsAndSavesOnTheWayBack()
	{
		newGame();
		dungeon.playerMoney = 350;
		goTo("Gym", 0);
		Assert.Equal(350, dungeon.playerMoney);
		Assert.Contains("Welcome to the gym!", look());
		closeChat();

		click("hpButtonPressed");
		wait(1f);
		// One cardio buy costs $100 and adds 4 max hp, 10 to 14, and the next costs $150.
		Assert.Equal(14, dungeon.maxPlayerHp);
		Assert.Equal(250, dungeon.playerMoney);
		Assert.Contains("Cardio (HP+4): $150", look());
		closeChat();

		click("paperButtonPressed");
		wait(1f);
		Assert.Equal(50, dungeon.playerMoney);
		Assert.Equal(3, GlobalManager.instance.basePaperPower);
		closeChat();
		click("rockButtonPressed");
		wait(1f);
		// With $50 left the rock workout is refused: money and rock power stay as they were.
		Assert.Equal(50, dungeon.playerMoney);
		Assert.Equal(2, GlobalManager.instance.baseRockPower);

		click("backButtonPressed");
		wait(3f);
		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(1, dungeon.currentLevelIndex);
		// Going back writes the new max hp and money to the save slot at
		// GlobalManager.indexToSave.
		Assert.Equal(14, SaveData.getBaseMaxHp(GlobalManager.indexToSave));
		Assert.Equal(50, SaveData.getCurrentMoney(GlobalManager.indexToSave));
		noErrors();
	}

	[Fact]
	public void TheComputerShowsTheDaysMailEquipsEarnedSpellsAndShowsTheStats()
	{
		start(true);
		click("part2ButtonPressed");
		wait(5f);
		// Earned after the part has loaded, so the spells menu offers s_drink as earnedSpell1 for
		// spell slot 1.
		GlobalManager.instance.justEarnedSpell("s_drink");
		Assert.Contains("Inbox (4)", look());
		Assert.Contains("From: HR Subject: Your first assignment", look());
		click("email1");
		wait(0.5f);
		Assert.Contains("Please report to the HR Department on floor 3.", look());
		click("backButtonPressed");
		wait(0.5f);
		click("backButtonPressed");
		wait(0.5f);

		click("statsButtonPressed");
		wait(0.5f);
		Assert.Contains("Duels Won: 0", look());
		click("backButtonPressed");
		wait(0.5f);
		click("spellsButtonPressed");
		wait(0.5f);
		click("spell1ButtonPressed");
		wait(0.5f);
		click("earnedSpell1");
		wait(0.5f);
		click("closeButtonPressed");
		wait(1f);
		Assert.Equal("s_drink", dungeon.spellID1);
		Assert.Equal(DungeonManager.GameState.Running, dungeon.currentState);

		walk(KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(1f);
		Assert.Contains("/usr/cassie/Desktop", look());
		noErrors();
	}

	[Fact]
	public void LeavingADepartmentEndsTheDayAndTheNextBeginsSaved()
	{
		enterFloor("Start", 3);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal(2, dungeon.currentLevelIndex);
		Assert.Contains("Another day done.", look());
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(5f);

		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(0, dungeon.currentLevelIndex);
		Assert.Equal(1, GlobalManager.instance.dayNumber);
		Assert.Equal(1, SaveData.getDayNumber(GlobalManager.indexToSave));
		noErrors();

		// Two reloads of slot 1 both find day 1 on hub level 0 with the first mail, so loading
		// does not advance the saved day.
		for (int i = 0; i < 2; i++)
		{
			restart();
			click("slot1ButtonPressed");
			wait(5f);
			Assert.Equal(0, dungeon.currentLevelIndex);
			Assert.Equal(1, GlobalManager.instance.dayNumber);
			Assert.Contains("From: HR Subject: Your first assignment", look());
		}
	}

	[Fact]
	public void TheOfficeDoorLeadsToTheElevatorAndTheNextMorningOpensTheInboxAgain()
	{
		start(true);
		click("part2ButtonPressed");
		wait(5f);
		click("closeButtonPressed");
		wait(1f);
		walk(KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("F3. HR Department", look());
		click("F3. HR Department");
		wait(3f);

		// Ending the day from Hub level 2 with two Returns gives day 2 and the next mail.
		goTo("Hub", 2);
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(6f);
		Assert.Equal(2, GlobalManager.instance.dayNumber);
		Assert.Contains("From: Facilities Subject: The gym is open", look());
		noErrors();
	}

	[Fact]
	public void TheBedEndsTheDemoAtTheTitle()
	{
		start(true);
		click("part2ButtonPressed");
		wait(5f);
		click("closeButtonPressed");
		wait(1f);
		walk(KeyCode.DownArrow, KeyCode.LeftArrow);
		closeChat();
		Assert.Contains("Leave the Demo?", look());
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal("TitleScene", Engine.sceneName);
		noErrors();
	}

	// The roof's final battle, fought with the attacks the seed picks, to ten wins of either side
	void fightTheFinalBattle(int seed)
	{
		startPart("part3ButtonPressed", "Finale", 2);
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		closeChat();
		key(KeyCode.Return);
		wait(4f);
		click("flavorText");
		wait(0.5f);
		Assert.Contains("So it comes to this.", look());
		closeChat();
		wait(2f);
		Assert.True(GameManager.instance.isFinalBattle);
		// Seed 0 throws rock every round; other seeds draw from System.Random(seed). The engine's
		// Random is seeded too, so the enemy's picks and the outcome repeat on every run: seed 0
		// loses and seed 1 wins.
		System.Random player = new System.Random(seed);
		Random.InitState(seed);
		string[] attacks = { "rockAttackChosen", "paperAttackChosen", "scissorsAttackChosen" };
		// At most 60 rounds, stopping once the battle scene closes.
		for (int i = 0; i < 60 && Engine.sceneName == "BattleScene"; i++)
		{
			click(attacks[seed == 0 ? 0 : player.Next(3)]);
			wait(3f);
		}
		wait(4f);
	}

	[Fact]
	public void TheFinalBattleLostEndsInTheReview()
	{
		fightTheFinalBattle(0);
		Assert.False(BattleFinalEnemy.playerWon);
		Assert.Contains("Not this time.", look());
		closeChat();
		wait(15f);
		Assert.Contains("Recommendation: Get some rest!", look());
		noErrors();
	}

	[Fact]
	public void TheFinalBattleWonRollsTheCreditsThenTheReviewReturnsToTheTitle()
	{
		fightTheFinalBattle(1);
		Assert.True(BattleFinalEnemy.playerWon);
		// Set after the battle and before the review appears, which shows this value.
		GlobalManager.instance.karmaGained = 3;
		wait(15f);
		Assert.Contains("Karma Gained: 3", look());
		Assert.Contains("Recommendation: Get some rest!", look());
		click("doneButtonPressed");
		wait(3f);
		Assert.Equal("TitleScene", Engine.sceneName);
		noErrors();
	}

	[Fact]
	public void TheThirdNightOffersToGoOnOrToQuit()
	{
		startPart("part3ButtonPressed", "Hub", 2);
		// Day 2 before the night's two Returns gives day 3 and the NarrativeTest set.
		GlobalManager.instance.setDayNumber(2);
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(6f);
		Assert.Equal("NarrativeTest", DungeonManager.currentLevelSetName);
		Assert.Equal(3, GlobalManager.instance.dayNumber);
		Assert.Contains("Three days on the job already.", look());
		key(KeyCode.Return);
		wait(1f);
		Assert.Contains("Continue playing?", look());
		// X turns down the offer to continue and leads to the title.
		key(KeyCode.X);
		wait(3f);
		Assert.Equal("TitleScene", Engine.sceneName);
		noErrors();
	}
}
