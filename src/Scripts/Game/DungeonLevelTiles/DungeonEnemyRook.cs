/*
 * Makes an enemy that charges along a row or column at a player it can see, moving up to numSteps
 * cells per turn and attacking if the charge reaches the player.
 */
using UnityEngine;

public class DungeonEnemyRook : DungeonEnemy {

    public int numSteps = 2;
    
    public override void takeTurn() {
        DungeonPlayer player = DungeonManager.instance.player;
        // Acts only when it shares a row or column with the player and no wall or creature blocks
        // sight; otherwise the turn just ends.
        if (player.gridPos.x == _gridPos.x || player.gridPos.y == _gridPos.y) {
            if (DungeonManager.instance.isLineOfSight(_gridPos, DungeonManager.instance.player.gridPos, DungeonTile.TileTypes.WALL|DungeonTile.TileTypes.CREATURE)) {
                // xDir and yDir are the signs of the direction toward the player, so one of them
                // is always zero here.
                int xDir = 0;
                if (player.gridPos.x > _gridPos.x) {
                    xDir = 1;
                }
                else if (player.gridPos.x < _gridPos.x) {
                    xDir = -1;
                }
                int yDir = 0;
                if (player.gridPos.y > _gridPos.y) {
                    yDir = 1;
                }
                else if (player.gridPos.y < _gridPos.y) {
                    yDir = -1;
                }
                int curX = (int)gridPos.x;
                int curY = (int)gridPos.y;
                Vector2 finalPosition = gridPos;
                bool finishedAttacking = false;
                // Walks one cell at a time and stops in front of the first occupant. For example,
                // with numSteps 2, a rook at (3,5) and the player at (5,5): (4,5) is empty and
                // (5,5) holds the player, so the rook ends at (4,5) and attacks. With the player
                // at (6,5) it ends at (5,5) without attacking.
                for (int i = 0; i < numSteps; ++i) {
                    curX += xDir;
                    curY += yDir;
                    DungeonTile occupant = DungeonManager.instance.creatureAtPoint(new Vector2(curX, curY));
                    if (occupant == null) {
                        finalPosition = new Vector2(curX, curY);
                    }
                    else if (occupant.hasType(DungeonTile.TileTypes.PLAYER)) {
                        finishedAttacking = true;
                        break;
                    }
                    else {
                        break;
                    }
                }
                if (finalPosition != gridPos) {
                    moveToPoint(DungeonManager.instance.toActualCoord(finalPosition), defaultMoveSpeed);
                    DungeonManager.instance.moveCreaturePoint(_gridPos, finalPosition);
                    _gridPos = finalPosition;
                }
                // No attack happens while enemyWillAttackPlayerOnQuiet or inBattle is set, the
                // same rule tryToMoveToPointOnTurn uses.
                if (finishedAttacking && !DungeonManager.instance.enemyWillAttackPlayerOnQuiet && !DungeonManager.instance.inBattle) {
                    DungeonManager.instance.enemyAttacks(this);
                }
            }
        }
        // The turn always ends here; this enemy never defers.
        _isOurTurn = false;
    }
}
