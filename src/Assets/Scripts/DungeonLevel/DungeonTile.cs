/*
 * Base grid piece for the dungeon. It stores a type bitmask and a grid cell, registers itself in
 * the floor layer or the creature layer of the manager, and sets its sprite's draw order from its
 * row. spawnTile is the shared creation path: it instantiates a prefab, sets the grid cell,
 * converts it to a local position, then calls init and addSelfToGrid in that order. The x, y and z
 * properties read and write one axis of the local position each.
 */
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
        /// <summary>
        /// CREATURE is 14, so hasType(CREATURE) is true for a player, an enemy or an NPC.
        /// EVENT_TRIGGER is 96.
        /// </summary>
        public const uint CREATURE = PLAYER | ENEMY | NPC;
        public const uint OBSTACLE = WALL;
        public const uint EVENT_TRIGGER = TRAP | FLOOR;
        public const uint LAVA = IT_ARM;
    }

    /// <summary>
    /// These names reuse existing bits, so a tile with the NPC bit also tests as Credit, and one
    /// with FLOOR tests as Activatable.
    /// </summary>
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
            // Both layers are indexed by the grid cell cast to int, so a second tile registered on
            // the same cell and layer replaces the first.
            DungeonManager.instance.floorLayer[(int)_gridPos.x, (int)_gridPos.y] = this;
        }
        else
        {
            DungeonManager.instance.creatureLayer[(int)_gridPos.x, (int)_gridPos.y] = this;
        }
    }

    public bool hasType(uint typeToTest)
    {
        // True if any bit of the argument is set, not only when all of them are.
        return (type & typeToTest) != 0;
    }

    public virtual void init()
    {
        SpriteRenderer spriteRender = GetComponentInChildren<SpriteRenderer>();
        // Row 3 gets order -3, so tiles on higher rows draw behind tiles on lower rows.
        spriteRender.sortingOrder = -(int)_gridPos.y;
    }

    public virtual void onChat()
    {
    }

    public static DungeonTile spawnTile(GameObject tilePrefab, Vector2 gridPos, Transform parentTransform)
    {
        GameObject tileObj = (GameObject)Instantiate(tilePrefab);
        tileObj.transform.parent = parentTransform;
        DungeonTile tile = tileObj.GetComponent<DungeonTile>();
        // The grid cell must be set before init, because init reads it to set the sort order.
        tile.gridPos = gridPos;
        Vector2 actualPos = DungeonManager.instance.toActualCoord(gridPos);
        tile.x = actualPos.x;
        tile.y = actualPos.y;
        tile.init();
        tile.addSelfToGrid();
        return tile;
    }

    public Vector2 gridPos
    {
        get
        {
            return _gridPos;
        }
        set
        {
            _gridPos = value;
        }
    }

    public float x
    {
        get
        {
            return transform.localPosition.x;
        }
        set
        {
            transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
        }
    }

    public float y
    {
        get
        {
            return transform.localPosition.y;
        }
        set
        {
            transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z);
        }
    }

    public float z
    {
        get
        {
            return transform.localPosition.z;
        }
        set
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, value);
        }
    }
}
