/*
 * Start copies the base stats and a shuffled base deck from GlobalManager and calls loadLevel,
 * which instantiates the level prefab under this object, snapshots deck, discard and money, and
 * lets the level's generator fill the grid. Update redraws the stat texts and, at most one per
 * frame, finishes a return from battle, a queued level switch or a pending ambush. Level switches,
 * encounter rooms, battles, defeat and the title all go through TransitionEffect.transitionIn,
 * which later calls a finish method on this object by name, so those names are part of the
 * contract. The battle scene reports back through returnFromBattle, which copies stats and cards
 * back and leaves a result for Update. Every loop over the level events runs on a copy of their
 * list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// The dungeon scene's manager, GameManager's twin: the grid, the turns, the levels of the current level set, the
// player's stats and deck, and the dungeon's windows. Its own object holds the level: the level prefab, its tiles and
// effects are its children (the windows are not), and they go when the level does.
public class DungeonManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it points at the most recently woken manager; the setter lets other code
	/// replace it.
	/// </summary>
	protected static DungeonManager _instance;

	public static DungeonManager instance {
		get { return _instance; }
		set { _instance = value; }
	}

	/// <summary>
	/// Only Running lets the player move, Trap and DungeonMap allow tooltips, Text covers chats and
	/// confirmations, and ReturnFromBattle waits in Update for a battle result.
	/// </summary>
	public enum GameState {
		Running,
		Text,
		Transition,
		Trap,
		StageDirection,
		TimerPause,
		DungeonMap,
		ReturnFromBattle
	}

	/// <summary>
	/// Up, Right, Down, Left is also the order in which cardinalDirs visits neighbours.
	/// </summary>
	public enum Dir { Up, Right, Down, Left }

	public static class TileType {
		public const uint Player = DungeonTile.TileTypes.PLAYER;
		public const uint Bed = DungeonTile.TileTypes.NPC;
	}

	public const uint TYPE_ENEMY = DungeonTile.TileTypes.ENEMY;
	public const uint TYPE_NPC = DungeonTile.TileTypes.NPC;
	public const uint TYPE_EXIT = DungeonTile.TileTypes.EXIT_TILE;
	public const uint TYPE_TRAP = DungeonTile.TileTypes.TRAP;

	public delegate void BasicEvent();
	public delegate bool PathPredicate(Vector2 point);
	public delegate int EdgeWeight(Vector2 from, Vector2 to);

	public static Dir[] cardinalDirs = new Dir[] { Dir.Up, Dir.Right, Dir.Down, Dir.Left };

	// Where the next dungeon starts
	public static string currentLevelSetName = "Start";
	/// <summary>
	/// Being static, these outlive the scene, so a reload can be told where to start: Start reads
	/// and clears the two loading flags, and loadLevel clears useCustomPlayerLocation once the
	/// level is generated.
	/// </summary>
	public static bool loadingSaveFile;
	public static bool loadingSpecificLevelIndex;
	public static int specificLevelIndexToLoad;
	public static bool useCustomPlayerLocation;
	public static Vector2 customPlayerLocation;

	// AudioClips
	public AudioClip normalClickSound;
	public AudioClip cardClickSound;
	public AudioClip cashSound;
	public AudioClip computerClickSound;
	public AudioClip explosionSound;
	public AudioClip lowBeepSound;
	public AudioClip rumbleSound;
	public AudioClip slowRumbleSound;
	public AudioClip zapSound;
	public AudioClip burnSound;

	public void playNormalClickSound() {
		GlobalAudio.instance.playOneShot(normalClickSound);
	}
	public void playCardClickSound() {
		GlobalAudio.instance.playOneShot(cardClickSound);
	}
	public void playCashSound() {
		GlobalAudio.instance.playOneShot(cashSound);
	}
	public void playComputerClickSound() {
		GlobalAudio.instance.playOneShot(computerClickSound);
	}
	public void playExplosionSound() {
		GlobalAudio.instance.playOneShot(explosionSound);
	}
	public void playExplosionSoundDouble() {
		GlobalAudio.instance.playTwiceClip(explosionSound);
	}
	public void playExplosionSoundOneShot() {
		GlobalAudio.instance.playOnceClip(explosionSound);
	}
	public void playLowBeepSound() {
		GlobalAudio.instance.playOneShot(lowBeepSound);
	}
	public void playRumbleSound() {
		GlobalAudio.instance.playOneShot(rumbleSound);
	}
	public void playSlowRumbleSound() {
		GlobalAudio.instance.playOneShot(slowRumbleSound);
	}
	public void playZapSound() {
		GlobalAudio.instance.playOneShot(zapSound);
	}
	public void playBurnSound() {
		GlobalAudio.instance.playOneShot(burnSound);
	}

	// Prefabs
	public GameObject[] allTiles;
	public GameObject neutralFlyTextPrefab;
	public GameObject blueFlyTextPrefab;
	public GameObject redFlyTextPrefab;
	public GameObject magicEffectPrefab;

	// Windows
	public ChatWindow chatWindow;
	public PauseMenu pauseMenu;
	public AddCardWindow addCardWindow;
	public DeleteCardWindow deleteCardWindow;
	public UpgradeCardWindow upgradeCardWindow;
	public MoveToFrontCardWindow moveToFrontCardWindow;
	public SelectCardWindow selectCardWindow;
	public DeckDisplayWindow deckDisplayWindow;
	public TrapWindow trapWindow;
	public SpellGainWindow spellGainWindow;
	public WeaponStatsWindow weaponStats;
	public DungeonDeck deck;

	// Other gui things
	public GameObject tooltip;
	public ExpandableTooltip expandableTooltip;
	public GameObject deckbuilderTooltip;
	public tk2dTextMesh deckbuilderTooltipText;
	public GameObject tallDeckbuilderTooltip;
	public tk2dTextMesh tallDeckbuilderTooltipText;
	public GameObject enemyTooltip;
	public tk2dTextMesh enemyTooltipText;
	public GameObject pauseMenuButton;
	public GameObject playerStatsObj;
	public tk2dTextMesh playerHealthText;
	public tk2dTextMesh playerMpText;
	public tk2dTextMesh playerMoneyText;

	/// <summary>
	/// Text colours for the sides; neutralColor is also the default for magic effects.
	/// </summary>
	public Color playerColor = new Color(0.35f, 0.6f, 1f);
	public Color enemyColor = new Color(1f, 0.35f, 0.35f);
	public Color neutralColor = Color.white;

	/// <summary>
	/// A one-shot hook: chatWindowClosed calls it in place of restoring the state and then clears
	/// it; startAmbush adds itself here.
	/// </summary>
	protected BasicEvent _chatWindowCloseEvent = null;

	public BasicEvent chatWindowCloseEvent {
		get { return _chatWindowCloseEvent; }
		set { _chatWindowCloseEvent = value; }
	}

	///////////////////////////
	///  State              ///
	///////////////////////////
	protected GameState _currentState = GameState.Transition;

	public GameState currentState {
		get { return _currentState; }
		set { _currentState = value; }
	}

	public bool ignoreMoveInput;
	public bool ignoreMenuOpen;
	public bool tutorialMode;
	public bool noInfoWindow;
	public bool showWeaponStats;
	/// <summary>
	/// Reset to true after every won battle, so turning it off spares an enemy for the next win
	/// only.
	/// </summary>
	public bool killEnemyAfterBattle = true;
	public string enemyAmbushChat;

	/// <summary>
	/// Moving needs Running, no piece in motion, no input block and no ambush waiting; the ambush
	/// flag keeps the player still between enemyAttacks and the start of the battle.
	/// </summary>
	public bool playerCanMove {
		get { return _currentState == GameState.Running && !_piecesMoving && !ignoreMoveInput && !enemyWillAttackPlayerOnQuiet; }
	}

	public bool menuCanOpen {
		get { return !ignoreMenuOpen && !tutorialMode; }
	}

	// Sprites lean towards their foe while a battle starts, and come back after
	public bool spriteCanMove {
		get { return _inBattle; }
	}

	public bool canShowTooltip {
		get { return _currentState == GameState.Trap || _currentState == GameState.DungeonMap; }
	}

	///////////////////////////
	///  Player stats       ///
	///////////////////////////
	protected int _playerHp;
	public int maxPlayerHp;
	protected int _playerMp;
	public int maxPlayerMp;
	protected int _playerMoney;
	public int playerRockPower;
	public int playerPaperPower;
	public int playerScissorsPower;
	public bool manaOverdose;

	public string spellID1 = "";
	public string spellID2 = "";
	public string spellID3 = "";

	/// <summary>
	/// Clamped from above only: with maxPlayerHp 10, setting 14 stores 10 and setting -3 stores -3.
	/// Raise the maximum before the value, as returnFromBattle does, or the old maximum cuts it.
	/// </summary>
	public int playerHp {
		get { return _playerHp; }
		set { _playerHp = value > maxPlayerHp ? maxPlayerHp : value; }
	}

	public int playerMp {
		get { return _playerMp; }
		set { _playerMp = value > maxPlayerMp ? maxPlayerMp : value; }
	}

	public int playerMoney {
		get { return _playerMoney; }
		// The same upper clamp, against GlobalManager.MAX_MONEY.
		set { _playerMoney = value > GlobalManager.MAX_MONEY ? GlobalManager.MAX_MONEY : value; }
	}

	public bool hasSpellCurrently(string spellID) {
		return spellID1 == spellID || spellID2 == spellID || spellID3 == spellID;
	}

	/// <summary>
	/// Card IDs, not Card objects: DungeonDeck holds the objects, and updateDeckAndDiscardLists
	/// copies their IDs back into these lists.
	/// </summary>
	public List<string> currentDeck = new List<string>();
	public List<string> currentDiscard = new List<string>();
	/// <summary>
	/// Snapshots taken by loadLevel, for finishRestoringCurrentFloor, alongside _savedFloorMoney
	/// for restoreCurrentFloorMoney.
	/// </summary>
	public List<string> savedFloorCurrentDeck = new List<string>();
	public List<string> savedFloorCurrentDiscard = new List<string>();
	protected int _savedFloorMoney;

	// Counters the quests read
	public int totalStepsUp;
	public int totalStepsRight;
	public int totalStepsDown;
	public int totalStepsLeft;
	public int totalKeysGained;
	public int totalKeysSpent;
	public int totalMoneyGained;
	public int totalMoneySpent;
	public int totalMpGained;
	public int totalMpSpent;
	public int battlesWon;
	public int battlesLost;

	/// <summary>
	/// Rebuilds both ID lists from the deck's card objects, keeping their order.
	/// </summary>
	public void updateDeckAndDiscardLists() {
		currentDeck.Clear();
		foreach(Card card in deck.deckList) {
			currentDeck.Add(card.cardID);
		}
		currentDiscard.Clear();
		foreach(Card card in deck.discardList) {
			currentDiscard.Add(card.cardID);
		}
	}

	/////////////////////////
	/* Unity Functions */
	/////////////////////////
	void Awake() {
		// GlobalManager is initialised before this manager registers itself; Start relies on
		// GlobalManager.instance.
		GlobalManager.maybeInit();
		_instance = this;
	}

	/// <summary>
	/// Also runs on first enable, when no director is held. After a battle it takes back the stage
	/// director that finishEnteringBattle detached and puts it under this object again.
	/// </summary>
	void OnEnable() {
		if(_directorInBattle != null) {
			_directorInBattle.transform.parent = transform;
			_directorInBattle = null;
		}
	}

	/// <summary>
	/// The director was marked DontDestroyOnLoad while detached, so it would outlive the dungeon
	/// unless it is destroyed here.
	/// </summary>
	void OnDestroy() {
		if(_directorInBattle != null) {
			Destroy(_directorInBattle.gameObject);
		}
	}

	void Start() {
		// A save file wins over a chosen level index, and each flag is cleared so that it applies
		// to one load only; with neither set, the index keeps its field default of 0.
		if(loadingSaveFile) {
			loadingSaveFile = false;
			currentLevelSetName = GlobalManager.instance.startDungeonWorld;
			_currentLevelIndex = GlobalManager.instance.startDungeonLevel;
		}
		else if(loadingSpecificLevelIndex) {
			loadingSpecificLevelIndex = false;
			_currentLevelIndex = specificLevelIndexToLoad;
		}

		// Every level set starts from the base stats, the base deck and the money kept in the GlobalManager
		maxPlayerHp = GlobalManager.instance.baseMaxHp;
		_playerHp = maxPlayerHp;
		maxPlayerMp = GlobalManager.instance.baseMaxMp;
		_playerMp = maxPlayerMp;
		_playerMoney = GlobalManager.instance.currentMoney;
		playerRockPower = GlobalManager.instance.baseRockPower;
		playerPaperPower = GlobalManager.instance.basePaperPower;
		playerScissorsPower = GlobalManager.instance.baseScissorsPower;
		GlobalManager.instance.applyCurrentSpells();
		// The base deck is copied before shuffling, so the GlobalManager's list keeps its order.
		currentDeck = new List<string>(GlobalManager.instance.currentBaseDeck());
		GlobalFuncs.shuffle(currentDeck);
		currentDiscard.Clear();

		loadLevel();
	}

	void Update() {
		// Switched off every frame; whatever shows the tooltip must activate it again each frame
		// after this runs.
		tooltip.SetActive(false);

		playerHealthText.text = String.Format("HP: {0}/{1}", _playerHp, maxPlayerHp);
		if(manaOverdose) {
			playerMpText.text = "MP: Unlimited";
		} else {
			playerMpText.text = String.Format("MP: {0}/{1}", _playerMp, maxPlayerMp);
		}
		playerMoneyText.text = String.Format("Budget: ${0}", _playerMoney);

		// Polled only while the flag is up, so code that starts a move has to set piecesMoving
		// true itself.
		if(_piecesMoving) {
			updatePiecesMoving();
		}
		// At most one branch runs per frame: a pending battle result first, then a queued level
		// switch, then an ambush.
		if(_currentState == GameState.ReturnFromBattle && _battleResult != BattleResult.None) {
			finishReturningFromBattle();
		}
		else if(_switchLevelOnReturn) {
			_switchLevelOnReturn = false;
			_inBattle = false;
			finishSwitchToNextLevel();
		}
		else if(enemyWillAttackPlayerOnQuiet && !_piecesMoving && _currentState == GameState.Running) {
			startAmbush();
		}
	}

	///////////////////////////
	///  Grid               ///
	///////////////////////////
	public int gridWidth;
	public int gridHeight;
	/// <summary>
	/// Indexed [x, y]; a point can hold a creature and a floor tile at once.
	/// </summary>
	public DungeonTile[,] floorLayer;
	public DungeonTile[,] creatureLayer;

	/// <summary>
	/// y grows upwards; any value other than Up, Right or Down is taken as Left.
	/// </summary>
	public static Vector2 pointFromDir(Vector2 point, Dir dir) {
		if(dir == Dir.Up) return new Vector2(point.x, point.y + 1);
		if(dir == Dir.Right) return new Vector2(point.x + 1, point.y);
		if(dir == Dir.Down) return new Vector2(point.x, point.y - 1);
		return new Vector2(point.x - 1, point.y);
	}

	// Walls and creatures stand in the creature layer; everything else lies on the floor
	public static bool isFloorTile(DungeonTile tile) {
		return !tile.hasType(DungeonTile.TileTypes.WALL | DungeonTile.TileTypes.CREATURE);
	}

	public bool inGrid(Vector2 point) {
		// Non-integer points inside the bounds pass too, and are truncated when used as array
		// indices.
		return point.x >= 0 && point.y >= 0 && point.x < gridWidth && point.y < gridHeight;
	}

	// One cell is two world units, from the dungeon's origin
	public Vector2 toActualCoord(Vector2 gridPoint) {
		// Cell (3, 4) sits at world (6, 8).
		return gridPoint * 2f;
	}

	public Vector2 toGridCoord(float x, float y) {
		// Rounds to the nearest cell, halves going up: x 6.9 gives floor(3.95) = 3 and x 7.0 gives
		// floor(4.0) = 4, so cell n covers world x from 2n-1 up to 2n+1.
		return new Vector2(Mathf.Floor(x / 2f + 0.5f), Mathf.Floor(y / 2f + 0.5f));
	}

	public DungeonTile creatureAtPoint(Vector2 point) {
		// Points outside the grid give null instead of throwing; floorAtPoint does the same.
		return inGrid(point) ? creatureLayer[(int)point.x, (int)point.y] : null;
	}

	public DungeonTile floorAtPoint(Vector2 point) {
		return inGrid(point) ? floorLayer[(int)point.x, (int)point.y] : null;
	}

	public void moveCreaturePoint(Vector2 from, Vector2 to) {
		// There is no bounds check, so both points must lie in the grid. Whatever stood at to is
		// overwritten, and equal points leave the tile where it was.
		DungeonTile tile = creatureLayer[(int)from.x, (int)from.y];
		creatureLayer[(int)from.x, (int)from.y] = null;
		creatureLayer[(int)to.x, (int)to.y] = tile;
	}

	public void moveFloorPoint(Vector2 from, Vector2 to) {
		DungeonTile tile = floorLayer[(int)from.x, (int)from.y];
		floorLayer[(int)from.x, (int)from.y] = null;
		floorLayer[(int)to.x, (int)to.y] = tile;
	}

	public void removeCreatureFromGrid(Vector2 point) {
		creatureLayer[(int)point.x, (int)point.y] = null;
	}

	public void removeFloorTileFromGrid(Vector2 point) {
		floorLayer[(int)point.x, (int)point.y] = null;
	}

	public DungeonTile findTileWithID(string tileID) {
		// Scans column by column, checks a cell's creature before its floor, and returns the first
		// match.
		for(int x = 0; x < gridWidth; x++) {
			for(int y = 0; y < gridHeight; y++) {
				if(creatureLayer[x, y] != null && creatureLayer[x, y].tileID == tileID) return creatureLayer[x, y];
				if(floorLayer[x, y] != null && floorLayer[x, y].tileID == tileID) return floorLayer[x, y];
			}
		}
		return null;
	}

	// The cheapest path from start to goal through the points canPass allows, start and goal included; null if none
	public Vector2[] findAStarPath(Vector2 start, Vector2 goal, PathPredicate canPass, Dir[] dirs, EdgeWeight weight) {
		// There is no closed set: a point already expanded is opened again when a cheaper route
		// reaches it.
		Dictionary<Vector2, int> cost = new Dictionary<Vector2, int>();
		Dictionary<Vector2, Vector2> cameFrom = new Dictionary<Vector2, Vector2>();
		List<Vector2> open = new List<Vector2>();
		cost[start] = 0;
		open.Add(start);
		while(open.Count > 0) {
			// Picks the open point with the lowest cost plus Manhattan distance; on a tie the one
			// earliest in open wins, and that order follows dirs.
			Vector2 current = open[0];
			foreach(Vector2 point in open) {
				if(cost[point] + manhattan(point, goal) < cost[current] + manhattan(current, goal)) current = point;
			}
			// The goal counts only when it is picked, not when first reached, so a cheaper route
			// found in the meantime still wins; a start equal to the goal returns just [start].
			if(current == goal) {
				List<Vector2> path = new List<Vector2>();
				// Walks cameFrom back from the goal until it reaches start, then puts start in
				// front.
				for(Vector2 p = goal; p != start; p = cameFrom[p]) path.Insert(0, p);
				path.Insert(0, start);
				return path.ToArray();
			}
			open.Remove(current);
			foreach(Dir dir in dirs) {
				Vector2 next = pointFromDir(current, dir);
				// canPass is asked about every point stepped onto, never about start.
				if(!inGrid(next) || !canPass(next)) continue;
				int nextCost = cost[current] + weight(current, next);
				if(!cost.ContainsKey(next) || nextCost < cost[next]) {
					cost[next] = nextCost;
					cameFrom[next] = current;
					if(!open.Contains(next)) open.Add(next);
				}
			}
		}
		return null;
	}

	protected static int manhattan(Vector2 a, Vector2 b) {
		// From (1, 2) to (4, 0) gives 3 + 2 = 5.
		return (int)(Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y));
	}

	// Whether no tile between the two cells (both left out) has any of the blocking types
	public bool isLineOfSight(Vector2 from, Vector2 to, uint blockingTypes) {
		// steps is the larger of the two distances, and the cells between are sampled at i /
		// steps, rounded to the nearest cell: from (0, 0) to (4, 2) it checks (1, 1), (2, 1) and
		// (3, 2). Neighbouring or equal cells give steps of 1 or 0, and nothing is checked.
		int steps = (int)Mathf.Abs(to.x - from.x);
		if(Mathf.Abs(to.y - from.y) > steps) steps = (int)Mathf.Abs(to.y - from.y);
		for(int i = 1; i < steps; i++) {
			Vector2 point = new Vector2(Mathf.Floor(Mathf.Lerp(from.x, to.x, i / (float)steps) + 0.5f), Mathf.Floor(Mathf.Lerp(from.y, to.y, i / (float)steps) + 0.5f));
			DungeonTile creature = creatureAtPoint(point);
			DungeonTile floor = floorAtPoint(point);
			// Points outside the grid find no tiles and never block.
			if((creature != null && creature.hasType(blockingTypes)) || (floor != null && floor.hasType(blockingTypes))) {
				return false;
			}
		}
		return true;
	}

	///////////////////////////
	///  Turns              ///
	///////////////////////////
	public DungeonPlayer player;
	public List<DungeonEnemy> enemies = new List<DungeonEnemy>();
	/// <summary>
	/// Pieces in motion besides the player and the enemies; an entry is dropped once it stops or is
	/// destroyed.
	/// </summary>
	protected List<ActiveDungeonTile> _movingPieces = new List<ActiveDungeonTile>();
	protected bool _piecesMoving;
	public bool enemyWillAttackPlayerOnQuiet;
	protected DungeonEnemy _ambushingEnemy;

	public bool piecesMoving {
		get { return _piecesMoving; }
		set { _piecesMoving = value; }
	}

	public void addEnemy(DungeonEnemy enemy) {
		enemies.Add(enemy);
	}

	public void removeEnemy(DungeonEnemy enemy) {
		enemies.Remove(enemy);
	}

	public void addMovingPiece(ActiveDungeonTile piece) {
		_movingPieces.Add(piece);
	}

	public void updatePiecesMoving() {
		// A destroyed piece compares equal to null through Unity's overloaded ==, so it is dropped
		// here as well.
		_movingPieces.RemoveAll(piece => piece == null || !piece.pieceIsMoving);
		_piecesMoving = _movingPieces.Count > 0 || (player != null && player.pieceIsMoving);
		foreach(DungeonEnemy enemy in enemies) {
			_piecesMoving |= enemy != null && enemy.pieceIsMoving;
		}
	}

	// Every enemy takes its turn after the player's move; one blocked by another that still has to move waits for it once
	public void performEnemyTurns() {
		// A snapshot of the live enemies, so enemies added to or removed from the list during
		// turns do not disturb the loops.
		List<DungeonEnemy> turnTakers = enemies.FindAll(enemy => enemy != null);
		foreach(DungeonEnemy enemy in turnTakers) {
			enemy.isOurTurn = true;
			enemy.deferredTurn = false;
		}
		// Pass 0 runs every enemy; pass 1 runs only those that set deferredTurn and still have
		// isOurTurn, giving each of them one retry.
		for(int pass = 0; pass < 2; pass++) {
			foreach(DungeonEnemy enemy in turnTakers) {
				if(enemy != null && enemy.isOurTurn && (pass == 0 || enemy.deferredTurn)) {
					enemy.takeTurn();
				}
			}
		}
		// Turns close for every enemy at the end, deferred or not.
		foreach(DungeonEnemy enemy in turnTakers) {
			if(enemy != null) enemy.isOurTurn = false;
		}
	}

	// The enemy's attack starts once every piece has stopped
	public void enemyAttacks(DungeonEnemy enemy) {
		// Only records the attacker; Update starts the ambush once pieces are still and the state
		// is Running.
		enemyWillAttackPlayerOnQuiet = true;
		_ambushingEnemy = enemy;
	}

	protected void startAmbush() {
		// A pending ambush chat is shown first. The text is cleared and startAmbush is hooked to
		// the chat's close, so the second call goes straight on to the battle.
		if(!string.IsNullOrEmpty(enemyAmbushChat)) {
			string chat = enemyAmbushChat;
			enemyAmbushChat = null;
			_chatWindowCloseEvent += startAmbush;
			activateChatWindow(chat);
			return;
		}
		enemyWillAttackPlayerOnQuiet = false;
		_ambushingEnemy.moveToPlayerOnAttack();
		enterBattle(_ambushingEnemy);
	}

	///////////////////////////
	///  Levels             ///
	///////////////////////////
	protected int _currentLevelIndex;
	protected LevelGenerator _currentGenerator;
	protected LevelDescriptor _currentLevelDescriptor;
	protected List<LevelEvents> _currentLevelEvents = new List<LevelEvents>();
	protected bool _switchLevelOnReturn;

	public int currentLevelIndex {
		get { return _currentLevelIndex; }
		set { _currentLevelIndex = value; }
	}

	public LevelGenerator currentGenerator {
		get { return _currentGenerator; }
	}

	public LevelDescriptor currentLevelDescriptor {
		get { return _currentLevelDescriptor; }
	}

	public List<LevelEvents> currentLevelEvents {
		get { return _currentLevelEvents; }
	}

	public void addLevelEvent(LevelEvents levelEvent) {
		_currentLevelEvents.Add(levelEvent);
	}

	public LevelEvents getLevelEventsById(string id) {
		return _currentLevelEvents.Find(levelEvent => levelEvent.id == id);
	}

	// Level i of a level set is the prefab at Levels/<set>/<i>: its generator, descriptor, level events and stage directors
	protected void loadLevel() {
		// For set Start and index 2 this loads Levels/Start/2; a missing prefab throws instead of
		// leaving an empty floor.
		string path = String.Format("Levels/{0}/{1}", currentLevelSetName, _currentLevelIndex);
		GameObject levelPrefab = Resources.Load<GameObject>(path);
		if(levelPrefab == null) {
			throw new UnityException("No level at " + path);
		}

		// The per-level lists are emptied before the prefab is instantiated, so whatever the new
		// level registers lands in fresh lists.
		_currentLevelEvents.Clear();
		tutorialMode = false;
		enemies.Clear();
		_movingPieces.Clear();
		player = null;

		GameObject levelObj = Instantiate(levelPrefab);
		// As a child of the manager, the level goes away with clearLevel.
		levelObj.transform.parent = transform;
		levelObj.transform.localPosition = Vector3.zero;
		_currentGenerator = levelObj.GetComponent<LevelGenerator>();
		_currentLevelDescriptor = levelObj.GetComponent<LevelDescriptor>();

		// Deck, discard and money are snapshot before generation, for restoring this floor later.
		savedFloorCurrentDeck = new List<string>(currentDeck);
		savedFloorCurrentDiscard = new List<string>(currentDiscard);
		_savedFloorMoney = _playerMoney;
		deck.updateDeck();

		_currentGenerator.generateLevel();
		// A custom start position applies to one generation only.
		useCustomPlayerLocation = false;
		_currentState = GameState.Running;

		// A level's own music starts only when no stage director has taken over the music.
		if(_currentLevelDescriptor.dungeonMusic != null && !GlobalAudio.instance.stageDirectorControlsMusic) {
			GlobalAudio.instance.startDungeonMusic(_currentLevelDescriptor.dungeonMusic);
		}

		StartCoroutine(finishLoadingLevel());
	}

	// The level's events start once every object of the frame has started, its chat window among them
	protected IEnumerator finishLoadingLevel() {
		yield return new WaitForEndOfFrame();
		// Each event is called from a copy of the list, so an event may add or remove level events
		// while this loop runs.
		foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
			levelEvent.onLevelFinishedLoad();
		}
	}

	protected void clearLevel() {
		// Works on a copy of the children; each one is switched off at once because Destroy only
		// removes it at the end of the frame.
		foreach(Transform child in childrenOf(transform)) {
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}
	}

	public void startSwitchToNextLevel(TransitionEffect.TransitionMode mode) {
		_currentState = GameState.Transition;
		foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
			levelEvent.onSwitchToNextLevel();
		}
		// TransitionEffect later calls finishSwitchToNextLevel on this object by name, so renaming
		// that method breaks the switch.
		TransitionEffect.instance.transitionIn(gameObject, "finishSwitchToNextLevel", mode);
	}

	public void finishSwitchToNextLevel() {
		// Money goes to GlobalManager before the level changes; the next index must exist under
		// the set, or loadLevel throws.
		GlobalManager.instance.updateCurrentMoney();
		_currentLevelIndex++;
		clearLevel();
		loadLevel();
		TransitionEffect.instance.transitionOut();
	}

	// Called from the battle scene: the switch happens when the dungeon is back
	public void startSwitchToNextLevelNoTransition() {
		foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
			levelEvent.onSwitchToNextLevel();
		}
		// Update picks this up once the dungeon runs again, with no transition of its own.
		_switchLevelOnReturn = true;
	}

	public void startRestoringCurrentFloor() {
		_currentState = GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishRestoringCurrentFloor", TransitionEffect.TransitionMode.Random);
	}

	public void finishRestoringCurrentFloor() {
		// Deck and discard go back to the snapshot from this floor's load and the index is
		// unchanged, so the same level is rebuilt; money comes back only through
		// restoreCurrentFloorMoney.
		currentDeck = new List<string>(savedFloorCurrentDeck);
		currentDiscard = new List<string>(savedFloorCurrentDiscard);
		clearLevel();
		loadLevel();
		TransitionEffect.instance.transitionOut();
	}

	public void restoreCurrentFloorMoney() {
		_playerMoney = _savedFloorMoney;
	}

	// What the next dungeon needs survives in the GlobalManager
	public void onLeaveDungeonScene() {
		// Money and spells are stored before the events hear of the leave.
		GlobalManager.instance.updateCurrentMoney();
		GlobalManager.instance.updateCurrentSpells();
		foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
			levelEvent.onLeaveDungeonScene();
		}
	}

	public void onReloadDungeonScene() {
		foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
			levelEvent.onReloadDungeonScene();
		}
	}

	///////////////////////////
	///  Encounter rooms    ///
	///////////////////////////
	protected bool _inEncounterRoom;
	protected GameObject _encounterRoomPrefab;
	protected DungeonEncounterWarp _encounterWarp;
	protected DungeonEncounterWarpNPC _encounterWarpNPC;
	protected GameObject _savedFloor;
	protected DungeonTile[,] _savedFloorLayer;
	protected DungeonTile[,] _savedCreatureLayer;
	protected int _savedGridWidth;
	protected int _savedGridHeight;
	protected LevelGenerator _savedGenerator;
	protected List<LevelEvents> _savedLevelEvents;
	protected List<DungeonEnemy> _savedEnemies;
	protected Vector2 _savedPlayerPos;

	public bool inEncounterRoom {
		get { return _inEncounterRoom; }
	}

	public void startEnteringEncounterRoom(GameObject encounterRoomPrefab, DungeonEncounterWarp warp, DungeonEncounterWarpNPC warpNPC) {
		// The room prefab and the warps are kept until the transition calls the finish methods;
		// the warps die when the room is left.
		_encounterRoomPrefab = encounterRoomPrefab;
		_encounterWarp = warp;
		_encounterWarpNPC = warpNPC;
		_currentState = GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishEnteringEncounterRoom", TransitionEffect.TransitionMode.Random);
	}

	// The floor is put aside, as it is, and the room is built in its place around the player
	public void finishEnteringEncounterRoom() {
		_savedFloor = new GameObject("SavedFloor");
		// Only the player stays a direct child; the rest of the floor, level prefab included,
		// moves into an inactive SavedFloor kept under this object.
		foreach(Transform child in childrenOf(transform)) {
			if(child != player.transform) child.parent = _savedFloor.transform;
		}
		_savedFloor.transform.parent = transform;
		_savedFloor.SetActive(false);
		// The grid arrays, generator, events and enemies are kept by reference, and fresh event
		// and enemy lists are started so the room's own do not mix with the floor's.
		_savedFloorLayer = floorLayer;
		_savedCreatureLayer = creatureLayer;
		_savedGridWidth = gridWidth;
		_savedGridHeight = gridHeight;
		_savedGenerator = _currentGenerator;
		_savedLevelEvents = _currentLevelEvents;
		_savedEnemies = enemies;
		_savedPlayerPos = player.gridPos;
		_currentLevelEvents = new List<LevelEvents>();
		enemies = new List<DungeonEnemy>();
		_inEncounterRoom = true;

		GameObject roomObj = Instantiate(_encounterRoomPrefab);
		roomObj.transform.parent = transform;
		roomObj.transform.localPosition = Vector3.zero;
		_currentGenerator = roomObj.GetComponent<LevelGenerator>();
		_currentGenerator.generateLevel();
		// The room's generator must be an EncounterRoom, because the as-cast gives null otherwise;
		// the player starts at its exitPos.
		placePlayer((_currentGenerator as EncounterRoom).exitPos);
		_currentState = GameState.Running;
		// Unlike in loadLevel, the room's events hear onLevelFinishedLoad at once, not at the end
		// of the frame.
		foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
			levelEvent.onLevelFinishedLoad();
		}
		TransitionEffect.instance.transitionOut();
	}

	public void startLeavingEncounterRoom() {
		_currentState = GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishLeavingEncounterRoom", TransitionEffect.TransitionMode.Random);
	}

	public void finishLeavingEncounterRoom() {
		// Everything the room added is destroyed, apart from the player and the saved floor, whose
		// children then go back under this object.
		foreach(Transform child in childrenOf(transform)) {
			if(child != player.transform && child != _savedFloor.transform) {
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
		}
		foreach(Transform child in childrenOf(_savedFloor.transform)) {
			child.parent = transform;
		}
		Destroy(_savedFloor);
		// The floor's grid, generator, events and enemies are restored, and placePlayer writes the
		// player into the saved creature layer at its old position.
		floorLayer = _savedFloorLayer;
		creatureLayer = _savedCreatureLayer;
		gridWidth = _savedGridWidth;
		gridHeight = _savedGridHeight;
		_currentGenerator = _savedGenerator;
		_currentLevelEvents = _savedLevelEvents;
		enemies = _savedEnemies;
		_inEncounterRoom = false;
		placePlayer(_savedPlayerPos);

		// the way in is spent
		if(_encounterWarp != null) {
			_encounterWarp.die();
		}
		if(_encounterWarpNPC != null) {
			_encounterWarpNPC.die();
		}
		_currentState = GameState.Running;
		GlobalAudio.instance.resumeDungeonMusic();
		TransitionEffect.instance.transitionOut();
	}

	protected static List<Transform> childrenOf(Transform parent) {
		// Returns a copy, so callers can reparent or destroy children while looping over it.
		List<Transform> children = new List<Transform>();
		foreach(Transform child in parent) {
			children.Add(child);
		}
		return children;
	}

	protected void placePlayer(Vector2 gridPos) {
		// Sets grid and world positions, then calls warpMovementTarget; the new cell is written,
		// but the cell the player came from is left as it was.
		player.gridPos = gridPos;
		Vector2 actualPos = toActualCoord(gridPos);
		player.x = actualPos.x;
		player.y = actualPos.y;
		player.warpMovementTarget();
		creatureLayer[(int)gridPos.x, (int)gridPos.y] = player;
	}

	///////////////////////////
	///  Battle             ///
	///////////////////////////
	protected enum BattleResult { None, Won, Lost, Retreated }

	protected bool _inBattle;
	protected BattleResult _battleResult = BattleResult.None;
	public DungeonEnemy enemyWereFighting;

	public bool inBattle {
		get { return _inBattle; }
	}

	public void enterBattle(DungeonEnemy enemy) {
		// The enemy is kept for handling the result; TransitionEffect calls finishEnteringBattle
		// by name.
		enemyWereFighting = enemy;
		_inBattle = true;
		_currentState = GameState.Transition;
		GlobalAudio.instance.fadeOutDungeonAudio();
		TransitionEffect.instance.transitionIn(gameObject, "finishEnteringBattle", TransitionEffect.TransitionMode.Random);
	}

	// A stage sequence that is running goes on through the battle, beside the dungeon put aside
	protected StageDirector _directorInBattle;

	public void finishEnteringBattle() {
		// A running stage director is detached from the dungeon and kept across the scene switch;
		// OnEnable takes it back.
		_directorInBattle = StageDirector.currentDirector;
		if(_directorInBattle != null) {
			_directorInBattle.transform.parent = null;
			DontDestroyOnLoad(_directorInBattle.gameObject);
		}
		DungeonLoader.instance.switchToLocalScene("BattleScene");
		TransitionEffect.instance.transitionOut();
	}

	// Called from the battle scene as it ends: what the battle changed comes back to the dungeon
	public void returnFromBattle(bool retreated) {
		GameManager battle = GameManager.instance;
		// The maxima are copied before the values, so the clamps use the battle's maxima: after a
		// battle that raised max HP from 10 to 12 with 12 left, playerHp stays 12.
		maxPlayerHp = battle.maxPlayerHp;
		playerHp = battle.playerHp;
		maxPlayerMp = battle.maxPlayerMp;
		playerMp = battle.playerMp;
		playerMoney = battle.playerMoney;
		// Deck and discard come back as ID lists from the battle's deck and discard pile.
		currentDeck = new List<string>(battle.deck.cardIDList);
		currentDiscard = new List<string>(battle.discardPile.cardIDList);

		// Retreat is checked first, so it counts even at 0 HP; otherwise 0 HP or less is a loss.
		if(retreated) {
			_battleResult = BattleResult.Retreated;
		}
		else if(battle.playerHp <= 0) {
			_battleResult = BattleResult.Lost;
			battlesLost++;
		}
		else {
			_battleResult = BattleResult.Won;
			battlesWon++;
			// the bonus tiles beside the beaten enemy pay out or fail
			foreach(Dir dir in cardinalDirs) {
				// Each bonus tile in the four cells around the beaten enemy either completes or
				// fails.
				BonusTile bonus = floorAtPoint(pointFromDir(enemyWereFighting.gridPos, dir)) as BonusTile;
				if(bonus != null && bonus.isBonusComplete()) {
					bonus.onBonusCompleted();
				}
				else if(bonus != null) {
					bonus.onBonusFailed();
				}
			}
		}
		// Update calls finishReturningFromBattle once this state and a result are both set.
		_currentState = GameState.ReturnFromBattle;
	}

	protected void finishReturningFromBattle() {
		// The result is read and cleared first, so Update does not call this again.
		BattleResult result = _battleResult;
		_battleResult = BattleResult.None;
		_inBattle = false;
		_currentState = GameState.Running;
		deck.updateDeck();
		GlobalAudio.instance.resumeDungeonMusic();

		if(result == BattleResult.Won) {
			// killEnemyAfterBattle is reset for the next battle whether or not it spared this
			// enemy.
			if(killEnemyAfterBattle) {
				enemyWereFighting.hp = 0;
			}
			killEnemyAfterBattle = true;
			foreach(LevelEvents levelEvent in _currentLevelEvents.ToArray()) {
				levelEvent.onEnemyDefeated();
			}
		}
		else if(result == BattleResult.Retreated) {
			enemyWereFighting.onPlayerRetreated();
		}
		else {
			// The state is set to Transition before the enemy reacts. If onPlayerLost sets
			// ReturnFromBattle, the loss counts as handled, and play goes on Running with no
			// restart.
			_currentState = GameState.Transition;
			enemyWereFighting.onPlayerLost();
			if(_currentState == GameState.ReturnFromBattle) {
				_currentState = GameState.Running;
				return;
			}
			// defeated: the level set starts over
			player.playerIsDefeated();
			// The static flags survive the reload, so the new manager's Start loads index 0 of the
			// same set.
			loadingSpecificLevelIndex = true;
			specificLevelIndexToLoad = 0;
			TransitionEffect.instance.transitionIn(gameObject, "finishLosing", TransitionEffect.TransitionMode.Random);
		}
	}

	public void finishLosing() {
		DungeonLoader.instance.reloadDungeonScene();
		TransitionEffect.instance.transitionOut();
	}

	///////////////////////////
	///  Windows and menus  ///
	///////////////////////////
	protected GameState _beforeChatState;
	protected DungeonExit _exitToConfirm;

	public void activateChatWindow(string filename) {
		// The state before the chat is kept for startGameAgainNextFrame; the chat window gets this
		// object to report back to.
		_beforeChatState = _currentState;
		_currentState = GameState.Text;
		chatWindow.activateTextFile(gameObject, filename);
	}

	public void chatWindowClosed() {
		// Is there an action to trigger after the chat window closes?
		if(_chatWindowCloseEvent != null) {
			_chatWindowCloseEvent();
			_chatWindowCloseEvent = null;
		} else {
			StartCoroutine(startGameAgainNextFrame());
		}
	}

	// A chat that a transition's end was waiting for (BurnoutEvent), or that a closing card window opened, hands the
	// floor back to the player
	protected IEnumerator startGameAgainNextFrame() {
		yield return new WaitForEndOfFrame();
		// Transition and Trap go back to Running; any other earlier state is restored as it was.
		_currentState = _beforeChatState == GameState.Transition || _beforeChatState == GameState.Trap ? GameState.Running : _beforeChatState;
	}

	public void activateExitConfirm(DungeonExit exit, string question) {
		_exitToConfirm = exit;
		// _beforeChatState is not recorded here; the chat window calls exitConfirmYes or confirmNo
		// on this object by name.
		_currentState = GameState.Text;
		chatWindow.activateConfirmWindow(gameObject, question, "exitConfirmYes", "confirmNo");
	}

	public void exitConfirmYes() {
		// The state stays Text, and the exit carries on from here.
		_exitToConfirm.onExit();
	}

	public void confirmNo() {
		_currentState = GameState.Running;
	}

	public void pauseMenuButtonPressed() {
		// With the menu up and the deck window down, the button closes the menu. Otherwise it
		// opens only when the player could move and menus are allowed, so it does nothing while
		// the deck window is open.
		if(pauseMenu.isUp && !deckDisplayWindow.isUp) {
			playNormalClickSound();
			pauseMenu.closeWindow();
		} else if(playerCanMove && menuCanOpen) {
			playNormalClickSound();
			activatePauseMenu();
		}
	}

	public void activatePauseMenu() {
		// DungeonMap both blocks movement and allows tooltips while the menu is up.
		_currentState = GameState.DungeonMap;
		pauseMenu.activateMenu(gameObject);
	}

	public void pauseMenuClosed() {
		_currentState = GameState.Running;
	}

	public void goToTitle() {
		_currentState = GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishEndingGame", TransitionEffect.TransitionMode.Random);
	}

	public void finishEndingGame() {
		DungeonLoader.instance.deleteDungeonAndSwitchScene("TitleScene");
		TransitionEffect.instance.transitionOut();
	}

	public void activateEnemyTooltip(Vector3 position, int level, int hp, string extraText) {
		// Trim drops the trailing space when extraText adds nothing: level 3 with 12 HP gives "Lv
		// 3  HP 12". The tooltip goes two units above the position and keeps its own z.
		enemyTooltipText.text = String.Format("Lv {0}  HP {1} {2}", level, hp, extraText).Trim();
		enemyTooltip.transform.position = new Vector3(position.x, position.y + 2f, enemyTooltip.transform.position.z);
		enemyTooltip.SetActive(true);
	}

	public void deactivateEnemyTooltip() {
		enemyTooltip.SetActive(false);
	}

	// FLY TEXT ///////////////////////////////////////////////
	public void spawnNeutralFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(neutralFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset);
	}

	public void spawnBlueFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(blueFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset);
	}

	public void spawnRedFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(redFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset);
	}

	protected void spawnFlyText(GameObject flyTextPrefab, Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		GameObject newFlyText = Instantiate(flyTextPrefab);
		// The fly text takes the given point with the prefab's z, then gets the target and offset
		// for FlyText to use.
		newFlyText.transform.position = new Vector3(flyTextPos.x, flyTextPos.y, newFlyText.transform.position.z);
		FlyText myFlyText = newFlyText.GetComponent<FlyText>();
		myFlyText.setText(flyTextText);
		myFlyText.target = flyTextTarget;
		myFlyText.targetOffset = flyTextOffset;
	}

	// MAGIC EFFECTS //////////////////////////////////////////
	public GameObject spawnPersistentMagicEffect(SpriteRenderer targetSprite, Color color) {
		// Persistent trails are not destroyed after a delay, always play a sound, and are returned
		// to the caller.
		return spawnMagicTrail(targetSprite, color, false, 0f, true);
	}

	public GameObject spawnPersistentMagicEffect(SpriteRenderer targetSprite) {
		return spawnPersistentMagicEffect(targetSprite, neutralColor);
	}

	public void spawnMagicEffect(SpriteRenderer targetSprite, float delay, Color color, bool playSound = true) {
		spawnMagicTrail(targetSprite, color, true, delay, playSound);
	}

	public void spawnMagicEffect(SpriteRenderer targetSprite) {
		// Defaults: destroyTime 0.6, neutral colour, with sound.
		spawnMagicEffect(targetSprite, 0.6f, neutralColor);
	}

	protected GameObject spawnMagicTrail(SpriteRenderer targetSprite, Color color, bool destroyAfterDelay, float delay, bool playSound) {
		// Each call instantiates a new trail from magicEffectPrefab and sets the MagicTrail's
		// fields on it.
		GameObject newMagicEffect = Instantiate(magicEffectPrefab);
		MagicTrail myMagicTrail = newMagicEffect.GetComponent<MagicTrail>();
		myMagicTrail.target = targetSprite;
		myMagicTrail.colorOfTrail = color;
		myMagicTrail.destroyAfterDelay = destroyAfterDelay;
		myMagicTrail.destroyTime = delay;
		myMagicTrail.playSound = playSound;
		return newMagicEffect;
	}
}
