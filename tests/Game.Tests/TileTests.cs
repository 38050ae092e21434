using UnityEngine;
using Xunit;

// The tile kinds where a player meets them on their floors
public class TileTests : PlayTest
{
	DungeonManager dungeon { get { return DungeonManager.instance; } }

	// Bumps the sage, reads its chat, beats it and takes its card
	void beatSage(KeyCode direction)
	{
		step(direction);
		closeChat();
		Assert.Contains("Battle this enemy?", look());
		winBattle();
		click("cardOneButton");
		wait(2f);
	}

	[Fact]
	public void TheThreeSagesJoinTheDeckAndTheGuardStepsAside()
	{
		enterFloor("Networking", 2);
		step(KeyCode.RightArrow);
		beatSage(KeyCode.RightArrow);
		walk(KeyCode.DownArrow, KeyCode.RightArrow);
		winBattle();
		beatSage(KeyCode.DownArrow);
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		beatSage(KeyCode.DownArrow);
		Assert.Contains("tom_card", dungeon.currentDeck);
		Assert.Contains("snake_card", dungeon.currentDeck);
		Assert.Contains("fire_card", dungeon.currentDeck);

		step(KeyCode.RightArrow);
		closeChat();
		Assert.IsType<NetworkingBossPrereqEnemy>(dungeon.creatureAtPoint(new Vector2(5, 2)));
		step(KeyCode.RightArrow);
		closeChat();
		wait(1f);
		Assert.IsType<NetworkingBossPrereqEnemy>(dungeon.creatureAtPoint(new Vector2(5, 3)));
		noErrors();
	}
}
