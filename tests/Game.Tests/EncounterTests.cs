/*
 * Scripted floors of several level sets are walked to check encounter rooms, warps, teleporters
 * and quest NPCs. Moves use walk and step, Return talks to or confirms, the waits cover
 * transitions, and look() gives the dialogue to check. dungeon reads DungeonManager.instance on
 * each use, so it follows the manager across floor changes. Several tests reach the state under
 * test by removing, re-adding or killing enemies directly, or by calling level events.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EncounterTests : PlayTest
{
	DungeonManager dungeon { get { return DungeonManager.instance; } }

	[Fact]
	public void AMineLeadsIntoAFightRoomAndItsExitBackToTheKeptFloor()
	{
		enterFloor("Networking", 1);
		// The map pattern is checked before moving, so a changed layout fails here rather than
		// midway.
		Assert.Contains("#@1", Player.grid(dungeon));
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		// The player starts at (1,4), as the teleporter test shows, so two steps right and one
		// down bring it onto the mine at (3,3), the square the return below puts it back on.
		key(KeyCode.DownArrow);
		wait(3f);

		Assert.True(dungeon.inEncounterRoom);
		Assert.Contains("E", Player.grid(dungeon));
		step(KeyCode.LeftArrow);
		Assert.Contains("Return to Office?", look());
		key(KeyCode.Return);
		wait(3f);

		Assert.False(dungeon.inEncounterRoom);
		Assert.Equal(new Vector2(3, 3), dungeon.player.gridPos);
		// Exact type comparison, so subtypes of the warp are not counted.
		Assert.Single(dungeon.enemies.FindAll(e => e.GetType() == typeof(DungeonEncounterWarp)));
		noErrors();
	}

	[Fact]
	public void TheWarpNpcAsksThenOpensItsOffice()
	{
		enterFloor("Networking", 1);
		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		key(KeyCode.Return);
		wait(3f);
		key(KeyCode.Return);
		wait(1f);
		Assert.Contains("Step into office?", look());
		key(KeyCode.Return);
		wait(3f);
		Assert.True(dungeon.inEncounterRoom);
		Assert.Equal(new Vector2(2, 1), dungeon.player.gridPos);
		noErrors();
	}

	[Fact]
	public void TheRandomEncounterFloorOpensItsWarps()
	{
		enterFloor("Accounting", 1);
		Assert.Equal(2, dungeon.enemies.FindAll(e => e is DungeonEncounterWarp).Count);
		noErrors();
	}

	[Fact]
	public void AQuestNpcStepsAsideOnceItsQuestIsMetAndNotBefore()
	{
		enterFloor("Accounting", 2);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Perfectly balanced.", look());
		key(KeyCode.Return);
		wait(2f);
		// With its quest met, the first NPC leaves (4,2) and the way right opens; the second, at
		// (8,2), reports an unmet count and stays.
		Assert.Null(dungeon.creatureAtPoint(new Vector2(4, 2)));

		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Steps left: 0. Steps right: 6.", look());
		key(KeyCode.Return);
		wait(2f);
		Assert.NotNull(dungeon.creatureAtPoint(new Vector2(8, 2)));
		noErrors();
	}

	[Fact]
	public void TheSummonerFightsOnlyOnceEnoughOfTheFloorsEnemiesAreBeaten()
	{
		enterFloor("Production", 2);
		Assert.Contains("The mana rush is over.", look());
		closeChat();
		DungeonEnemy rook = dungeon.enemies.Find(e => e is DungeonEnemyRook);
		// With the rook taken off, the walk reaches the summoner; re-added after the talk, it is
		// fought after the step up, so its defeat comes after the summoner has asked.
		dungeon.removeEnemy(rook);
		walk(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		wait(1f);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Beat 1 of my monsters first.", look());
		Assert.Contains("have beaten 0.", look());
		key(KeyCode.Return);
		wait(1f);

		// a small monster beaten after the talk: the summoner scoffs, and it counts
		dungeon.addEnemy(rook);
		step(KeyCode.UpArrow);
		readUntilBattleOffered();
		winBattle();
		Assert.Contains("That was just a small one.", look());
		key(KeyCode.Return);
		wait(1f);
		step(KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Now face me!", look());
		key(KeyCode.Return);
		wait(1f);
		Assert.Contains("Battle this enemy?", look());
		noErrors();
	}

	[Fact]
	public void TheStairMonsterWaitsForTheFloorsFourEnemies()
	{
		enterFloor("Start", 3);
		IntroLevel2 intro = (IntroLevel2)dungeon.getLevelEventsById("intro_level_2");
		List<DungeonEnemy> monsters = dungeon.enemies.FindAll(enemy => !(enemy is Level2StairEnemy));
		Assert.Equal(4, monsters.Count);
		// removeEnemy does not count as a defeat: the stair monster still asks for four until
		// onEnemyDefeated has been called four times on the level's events.
		foreach (DungeonEnemy monster in monsters) dungeon.removeEnemy(monster);
		walk(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Beat four of the monsters on this floor", look());
		key(KeyCode.Return);
		wait(1f);
		for (int i = 0; i < 4; i++) intro.onEnemyDefeated();
		step(KeyCode.DownArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("Four down. Now it's my turn!", look());
		noErrors();
	}

	[Fact]
	public void AFightRoomRespawnsABeatenEnemyWhileAnotherRemains()
	{
		enterFloor("Networking", 1);
		walk(KeyCode.RightArrow, KeyCode.RightArrow);
		key(KeyCode.DownArrow);
		wait(3f);
		System.Predicate<DungeonEnemy> isEnemy = e => e.hasType(DungeonTile.TileTypes.ENEMY);
		Assert.Equal(2, dungeon.enemies.FindAll(isEnemy).Count);

		// Killing one drops the count to 1; one player step later a replacement has brought it
		// back to 2.
		dungeon.enemies.Find(isEnemy).die();
		wait(1f);
		Assert.Single(dungeon.enemies.FindAll(isEnemy));
		step(KeyCode.RightArrow);
		wait(3f);
		Assert.Equal(2, dungeon.enemies.FindAll(isEnemy).Count);
		noErrors();
	}

	[Fact]
	public void TheSummonerComesBackUnlessItsWholeTroopIsBeatenAtOnce()
	{
		enterFloor("Test", 3);
		// The creature at (6,3) is the summoner; killed while its troop stands, it comes back on
		// the same square.
		dungeon.creatureAtPoint(new Vector2(6, 3)).GetComponent<DungeonEnemy>().die();
		wait(1f);
		Assert.Contains("Not all at once. They're back!", look());
		closeChat();
		Assert.IsType<DungeonSummonerEnemy>(dungeon.creatureAtPoint(new Vector2(6, 3)));

		DungeonEnemy summoner = dungeon.enemies.Find(e => e is DungeonSummonerEnemy);
		// Iterates a copy, since each die() takes the enemy out of dungeon.enemies and a List
		// changed during foreach throws.
		foreach (DungeonEnemy enemy in dungeon.enemies.ToArray()) if (enemy != summoner) enemy.die();
		wait(1f);
		summoner.die();
		wait(1f);
		Assert.Empty(dungeon.enemies);
		walk(KeyCode.DownArrow, KeyCode.DownArrow);
		for (int i = 0; i < 8; i++) step(KeyCode.RightArrow);
		key(KeyCode.Return);
		wait(3f);
		Assert.Contains("All of them at once!", look());
		key(KeyCode.Return);
		wait(2f);
		// With the summoner beaten after its troop, the NPC at (9,2) steps aside.
		Assert.Null(dungeon.creatureAtPoint(new Vector2(9, 2)));
		noErrors();
	}

	[Fact]
	public void AHiddenTeleporterSendsThePlayerBackAndReadsTheNextClue()
	{
		enterFloor("Networking", 1);
		DungeonEncounterWarpTeleporter teleporter = (DungeonEncounterWarpTeleporter)dungeon.enemies.Find(e => e is DungeonEncounterWarpTeleporter);
		walk(KeyCode.DownArrow);
		// Sprung directly rather than by stepping on it; the player lands back at the start,
		// (1,4), and a second teleporter appears.
		teleporter.activateTrap();
		wait(4f);

		Assert.Equal(new Vector2(1, 4), dungeon.player.gridPos);
		Assert.Contains("Back at the start!", look());
		Assert.Equal(2, dungeon.enemies.FindAll(e => e is DungeonEncounterWarpTeleporter).Count);
		noErrors();
	}
}
