// The encounter rooms and the floors that lead into them: warps, the warp NPC's office, minesweeper and random
// encounter floors.
using UnityEngine;

public static class Encounters
{
	public static GameObject mineClue;
	public static GameObject darkness;

	public static void register()
	{
		GameObject clue = Builder.obj("MineClue");
		MineClue mine = Builder.add<MineClue>(clue);
		mine.clueText = Builder.text("clueText", clue.transform, 0f, 0f);
		mine.clueText.gameObject.SetActive(false);
		mineClue = Prefabs.prefab(clue);
		GameObject dark = Builder.obj("Darkness");
		Builder.add<DarknessTile>(dark);
		darkness = Prefabs.prefab(dark);

		GameObject exit = Levels.tile<DungeonEncounterExit>("encounterExit");
		GameObject respawnMark = Prefabs.sprite("RespawnMark");
		System.Action<EncounterRoomDefeatAll> defeatAll = room =>
		{
			room.zapPrefab = Prefabs.zap;
			room.respawnMarkPrefab = respawnMark;
		};
		room("EncounterRooms/fight", "EncounterRooms/fight", exit, defeatAll);
		room<EncounterRoom>("EncounterRooms/office", "EncounterRooms/office", exit, room =>
		{
			EncounterRoomQuest quest = Builder.add<EncounterRoomQuest>(room.gameObject);
			quest.exitToSpawnPrefab = exit;
			quest.zapPrefab = Prefabs.zap;
		});
		room("Levels/Networking/Rooms/mine", "EncounterRooms/fight", exit, defeatAll);
	}

	// A room read from its grid: the way back where it is entered (l0 beside ex), enemies on the ee and ed spots; the
	// office has no way back until its enemies are beaten
	static void room<T>(string path, string grid, GameObject exit, System.Action<T> setUp) where T : EncounterRoom
	{
		GameObject go = Builder.obj(path);
		T room = Builder.add<T>(go);
		room.initialGridFile = Resources.Load<TextAsset>(grid);
		room.levelPrefabsPrefab = Levels.levelPrefabs;
		room.localPrefabs = new[] { exit };
		room.mustSpawnEnemies = new GameObject[0];
		room.maybeSpawnEnemies = new[] { Levels.tiles["enemy"] };
		room.mustSpawnDeckBuilders = new GameObject[0];
		room.maybeSpawnDeckBuilders = new[] { Levels.tiles["moneyChest"] };
		room.minNumDeckBuilders = room.maxNumDeckBuilders = 1;
		room.topEdgePrefab = room.topRightEdgePrefab = room.rightEdgePrefab = room.bottomRightEdgePrefab = edge();
		room.bottomEdgePrefab = room.bottomLeftEdgePrefab = room.leftEdgePrefab = room.topLeftEdgePrefab = room.topEdgePrefab;
		if (setUp != null) setUp(room);
		Engine.registerPrefab(path, Prefabs.prefab(go));
	}

	static GameObject edge()
	{
		GameObject go = Prefabs.sprite("EncounterEdge");
		go.tag = "EncounterEdge";
		return go;
	}

	// Minesweeper: hidden warps are the mines, each cell's clue counts those around it, darkness lifts as it is walked
	public static void sweeper(GameObject go)
	{
		SweeperLevelGenerator gen = go.GetComponent<SweeperLevelGenerator>();
		gen.mineCluePrefab = mineClue;
		gen.darknessPrefab = darkness;
	}

	// Random encounters: warps into the fight room, a new one every few steps while fewer than wanted are left
	public static void randomEncounters(GameObject go)
	{
		RandomEncounterLevelGenerator gen = go.GetComponent<RandomEncounterLevelGenerator>();
		gen.mineCluePrefab = mineClue;
		gen.showClues = false;
		gen.encounterWarpPrefabs = new[] { Levels.tiles["encounterWarp"] };
		gen.encounterRooms = new[] { "fight" };
		gen.desiredNumEncounters = 2;
		gen.stepsPerEncounter = 4;
		gen.manaPickupPrefab = Levels.tiles["manaFloor"];
		gen.moneyPickupPrefab = Levels.tiles["moneyFloor"];
	}
}
