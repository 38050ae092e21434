// The dungeon's tiles and the levels of every level set: level i of set S is the prefab at Levels/S/i, carrying
// its generator (a grid read by the base generator is the text at the same path), its LevelDescriptor, and the level
// events and stage directors of that level.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds every dungeon tile and every level prefab. Order matters in register: tileKinds reads
/// flipText, Encounters.register reads tiles and levelPrefabs, and levelSets reads tiles plus
/// Encounters' mineClue.
/// </summary>
public static class Levels
{
	/// <summary>
	/// Filled in tileOrder's order, so each tile's position in it is its grid code minus one.
	/// </summary>
	public static GameObject[] allTiles;
	public static GameObject levelPrefabs;
	/// <summary>
	/// Keyed by the name passed to add; adding the same name again replaces the entry. Tiles built
	/// directly through tile() are never put in here.
	/// </summary>
	public static Dictionary<string, GameObject> tiles = new Dictionary<string, GameObject>();
	public static GameObject flipText;
	/// <summary>
	/// One controller shared by the oracle inside oracleTrigger and by enemyOracle. Its Fade event
	/// is set in tileKinds before either uses it.
	/// </summary>
	static RuntimeAnimatorController oracleAnimator = new RuntimeAnimatorController();

	// The grid codes gN of the tiles, N - 1 being the index in DungeonManager.allTiles
	static readonly string[] tileOrder =
	{
		"wall", "stairs", "coworker", "enemy", "horizontalEnemy", "verticalEnemy", "rookEnemy", "ghostEnemy",
		"localBombEnemy", "bombEnemy", "decayEnemy", "summonerEnemy", "summonCircle", "movingNpc",
		"healthFloor", "manaFloor", "moneyFloor", "conveyerRight", "knockBackTrap", "chest", "moneyChest",
		"elevatorToHub", "resetCircle", "sequenceNpc", "extendedNpc", "teleporterRight", "bonusCash", "elevator",
		"encounterWarp", "mine", "warpNpc", "puzzleSpawner", "departmentDone",
	};

	public static void register()
	{
		// flipText keeps the object built here, not the value Prefabs.prefab returns.
		flipText = Builder.obj("FlipText");
		Builder.add<FlipText>(flipText);
		Prefabs.prefab(flipText);

		GameObject prefabsObj = Builder.obj("LevelPrefabs");
		LevelPrefabs prefabs = Builder.add<LevelPrefabs>(prefabsObj);
		prefabs.playerPrefab = player();
		// The stairs go into tiles here, before tileKinds, and are shared with LevelPrefabs.
		prefabs.stairsPrefab = tiles["stairs"] = tile<DungeonExit>("Stairs");
		prefabs.wallSprites = new Sprite[] { new Sprite(), new Sprite(), new Sprite() };
		levelPrefabs = Prefabs.prefab(prefabsObj);

		// Must come before the loop below: indexing tiles with a name that was never added throws
		// KeyNotFoundException. All 33 names in tileOrder are added, and "enemy", at index 3,
		// becomes grid code g4.
		tileKinds();
		allTiles = new GameObject[tileOrder.Length];
		// Tiles missing from tileOrder, such as the printer, get no grid code. Levels reach them
		// only through localPrefabs.
		for (int i = 0; i < tileOrder.Length; i++) allTiles[i] = tiles[tileOrder[i]];

		// Encounters.register reads tiles["enemy"], tiles["moneyChest"] and levelPrefabs.
		// levelSets then uses its mineClue through Encounters.sweeper.
		Encounters.register();
		levelSets();
	}

	static GameObject player()
	{
		GameObject go = Builder.obj("Player");
		// The player object is tagged PlayerTile; its sprite, animator and DungeonPlayerSprite sit
		// on a child.
		go.tag = "PlayerTile";
		Builder.add<DungeonPlayer>(go);
		GameObject sprite = Builder.obj("sprite", go);
		Builder.add<SpriteRenderer>(sprite);
		Builder.add<Animator>(sprite);
		Builder.add<DungeonPlayerSprite>(sprite);
		return Prefabs.prefab(go);
	}

	// A tile of that class with its sprite (and animator) on a child
	public static GameObject tile<T>(string name, Action<T> setUp = null) where T : DungeonTile
	{
		// Builds a tile of class T with a "sprite" child carrying a SpriteRenderer and an
		// Animator. Returns a prefab without registering it in tiles.
		GameObject go = Builder.obj(name);
		T tile = Builder.add<T>(go);
		GameObject sprite = Builder.obj("sprite", go);
		Builder.add<SpriteRenderer>(sprite);
		Builder.add<Animator>(sprite);
		// These defaults are set before setUp runs, so a setUp callback can override them.
		if (tile is ActiveDungeonTile) ((ActiveDungeonTile)(object)tile).canMove = true;
		if (tile is DungeonEnemy) ((DungeonEnemy)(object)tile).zapPrefab = Prefabs.zap;
		// setUp runs before Prefabs.prefab, so its changes are part of the prefab.
		if (setUp != null) setUp(tile);
		return Prefabs.prefab(go);
	}

	static void add<T>(string name, Action<T> setUp = null) where T : DungeonTile
	{
		// The key is the same name given to the object.
		tiles[name] = tile<T>(name, setUp);
	}

	static void tileKinds()
	{
		// The Fade event fires at 0.5 and calls exitAfterFade.
		oracleAnimator.events["Fade"] = Prefabs.events(0.5f, "exitAfterFade");
		add<DungeonTile>("wall", t => t.type = DungeonTile.TileTypes.WALL);
		add<DungeonNPC>("coworker", t => t.chatFilename = "GeneralChat/coworker");
		add<DungeonEnemy>("enemy", t =>
		{
			t.tileID = "enemy";
			t.shouldPathToPlayer = true;
		});
		add<DungeonEnemyHorizontal>("horizontalEnemy");
		add<DungeonEnemyVertical>("verticalEnemy");
		add<DungeonEnemyRook>("rookEnemy");
		add<DungeonGhostEnemy>("ghostEnemy", t =>
		{
			t.moveType = DungeonGhostEnemy.MoveType.Seek;
			t.shouldPathToPlayer = true;
		});
		add<DungeonLocalBombEnemy>("localBombEnemy", t =>
		{
			t.flipTextPrefab = flipText;
			// The extra bomb points are the four orthogonal neighbours.
			t.extraBombPoints = new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };
		});
		add<DungeonBombEnemy>("bombEnemy", t => t.flipTextPrefab = flipText);
		add<DungeonDecayOnWalkEnemy>("decayEnemy", t =>
		{
			t.flipTextPrefab = flipText;
			t.onDieChatFile = "Levels/[lvl]/Chat/decay_die";
			Builder.add<ObjShake>(t.gameObject);
		});
		add<DungeonSummonerEnemy>("summonerEnemy");
		add<DungeonSummonCircle>("summonCircle", t =>
		{
			// Reads tiles["enemy"], so "enemy" has to be added earlier, as it is.
			t.enemyToSummonPrefab = tiles["enemy"];
			RuntimeAnimatorController spawning = new RuntimeAnimatorController();
			spawning.events["Spawning"] = Prefabs.events(0.5f, "finishSpawn");
			// GetComponentInChildren finds the Animator that tile() puts on the "sprite" child.
			// This tile gets its own controller, whose Spawning event calls finishSpawn at 0.5.
			t.GetComponentInChildren<Animator>().runtimeAnimatorController = spawning;
		});
		add<DungeonMovingNPC>("movingNpc", t =>
		{
			t.moveType = DungeonMovingNPC.MoveType.Horizontal;
			t.maybeSprites = new[] { new Sprite() };
		});
		add<DungeonHealthFloorTile>("healthFloor");
		add<DungeonManaFloorTile>("manaFloor");
		add<DungeonMoneyFloorTile>("moneyFloor");
		add<DungeonConveyerBelt>("conveyerRight", t => t.moveDir = ActiveDungeonTile.Dir.Right);
		add<ITBossKnockBackTrap>("knockBackTrap", t => t.zapPrefab = Prefabs.zap);
		add<DungeonChest>("chest", t =>
		{
			t.tileID = "spell_chest";
			t.newSpellToGrant = "s_drink";
			t.backupMoney = 30;
		});
		add<DungeonMoneyChest>("moneyChest", t =>
		{
			t.tileID = "money_chest";
			t.moneyToGrant = 40;
		});
		// Both exits go to the Hub set. This one leads to Hub 2, the night level; "elevator" leads
		// to Hub 1, which Hub.elevator sets up, and only that one asks for confirmation.
		add<DungeonElevatorExit>("elevatorToHub", t =>
		{
			t.exitToSpecificLevel = true;
			t.specificLevelName = "Hub";
			t.specificLevelIndex = 2;
		});
		add<DungeonElevatorExit>("elevator", t =>
		{
			t.confirmMessage = "Take the elevator?";
			t.exitToSpecificLevel = true;
			t.specificLevelName = "Hub";
			t.specificLevelIndex = 1;
		});
		add<DungeonResetFloorCircle>("resetCircle");
		add<SequenceTriggerNPC>("sequenceNpc", t =>
		{
			t.chatFilename = "Levels/[lvl]/Chat/first_meeting";
			t.repeatTextFile = "GeneralChat/coworker";
			t.onChatSequenceTrigger = "first-meeting";
		});
		add<DungeonExtendedNPC>("extendedNpc", t =>
		{
			t.chatFilename = "Levels/[lvl]/Chat/big_desk";
			t.additionalGridPos = new[] { new Vector2(1, 0) };
		});
		// Warps 3 cells right. Dream 2's teleporterBack warps 3 cells left.
		add<NormalTeleporter>("teleporterRight", t => t.relativeWarpPos = new Vector2(3, 0));
		add<CashBonusTile>("bonusCash");
		add<HealthBonusTile>("bonusHealth");
		// "fight" matches the room name that Encounters.register builds and that
		// RandomEncounterLevelGenerator also uses.
		add<DungeonEncounterWarp>("encounterWarp", t => t.possibleEncounterRooms = new[] { "fight" });
		add<DungeonEncounterWarp>("mine", t =>
		{
			t.possibleEncounterRooms = new[] { "[lvl]/mine" };
			// The hidden mine warps serve as the minesweeper's mines.
			t.hidden = true;
		});
		add<SweeperPuzzleSpawner>("puzzleSpawner", t =>
		{
			// This teleporter is built through tile() and never added to tiles, so it only exists
			// as this spawner's prefab.
			t.warpTilePrefab = tile<DungeonEncounterWarpTeleporter>("teleportWarp", warp =>
			{
				warp.hidden = true;
				warp.warpPos = new Vector2(1, 4);
			});
			t.relativeMinBound = new Vector2(-3, 0);
			t.relativeMaxBound = new Vector2(-1, 2);
			t.forbiddenRelativePoints = new Vector2[0];
			// Two warp tiles are placed within the bounds (-3, 0) to (-1, 2), relative to the
			// spawner.
			t.numWarpTiles = 2;
		});
		add<DungeonEncounterWarpNPC>("warpNpc", t =>
		{
			t.introTextFile = "Levels/[lvl]/Chat/warp_npc";
			// "office" is the room Encounters.register builds with an EncounterRoomQuest.
			t.encounterRoom = "office";
		});

		// Before a department's way out: its sequence marks the department done for the elevator's choices
		add<DungeonEventTrigger>("departmentDone", t =>
		{
			// Runs the "complete" sequence once the trigger fires.
			waitingDirector<StageDirector>(t.gameObject, "complete");
		});

		// The deckbuilders and services
		add<DungeonPrinter>("printer", t => t.rewardID = "basic");
		add<DungeonShredder>("shredder", t =>
		{
			t.limitedUses = false;
			// The shredder has unlimited uses at a cost of 20; the microwave, below, is limited.
			t.shredderCost = 20;
		});
		add<DungeonMicrowave>("microwave", t => t.limitedUses = true);
		add<DungeonFrontFiler>("frontFiler");
		add<DungeonCoffeeMachine>("coffeeMachine");
		add<DungeonWaterCooler>("waterCooler");
		// spellTile converts to each Action<T> here because every one of these tile classes
		// derives from DungeonEncounterSpellTile. knockBackRight calls it inside its own callback
		// instead.
		add<DungeonEncounterSpellTile>("spellComputer", spellTile);
		add<DungeonAttackEvenTile>("attackEven", spellTile);
		add<DungeonAttackOddTile>("attackOdd", spellTile);
		add<DungeonITBossComputer>("itBossComputer", spellTile);
		add<DungeonKnockBackTile>("knockBackRight", t =>
		{
			spellTile(t);
			t.knockDir = ActiveDungeonTile.Dir.Right;
			t.mpCost = 2;
		});
		add<DungeonLockedDoor>("lockedDoor", t => t.zapPrefab = Prefabs.zap);
		// These traps get a SpriteRenderer on the root as well as the one on their sprite child.
		add<DungeonRewardTrap>("rewardTrap", t => Builder.add<SpriteRenderer>(t.gameObject));
		add<DungeonDeleteTrap>("deleteTrap", t => Builder.add<SpriteRenderer>(t.gameObject));
		add<DungeonFrontMoveTrap>("moveTrap", t => Builder.add<SpriteRenderer>(t.gameObject));
		add<CardRequestNPC>("cardRequest", t =>
		{
			t.chatFilename = "Levels/[lvl]/Chat/card_request";
			t.requestWindowText = "A scissors card?";
			t.desiredCard = "scissors_2";
			t.cardJustGrantedFile = "Levels/[lvl]/Chat/card_request_granted";
			t.afterChatFile = "Levels/[lvl]/Chat/card_request_after";
			t.cardToGrant = "key";
		});
		add<MonsterSecretaryNPC>("monsterSecretary", t =>
		{
			t.chatFilename = "Levels/[lvl]/Chat/secretary";
			t.additionalGridPos = new[] { new Vector2(0, -1) };
			t.relativePlayerTriggerPos = new Vector2(-1, 0);
			t.relativePlayerPushDir = new Vector2(-1, 0);
			t.wrongCardTextFile = "Levels/[lvl]/Chat/secretary_wrong_card";
			t.correctCardTextFile = "Levels/[lvl]/Chat/secretary_correct_card";
			t.afterTextFile = "Levels/[lvl]/Chat/secretary_after";
		});
		add<PaperRequestBlacksmith>("paperBlacksmith", t => t.chatFilename = "Levels/[lvl]/Chat/paper_request");

		// The accountants' quests: each stands in a doorway until its books balance, then steps aside into the niche above
		add<BalanceMoneyQuestNPC>("balanceMoneyNpc", t =>
		{
			t.questIntroFile = "Levels/[lvl]/Chat/balance_money";
			t.questRepeatFile = "Levels/[lvl]/Chat/balance_money";
			t.questCompleteFilename = "Levels/[lvl]/Chat/balance_money_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/balance_after";
		});
		add<BalanceLeftRightStepsQuestNPC>("balanceStepsNpc", t =>
		{
			t.questIntroFile = "Levels/[lvl]/Chat/balance_steps";
			t.questRepeatFile = "Levels/[lvl]/Chat/balance_steps";
			t.questIntroFileComplete = "Levels/[lvl]/Chat/balance_steps_complete";
			t.questRepeatFileComplete = "Levels/[lvl]/Chat/balance_steps_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/balance_after";
		});

		add<BalanceMpQuestNPC>("balanceMpNpc", t =>
		{
			// The chained assignment gives intro and repeat the same file.
			t.questIntroFile = t.questRepeatFile = "Levels/[lvl]/Chat/balance_mp";
			t.questIntroFileComplete = t.questRepeatFileComplete = "Levels/[lvl]/Chat/balance_mp_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/balance_after";
		});
		add<BalanceKeyQuestNPC>("balanceKeyNpc", t =>
		{
			t.questIntroFile = t.questRepeatFile = "Levels/[lvl]/Chat/balance_key";
			t.questIntroFileComplete = t.questRepeatFileComplete = "Levels/[lvl]/Chat/balance_key_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/balance_after";
		});
		add<AllEnemiesDefeatedQuestNPC>("allEnemiesNpc", t =>
		{
			t.questIntroFile = t.questRepeatFile = "Levels/[lvl]/Chat/all_enemies";
			t.questCompleteFilename = "Levels/[lvl]/Chat/all_enemies_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/balance_after";
		});
		add<AccountingBossDungeonEnemy>("accountingBoss", t => t.introTextFile = "Levels/[lvl]/Chat/boss");
		add<NetworkingBossPrereqEnemy>("sagesGuard", t =>
		{
			t.chatFilename = t.questIncompleteFilename = "Levels/[lvl]/Chat/sages_guard";
			t.questCompleteFilename = "Levels/[lvl]/Chat/sages_guard_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/sages_guard_complete";
			// The path after the guard's quest is one cell, (0, 1).
			t.questCompletePath = new[] { new Vector2(0, 1) };
		});
		// The three sages the guard asks for, and the ghost won on the minesweeper floor: each beaten joins the deck as its card
		foreach (string card in new[] { "tom_card", "snake_card", "fire_card", "ghost_card" })
		{
			// In C# 5 and later, each foreach pass has its own card variable, so each lambda sets
			// its own card ID. These tiles are named "sage_" plus the card ID, for example
			// "sage_ghost_card".
			add<GrantCardOnWinEnemy>("sage_" + card, t =>
			{
				t.introTextFile = "Levels/[lvl]/Chat/sage";
				t.cardToGrantID = card;
				t.dieAfterWin = true;
			});
		}

		add<MinEnemiesQuestEnemy>("minEnemiesBoss", t =>
		{
			t.battleEnemyID = "lvl_1_basic_summoner";
			// This boss uses the same battle enemy as the Production circleSummoner, and can be
			// fought once at least one other enemy is beaten.
			t.minEnemiesToFightMe = 1;
			t.questIncompleteFilename = "Levels/[lvl]/Chat/min_enemies_boss";
			t.questCompleteFilename = "Levels/[lvl]/Chat/min_enemies_boss_ready";
		});

		add<AllEnemiesDefeatedAtOnceQuestNPC>("atOnceNpc", t =>
		{
			t.questIntroFile = "Levels/[lvl]/Chat/at_once";
			t.questRepeatFile = "Levels/[lvl]/Chat/at_once";
			t.questCompleteFilename = "Levels/[lvl]/Chat/at_once_complete";
			t.afterQuestFilename = "Levels/[lvl]/Chat/at_once_complete";
			t.respawnFile = "Levels/[lvl]/Chat/at_once_respawn";
			t.pointToRespawnSummoner = new Vector2(6, 3);
			t.pointsToRespawnCircles = new[] { new Vector2(2, 2), new Vector2(8, 2) };
			// Reads "summonerEnemy" and "summonCircle", which are added earlier in this method.
			t.summonerPrefab = tiles["summonerEnemy"];
			t.circlePrefab = tiles["summonCircle"];
			t.zapPrefab = Prefabs.zap;
		});
		add<Level2StairEnemy>("stairEnemy", t =>
		{
			t.questIncompleteFilename = "Levels/[lvl]/Chat/stair_enemy";
			t.questCompleteFilename = "Levels/[lvl]/Chat/stair_enemy_ready";
		});

		// The security desk's oracle: stepping near calls her up, hands over the Tower card and asks for the fight
		add<DungeonEventTrigger>("oracleTrigger", t =>
		{
			// The director waits for the trigger and runs the "oracle" sequence. The oracle tile
			// it spawns is built through tile() only, so it is not in tiles.
			TowerStageDirector director = waitingDirector<TowerStageDirector>(t.gameObject, "oracle");
			director.oraclePrefab = tile<DungeonNPCEnemy>("oracle", oracle =>
			{
				oracle.battleEnemyID = "tower_boss";
				oracle.introTextFile = "Levels/[lvl]/Chat/oracle_boss_chat";
				// This finds the Animator on the oracle's sprite child. FakeEnemyOracle is added
				// to that child, not to the tile's root.
				Animator sprite = oracle.GetComponentInChildren<Animator>();
				sprite.runtimeAnimatorController = oracleAnimator;
				sprite.gameObject.AddComponent<FakeEnemyOracle>();
			});
		});
		// The oracle who slips the Tower card into the deck, then fades away; her own sprite's fade ends on her
		add<DungeonEnemyOracleNPC>("enemyOracle", t =>
		{
			// enemyOracle gets a SpriteRenderer and Animator on its root, beside its sprite child,
			// and shares oracleAnimator.
			t.chatFilename = "Levels/[lvl]/Chat/enemy_oracle";
			Builder.add<SpriteRenderer>(t.gameObject);
			Builder.add<Animator>(t.gameObject).runtimeAnimatorController = oracleAnimator;
		});

		// Dungeon enemies that fight as the special battle enemies
		foreach (string id in new[] { "shield_basic", "draw_cards", "buff_on_lose", "burnout", "poison", "block_and_charge",
			"double_buff", "hurts_self", "decay", "sneak_attack", "debuff", "erase_power", "shield_and_buff", "shield_weapon",
			"full_heal", "invincible", "lock", "switch_weapons", "tower", "tower_boss", "networking_boss" })
		{
			// Each ID becomes a tile named "enemy_" plus the ID, such as "enemy_tower", which the
			// Tower2 level uses.
			add<DungeonEnemy>("enemy_" + id, t =>
			{
				t.battleEnemyID = id;
				t.shouldPathToPlayer = true;
			});
		}
		add<AnvilDungeonEnemy>("anvil", t =>
		{
			t.battleEnemyID = "anvil";
			t.introTextFile = "Levels/[lvl]/Chat/anvil_intro";
			// Builder adds an ObjShake companion before the PulseShake, which starts disabled.
			Builder.add<PulseShake>(t.gameObject).enabled = false;
		});
	}

	static void spellTile(DungeonEncounterSpellTile tile)
	{
		tile.zapPrefab = Prefabs.zap;
		tile.flipTextPrefab = flipText;
	}

	// A level read from its grid by the base generator (its local prefabs named), or by the generator of the type given
	static GameObject level(string set, int index, params string[] localPrefabs)
	{
		// Calls that pass only tile names land here. They use the base LevelGenerator and turn the
		// names into localPrefabs, which throws if a name is missing from tiles.
		return level(set, index, null, go => go.GetComponent<LevelGenerator>().localPrefabs = prefabs(localPrefabs));
	}

	static GameObject level(string set, int index, Type generator = null, Action<GameObject> setUp = null)
	{
		// The object is named from set and index, for example "Accounting 2".
		GameObject go = Builder.obj(set + " " + index);
		// The cast needs the given type to derive from LevelGenerator; null means the base class.
		LevelGenerator gen = (LevelGenerator)Builder.add(go, generator ?? typeof(LevelGenerator));
		// The grid path, for example "Levels/Accounting/2", is the same as the path the prefab is
		// registered under.
		gen.initialGridFile = Resources.Load<TextAsset>("Levels/" + set + "/" + index);
		gen.levelPrefabsPrefab = levelPrefabs;
		// The descriptor is added before setUp, so callbacks can rely on it.
		Builder.add<LevelDescriptor>(go);
		if (setUp != null) setUp(go);
		// Registered after setUp, so everything the callback adds is part of the prefab. The
		// return value is the built object, which callers ignore.
		Engine.registerPrefab("Levels/" + set + "/" + index, Prefabs.prefab(go));
		return go;
	}

	// A stage director that runs Levels/<set>/<sequence> once a trigger tile, a story NPC or enemy starts it
	static T waitingDirector<T>(GameObject go, string sequence) where T : StageDirector
	{
		// AddComponent is used directly, so one object can hold several directors. Builder.add
		// would return the existing one instead, and NarrativeTest 1 relies on three directors on
		// one object.
		T director = go.AddComponent<T>();
		director.requiresManualTrigger = true;
		director.eventSequenceFile = "Levels/[lvl]/" + sequence;
		return director;
	}

	static GameObject[] prefabs(params string[] names)
	{
		// Keeps the order of the names and throws KeyNotFoundException for any name not in tiles.
		return Array.ConvertAll(names, name => tiles[name]);
	}

	// Seven by seven rooms (ub, rb, db, lb open towards the next room) joined into a maze, as the RoomGenerators read them
	static GameObject room(string file)
	{
		GameObject go = Builder.obj(file);
		RoomGenerator room = Builder.add<RoomGenerator>(go);
		// Room grids are read from "Levels/Rooms/" plus the file name.
		room.roomGridFile = Resources.Load<TextAsset>("Levels/Rooms/" + file);
		room.levelPrefabsPrefab = levelPrefabs;
		return Prefabs.prefab(go);
	}

	static void roomBased(string set, int index, string[] enemies, Action<GameObject> events = null)
	{
		// Each call builds its own four room prefabs, so the two roomBased level sets do not share
		// them.
		GameObject[] rooms = { room("plain"), room("pillars"), room("floors") };
		GameObject[] exitRooms = { room("exit") };
		level(set, index, typeof(RoomBasedLevelGenerator), go =>
		{
			RoomBasedLevelGenerator gen = go.GetComponent<RoomBasedLevelGenerator>();
			// A 3 by 2 layout, six rooms in all. Exactly two deckbuilders, and one or two bonus
			// tiles.
			gen.numXRooms = 3;
			gen.numYRooms = 2;
			gen.roomGeneratorPrefabs = rooms;
			gen.exitRoomGeneratorPrefabs = exitRooms;
			gen.maybeSpawnEnemies = prefabs(enemies);
			gen.maybeSpawnDeckbuilders = prefabs("coworker", "moneyChest", "chest");
			gen.minNumDeckbuilders = gen.maxNumDeckbuilders = 2;
			gen.maybeSpawnBonusTiles = prefabs("bonusCash", "bonusHealth");
			gen.minNumBonusTiles = 1;
			gen.maxNumBonusTiles = 2;
			if (events != null) events(go);
		});
	}

	static void random(string set, int index, string[] enemies, Action<GameObject> events = null)
	{
		GameObject floorMaker = Builder.obj("FloorMaker");
		Builder.add<FloorMakerDescriptor>(floorMaker);
		GameObject[] floorMakers = { Prefabs.prefab(floorMaker) };
		level(set, index, typeof(RandomLevelGenerator), go =>
		{
			RandomLevelGenerator gen = go.GetComponent<RandomLevelGenerator>();
			gen.floorMakerProps = floorMakers;
			// At most 60 floors and exactly 3 enemies.
			gen.maxNumFloors = 60;
			gen.minEnemies = gen.maxEnemies = 3;
			gen.maybeSpawnEnemyPrefabs = prefabs(enemies);
			if (events != null) events(go);
		});
	}

	static void levelSets()
	{
		level("Start", 0, null, tutorial);
		level("Start", 1, null, monstersTutorial);
		level("Start", 2, null, go =>
		{
			// Builder.add returns the SpriteRenderer, whose object then gets the KeyPressSymbol,
			// watching the Return key with two blank sprites.
			KeyPressSymbol returnKey = Builder.add<KeyPressSymbol>(Builder.add<SpriteRenderer>(Builder.obj("returnKey", go)).gameObject);
			returnKey.keyToCheck = KeyCode.Return;
			returnKey.upSprite = new Sprite();
			returnKey.downSprite = new Sprite();
		});
		level("Start", 3, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = prefabs("stairEnemy");
			Builder.add<IntroLevel2>(go).id = "intro_level_2";
		});
		level("Hub", 0, typeof(HubLevelGenerator), go =>
		{
			// There is no separator before the index, so this loads "Levels/Hub/day0" to
			// "Levels/Hub/day4".
			go.GetComponent<HubLevelGenerator>().gridFiles = grids("Hub/day", 5);
			Hub.office(go);
		});
		level("Hub", 1, null, Hub.elevator);
		level("Hub", 2, null, go => Builder.add<SunAndMoonStageDirector>(go).eventSequenceFile = "Levels/[lvl]/night");
		// Passes enemy names to roomBased; every name must already be in tiles.
		roomBased("Test", 0, new[] { "enemy", "enemy_shield_basic", "horizontalEnemy", "verticalEnemy" }, go =>
		{
			HRIntro intro = Builder.add<HRIntro>(go);
			intro.eventSequenceFile = "Levels/[lvl]/hr_intro";
			intro.titleCardPrefab = Hub.titleCard("F3. HR Department");
		});
		roomBased("Test", 1, new[] { "enemy_draw_cards", "enemy_buff_on_lose", "rookEnemy", "ghostEnemy" },
			go => Builder.add<LabyrinthRewardEvent>(go).possibleSpells = new[] { "s_flee", "s_mind_read", "s_front_file" });
		level("Test", 2, null, sleeveTutorial);
		level("Test", 3, "atOnceNpc");
		level("Test", 4, "printer", "shredder", "microwave", "frontFiler", "coffeeMachine", "waterCooler", "spellComputer",
			"rewardTrap", "deleteTrap", "moveTrap", "lockedDoor", "cardRequest", "monsterSecretary", "paperBlacksmith");
		level("Gym", 0, null, Hub.gym);
		// Tower2 mixes registered tiles with a filing-cabinet wall built inline, which also covers
		// the cell to its right.
		level("Tower2", 0, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[]
			{
				tiles["enemy_tower"], tiles["oracleTrigger"], tiles["enemyOracle"],
				tile<DungeonExtendedWall>("filingCabinets", t => t.additionalGridPos = new[] { new Vector2(1, 0) }),
			};
			Builder.add<Tower1Intro>(go);
			StatsTest stats = Builder.add<StatsTest>(go);
			stats.maxHp = 14;
			stats.rockPower = 3;
			stats.spell1 = "a_attack_1";
		});
		// Production 0 is a random floor of four special enemies, with a ManaOverdoseEvent.
		random("Production", 0, new[] { "enemy_burnout", "enemy_poison", "enemy_block_and_charge", "enemy_double_buff" }, go => Builder.add<ManaOverdoseEvent>(go));
		// These tiles are built inline and exist only as this level's local prefabs.
		level("Production", 1, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[]
			{
				tile<DungeonManaOverdoseTrigger>("manaOverdoseTrigger"),
				tile<ManaOverdoseNPC>("manaDealer", t =>
				{
					t.chatFilename = "Levels/[lvl]/Chat/mana_dealer";
					t.outroTextFile = "Levels/[lvl]/Chat/mana_dealer_outro";
					t.zapPrefab = Prefabs.zap;
				}),
				tile<DungeonBurnoutEnemy>("burnoutEnemy", t =>
				{
					t.battleEnemyID = "burnout";
					t.introTextFile = "Levels/[lvl]/Chat/burnout";
				}),
				tile<DungeonSummonerNPCEnemy>("circleSummoner", t =>
				{
					t.battleEnemyID = "lvl_1_basic_summoner";
					t.introTextFile = "Levels/[lvl]/Chat/summoner";
				}),
			};
			Builder.add<ManaOverdoseEvent>(go);
		});
		level("Production", 2, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = prefabs("minEnemiesBoss");
			Builder.add<MinEnemiesQuest>(go).id = "min_enemies_quest";
			Builder.add<ProductionPuzzleEvents>(go);
			Builder.add<BurnoutEvent>(go);
		});
		random("Networking", 0, new[] { "enemy_hurts_self", "enemy_decay", "enemy_sneak_attack", "ghostEnemy" });
		level("Networking", 1, typeof(SweeperLevelGenerator), go =>
		{
			// Encounters.sweeper needs the SweeperLevelGenerator that level() has just added, and
			// the mineClue that Encounters.register has set.
			Encounters.sweeper(go);
			go.GetComponent<LevelGenerator>().localPrefabs = prefabs("sage_ghost_card");
		});
		level("Networking", 2, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = prefabs("enemy_networking_boss", "sagesGuard", "sage_tom_card", "sage_snake_card", "sage_fire_card", "frontFiler");
			// The NetworkingCircle sits on its own child of the level.
			Builder.add<NetworkingCircle>(Builder.obj("NetworkingCircle", go));
		});
		roomBased("Accounting", 0, new[] { "bombEnemy", "localBombEnemy", "enemy_debuff", "enemy_erase_power", "enemy_shield_and_buff", "enemy_shield_weapon" });
		// The generator type given here is the one Encounters.randomEncounters looks up.
		level("Accounting", 1, typeof(RandomEncounterLevelGenerator), Encounters.randomEncounters);
		level("Accounting", 2, "balanceMoneyNpc", "balanceStepsNpc", "balanceMpNpc", "balanceKeyNpc", "allEnemiesNpc", "accountingBoss");
		level("IT", 0, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = prefabs("enemy_full_heal", "enemy_invincible", "enemy_lock", "enemy_switch_weapons", "attackEven", "attackOdd", "itBossComputer", "knockBackRight");
			Builder.add<RADIntro>(go);
		});
		level("IT", 1, null, itBoss);
		level("Escort", 0, null, escort);
		level("Escort", 1, null, go =>
		{
			// The oracle tile's stageDirectorOnDefeated names "oracle_defeated", which is the id
			// given to the waiting director below.
			EscortBossStageDirector director = Builder.add<EscortBossStageDirector>(go);
			director.eventSequenceFile = "Levels/[lvl]/boss";
			director.oraclePrefab = tile<DungeonStageDirectorNPCEnemy>("escortOracle", t =>
			{
				t.battleEnemyID = "escort_boss";
				t.introTextFile = "Levels/[lvl]/Chat/oracle_appears";
				t.stageDirectorOnDefeated = "oracle_defeated";
			});
			waitingDirector<StageDirector>(go, "oracle_defeated").id = "oracle_defeated";
		});
		level("Legal", 0, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[]
			{
				tiles["anvil"],
				tile<DavidIntroTrigger>("davidIntro", t => waitingDirector<StageDirector>(t.gameObject, "david_intro")),
				tile<DavidBudgetNPC>("davidBudget", t => t.chatFilename = "Levels/[lvl]/Chat/david_budget"),
				tile<HealthTradeBlacksmith>("healthBlacksmith"),
				tile<ManaTradeBlacksmith>("manaBlacksmith"),
			};
			Builder.add<LegalStageDirector>(go).eventSequenceFile = "Levels/[lvl]/legal_intro";
		});
		level("Legal", 1, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[]
			{
				tile<DungeonTile>("david", t =>
				{
					t.tileID = "david";
					t.type = DungeonTile.TileTypes.NPC;
				}),
				tile<DungeonEnemy>("lvl_1", t => t.tileID = "lvl_1"),
				tile<DungeonEnemy>("monster_boss_actor", t => t.tileID = "monster_boss_actor"),
			};
			LegalConfrontationDirector director = Builder.add<LegalConfrontationDirector>(go);
			director.eventSequenceFile = "Levels/[lvl]/confrontation";
			director.zapPrefab = Prefabs.zap;
		});
		level("Finale", 0, null, go =>
		{
			// The finale replaces the whole deck with these eight cards.
			Builder.add<ReplaceDeckEvent>(go).newDeck = new[] { "rock_4", "rock_4", "paper_4", "paper_4", "scissors_4", "scissors_4", "mana_3", "heal_item" };
			go.GetComponent<LevelGenerator>().localPrefabs = new[]
			{
				tile<DungeonFinaleChest>("finaleChest", t => t.newSpellToGrant = "s_increase_all"),
				tile<DungeonLibraryChest>("libraryChest", t => t.newSpellToGrant = "s_drink"),
			};
		});
		level("Finale", 1, null, boardRoom);
		level("Finale", 2, null, Hub.roof);
		level("NarrativeTest", 0, null, go => Builder.add<SunAndMoonStageDirector>(go).eventSequenceFile = "Levels/[lvl]/intermission");
		level("NarrativeTest", 1, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[]
			{
				tile<DungeonEventTrigger>("meetingTrigger", t =>
				{
					waitingDirector<StageDirector>(t.gameObject, "meeting").zapPrefab = Prefabs.zap;
				}),
				tile<DungeonStageDirectorNPC>("narrator", t =>
				{
					t.tileID = "narrator";
					t.stageDirectorToStart = "narrator_story";
					t.chatFilename = "Levels/[lvl]/Chat/narrator_again";
				}),
				tile<DungeonTile>("gift", t => t.tileID = "gift"),
				tile<DungeonStageDirectorNPCEnemy>("rival", t =>
				{
					t.tileID = "rival";
					t.introTextFile = "Levels/[lvl]/Chat/rival";
					t.stageDirectorToStart = "rival_challenge";
					t.stageDirectorOnDefeated = "rival_defeated";
				}),
			};
			// These ids match the narrator tile's stageDirectorToStart and the rival tile's two
			// director names. Each call adds a separate component to the level.
			waitingDirector<StageDirector>(go, "narrator_story").id = "narrator_story";
			foreach (string sequence in new[] { "rival_challenge", "rival_defeated" })
			{
				StageDirector rival = waitingDirector<StageDirector>(go, sequence);
				rival.id = sequence;
				rival.zapPrefab = Prefabs.zap;
				// One blank AudioClip for each rival director.
				rival.audioClips = new[] { new AudioClip() };
			}
		});
		level("NarrativeTest", 2, null, go =>
		{
			CardReadingStageDirector reading = Builder.add<CardReadingStageDirector>(go);
			reading.eventSequenceFile = "Levels/[lvl]/card_reading";
			// Builder pairs ScrollText with a tk2dTextMesh.
			reading.nextDayText = Builder.add<ScrollText>(Builder.obj("nextDayText", go, 4f, 5f));
			Builder.add<NextLevelOnSpace>(go);
		});
		level("NarrativeTest", 3, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[] { tile<DungeonTile>("phone", t => t.tileID = "phone") };
			Builder.add<ApartmentStageDirector>(go).eventSequenceFile = "Levels/[lvl]/apartment";
		});
		// Uses the Hub set's night file by its full path rather than the "[lvl]" form.
		level("NarrativeTest", 4, null, go => Builder.add<SunAndMoonStageDirector>(go).eventSequenceFile = "Levels/Hub/night");
		level("Dream", 0, null, go => Builder.add<DreamIntro>(go));
		level("Dream", 1, typeof(LostWoodsLevelGenerator), dream);
		level("Dream", 2, null, go =>
		{
			go.GetComponent<LevelGenerator>().localPrefabs = new[] { tile<NormalTeleporter>("teleporterBack", t => t.relativeWarpPos = new Vector2(-3, 0)) };
			// The level moves on after three teleports.
			Builder.add<MoveOnAfterTeleports>(go).neededTeleports = 3;
		});
		level("Dream", 3, null, go =>
		{
			DreamEmailStageDirector director = Builder.add<DreamEmailStageDirector>(go);
			director.eventSequenceFile = "Levels/[lvl]/wake_up";
			// Builds a computer window of its own, the same way the hub office does.
			director.computerWindow = Hub.computerWindow(go.transform);
		});
	}

	// A new game's tutorial: a fake battle that teaches the attacks and drawing, then the intern
	static void tutorial(GameObject go)
	{
		StartTutorialDirector director = Builder.add<StartTutorialDirector>(go);
		director.eventSequenceFile = "Levels/[lvl]/tutorial";
		director.tutorialMusic = new AudioClip();
		// The fake enemy is an inactive child of the level; see fakeEnemy.
		director.fakeEnemyToFight = fakeEnemy(go);
		director.tutorialPlayerSprite = new Sprite();
		director.internPrefab = tile<DungeonNPC>("intern", t => t.chatFilename = "Levels/[lvl]/Chat/intern");
	}

	// The monsters appear, the boss takes the player's power and the first spell wins the battle
	static void monstersTutorial(GameObject go)
	{
		Builder.add<UnlockUIEvents>(go);
		StartTutorialDirectorPart2 director = Builder.add<StartTutorialDirectorPart2>(go);
		director.eventSequenceFile = "Levels/[lvl]/monsters";
		// The three music fields share one blank clip.
		director.bossConversationMusic = director.monsterMusic = director.themeMusic = new AudioClip();
		director.titleCardPrefab = Hub.titleCard("Fortune-500");
		director.secondTitleCardPrefab = Hub.titleCard("");
		// These monster tiles are built inline and not added to tiles.
		director.basicEnemyPrefab = tile<DungeonEnemy>("monster");
		director.bossEnemyPrefab = tile<DungeonEnemy>("monsterBoss", t => t.battleEnemyID = "tutorial_boss");
		director.zapPrefab = Prefabs.zap;
		GameObject boss = Builder.obj("BossBattleSprite");
		Builder.add<SpriteRenderer>(boss);
		Builder.add<TutorialHealer>(boss).magicEffectPrefab = Prefabs.magicEffect;
		// The boss's battle sprite is its own prefab, carrying a TutorialHealer.
		director.bossBattleSpritePrefab = Prefabs.prefab(boss);
	}

	// The sleeve: a battle against a lovestruck enemy teaches pushing, pulling and the drink spell
	static void sleeveTutorial(GameObject go)
	{
		SleeveTutorialDirector director = Builder.add<SleeveTutorialDirector>(go);
		director.eventSequenceFile = "Levels/[lvl]/sleeve";
		director.tutorialMusic = new AudioClip();
		director.fakeEnemyToFight = fakeEnemy(go);
		director.loverSpritePrefab = Prefabs.sprite("Lover");
		director.heartAnimPrefab = Prefabs.sprite("Hearts");
	}

	// IT's boss with its arms behind the trap that throws back whoever comes while more than one enemy stands; the
	// reboot man restores the printer, shredder and filer and the deck as they were; the possessed printer prints once,
	// then blows up what stands around it
	static void itBoss(GameObject go)
	{
		// The IDs given here (it_printer, it_shredder, it_filer) are the ones the restore NPC
		// lists.
		go.GetComponent<LevelGenerator>().localPrefabs = new[]
		{
			tile<DungeonEnemyITBoss>("itBoss", t => t.introTextFile = "Levels/[lvl]/Chat/it_boss"),
			tile<DungeonEnemyITArm>("itArm", t => t.introTextFile = "Levels/[lvl]/Chat/it_arm"),
			tile<DungeonPrinter>("itPrinter", t =>
			{
				t.tileID = "it_printer";
				t.rewardID = "basic";
			}),
			tile<DungeonShredder>("itShredder", t => t.tileID = "it_shredder"),
			tile<DungeonFrontFiler>("itFiler", t => t.tileID = "it_filer"),
			tile<DungeonRestoreITNPC>("itRestore", t =>
			{
				t.chatFilename = "Levels/[lvl]/Chat/it_restore";
				t.printerIDs = new[] { "it_printer" };
				t.shredderIDs = new[] { "it_shredder" };
				t.filerIDs = new[] { "it_filer" };
				t.zapPrefab = Prefabs.zap;
			}),
			tile<DungeonExplosionPrinter>("possessedPrinter", t =>
			{
				t.rewardID = "basic";
				// The possessed printer prints once. The ash it leaves is a wall tile built
				// inline.
				t.numUses = 1;
				t.explosionPrefab = Prefabs.sprite("Explosion");
				t.ashTilePrefab = tile<DungeonTile>("ash", ash => ash.type = DungeonTile.TileTypes.WALL);
			}),
		};
	}

	// Marketing's escort: Scott fights beside the player, who picks his spells, one more to learn each battle
	static void escort(GameObject go)
	{
		go.GetComponent<LevelGenerator>().localPrefabs = new[]
		{
			tile<ActiveDungeonTile>("scott", t => { t.tileID = "scott"; t.type = DungeonTile.TileTypes.NPC; }),
			tile<DungeonEnemy>("escortEnemy1", t => t.tileID = "escort_enemy_1"),
			tile<DungeonEnemy>("escortEnemy2", t => t.tileID = "escort_enemy_2"),
			tile<DungeonEnemy>("escortEnemy3", t => t.tileID = "escort_enemy_3"),
		};
		EscortStageDirector director = Builder.add<EscortStageDirector>(go);
		director.eventSequenceFile = "Levels/[lvl]/escort";
		director.boltSpellButtonPrefab = spellButton<BoltSpell>("Bolt", bolt =>
		{
			bolt.lightningPrefab = Prefabs.sprite("Lightning");
			bolt.lightningSound = new AudioClip();
		});
		// Battle.thunderShield returns the one cached shield object, shared with the escort boss
		// prefabs.
		director.shieldSpellButtonPrefab = spellButton<ThunderShieldSpell>("Shield", shield => shield.thunderShieldPrefab = Battle.thunderShield);
		director.chargeButtonPrefab = spellButton<Charge>("Charge");
		// This ScottStats keeps its default update setting, unlike the BossStats built in
		// Battle.enemy.
		GameObject stats = Builder.obj("ScottStats");
		Builder.add<ScottStats>(stats);
		director.scottStatsPrefab = Prefabs.prefab(stats);
		director.escortBattleSprite = new Sprite();
		director.playerBattleSpritePrefab = Prefabs.sprite("ScottBattleSprite");
	}

	// One of Scott's spells: a button with its label that sends buttonPressed to the spell
	static GameObject spellButton<T>(string label, Action<T> setUp = null) where T : MonoBehaviour
	{
		// Built with no parent and no target, then pointed at itself. The root's SelranexButton
		// already carries a companion SpriteRenderer, and the "sprite" child adds a second one.
		SelranexButton button = Builder.button("buttonPressed", null, null, 0f, 0f, label);
		button.targetObject = button.gameObject;
		Builder.add<SpriteRenderer>(Builder.obj("sprite", button.gameObject));
		T spell = Builder.add<T>(button.gameObject);
		if (setUp != null) setUp(spell);
		return Prefabs.prefab(button.gameObject);
	}

	// An enemy that is fought without standing on the floor
	static DungeonEnemy fakeEnemy(GameObject level)
	{
		// The object is made inactive before the component is added, so Unity does not run the
		// component's Awake yet.
		GameObject enemy = Builder.obj("fakeEnemy", level);
		enemy.SetActive(false);
		return Builder.add<DungeonEnemy>(enemy);
	}

	// The executives' board room: David banishes the monster executive, the boss's healing flash restores the shadows
	static void boardRoom(GameObject go)
	{
		// The shadow prefab is kept in a local because the same object also goes into
		// localPrefabs.
		GameObject shadow = tile<ActiveDungeonTile>("shadow", t => t.type = DungeonTile.TileTypes.NPC);
		go.GetComponent<LevelGenerator>().localPrefabs = new[]
		{
			shadow,
			tile<ActiveDungeonTile>("bossActor", t => { t.tileID = "boss_actor"; t.type = DungeonTile.TileTypes.NPC; }),
			tile<ActiveDungeonTile>("monsterExecActor", t => { t.tileID = "monster_exec_actor"; t.type = DungeonTile.TileTypes.NPC; }),
		};
		BoardRoomStageDirector director = Builder.add<BoardRoomStageDirector>(go);
		director.eventSequenceFile = "Levels/[lvl]/board_room";
		director.zapPrefab = Prefabs.zap;
		// Two shadow positions, matched by two restored sprites.
		director.shadowPositions = new[] { new Vector2(2, 3), new Vector2(8, 3) };
		director.shadowRestoredSprites = new[] { new Sprite(), new Sprite() };
		director.davidActorPrefab = tile<ActiveDungeonTile>("davidActor", t => t.type = DungeonTile.TileTypes.NPC);
		director.davidSpawnPos = new Vector2(6, 1);
		director.audioClips = new[] { new AudioClip() };
		director.healingFlash = Builder.add<SpriteRenderer>(Builder.obj("healingFlash", go));
	}

	static TextAsset[] grids(string path, int count)
	{
		TextAsset[] files = new TextAsset[count];
		// The index is appended straight after the path with no separator.
		for (int i = 0; i < count; i++) files[i] = Resources.Load<TextAsset>("Levels/" + path + i);
		return files;
	}

	// The Lost Woods: four ways out around a clearing, a filer in the middle, darkness at the edges
	static void dream(GameObject go)
	{
		LostWoodsLevelGenerator gen = go.GetComponent<LostWoodsLevelGenerator>();
		GameObject[] exits = new GameObject[4];
		// Each exit is stored at its direction's integer value, and the first four entries go into
		// localPrefabs. Each foreach pass has its own dir, so each exit keeps its own direction.
		foreach (ActiveDungeonTile.Dir dir in Enum.GetValues(typeof(ActiveDungeonTile.Dir)))
		{
			exits[(int)dir] = tile<LostWoodsExit>("woodsExit" + dir, t => t.exitDirection = dir);
		}
		GameObject filer = tile<DungeonFrontFiler>("frontFiler", t => t.tileID = "front_filer_3");
		gen.localPrefabs = new[] { exits[0], exits[1], exits[2], exits[3], filer };
		gen.plantPrefab = tile<DungeonTile>("plant", t => t.type = DungeonTile.TileTypes.WALL);
		// A separate darkness prefab from the one Encounters.register makes.
		GameObject darkness = Builder.obj("Darkness");
		Builder.add<DarknessTile>(darkness);
		gen.darknessTilePrefab = Prefabs.prefab(darkness);
		// Two reset chat files for the woods.
		Builder.add<LostWoodsEvents>(go).resetChatFiles = new[] { "Levels/[lvl]/Chat/woods_reset_0", "Levels/[lvl]/Chat/woods_reset_1" };
	}
}
