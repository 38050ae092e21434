/*
 * Runs an enemy that charges the player along a shared row or column with clear line of sight,
 * walking up to numSteps cells. Every move costs it 1 HP. A move chat plays before each move, and
 * the ambush chat is set for the coming fight. If the enemy has 1 HP or less when it would move,
 * it plays a death chat and takes its last point of damage instead of walking. Coroutines wait on
 * chatDone, the chat-close callback, before they go on. The enemy asks for an attack when its path
 * ends against the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonDecayOnWalkEnemy : DungeonEnemy
{
    public GameObject flipTextPrefab;
    /// <summary>
    /// Largest number of cells walked per turn, and also how far ahead the player can be found for
    /// an attack.
    /// </summary>
    public int numSteps = 2;
    public string[] onMoveChatFiles;
    public string[] onAmbushChatFiles;
    /// <summary>
    /// Advances once per move, so each entry of onMoveChatFiles plays at most once and in order.
    /// </summary>
    protected int _currentMoveChatIndex;
    public string onDieChatFile;

    protected bool _waitingForChat;

    public override void takeTurn()
    {
        DungeonPlayer player = DungeonManager.instance.player;
        // Only a shared row or column counts; a diagonal player is ignored and the turn just ends.
        if(player.gridPos.x == _gridPos.x || player.gridPos.y == _gridPos.y)
        {
            if(DungeonManager.instance.isLineOfSight(_gridPos, DungeonManager.instance.player.gridPos, DungeonTileType.WallType | DungeonTileType.FloorBlockType))
            {
                int xDir = 0;
                if(player.gridPos.x > _gridPos.x)
                {
                    xDir = 1;
                }
                else if(player.gridPos.x < _gridPos.x)
                {
                    xDir = -1;
                }

                int yDir = 0;
                if(player.gridPos.y > _gridPos.y)
                {
                    yDir = 1;
                }
                else if(player.gridPos.y < _gridPos.y)
                {
                    yDir = -1;
                }

                // Because the positions share a row or column, one of xDir and yDir is zero, so
                // the walk is straight.
                int moveX = (int)gridPos.x;
                int moveY = (int)gridPos.y;

                Vector2 pointToMoveTo = gridPos;
                // check if can walk there
                bool foundPlayer = false;
                // Example with numSteps 2, enemy at (2,2): a player at (5,2) leaves (3,2) and
                // (4,2) empty, so the enemy moves to (4,2) with no attack; a player at (4,2) stops
                // the walk at (3,2) and sets foundPlayer.
                for(int i = 0; i < numSteps; i++)
                {
                    moveX += xDir;
                    moveY += yDir;
                    DungeonTile possiblePlayer = DungeonManager.instance.creatureAtPoint(new Vector2(moveX, moveY));
                    if(possiblePlayer == null)
                    {
                        pointToMoveTo = new Vector2(moveX, moveY);
                        continue;
                    }
                    if(possiblePlayer.hasType(DungeonTileType.PlayerType))
                    {
                        foundPlayer = true;
                        break;
                    }
                    // Any other creature ends the walk at the last empty cell, without an attack.
                    break;
                }

                if(pointToMoveTo != gridPos)
                {
                    // The death path replaces the walk, so a 1-HP enemy never moves.
                    if(hp <= 1)
                    {
                        StartCoroutine(doDie());
                        _isOurTurn = false;
                        return;
                    }
                    // The walk runs as a coroutine, so the code below and the end of the turn go
                    // on at once, without waiting for the chat or the move.
                    StartCoroutine(doDecayAndWalk(pointToMoveTo));
                }

                // enemy should attack
                if(foundPlayer)
                {
                    if(!DungeonManager.instance.enemyWillAttackPlayerOnQuiet && !DungeonManager.instance.inBattle)
                    {
                        // The attack is asked for in the same turn the walk coroutine starts, not
                        // after it finishes.
                        DungeonManager.instance.enemyAttacks(this);
                    }
                }
            }
        }
        // Clearing this ends the enemy's turn for every path that does not return early.
        _isOurTurn = false;
    }

    public void chatDone()
    {
        _waitingForChat = false;
    }

    protected IEnumerator doDie()
    {
        // Subscribes chatDone so the loop below ends once the death chat closes.
        DungeonManager.instance.chatWindowCloseEvent += chatDone;
        _waitingForChat = true;
        DungeonManager.instance.activateChatWindow(onDieChatFile);
        while (_waitingForChat)
        {
            yield return 0;
        }

        DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
        // From 1 HP this brings the enemy to 0.
        hp -= 1;
        GetComponent<ObjShake>().shake();
        // create flip text
        GameObject flipTextObj = Instantiate(flipTextPrefab, transform.position + Vector3.up * 2f, Quaternion.identity);
        FlipText flipText = flipTextObj.GetComponent<FlipText>();
        flipText.setText("-1 HP");
        flipText.doFlipInAndOut();
        // Parenting the text to the enemy makes it move with the enemy.
        flipTextObj.transform.parent = this.transform;
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    protected IEnumerator doDecayAndWalk(Vector2 nextPoint)
    {
        if(onMoveChatFiles != null && _currentMoveChatIndex < onMoveChatFiles.Length)
        {
            DungeonManager.instance.chatWindowCloseEvent += chatDone;
            _waitingForChat = true;
            DungeonManager.instance.activateChatWindow(onMoveChatFiles[_currentMoveChatIndex]);
            
            // onAmbushChatFiles must hold at least one entry whenever a move chat plays; past its
            // end the last entry is reused.
            if(_currentMoveChatIndex < onAmbushChatFiles.Length)
            {
                DungeonManager.instance.enemyAmbushChat = onAmbushChatFiles[_currentMoveChatIndex];
            }
            else
            {
                DungeonManager.instance.enemyAmbushChat = onAmbushChatFiles[onAmbushChatFiles.Length - 1];
            }
            _currentMoveChatIndex++;
            while(_waitingForChat)
            {
                yield return 0;
            }
        }

        // Transition holds the game still while the enemy shakes and the damage text shows.
        DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
        hp -= 1;
        GetComponent<ObjShake>().shake();
        // create flip text
        GameObject flipTextObj = Instantiate(flipTextPrefab, transform.position + Vector3.up * 2f, Quaternion.identity);
        FlipText flipText = flipTextObj.GetComponent<FlipText>();
        flipText.setText("-1 HP");
        flipText.doFlipInAndOut();
        flipTextObj.transform.parent = this.transform;

        // Lets the damage text play before the walk starts.
        yield return new WaitForSeconds(0.75f);

        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        DungeonManager.instance.piecesMoving = true;
        this.moveToPoint(DungeonManager.instance.toActualCoord(nextPoint), defaultMoveSpeed);
        // The grid record moves before _gridPos changes, because moveCreaturePoint is given the
        // old cell.
        DungeonManager.instance.moveCreaturePoint(_gridPos, nextPoint);
        _gridPos = nextPoint;
    }
}
