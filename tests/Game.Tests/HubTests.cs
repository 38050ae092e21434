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
	public void TheElevatorListsTheDepartmentsTheDayOpensAndTakesThePlayerThere()
	{
		startPart("part3ButtonPressed", "Hub", 1);
		Assert.Contains("B2. Gym (improve stats)", look());
		Assert.Contains("F4. Production", look());
		Assert.DoesNotContain("F3. HR Department", look());
		Assert.DoesNotContain("F22. Accounting", look());

		GlobalManager.instance.justSawSequenceTrigger("Production-complete");
		goTo("Hub", 1);
		Assert.DoesNotContain("F4. Production", look());

		click("B1. Security Desk");
		wait(3f);
		Assert.Equal("Tower2", DungeonManager.currentLevelSetName);
		Assert.Equal(0, dungeon.currentLevelIndex);
		noErrors();
	}

	[Fact]
	public void TheGymSellsWorkoutsWhileTheMoneyLastsAndSavesOnTheWayBack()
	{
		start();
		click("slot1ButtonPressed");
		wait(2f);
		dungeon.playerMoney = 350;
		goTo("Gym", 0);
		Assert.Equal(350, dungeon.playerMoney);
		Assert.Contains("Welcome to the gym!", look());
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(1f);

		click("hpButtonPressed");
		wait(1f);
		Assert.Equal(14, dungeon.maxPlayerHp);
		Assert.Equal(250, dungeon.playerMoney);
		Assert.Contains("Cardio (HP+4): $150", look());
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(1f);

		click("paperButtonPressed");
		wait(1f);
		Assert.Equal(50, dungeon.playerMoney);
		Assert.Equal(3, GlobalManager.instance.basePaperPower);
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(1f);
		click("rockButtonPressed");
		wait(1f);
		Assert.Equal(50, dungeon.playerMoney);
		Assert.Equal(2, GlobalManager.instance.baseRockPower);

		click("backButtonPressed");
		wait(3f);
		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(1, dungeon.currentLevelIndex);
		Assert.Equal(14, SaveData.getBaseMaxHp(GlobalManager.indexToSave));
		Assert.Equal(50, SaveData.getCurrentMoney(GlobalManager.indexToSave));
		noErrors();
	}
}
