/*
 * Places a secretary NPC that blocks a passage until the player shows a card whose id is
 * cardWeWant. It fills the extra creature cells in additionalGridPos and also registers itself as
 * the floor tile at the trigger cell, and init marks it as both TRAP and NPC. activateTrap turns
 * the player and starts the chat unless passing is already allowed; after that chat a confirm
 * window leads either to card selection or to pushing the player back off the trigger cell. A
 * matching card records the monster-secretary-passed sequence trigger, which a later Start reads
 * to let the player through. Update shows the chat key prompt only when the player stands next to
 * one of its cells after moving toward it.
 */
using UnityEngine;

public class MonsterSecretaryNPC : DungeonNPC
{
    public UnityEngine.Vector2[] additionalGridPos;
    /// <summary>
    /// Offset from the NPC's own cell to the trigger cell; with the default (-2, 0) it is two cells
    /// lower in x.
    /// </summary>
    public Vector2 relativePlayerTriggerPos = new Vector2(-2, 0);
    /// <summary>
    /// Offset the player is moved by when pushed back; the default (0, -1) is one cell lower in y.
    /// </summary>
    public Vector2 relativePlayerPushDir = new Vector2(0, -1);
    public string cardWeWant = "monster_card";
    public string wrongCardTextFile;
    public string correctCardTextFile;
    public string afterTextFile;
    protected bool _playerCanPass;

    public override void init()
    {
        base.init();
        // Replaces the type from base.init so the tile counts both as a trap and as an NPC.
        type = DungeonTile.TileTypes.TRAP | DungeonTile.TileTypes.NPC;
    }

    private void Start()
    {
        // A trigger recorded on an earlier pass lets the player through at once.
        if (GlobalManager.instance.haveWeSeenSequenceTrigger("monster-secretary-passed"))
        {
            _playerCanPass = true;
        }

        foreach (Vector2 addPoint in additionalGridPos)
        {
            // Writes this NPC into each extra creature cell relative to its own, e.g. at (5, 3) an
            // offset of (0, 1) fills (5, 4); the int casts truncate fractional sums.
            DungeonManager.instance.creatureLayer[(int)(_gridPos.x + addPoint.x), (int)(_gridPos.y + addPoint.y)] = this;
        }
        Vector2 playerTile = _gridPos + relativePlayerTriggerPos;
        // Overwrites the floor tile at the trigger cell with this NPC; with the NPC at (5, 3) and
        // the default offset that is (3, 3).
        DungeonManager.instance.floorLayer[(int)(playerTile.x), (int)(playerTile.y)] = this;
    }

    public override void activateTrap()
    {
        if (!_playerCanPass)
        {
            // The player is turned to face right, toward the NPC under the default offset, before
            // the chat opens.
            DungeonManager.instance.player.faceDirection(ActiveDungeonTile.Dir.Right);
            onChat();
        }
    }

    public override void onChat()
    {
        // After passing, both the chat and the repeat file become afterTextFile, so every later
        // talk plays it.
        if (_playerCanPass)
        {
            chatFilename = afterTextFile;
            repeatTextFile = afterTextFile;
            base.onChat();
        }
        else
        {
            // Otherwise closing the chat leads into the confirm window.
            DungeonManager.instance.chatWindowCloseEvent += openConfirm;
            base.onChat();
        }
    }

    public void openConfirm()
    {
        // The last two strings match this object's requestCard and pushPlayerBack methods.
        DungeonManager.instance.chatWindow.activateConfirmWindow(
            this.gameObject, "Prove you're a monster?",
            "requestCard", "pushPlayerBack");
    }

    public void requestCard()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        DungeonManager.instance.selectCardWindow.activateSelectCardWindow(this.gameObject, string.Empty);
    }

    public void selectCardWindowCardSelected()
    {
        // A match records the sequence trigger at once, before the delay, burn and close steps
        // that follow.
        if (DungeonManager.instance.selectCardWindow.selectedCard.cardID == cardWeWant)
        {
            GlobalManager.instance.justSawSequenceTrigger("monster-secretary-passed");
            _playerCanPass = true;
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(
                string.Format("{0}Oh, perfect!",
                GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.delayCard();
        }
        else
        {
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(
                string.Format("{0}Huh?",
                GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.shakeCard();
        }
    }

    public void selectCardWindowCardDelayed()
    {
        DungeonManager.instance.selectCardWindow.burnCard();
    }

    public void selectCardWindowCardBurned()
    {
        DungeonManager.instance.selectCardWindow.closeSelectWindow();
    }

    public void selectCardWindowCardShaked()
    {
        // A wrong card is returned and the window closed in one step, ending this attempt.
        DungeonManager.instance.selectCardWindow.returnCardAndClose();
    }

    public void selectCardWindowClosed()
    {
        if (_playerCanPass)
        {
            // After a match only the correct-card chat plays; no push follows.
            DungeonManager.instance.activateChatWindow(correctCardTextFile);
        }
        else
        {
            DungeonManager.instance.chatWindowCloseEvent += pushPlayerBack;
            DungeonManager.instance.activateChatWindow(wrongCardTextFile);
        }
    }

    public void pushPlayerBack()
    {
        Vector2 playerPoint = _gridPos + relativePlayerTriggerPos;
        // Pushes only if the player still stands on the trigger cell: with the NPC at (5, 3), a
        // player at (3, 3) moves to (3, 2) under the default push offset.
        if (DungeonManager.instance.player.gridPos == playerPoint)
        {
            DungeonPlayer player = DungeonManager.instance.player;
            player.faceDirection(ActiveDungeonTile.Dir.Down);
            Vector2 playerPushPoint = player.gridPos + relativePlayerPushDir;
            Vector2 playerNewPoint = DungeonManager.instance.toActualCoord(playerPushPoint);
            // moveCreaturePoint gets the old position, so gridPos is changed only after it.
            player.moveToPoint(playerNewPoint, player.defaultMoveSpeed);
            DungeonManager.instance.moveCreaturePoint(player.gridPos, playerPushPoint);
            player.gridPos = playerPushPoint;
            // Marks pieces as moving, which holds off checks gated on piecesMoving until the push
            // ends.
            DungeonManager.instance.piecesMoving = true;
        }
        // Running is restored whether or not a push happened.
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    /// <summary>
    /// Replaces the base Update with no base call, to drive chatKeyPrompt over every cell this NPC
    /// fills.
    /// </summary>
    public override void Update()
    {
        if (chatKeyPrompt != null)
        {
            if (DungeonManager.instance.playerCanMove)
            {
                bool shouldBeActive = false;
                DungeonTile player = null;
                // For the main cell, the first neighbouring player decides: the prompt shows when
                // its last move pointed at this cell, e.g. a player in the Up neighbour whose last
                // move was Down.
                foreach (DungeonManager.Dir dir in DungeonManager.cardinalDirs)
                {
                    Vector2 point = DungeonManager.pointFromDir(_gridPos, dir);
                    if (DungeonManager.instance.inGrid(point))
                    {
                        DungeonTile t = DungeonManager.instance.creatureAtPoint(point);
                        if (t != null && t.hasType(DungeonTile.TileTypes.PLAYER))
                        {
                            DungeonPlayer p = t as DungeonPlayer;
                            if (!shouldBeActive)
                            {
                                player = p;
                            }
                            if (dir == DungeonManager.Dir.Up)
                            {
                                shouldBeActive = p.lastMoveDir == ActiveDungeonTile.Dir.Down;
                            }
                            else if (dir == DungeonManager.Dir.Right)
                            {
                                shouldBeActive = p.lastMoveDir == ActiveDungeonTile.Dir.Left;
                            }
                            else if (dir == DungeonManager.Dir.Down)
                            {
                                shouldBeActive = p.lastMoveDir == ActiveDungeonTile.Dir.Up;
                            }
                            else if (dir == DungeonManager.Dir.Left)
                            {
                                shouldBeActive = p.lastMoveDir == ActiveDungeonTile.Dir.Right;
                            }
                            // Only the first player found next to a cell is checked.
                            break;
                        }
                    }
                }

                // Extra cells can only turn the prompt on, since their results are ORed in rather
                // than replacing the main cell's result.
                foreach (Vector2 addPoint in additionalGridPos)
                {
                    Vector2 origPoint = _gridPos + addPoint;
                    foreach (DungeonManager.Dir dir in DungeonManager.cardinalDirs)
                    {
                        Vector2 point = DungeonManager.pointFromDir(origPoint, dir);
                        if (DungeonManager.instance.inGrid(point))
                        {
                            DungeonTile t = DungeonManager.instance.creatureAtPoint(point);
                            if (t != null && t.hasType(DungeonTile.TileTypes.PLAYER))
                            {
                                DungeonPlayer p = t as DungeonPlayer;
                                if (!shouldBeActive)
                                {
                                    player = p;
                                }
                                if (dir == DungeonManager.Dir.Up)
                                {
                                    shouldBeActive |= p.lastMoveDir == ActiveDungeonTile.Dir.Down;
                                }
                                else if (dir == DungeonManager.Dir.Right)
                                {
                                    shouldBeActive |= p.lastMoveDir == ActiveDungeonTile.Dir.Left;
                                }
                                else if (dir == DungeonManager.Dir.Down)
                                {
                                    shouldBeActive |= p.lastMoveDir == ActiveDungeonTile.Dir.Up;
                                }
                                else if (dir == DungeonManager.Dir.Left)
                                {
                                    shouldBeActive |= p.lastMoveDir == ActiveDungeonTile.Dir.Right;
                                }
                                break;
                            }
                        }
                    }
                }
                
                chatKeyPrompt.gameObject.SetActive(shouldBeActive);
            }
            else
            {
                // Hidden whenever the player can't move.
                chatKeyPrompt.gameObject.SetActive(false);
            }
        }
    }
}
