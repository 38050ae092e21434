using System;
using UnityEngine;

public class DungeonTile : MonoBehaviour
{
    // The bits of type: what a tile is, as the tiles' own numbers show.
    public static class TileTypes
    {
        public const uint WALL = 1;
        public const uint PLAYER = 2;
        public const uint ENEMY = 4;
        public const uint NPC = 8;
        public const uint EXIT_TILE = 16;
        public const uint TRAP = 32;
        public const uint FLOOR = 64;
        public const uint BONUS = 128;
        public const uint SUMMON_CIRCLE = 256;
        public const uint ENCOUNTER_WARP = 512;
        public const uint IT_ARM = 1024;
        public const uint MOVING_NPC = 4096;
        public const uint CREATURE = PLAYER | ENEMY | NPC;
        public const uint OBSTACLE = WALL;
        public const uint EVENT_TRIGGER = TRAP | FLOOR;
        public const uint LAVA = IT_ARM;
    }

    public static class Types
    {
        public const uint Clue = TileTypes.BONUS;
        public const uint Credit = TileTypes.NPC;
        public const uint Activatable = TileTypes.FLOOR;
    }

    public const uint WALL = TileTypes.WALL;
    public const uint PLAYER = TileTypes.PLAYER;
    public const uint ENEMY = TileTypes.ENEMY;
    public const uint TREASURE = TileTypes.NPC;
    public const uint ACTIVATED_TRAP = TileTypes.TRAP | TileTypes.FLOOR;
    public const uint STAY_AT_HALF_HP = TileTypes.IT_ARM;

    public string tileID;
    public uint type;
    protected Vector2 _gridPos;

    public virtual void activateTrap()
    {
    }

    public virtual void addSelfToGrid()
    {
        if (DungeonManager.isFloorTile(this))
        {
            DungeonManager.instance.floorLayer[(int) this._gridPos.x, (int) this._gridPos.y] = this;
        }
        else
        {
            DungeonManager.instance.creatureLayer[(int) this._gridPos.x, (int) this._gridPos.y] = this;
        }
    }

    public bool hasType(uint typeToTest)
    {
        return ((this.type & typeToTest) != 0);
    }

    public virtual void init()
    {
        SpriteRenderer componentInChildren = base.GetComponentInChildren<SpriteRenderer>();
        componentInChildren.sortingOrder = -((int) this._gridPos.y);
    }

    public virtual void onChat()
    {
    }

    public static DungeonTile spawnTile(GameObject tilePrefab, Vector2 gridPos, Transform parentTransform)
    {
        GameObject obj2 = (GameObject) UnityEngine.Object.Instantiate(tilePrefab);
        obj2.transform.parent = parentTransform;
        DungeonTile component = obj2.GetComponent<DungeonTile>();
        component.gridPos = gridPos;
        Vector2 vector = DungeonManager.instance.toActualCoord(gridPos);
        component.x = vector.x;
        component.y = vector.y;
        component.init();
        component.addSelfToGrid();
        return component;
    }

    public Vector2 gridPos
    {
        get
        {
            return this._gridPos;
        }
        set
        {
            this._gridPos = value;
        }
    }

    public float x
    {
        get
        {
            return base.transform.localPosition.x;
        }
        set
        {
            base.transform.localPosition = new Vector3(value, base.transform.localPosition.y, base.transform.localPosition.z);
        }
    }

    public float y
    {
        get
        {
            return base.transform.localPosition.y;
        }
        set
        {
            base.transform.localPosition = new Vector3(base.transform.localPosition.x, value, base.transform.localPosition.z);
        }
    }

    public float z
    {
        get
        {
            return base.transform.localPosition.z;
        }
        set
        {
            base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, value);
        }
    }
}
