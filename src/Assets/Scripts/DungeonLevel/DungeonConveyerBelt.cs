/*
 * Moves whatever creature stands on a conveyor tile one cell in moveDir. This happens each frame
 * while no piece is moving, and also when the tile fires as a trap. A move is refused when the
 * target is off the grid or already taken by a creature. Static state shared by all belts lets one
 * belt per frame check whether an enemy that was carried has left the belts; LateUpdate clears the
 * once-per-frame flag. While an enemy is being carried, the camera follows it instead of the
 * player.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonConveyerBelt : ActiveDungeonTile {

    protected static List<DungeonTile> piecesMovedByConveyer = new List<DungeonTile>();
    protected static List<DungeonTile> piecesNoLongerMoving = new List<DungeonTile>();
    /// <summary>
    /// Per-frame guard shared by every belt: the first belt to run Update does the shared check and
    /// later belts skip it until LateUpdate clears the flag.
    /// </summary>
    protected static bool anyPieceMovingOnConveyer = false;
    protected static bool updatedConveyerPiecesYet = false;
    /// <summary>
    /// Enemy the camera is currently tracking because a belt moved it; null while the camera
    /// follows the player.
    /// </summary>
    protected static DungeonEnemy enemyMovedByConveyer = null;
    protected bool _blocked;
    public Dir moveDir = Dir.Right;

    protected static void maybeUpdateConveyerPieces()
    {
        if (updatedConveyerPiecesYet)
        {
            return;
        }

        updatedConveyerPiecesYet = true;

        if(enemyMovedByConveyer != null)
        {
            DungeonTile floorUnderEnemy = DungeonManager.instance.floorAtPoint(enemyMovedByConveyer.gridPos);
            if (!enemyMovedByConveyer.pieceIsMoving)
            {
                // once the enemy is no longer on a conveyer, the camera follows the player again
                if (floorUnderEnemy == null || !floorUnderEnemy.hasType(DungeonTileType.ConveyerType))
                {
                    enemyMovedByConveyer = null;
                    Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTargetNoTeleport(DungeonManager.instance.player.transform);
                }
            }
        }
    }

    public bool blocked
    {
        get{ return _blocked; }
    }

    public override void init()
    {
        base.init();
        type = DungeonTileType.ConveyerType | DungeonTileType.TrapType | DungeonTileType.FloorType;
        // Each belt's init empties these shared lists, so they are reset once per belt as a level
        // loads.
        piecesMovedByConveyer.Clear();
        piecesNoLongerMoving.Clear();
    }

    public void tryToMoveTop()
    {
        // Reset on every attempt, so blocked reports only the outcome of the latest attempt.
        _blocked = false;
        // xDir and yDir hold the target cell's coordinates, not offsets; from (3,5) facing Right
        // the target is (4,5).
        int xDir = (int)_gridPos.x;
        int yDir = (int)_gridPos.y;
        if (moveDir == Dir.Up)
        {
            yDir += 1;
        }
        else if (moveDir == Dir.Right)
        {
            xDir += 1;
        }
        else if (moveDir == Dir.Down)
        {
            yDir -= 1;
        }
        else if (moveDir == Dir.Left)
        {
            xDir -= 1;
        }
        Vector2 targetPoint = new Vector2(xDir, yDir);
        if(!DungeonManager.instance.inGrid(targetPoint))
        {
            _blocked = true;
        }
        else
        {
            DungeonTile otherPiece = DungeonManager.instance.creatureAtPoint(targetPoint);
            if (otherPiece != null)
            {
                _blocked = true;
            }
        }

        if (_blocked)
        {
            return;
        }

        // Only the creature on this belt's own cell is carried; floor tiles are not looked at
        // here.
        DungeonTile pieceUnderSelf = DungeonManager.instance.creatureAtPoint(_gridPos);
        if (pieceUnderSelf != null && (pieceUnderSelf as ActiveDungeonTile) != null)
        {
            (pieceUnderSelf as ActiveDungeonTile).moveToPoint(DungeonManager.instance.toActualCoord(targetPoint), (pieceUnderSelf as ActiveDungeonTile).defaultMoveSpeed);
            // The grid record is moved from the old cell before gridPos changes, since
            // moveCreaturePoint is given both cells.
            DungeonManager.instance.moveCreaturePoint(_gridPos, targetPoint);
            pieceUnderSelf.gridPos = targetPoint;
            // Setting this makes every belt's Update skip its move until the flag is cleared
            // elsewhere, so a creature advances one cell at a time.
            DungeonManager.instance.piecesMoving = true;
            if (pieceUnderSelf.hasType(DungeonTileType.PlayerType))
            {
                (pieceUnderSelf as DungeonPlayer).beingPushed = true;
            }
            if (pieceUnderSelf.hasType(DungeonTileType.EnemyType))
            {
                (pieceUnderSelf as DungeonEnemy).beingPushed = true;

                enemyMovedByConveyer = (pieceUnderSelf as DungeonEnemy);
                // The camera follows the carried enemy until maybeUpdateConveyerPieces sees it
                // stopped on a tile that is not a conveyor.
                Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTargetNoTeleport(pieceUnderSelf.transform);
            }
        }
    }

    public override void activateTrap()
    {
        tryToMoveTop();
    }

    void Update()
    {
        maybeUpdateConveyerPieces();
        if (DungeonManager.instance.piecesMoving)
        {
            return;
        }
        tryToMoveTop();
    }

    void LateUpdate()
    {
        updatedConveyerPiecesYet = false;
    }
}
