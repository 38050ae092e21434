using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds encounter warps, mana pickups and money pickups on top of the base sweeper level, then
/// keeps encounter warps topped up as the player walks.
/// </summary>
public class RandomEncounterLevelGenerator : SweeperLevelGenerator {
	// The number of steps the player can take before another spawn happens
	protected int stepsUntilNextSpawn;

	// The number of steps the player must take before each new encounter spawns
	public int stepsPerEncounter = 4;

	// The warp tiles for encounters
	public GameObject[] encounterWarpPrefabs;

	// A "bag" of warps for encounters to prevent repetition
	protected GameObject[] _encounterWarpBag;

	// An index that points to the next warp we can use from the encounter warp bag
	protected int _encounterWarpIndex;

	// The rooms we can warp into for encounters
	public string[] encounterRooms;

	// A "bag" of rooms for encounters to prevent repetition
	protected string[] _encounterRoomBag;

	// An index that points to the next room we can warp to from the encounter room bag
	protected int _encounterRoomIndex;

	// A list that holds the places where we can spawn a warp in the level
	protected List<Vector2> _possibleWarpPositions = new List<Vector2>();

	// The number of encounters we want in this level at a time
	public int desiredNumEncounters = 4;

	// The number of mana pickups we want in this level at a time
	public int numDesiredManaPickups;

	// The mana pickup prefabs to spawn
	public GameObject manaPickupPrefab;

	// The number of money pickups we want in this level at a time
	public int numDesiredMoneyPickups;

	// The money pickup prefab to spawn
	public GameObject moneyPickupPrefab;

	// Refill and shuffle the warp "bag"
	protected void nextEncounterWarpBag() {
		if (_encounterWarpBag == null) {
			// The bag is sized once, at two copies of each prefab, and keeps that size on later
			// refills. encounterWarpPrefabs must not be empty, or the first draw indexes an empty
			// bag.
			_encounterWarpBag = new GameObject[encounterWarpPrefabs.Length * 2];
		}

		for (int i = 0; i < _encounterWarpBag.Length; i++) {
			// i % Length spreads the copies evenly, e.g. 3 prefabs give A,B,C,A,B,C before the
			// shuffle.
			_encounterWarpBag[i] = encounterWarpPrefabs[i % encounterWarpPrefabs.Length];
		}
		GlobalFuncs.shuffle(_encounterWarpBag);

		_encounterWarpIndex = 0;
	}

	// Try to get the next warp prefab from the bag, getting a new bag if we ran out
	protected GameObject nextEncounterWarpPrefab() {
		if (_encounterWarpBag == null || _encounterWarpIndex >= _encounterWarpBag.Length) {
			nextEncounterWarpBag();
		}
		return _encounterWarpBag[_encounterWarpIndex++];
	}

	// Refill and shuffle the room bag
	protected void nextEncounterRoomBag() {
		if (_encounterRoomBag == null) {
			_encounterRoomBag = new string[encounterRooms.Length * 2];
		}

		for (int i = 0; i < _encounterRoomBag.Length; i++) {
			_encounterRoomBag[i] = encounterRooms[i % encounterRooms.Length];
		}
		GlobalFuncs.shuffle(_encounterRoomBag);
		
		_encounterRoomIndex = 0;
	}

	// Try to get the next room from the bag, getting a new bag if we ran out
	protected string nextEncounterRoom() {
		if (_encounterRoomBag == null || _encounterRoomIndex >= _encounterRoomBag.Length) {
			nextEncounterRoomBag();
		}
		return _encounterRoomBag[_encounterRoomIndex++];
	}

	public override void generateLevel() {
		// First generate the regular level
		base.generateLevel();

		// Next do our own generation
		// Spawn some encounter warps
		_possibleWarpPositions.Clear();

		for (int x = 0; x < DungeonManager.instance.gridWidth; x++) {
			for (int y = 0; y < DungeonManager.instance.gridHeight; y++) {
				Vector2 pos = new Vector2(x, y);
				DungeonTile floor = DungeonManager.instance.floorAtPoint(pos);
				DungeonTile creature = DungeonManager.instance.creatureAtPoint(pos);
				// A cell qualifies only if it is open, has no floor tile and has no creature. This
				// relies on base.generateLevel having filled _wallMap and the grid size.
				if (!_wallMap[x, y] && floor == null && creature == null) {
					_possibleWarpPositions.Add(pos);
				}
			}
		}
		GlobalFuncs.shuffle(_possibleWarpPositions);

		// The shuffled list is split into consecutive slices so no two spawns share a cell. With 4
		// encounters, 2 mana and 3 money, indices 0-3 get warps, 4-5 mana and 6-8 money. If cells
		// run short, money is dropped first, then mana.
		for (int i = 0; i < desiredNumEncounters && i < _possibleWarpPositions.Count; i++) {
			Vector2 pos = _possibleWarpPositions[i];
			// The prefab must carry DungeonEncounterWarp, or the cast yields null and the next
			// line throws.
			DungeonEncounterWarp encounterWarp = DungeonTile.spawnTile(nextEncounterWarpPrefab(), pos, DungeonManager.instance.transform) as DungeonEncounterWarp;
			encounterWarp.possibleEncounterRooms = new string[] { nextEncounterRoom() };
		}

		// Spawn mana pickups
		for (int i = desiredNumEncounters; i < desiredNumEncounters + numDesiredManaPickups && i < _possibleWarpPositions.Count; i++) {
			Vector2 pos = _possibleWarpPositions[i];
			DungeonTile.spawnTile(manaPickupPrefab, pos, DungeonManager.instance.transform);
		}

		// Spawn money pickups
		for (int i = desiredNumEncounters + numDesiredManaPickups; i < desiredNumEncounters + numDesiredManaPickups + numDesiredMoneyPickups && i < _possibleWarpPositions.Count; i++) {
			Vector2 pos = _possibleWarpPositions[i];
			DungeonTile.spawnTile(moneyPickupPrefab, pos, DungeonManager.instance.transform);
		}
	}

	// Get the number of encounters in the dungeon
	protected int numEncountersInDungeon() {
		int numEncounters = 0;

		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies) {
			if (enemy.hasType(DungeonEnemy.EnemyType.EncounterEnemy)) {
				numEncounters++;
			}
		}

		return numEncounters;
	}

	public override void Update() {
		if (DungeonManager.instance.currentState == DungeonManager.GameState.Running) {
			// Handle player stepping
			if (DungeonManager.instance.player.gridPos != lastPlayerPos) {
				MineClue clue = mineClueAtPoint(DungeonManager.instance.player.gridPos);
				if (showClues && clue != null && clue.hidden) {
					clue.revealClue();
				}

				// Check for adding another encounter warp
				if (stepsUntilNextSpawn > 0) {
					stepsUntilNextSpawn--;
					if (stepsUntilNextSpawn <= 0) {
						// The grid is rescanned because cells have filled or emptied since
						// generation.
						_possibleWarpPositions.Clear();

						for (int x = 0; x < DungeonManager.instance.gridWidth; x++) {
							for (int y = 0; y < DungeonManager.instance.gridHeight; y++) {
								Vector2 pos = new Vector2(x, y);
								DungeonTile floor = DungeonManager.instance.floorAtPoint(pos);
								DungeonTile creature = DungeonManager.instance.creatureAtPoint(pos);
								if (!_wallMap[x, y] && floor == null && creature == null) {
									_possibleWarpPositions.Add(pos);
								}
							}
						}

						// With no free cell the spawn is skipped and neither bag advances.
						if (_possibleWarpPositions.Count > 0) {
							DungeonEncounterWarp encounterWarp = DungeonTile.spawnTile(nextEncounterWarpPrefab(), GlobalFuncs.getRandom(_possibleWarpPositions), DungeonManager.instance.transform) as DungeonEncounterWarp;
							encounterWarp.possibleEncounterRooms = new string[] { nextEncounterRoom() };
						}
					}
				}

				// Figure out how many more steps until the next spawn
				int numEncounters = numEncountersInDungeon();
				if (numEncounters < desiredNumEncounters) {
					// Don't have enough encounters; figure out when the next one
					// should spawn
					int countdown = (numEncounters + 1) * stepsPerEncounter;
					// A pending countdown can only be shortened here, never lengthened.
					if (stepsUntilNextSpawn <= 0 || countdown < stepsUntilNextSpawn) {
						stepsUntilNextSpawn = countdown;
					}
				}
			}
			// Updated every running frame, so one position change counts as exactly one step.
			lastPlayerPos = DungeonManager.instance.player.gridPos;
		}
	}
}
