using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests : PlayTest
{
	void enterDungeon()
	{
		start();
		click("slot1ButtonPressed");
		wait(2f);
	}

	// Leaves for level index of set, as an exit that names them does
	void goTo(string set, int index)
	{
		DungeonExit exit = new GameObject("exit").AddComponent<DungeonExit>();
		exit.exitToSpecificLevel = true;
		exit.specificLevelName = set;
		exit.specificLevelIndex = index;
		exit.onExit();
		wait(2f);
	}

	[Fact]
	public void EveryLevelOfEverySetLoadsWithThePlayerOnIt()
	{
		enterDungeon();
		List<string> levels = new List<string>();
		foreach (string path in Engine.registeredPrefabs) if (path.StartsWith("Levels/")) levels.Add(path);
		Assert.Equal(14, new HashSet<string>(levels.ConvertAll(p => p.Split('/')[1])).Count);
		foreach (string path in levels)
		{
			string[] parts = path.Split('/');
			goTo(parts[1], int.Parse(parts[2]));
			Assert.Equal(parts[1], DungeonManager.currentLevelSetName);
			Assert.Equal(int.Parse(parts[2]), DungeonManager.instance.currentLevelIndex);
			Assert.Contains("@", Player.grid(DungeonManager.instance));
			Assert.Empty(Engine.errors);
		}
	}
}
