/*
 * A bed tile that can cover several grid cells and ends the demo. Every frame it shows a chat key
 * prompt above an adjacent player who is facing it. Chatting opens a dialogue, and closing that
 * dialogue opens a leave confirm window. The confirm window's answers call transitionToTitleScreen
 * or dontLeave by name on this object. The transition then calls finishGoingToTitle, which deletes
 * the dungeon and loads the title scene.
 */
using UnityEngine;
using System;

public class EndDemoBed : ActiveDungeonTile
{
    /// <summary>
    /// Offsets from _gridPos for the extra cells the bed fills; for example, a bed at (3,5) with
    /// the offset (1,0) also fills (4,5).
    /// </summary>
    public Vector2[] additionalGridPos;
    public string chatFilename;
    public SpriteRenderer chatKeyPrompt;

    public override void init()
    {
        base.init ();
        type = DungeonManager.TileType.Bed;
    }

    public override void addSelfToGrid ()
    {
        base.addSelfToGrid ();

        foreach (Vector2 pos in additionalGridPos) {
            // Each extra cell goes into the same layer the tile itself belongs to, so every cell
            // of the footprint resolves to this tile.
            if(DungeonManager.isFloorTile(this))
                DungeonManager.instance.floorLayer[(int)(_gridPos.x+pos.x), (int)(_gridPos.y+pos.y)] = this;
            else
                DungeonManager.instance.creatureLayer[(int)(_gridPos.x+pos.x), (int)(_gridPos.y+pos.y)] = this;
        }
    }

    public virtual void Update () {
        if(chatKeyPrompt != null) {
            // While the player cannot move, the prompt is hidden whatever the position.
            if(DungeonManager.instance.playerCanMove) {
                bool foundDirection = false;
                DungeonTile foundPlayer = null;

                // The player faces the bed only if their last move pointed toward it: a player
                // found in direction Up from the bed must have last moved Down, and so on for each
                // side.
                foreach(DungeonManager.Dir dir in DungeonManager.cardinalDirs) {
                    Vector2 point = DungeonManager.pointFromDir(_gridPos, dir);
                    if(DungeonManager.instance.inGrid(point)) {
                        DungeonTile neighborTile = DungeonManager.instance.creatureAtPoint(point);
                        if(neighborTile != null && neighborTile.hasType(DungeonManager.TileType.Player)) {
                            DungeonPlayer player = neighborTile as DungeonPlayer;
                            // foundPlayer is only replaced while no facing match has been found,
                            // so a facing player is kept for placing the prompt.
                            if(!foundDirection) foundPlayer = player;

                            if(dir == DungeonManager.Dir.Up) {
                                foundDirection = player.lastMoveDir == Dir.Down;
                            } else if(dir == DungeonManager.Dir.Right) {
                                foundDirection = player.lastMoveDir == Dir.Left;
                            } else if(dir == DungeonManager.Dir.Down) {
                                foundDirection = player.lastMoveDir == Dir.Up;
                            } else if(dir == DungeonManager.Dir.Left) {
                                foundDirection = player.lastMoveDir == Dir.Right;
                            }

                            // Only the first adjacent player around this cell is checked.
                            break;
                        }
                    }
                }
                // The same test runs around every extra cell, so the player can approach any part
                // of the bed. Each hit reassigns foundDirection, so the last cell with an adjacent
                // player decides the result.
                foreach(Vector2 diroffset in additionalGridPos) {
                    Vector2 origin = _gridPos + diroffset;
                    foreach(DungeonManager.Dir dir in DungeonManager.cardinalDirs) {
                        Vector2 point = DungeonManager.pointFromDir(origin, dir);
                        if(DungeonManager.instance.inGrid(point)) {
                            DungeonTile neighborTile = DungeonManager.instance.creatureAtPoint(point);
                            if(neighborTile != null && neighborTile.hasType(DungeonManager.TileType.Player)) {
                                DungeonPlayer player = neighborTile as DungeonPlayer;
                                if(!foundDirection) foundPlayer = player;
                                
                                if(dir == DungeonManager.Dir.Up) {
                                    foundDirection = player.lastMoveDir == Dir.Down;
                                } else if(dir == DungeonManager.Dir.Right) {
                                    foundDirection = player.lastMoveDir == Dir.Left;
                                } else if(dir == DungeonManager.Dir.Down) {
                                    foundDirection = player.lastMoveDir == Dir.Up;
                                } else if(dir == DungeonManager.Dir.Left) {
                                    foundDirection = player.lastMoveDir == Dir.Right;
                                }
                                
                                break;
                            }
                        }
                    }
                }

                if(foundDirection) {
                    // The prompt goes 2 units above the player and keeps its own z depth.
                    chatKeyPrompt.transform.position = new Vector3(foundPlayer.transform.position.x, foundPlayer.transform.position.y + 2, chatKeyPrompt.transform.position.z);
                }
                chatKeyPrompt.gameObject.SetActive(foundDirection);

            } else {
                chatKeyPrompt.gameObject.SetActive(false);
            }
        }
    }

    public override void onChat ()
    {
        // The handler is subscribed before the window opens, so closing this dialogue leads into
        // the leave confirmation.
        DungeonManager.instance.chatWindowCloseEvent += startLeaveConfirm;
        DungeonManager.instance.activateChatWindow (chatFilename);
    }

    public void startLeaveConfirm() {
        // This gameObject and the two method names are handed to the confirm window as the targets
        // for its yes and no answers.
        DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, "Leave the Demo?", "transitionToTitleScreen", "dontLeave");
    }

    public void dontLeave() {
        // Restoring Running gives control back to the player after declining.
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void transitionToTitleScreen() {
        // The Transition state is set before the effect starts.
        DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
        TransitionEffect.instance.transitionIn (gameObject, "finishGoingToTitle", TransitionEffect.TransitionMode.Random);
    }

    public void finishGoingToTitle() {
        // The dungeon is deleted and the scene switched before the transition effect is played
        // out.
        DungeonLoader.instance.deleteDungeonAndSwitchScene("TitleScene");
        TransitionEffect.instance.transitionOut ();
    }
}
