/*
 * Loads and plays floors through PlayTest's new game, goTo and arrow steps, then checks the screen
 * text and DungeonManager's level, position, HP and state. It covers every level prefab loading,
 * the walls or triggers around some elevators, spawn distance on a random floor, moves and enemy
 * turns, a first chat, and exits that ask before they leave.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests : PlayTest
{
	[Fact]
	public void EveryLevelOfEverySetLoadsWithThePlayerOnIt()
	{
		newGame();
		List<string> levels = new List<string>();
		// Prefab paths read Levels/<set>/<index>, and anything under /Rooms/ is skipped, so only
		// whole levels are entered.
		foreach (string path in Engine.registeredPrefabs) if (path.StartsWith("Levels/") && !path.Contains("/Rooms/")) levels.Add(path);
		// Fourteen distinct set names (the second path segment) must be found, so adding or
		// dropping a set changes this count.
		Assert.Equal(14, new HashSet<string>(levels.ConvertAll(p => p.Split('/')[1])).Count);
		foreach (string path in levels)
		{
			string[] parts = path.Split('/');
			goTo(parts[1], int.Parse(parts[2]));
			wait(2f);
			Assert.Equal(parts[1], DungeonManager.currentLevelSetName);
			Assert.Equal(int.Parse(parts[2]), DungeonManager.instance.currentLevelIndex);
			Assert.Contains("@", Player.grid(DungeonManager.instance));
			Assert.Empty(Engine.errors);
		}
	}

	// Accounting 2 is left out: beside its elevator lies the niche that its quest NPC steps into from the only way in
	[Fact]
	public void ADepartmentsElevatorIsReachedOnlyOverItsDoneTile()
	{
		newGame();
		foreach (string floor in new[] { "Tower2 0", "Production 2", "Networking 2", "IT 1", "Legal 1" })
		{
			goTo(floor.Split(' ')[0], int.Parse(floor.Split(' ')[1]));
			DungeonTile elevator = System.Array.Find(Object.FindObjectsOfType<DungeonElevatorExit>(), exit => exit.specificLevelIndex == 2);
			foreach (DungeonManager.Dir dir in DungeonManager.cardinalDirs)
			{
				Vector2 point = DungeonManager.pointFromDir(elevator.gridPos, dir);
				// A creature or trigger on the neighbouring cell is taken first, or else the floor
				// tile there.
				DungeonTile next = at((int)point.x, (int)point.y) ?? DungeonManager.instance.floorAtPoint(point);
				// Every cardinal neighbour must be a trigger or a wall, so the elevator can only
				// be reached across the trigger; the floor string names the failing floor.
				Assert.True(next is DungeonEventTrigger || next.hasType(DungeonTile.TileTypes.WALL), floor);
			}
		}
	}

	DungeonTile at(int x, int y) { return DungeonManager.instance.creatureAtPoint(new Vector2(x, y)); }

	[Fact]
	public void ARandomFloorSpawnsItsEnemiesAwayFromThePlayer()
	{
		newGame();
		for (int seed = 0; seed < 10; seed++)
		{
			// Seeding before each load makes every run repeatable, and the failure message names
			// the seed.
			Random.InitState(seed);
			goTo("Production", 0);
			Vector2 player = DungeonManager.instance.player.gridPos;
			foreach (DungeonEnemy enemy in Object.FindObjectsOfType<DungeonEnemy>())
			{
				// The Manhattan distance must exceed 2: player (1,4) and enemy (3,4) give 2 and
				// fail, while (4,4) gives 3 and passes.
				Assert.True(Mathf.Abs(enemy.gridPos.x - player.x) + Mathf.Abs(enemy.gridPos.y - player.y) > 2, "seed " + seed);
			}
		}
	}

	[Fact]
	public void ArrowsMoveOneCellWallsBlockEnemiesTakeTheirTurnsAndFloorTilesAct()
	{
		enterFloor("Start", 2);
		DungeonPlayer player = DungeonManager.instance.player;
		DungeonTile enemy = at(6, 3);
		Assert.Equal(new Vector2(1, 4), player.gridPos);

		// Left from the start (1,4) is blocked, so the position stays.
		step(KeyCode.LeftArrow);
		Assert.Equal(new Vector2(1, 4), player.gridPos);
		step(KeyCode.DownArrow);
		Assert.Equal(new Vector2(1, 3), player.gridPos);

		DungeonManager.instance.playerHp = 5;
		step(KeyCode.DownArrow);
		step(KeyCode.DownArrow);
		// HP set to 5 reads 7 after the two steps, and no floor tile remains where the player
		// stands.
		Assert.Equal(7, DungeonManager.instance.playerHp);
		Assert.Null(DungeonManager.instance.floorAtPoint(player.gridPos));

		Assert.Equal(new Vector2(6, 3), enemy.gridPos);
		step(KeyCode.RightArrow);
		step(KeyCode.RightArrow);
		// Two player moves let the enemy take its turns; it ends at (6,2) and creatureAtPoint
		// finds it there.
		Assert.Equal(new Vector2(6, 2), enemy.gridPos);
		Assert.Same(enemy, at(6, 2));
		noErrors();
	}

	[Fact]
	public void TheConfirmKeyFacingSomeoneOpensTheirChatUntilItCloses()
	{
		enterFloor("Start", 2);
		step(KeyCode.DownArrow);
		// The move right is blocked, which leaves the player at (1,3) facing whoever stands there.
		step(KeyCode.RightArrow);
		Assert.Equal(new Vector2(1, 3), DungeonManager.instance.player.gridPos);

		key(KeyCode.Return);
		wait(1f);
		Assert.Contains("You must be the new hire.", look());
		Assert.Equal(DungeonManager.GameState.Text, DungeonManager.instance.currentState);
		key(KeyCode.Return);
		wait(1f);
		key(KeyCode.Return);
		wait(1f);

		Assert.DoesNotContain("new hire", look());
		Assert.Equal(DungeonManager.GameState.Running, DungeonManager.instance.currentState);
		Assert.True(GlobalManager.instance.haveWeSeenSequenceTrigger("first-meeting"));
		noErrors();
	}

	[Fact]
	public void SteppingOnAnExitAsksFirstThenLeavesForWhereItLeads()
	{
		newGame();
		goTo("Test", 3);
		DungeonManager floor = DungeonManager.instance;
		floor.playerMoney = 50;
		step(KeyCode.DownArrow);
		step(KeyCode.DownArrow);
		step(KeyCode.DownArrow);
		Assert.Contains("Reset Floor?", look());
		key(KeyCode.Return);
		wait(2f);
		Assert.Equal(new Vector2(1, 4), DungeonManager.instance.player.gridPos);
		// The reset clears money (50 before, 0 after) and puts the player back at the start.
		Assert.Equal(0, DungeonManager.instance.playerMoney);

		// The intro flag is set so that entering the hub shows no intro in the way of the walk.
		HubIntro.haveShownIntroAlready = true;
		goTo("Hub", 0);
		step(KeyCode.UpArrow);
		for (int i = 0; i < 8; i++) step(KeyCode.RightArrow);
		step(KeyCode.UpArrow);
		Assert.Contains("Take the elevator?", look());
		// X declines and play resumes; stepping off and back on asks again, and this time Return
		// accepts.
		key(KeyCode.X);
		wait(0.5f);
		Assert.Equal(DungeonManager.GameState.Running, DungeonManager.instance.currentState);
		step(KeyCode.DownArrow);
		step(KeyCode.UpArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(1, DungeonManager.instance.currentLevelIndex);
		Assert.Equal(new Vector2(2, 1), DungeonManager.instance.player.gridPos);
		noErrors();
	}
}
