/*
 * Floor-and-enemy tile that keeps one summoned enemy standing on its own cell. It creates that
 * enemy at init. On a later turn, if the enemy is gone, the cell is empty and no battle is on or
 * coming, it flags a respawn. LateUpdate turns the flag into the Spawning animation, and
 * finishSpawn creates the new enemy. pieceIsMoving stays true from the flag until the spawn, so
 * the turn logic treats the circle as still busy.
 */
using UnityEngine;

public class DungeonSummonCircle : DungeonEnemy
{
    public GameObject enemyToSummonPrefab;
    /// <summary>
    /// Becomes null in Unity's comparison once the summoned object is destroyed, which is how
    /// takeTurn notices the enemy is gone.
    /// </summary>
    protected GameObject _ourEnemyObj;
    protected bool _spawnEnemyAtEndOfTurn;
    protected bool _spawningEnemy;

    public void finishSpawn()
    {
        // Only acts while a spawn animation is under way, so an extra call does not create a
        // second enemy.
        if (_spawningEnemy)
        {
            _spawningEnemy = false;
            spawnEnemy();
        }
    }

    public override void init()
    {
        _spriteRender = GetComponent<SpriteRenderer>();
        // Uses the sprite on this object or, failing that, on a child, and records which case
        // applied.
        if (_spriteRender == null)
        {
            _spriteRender = GetComponentInChildren<SpriteRenderer>();
            if (_spriteRender != null)
            {
                _spriteIsChild = true;
            }
        }
        if (_spriteRender != null)
        {
            _anim = _spriteRender.GetComponent<Animator>();
        }
        _currentMovementTarget = new Vector2(x, y);
        DungeonManager.instance.addEnemy(this);
        // Carries both the circle bit and the floor bit, so hasType finds it as a summon circle
        // and as floor.
        type = DungeonTile.TileTypes.SUMMON_CIRCLE | DungeonTile.TileTypes.FLOOR;
        // Skips the first spawn when an enemy object has already been assigned through
        // ourEnemyObj.
        if (_ourEnemyObj == null)
        {
            _ourEnemyObj = (GameObject)Instantiate(enemyToSummonPrefab);
            _ourEnemyObj.transform.parent = DungeonManager.instance.transform;
            _ourEnemyObj.transform.localScale = Vector3.one;
            DungeonTile tile = _ourEnemyObj.GetComponent<DungeonTile>();
            // The enemy takes the circle's grid cell and local x/y, so it stands on the circle.
            tile.gridPos = _gridPos;
            tile.x = x;
            tile.y = y;
            tile.init();
            tile.addSelfToGrid();
        }
    }

    private void LateUpdate()
    {
        if (_spawnEnemyAtEndOfTurn)
        {
            _spawnEnemyAtEndOfTurn = false;
            _spawningEnemy = true;
            _anim.Play("Spawning");
        }
    }

    public override void die()
    {
        DungeonTile tile = DungeonManager.instance.creatureAtPoint(_gridPos);
        // Kills the enemy standing on the circle as well, before the circle itself dies.
        if (tile != null && tile.hasType(DungeonTile.TileTypes.ENEMY))
        {
            DungeonEnemy enemy = tile as DungeonEnemy;
            enemy.die();
        }
        base.die();
    }

    public override void takeTurn()
    {
        // Spawning is held back while another spawn is pending or in progress, while an enemy is
        // about to attack the player, and during a battle.
        if (_ourEnemyObj == null && !_spawningEnemy && !DungeonManager.instance.enemyWillAttackPlayerOnQuiet && !DungeonManager.instance.inBattle)
        {
            DungeonTile tile = DungeonManager.instance.creatureAtPoint(_gridPos);
            if (tile == null)
            {
                _spawnEnemyAtEndOfTurn = true;
            }
        }
        // The turn always ends here; the spawn itself happens later in LateUpdate.
        _isOurTurn = false;
    }

    protected void spawnEnemy()
    {
        _ourEnemyObj = (GameObject)Instantiate(enemyToSummonPrefab);
        _ourEnemyObj.transform.parent = DungeonManager.instance.transform;
        _ourEnemyObj.transform.localScale = Vector3.one;
        DungeonTile tile = _ourEnemyObj.GetComponent<DungeonTile>();
        tile.gridPos = _gridPos;
        tile.x = x;
        tile.y = y;
        tile.init();
        tile.addSelfToGrid();
        // The zap effect sits 0.1 units toward -z from the circle.
        Instantiate(zapPrefab, transform.position - Vector3.forward * 0.1f, Quaternion.identity);
        DungeonManager.instance.playZapSound();
    }

    public GameObject ourEnemyObj
    {
        get
        {
            return _ourEnemyObj;
        }
        set
        {
            _ourEnemyObj = value;
        }
    }

    public override bool pieceIsMoving
    {
        get
        {
            return base.pieceIsMoving || _spawnEnemyAtEndOfTurn || _spawningEnemy;
        }
    }
}
