/// <summary>
/// Gives the DungeonTile.TileTypes flags a second set of uint names; FloorBlockType takes the NPC
/// flag, and TrapType and ConveyerType share the same TRAP flag.
/// </summary>
public static class DungeonTileType
{
    public const uint WallType = DungeonTile.TileTypes.WALL;
    public const uint PlayerType = DungeonTile.TileTypes.PLAYER;
    public const uint EnemyType = DungeonTile.TileTypes.ENEMY;
    public const uint FloorBlockType = DungeonTile.TileTypes.NPC;
    public const uint TrapType = DungeonTile.TileTypes.TRAP;
    public const uint ConveyerType = DungeonTile.TileTypes.TRAP;
    public const uint FloorType = DungeonTile.TileTypes.FLOOR;
}
