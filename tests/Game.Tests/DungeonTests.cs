/*
 * DungeonManager's grid model is tested directly on the Start floor. generate builds a
 * LevelGenerator under the dungeon from a comma-separated text grid with its spaces removed and
 * stairs as its only local prefab, then lays the level out; the tests query the creature and floor
 * layers, A* paths and line of sight. enterDungeon must run first, since generate parents its
 * object to the dungeon it stores.
 */
using System;
using UnityEngine;
using Xunit;

public class DungeonTests : PlayTest
{
	/// <summary>
	/// Kept from enterDungeon; after a level-set change DungeonManager.instance is a new object, as
	/// the exit test shows, and this reference still names the old one.
	/// </summary>
	DungeonManager dungeon;

	void enterDungeon()
	{
		enterFloor("Start", 2);
		dungeon = DungeonManager.instance;
	}

	void generate(string grid)
	{
		GameObject level = new GameObject("TestLevel");
		level.transform.parent = dungeon.transform;
		LevelGenerator generator = level.AddComponent<LevelGenerator>();
		generator.levelPrefabsPrefab = Levels.levelPrefabs;
		generator.localPrefabs = new GameObject[] { Levels.tiles["stairs"] };
		generator.initialGridFile = new TextAsset(grid.Replace(" ", ""));
		generator.generateLevel();
	}

	[Fact]
	public void AGridBuildsItsWallsTilesAndPlayerWhereItsCodesSay()
	{
		enterDungeon();
		// Text rows run top to bottom while y runs bottom up: in this 4-row grid, ex in row 1,
		// column 1 puts the player at (1, 4-1-1) = (1,2), and l0 and g2 become exit tiles at (2,2)
		// and (2,1).
		generate("g1,g1,g1,g1\ng1,ex,l0,g1\ng1,g0,g2,g1\ng1,g1,g1,g1");

		Assert.Equal(4, dungeon.gridWidth);
		Assert.True(dungeon.creatureAtPoint(new Vector2(0, 0)).hasType(DungeonTile.TileTypes.WALL));
		Assert.Same(dungeon.player, dungeon.creatureAtPoint(new Vector2(1, 2)));
		Assert.True(dungeon.floorAtPoint(new Vector2(2, 2)).hasType(DungeonTile.TileTypes.EXIT_TILE));
		Assert.True(dungeon.floorAtPoint(new Vector2(2, 1)).hasType(DungeonTile.TileTypes.EXIT_TILE));
		Assert.Null(dungeon.creatureAtPoint(new Vector2(1, 1)));
		// An unknown code such as g99 throws IndexOutOfRangeException instead of being skipped.
		Assert.Throws<IndexOutOfRangeException>(() => generate("ex,g99"));
	}

	[Fact]
	public void PathsGoAroundWallsAndWallsBlockTheLineOfSight()
	{
		enterDungeon();
		generate("g1,g1,g1,g1,g1\ng1,g0,g1,g0,g1\ng1,ex,g1,g0,g1\ng1,g0,g0,g0,g1\ng1,g1,g1,g1,g1");
		DungeonManager.PathPredicate open = point => dungeon.creatureAtPoint(point) == null || !dungeon.creatureAtPoint(point).hasType(DungeonTile.TileTypes.WALL);

		// With the wall at (2,2) the path drops to y = 1, crosses to x = 3 and climbs; the start
		// is its first point.
		Vector2[] path = dungeon.findAStarPath(new Vector2(1, 2), new Vector2(3, 3), open, DungeonManager.cardinalDirs, (a, b) => 1);

		Assert.Equal(new[] { new Vector2(1, 2), new Vector2(1, 1), new Vector2(2, 1), new Vector2(3, 1), new Vector2(3, 2), new Vector2(3, 3) }, path);
		// The target (2,2) is itself a wall, which the predicate rejects, so no path exists.
		Assert.Null(dungeon.findAStarPath(new Vector2(1, 2), new Vector2(2, 2), open, DungeonManager.cardinalDirs, (a, b) => 1));
		Assert.False(dungeon.isLineOfSight(new Vector2(1, 2), new Vector2(3, 2), DungeonTile.TileTypes.WALL));
		Assert.True(dungeon.isLineOfSight(new Vector2(1, 1), new Vector2(3, 1), DungeonTile.TileTypes.WALL));
		Assert.True(dungeon.isLineOfSight(new Vector2(1, 2), new Vector2(3, 2), DungeonTile.TileTypes.ENEMY));
	}

	[Fact]
	public void TheGhostStepsTowardThePlayer()
	{
		enterDungeon();
		generate("g1,g1,g1,g1,g1,g1,g1\ng1,g0,g0,g0,g0,g0,g1\ng1,ex,g0,g0,g0,g8,g1\ng1,g0,g0,g0,g0,l0,g1\ng1,g1,g1,g1,g1,g1,g1");
		DungeonGhostEnemy ghost = (DungeonGhostEnemy)dungeon.creatureAtPoint(new Vector2(5, 2));

		step(KeyCode.DownArrow);

		// The grid's g8 put the ghost at (5,2); after one player move it has stepped one square
		// left, toward the player.
		Assert.Equal(new Vector2(4, 2), ghost.gridPos);
		noErrors();
	}

	[Fact]
	public void MovingACreatureMovesItInTheLayer()
	{
		enterDungeon();
		Vector2 from = dungeon.player.gridPos;
		Vector2 to = from + Vector2.right;

		dungeon.moveCreaturePoint(from, to);

		Assert.Null(dungeon.creatureAtPoint(from));
		Assert.Same(dungeon.player, dungeon.creatureAtPoint(to));
	}

	[Fact]
	public void ExitsLeadToTheNextLevelOrToTheLevelSetTheyName()
	{
		enterDungeon();
		dungeon.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
		wait(2f);
		Assert.Equal(3, DungeonManager.instance.currentLevelIndex);

		DungeonExit exit = new GameObject("exit").AddComponent<DungeonExit>();
		exit.exitToSpecificLevel = true;
		exit.specificLevelName = "Hub";
		exit.onExit();
		wait(2f);

		Assert.Equal("Hub", DungeonManager.currentLevelSetName);
		Assert.Equal(0, DungeonManager.instance.currentLevelIndex);
		Assert.NotSame(dungeon, DungeonManager.instance);
		noErrors();
	}
}
