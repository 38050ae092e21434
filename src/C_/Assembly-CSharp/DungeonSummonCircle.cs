using System;
using UnityEngine;

public class DungeonSummonCircle : DungeonEnemy
{
    public GameObject enemyToSummonPrefab;
    protected GameObject _ourEnemyObj;
    protected bool _spawnEnemyAtEndOfTurn;
    protected bool _spawningEnemy;

    public void finishSpawn()
    {
        if (this._spawningEnemy)
        {
            this._spawningEnemy = false;
            this.spawnEnemy();
        }
    }

    public override void init()
    {
        this._spriteRender = base.GetComponent<SpriteRenderer>();
        if (this._spriteRender == null)
        {
            this._spriteRender = base.GetComponentInChildren<SpriteRenderer>();
            if (this._spriteRender != null)
            {
                this._spriteIsChild = true;
            }
        }
        if (this._spriteRender != null)
        {
            this._anim = this._spriteRender.GetComponent<Animator>();
        }
        this._currentMovementTarget = new Vector2(this.x, this.y);
        DungeonManager.instance.addEnemy(this);
        this.type = 320;
        if (this._ourEnemyObj == null)
        {
            this._ourEnemyObj = (GameObject) UnityEngine.Object.Instantiate(this.enemyToSummonPrefab);
            this._ourEnemyObj.transform.parent = DungeonManager.instance.transform;
            this._ourEnemyObj.transform.localScale = Vector3.one;
            DungeonTile tile = this._ourEnemyObj.GetComponent<DungeonTile>();
            tile.gridPos = this._gridPos;
            tile.x = this.x;
            tile.y = this.y;
            tile.init();
            tile.addSelfToGrid();
        }
    }

    private void LateUpdate()
    {
        if (this._spawnEnemyAtEndOfTurn)
        {
            this._spawnEnemyAtEndOfTurn = false;
            this._spawningEnemy = true;
            this._anim.Play("Spawning");
        }
    }

    public override void die()
    {
        DungeonTile tile = DungeonManager.instance.creatureAtPoint(this._gridPos);
        if ((tile != null) && tile.hasType(4))
        {
            DungeonEnemy enemy = tile as DungeonEnemy;
            enemy.die();
        }
        base.die();
    }

    public override void takeTurn()
    {
        if (((this._ourEnemyObj == null) && !this._spawningEnemy) && (!DungeonManager.instance.enemyWillAttackPlayerOnQuiet && !DungeonManager.instance.inBattle))
        {
            DungeonTile tile = DungeonManager.instance.creatureAtPoint(this._gridPos);
            if (tile == null)
            {
                this._spawnEnemyAtEndOfTurn = true;
            }
        }
        this._isOurTurn = false;
    }

    protected void spawnEnemy()
    {
        this._ourEnemyObj = (GameObject) UnityEngine.Object.Instantiate(this.enemyToSummonPrefab);
        this._ourEnemyObj.transform.parent = DungeonManager.instance.transform;
        this._ourEnemyObj.transform.localScale = Vector3.one;
        DungeonTile tile = this._ourEnemyObj.GetComponent<DungeonTile>();
        tile.gridPos = this._gridPos;
        tile.x = this.x;
        tile.y = this.y;
        tile.init();
        tile.addSelfToGrid();
        UnityEngine.Object.Instantiate(this.zapPrefab, this.transform.position - (Vector3.forward * 0.1f), Quaternion.identity);
        DungeonManager.instance.playZapSound();
    }

    public GameObject ourEnemyObj
    {
        get
        {
            return this._ourEnemyObj;
        }
        set
        {
            this._ourEnemyObj = value;
        }
    }

    public override bool pieceIsMoving
    {
        get
        {
            return ((base.pieceIsMoving || this._spawnEnemyAtEndOfTurn) || this._spawningEnemy);
        }
    }
}
