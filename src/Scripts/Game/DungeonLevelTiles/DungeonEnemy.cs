/*
 * Runs a grid enemy through its whole life. init reads the level, HP formula and sprite from
 * EnemiesDatabase and registers the enemy with DungeonManager. takeTurn moves it toward the
 * player, and the hp setter, Update, die and finishDie stage its death over several frames. A zero
 * hp only raises _dieNextTurn; Update turns that into die() once the game state is Running, shakes
 * the sprite for deathTime seconds, and then calls finishDie, which heals, unregisters, plays
 * effects and destroys the object. _isOurTurn and _deferredTurn record whether a turn has ended or
 * is waiting behind another enemy.
 */
using UnityEngine;
using System.Globalization;

public class DungeonEnemy : ActiveDungeonTile {

    public static class EnemyType {
        /// <summary>
        /// Holds the same value as DungeonTile.TileTypes.ENCOUNTER_WARP, so a tile of that type
        /// matches this constant.
        /// </summary>
        public const uint EncounterEnemy = DungeonTile.TileTypes.ENCOUNTER_WARP;
    }

    public bool overrideDatabaseLevel;
    public bool showCosmeticLevel;
    /// <summary>
    /// Key into EnemiesDatabase; init, maxHpForLevel and the sprite lookup all read their
    /// attributes under this ID.
    /// </summary>
    public string battleEnemyID = "basic";
    public bool overrideSprite = true;
    /// <summary>
    /// Used as the level only when overrideDatabaseLevel is set; spawnEnemy sets both when it is
    /// given a level other than -1.
    /// </summary>
    public int actualLevel = 1;
    /// <summary>
    /// Shown in the tooltip in place of the real level when showCosmeticLevel is set; it does not
    /// affect HP.
    /// </summary>
    public int cosmeticLevel = 1;

    public GameObject zapPrefab;

    public AudioClip battleMusic;

	public bool shouldPathToPlayer;
    /// <summary>
    /// Pathing limits for takeTurn: the player must be within 5 cells by Manhattan distance, and
    /// the A* path array may hold at most 7 points.
    /// </summary>
    protected int _pathToPlayerMinManDistance = 5;
    protected int _pathToPlayerMinPathDistance = 7;
	protected bool _isOurTurn;
    /// <summary>
    /// Set when the next cell holds an enemy that can still act; _isOurTurn then stays true after
    /// takeTurn returns.
    /// </summary>
    protected bool _deferredTurn;

    protected bool _beingPushed;

    public bool healOnDie;
    public bool isBoss;

    protected bool _dying;
    protected float _deathCounter;
    public float deathTime = 0.5f;
    protected Vector3 _deathLocalPos;

    protected GameObject _magicEffect;

    /// <summary>
    /// Raised by the hp setter; Update turns it into die() only while the game state is Running, so
    /// death waits out any other state.
    /// </summary>
    protected bool _dieNextTurn;
    /// <summary>
    /// Lets the death countdown keep running while the game state is not Running.
    /// </summary>
    protected bool _dieOnPause;

    /// <summary>
    /// A* cost of stepping onto a cell held by another enemy; every other step costs 1.
    /// </summary>
    protected int _weightForEnemy = 4;

    public bool isOurTurn {
		get { return _isOurTurn; }
		set { _isOurTurn = value; }
	}

    public bool deferredTurn {
        get { return _deferredTurn; }
        set { _deferredTurn = value; }
    }

    /// <summary>
    /// tryToMoveToPointOnTurn defers behind an enemy only when this is true for that enemy and this
    /// enemy has not deferred itself. Two enemies blocking each other therefore cannot both defer:
    /// the second one gets false and ends its turn.
    /// </summary>
    public bool couldStillTakeTurn {
        get { return _isOurTurn && !_deferredTurn; }
    }

    public bool beingPushed {
        get { return _beingPushed; }
        set { _beingPushed = value; }
    }

    public bool dieOnPause {
        get { return _dieOnPause; }
        set { _dieOnPause = value; }
    }

    protected int _level;
    public int level {
        get { return _level; }
    }

    public void activateTooltip() {
        int actualLevel = level;
        // The cosmetic level replaces only the number shown; the hp shown and all combat still use
        // the real values.
        if (showCosmeticLevel) {
            actualLevel = cosmeticLevel;
        }
        if (isBoss) {
            DungeonManager.instance.activateEnemyTooltip(transform.position, actualLevel, hp, "(Boss)");
        }
        else {
            DungeonManager.instance.activateEnemyTooltip(transform.position, actualLevel, hp, string.Empty);
        }
    }

    protected int _hp;
    public int hp {
        get { return _hp; }
        // A value of zero or less only schedules death through _dieNextTurn, and it is not
        // scheduled again once _dying is set.
        set {
            _hp = value;
            if (_hp <= 0 && !_dying) {
                _dieNextTurn = true;
            }
        }
    }

    protected bool _overrideBattleEnemyHp;
    public bool overrideBattleEnemyHp {
        get { return _overrideBattleEnemyHp; }
        set { _overrideBattleEnemyHp = value; }
    }

    /// <summary>
    /// Reports the piece as moving while death is pending or playing, as well as during base
    /// movement.
    /// </summary>
    public override bool pieceIsMoving {
        get {
            return base.pieceIsMoving || _dying || _dieNextTurn;
        }
    }

    public void moveToPlayerOnAttack() {
        DungeonTile player = DungeonManager.instance.player;
        // Stores the offset from this enemy to the player, not an absolute position; e.g. enemy at
        // x 2 and player at x 5 give x 3.
        _spriteTarget = new Vector2(player.x - x, player.y - y);
    }

    /// <summary>
    /// HP grows linearly from the database HP, which is the value at level 1. For example, HP 10,
    /// HPScaling 2.5 and level 4 give 3 levels above base, so 10 + floor(7.5) = 17. HPScaling is
    /// parsed with the invariant culture, so a decimal point reads the same on every locale.
    /// </summary>
    public virtual int maxHpForLevel(int level) {
        float scale = float.Parse(EnemiesDatabase.getAttribute(battleEnemyID, "HPScaling"), CultureInfo.InvariantCulture);
        int baseHp = int.Parse(EnemiesDatabase.getAttribute(battleEnemyID, "HP"));
        int actualLevel = level - 1; //base level is 1
        int actualHp = baseHp + Mathf.FloorToInt(actualLevel * scale);
        return actualHp;
    }

    public virtual void onPlayerLost() {}
    public virtual void onPlayerRetreated() {}

    public override void init() {
		base.init ();
		type = DungeonTile.TileTypes.ENEMY;

        // Starts from the database level, replaced by actualLevel when overrideDatabaseLevel is
        // set.
        _level = int.Parse(EnemiesDatabase.getAttribute(battleEnemyID, "Level"));
        if (overrideDatabaseLevel) {
            _level = actualLevel;
        }
        _hp = int.Parse(EnemiesDatabase.getAttribute(battleEnemyID, "HP"));
        _overrideBattleEnemyHp = true;

        // Replaces the HP read above with the level-scaled value, so _hp starts at
        // maxHpForLevel(_level).
        _hp = maxHpForLevel(_level);

        if (overrideSprite) {
            // Loads the sprite named by the Sprite attribute from Resources under
            // BattleEnemies/Sprites; with overrideSprite off, the prefab's sprite is kept.
            string path = string.Format("BattleEnemies/Sprites/{0}", EnemiesDatabase.getAttribute(battleEnemyID, "Sprite"));
            _spriteRender.sprite = Resources.Load<Sprite>(path);
        }

        // The registration here is undone by removeEnemy in finishDie.
        DungeonManager.instance.addEnemy(this);
	}

    /// <summary>
    /// Starts the death shake instead of removing the enemy; the DungeonTile removal through
    /// base.die runs later in finishDie. The current local position is saved so the shake jitters
    /// around it, and any effect kept by startAttack is destroyed.
    /// </summary>
    public override void die() {
        _dying = true;
        _deathCounter = deathTime;
        _deathLocalPos = transform.localPosition;
        if (_magicEffect != null) {
            Destroy(_magicEffect);
        }
    }

    public virtual void finishDie() {
		base.die ();
        _dying = false;
        if (healOnDie) {
            // Heals to full and shows the amount gained; e.g. max 20 and current 14 show +6HP. No
            // text appears when the player is already at full HP.
            int hpToGet = DungeonManager.instance.maxPlayerHp - DungeonManager.instance.playerHp;
            if (hpToGet > 0) {
                DungeonManager.instance.playerHp = DungeonManager.instance.maxPlayerHp;
                DungeonManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}HP", hpToGet), DungeonManager.instance.playerHealthText.gameObject,new Vector2(2.0f,-0.4f));
            }
        }
		DungeonManager.instance.removeEnemy (this);
        Instantiate(zapPrefab, transform.position - Vector3.forward*0.1f, Quaternion.identity);
        deathSound();
		// Unity destroys the object at the end of the frame, so the level event loop below still
		// runs.
		Destroy (gameObject);
        foreach (LevelEvents levelEvent in DungeonManager.instance.currentLevelEvents) {
            levelEvent.onEnemyExploded();
        }
	}

    protected virtual void deathSound()
    {
        DungeonManager.instance.playExplosionSound();
    }

	// Update is called once per frame
	public override void Update () {
        updateFullMovement();
        // Pending death starts only in the Running state, so an enemy reduced to zero during
        // another state dies once play resumes.
        if (_dieNextTurn && DungeonManager.instance.currentState == DungeonManager.GameState.Running) {
            _dieNextTurn = false;
            die();
        }
        if (_dying) {
            // Each frame jitters the sprite by up to 0.2 units on x and y around the saved
            // position.
            transform.localPosition = _deathLocalPos + (Vector3)(new Vector2(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f)));
            // The countdown runs only while Running unless dieOnPause is set; e.g. a deathTime of
            // 0.5 ends after about half a second of counted frames.
            if (DungeonManager.instance.currentState == DungeonManager.GameState.Running || _dieOnPause) {
                _deathCounter -= Time.deltaTime;
                if (_deathCounter <= 0.0f) {
                    finishDie();
                }
            }
        }
	}

    /// <summary>
    /// Only enemies with shouldPathToPlayer move in the base turn; all others end their turn at
    /// once.
    /// </summary>
    public virtual void takeTurn() {
        if (shouldPathToPlayer) {
            // A push uses up this turn and clears the flag.
            if (_beingPushed) {
                _isOurTurn = false;
                _beingPushed = false;
                return;
            }
            DungeonTile floor = DungeonManager.instance.floorAtPoint(_gridPos);
            // An enemy standing on lava does not move this turn.
            if (floor != null && floor.hasType(DungeonTile.TileTypes.LAVA)) {
                _isOurTurn = false;
                return;
            }
            // For example, an enemy at (2,3) and the player at (5,5) give 3 + 2 = 5, which is
            // still within the limit.
            int manhattanDist = (int)Mathf.Abs(_gridPos.x - DungeonManager.instance.player.gridPos.x) + (int)Mathf.Abs(_gridPos.y - DungeonManager.instance.player.gridPos.y);
            // Enemies and walls block line of sight. A cardinal A* path is searched only when the
            // player is in sight, using canPathThroughPoint and weightForEdge.
            if (manhattanDist <= _pathToPlayerMinManDistance &&
                DungeonManager.instance.isLineOfSight(_gridPos, DungeonManager.instance.player.gridPos, DungeonTile.TileTypes.ENEMY | DungeonTile.TileTypes.WALL)) {
                Vector2[] path = DungeonManager.instance.findAStarPath(_gridPos, DungeonManager.instance.player.gridPos, canPathThroughPoint, DungeonManager.cardinalDirs, weightForEdge);
                // Steps to path[1] only if the path has a next point and no more than
                // _pathToPlayerMinPathDistance points; a longer detour leaves the enemy where it
                // is.
                if (path != null && path.Length > 1 && path.Length <= _pathToPlayerMinPathDistance) {
                    Vector2 toMoveTo = path[1];
                    if (!tryToMoveToPointOnTurn(toMoveTo)) {
                        _isOurTurn = false;
                    }
                }
            }
            // A deferred move keeps _isOurTurn true; every other outcome ends the turn here.
            if (!_deferredTurn) {
                _isOurTurn = false;
            }
        }
        else {
            _isOurTurn = false;
        }
	}

    /// <summary>
    /// Only creatures of OBSTACLE type block the search; empty cells, the player and other enemies
    /// can be passed.
    /// </summary>
    public virtual bool canPathThroughPoint(Vector2 point) {
        DungeonTile creature = DungeonManager.instance.creatureAtPoint(point);
        if (creature != null && creature.hasType(DungeonTile.TileTypes.OBSTACLE)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The enemy's own cell is excluded. A route through one enemy-held cell costs 4 instead of 1,
    /// so a detour that adds fewer than three steps is cheaper.
    /// </summary>
    public virtual int weightForEdge(Vector2 from, Vector2 to) {
        DungeonTile atVertex = DungeonManager.instance.creatureAtPoint(to);
        if (atVertex != this && atVertex != null && atVertex.hasType(DungeonTile.TileTypes.ENEMY)) {
            return _weightForEnemy;
        }
        return 1;
    }

    public void startAttack() {
        // Kept so die() can destroy the effect when the enemy dies.
        _magicEffect = DungeonManager.instance.spawnPersistentMagicEffect(_spriteRender);
    }

    /// <summary>
    /// Returns true when the turn is handled: the enemy moved into an empty cell, reached the
    /// player, or deferred behind an enemy that can still act. It returns false for any other
    /// occupant, which lets patrol subclasses try the opposite direction.
    /// </summary>
    protected virtual bool tryToMoveToPointOnTurn(Vector2 tryingToMovePoint) {
        DungeonTile atPoint = DungeonManager.instance.creatureAtPoint(tryingToMovePoint);
        if (atPoint == null) {
            moveToPoint(DungeonManager.instance.toActualCoord(tryingToMovePoint), defaultMoveSpeed);
            // The creature layer and _gridPos are updated in the same call that starts the move to
            // the world coordinate.
            DungeonManager.instance.moveCreaturePoint(_gridPos, tryingToMovePoint);
            _gridPos = tryingToMovePoint;
            _isOurTurn = false;
            return true;
        } else if (atPoint.hasType(DungeonTile.TileTypes.PLAYER)) {
            // With either flag set, reaching the player uses up the turn without calling
            // enemyAttacks.
            if (DungeonManager.instance.enemyWillAttackPlayerOnQuiet || DungeonManager.instance.inBattle) {
                _isOurTurn = false;
                return true;
            } else {
                DungeonManager.instance.enemyAttacks(this);
                _isOurTurn = false;
                return true;
            }
        } else if (atPoint.hasType(DungeonTile.TileTypes.ENEMY) &&
                   ((DungeonEnemy)atPoint).couldStillTakeTurn &&
                   !_deferredTurn) {
            // _isOurTurn is left true, so couldStillTakeTurn becomes false while the turn stays
            // open.
            _deferredTurn = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A level of -1 keeps the database level, and any other value forces that level. Grid and
    /// world positions are set before init, and the tile is added to the grid only after init has
    /// run.
    /// </summary>
    public static DungeonEnemy spawnEnemy(GameObject tilePrefab, Vector2 gridPos, Transform parentTransform, int level=-1) {
		//spawn from given prefab
		GameObject theObj = (GameObject)Instantiate (tilePrefab);
		theObj.transform.parent = parentTransform;

		//position appropriately
		DungeonEnemy script = theObj.GetComponent<DungeonEnemy> ();
		script.gridPos = gridPos;

		Vector2 actualPosition = DungeonManager.instance.toActualCoord (gridPos);
		script.x = actualPosition.x;
		script.y = actualPosition.y;
        if (level != -1) {
            script.overrideDatabaseLevel = true;
            script.actualLevel = level;
        }

		script.init ();

		script.addSelfToGrid ();

		return script;
	}
}
