/*
 * Makes an NPC that fills several grid cells. It shows its chat key prompt above the player when
 * the player stands next to one of those cells and faces it. addSelfToGrid writes the NPC into
 * each offset cell, and Update rechecks the cells around the main cell and every offset on each
 * frame while the player can move.
 */
using UnityEngine;

public class DungeonExtendedNPC : DungeonNPC {

	public Vector2[] additionalGridPos;

	/// <summary>
	/// Each offset is added to _gridPos, and the NPC is stored there in the same layer as its main
	/// cell; every result must fall inside the layer arrays. For example, _gridPos (3,3) with
	/// offsets (1,0) and (0,1) fills (3,3), (4,3) and (3,4).
	/// </summary>
	public override void addSelfToGrid () {
		base.addSelfToGrid ();

		foreach (Vector2 offset in additionalGridPos) {
			if (DungeonManager.isFloorTile(this)) {
				DungeonManager.instance.floorLayer[(int)(_gridPos.x + offset.x),(int)(_gridPos.y + offset.y)] = this;
			}
			else {
				DungeonManager.instance.creatureLayer[(int)(_gridPos.x + offset.x),(int)(_gridPos.y + offset.y)] = this;
			}
		}
	}

    public virtual void Update() {
        // With no prompt object nothing is done; while the player cannot move, the prompt is
        // hidden.
        if (chatKeyPrompt != null) {
            if (DungeonManager.instance.playerCanMove) {
                bool shouldRenderChatPrompt = false;
                DungeonTile potentialPrompt = null;
                // Checks the four neighbours of the main cell for the player; the first player
                // found stops the search around that cell.
                foreach (DungeonManager.Dir dir in DungeonManager.cardinalDirs) {
                    Vector2 newPoint = DungeonManager.pointFromDir(_gridPos, dir);
                    if (DungeonManager.instance.inGrid(newPoint)) {
                        DungeonTile tile = DungeonManager.instance.creatureAtPoint(newPoint);
                        if (tile != null && tile.hasType(DungeonTile.TileTypes.PLAYER)) {
                            DungeonPlayer player = tile as DungeonPlayer;
                            // potentialPrompt changes only while no facing check has passed yet.
                            if (!shouldRenderChatPrompt) {
                                potentialPrompt = player;
                            }
                            // The player must have last moved toward the NPC: a player above needs
                            // lastMoveDir Down, a player to the right needs Left, and so on.
                            if (dir == DungeonManager.Dir.Up) {
                                shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Down;
                            }
                            else if (dir == DungeonManager.Dir.Right) {
                                shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Left;
                            }
                            else if (dir == DungeonManager.Dir.Down) {
                                shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Up;
                            }
                            else if (dir == DungeonManager.Dir.Left) {
                                shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Right;
                            }
                            break;
                        }
                    }

                }

                // Repeats the check around each extra cell. Each player found overwrites
                // shouldRenderChatPrompt, so the last cell with the player next to it decides the
                // result.
                foreach (Vector2 offset in additionalGridPos) {
                    Vector2 actualPos = _gridPos + offset;
                    foreach (DungeonManager.Dir dir in DungeonManager.cardinalDirs) {
                        Vector2 newPoint = DungeonManager.pointFromDir(actualPos, dir);
                        if (DungeonManager.instance.inGrid(newPoint)) {
                            DungeonTile tile = DungeonManager.instance.creatureAtPoint(newPoint);
                            if (tile != null && tile.hasType(DungeonTile.TileTypes.PLAYER)) {
                                DungeonPlayer player = tile as DungeonPlayer;
                                if (!shouldRenderChatPrompt) {
                                    potentialPrompt = player;
                                }
                                if (dir == DungeonManager.Dir.Up) {
                                    shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Down;
                                }
                                else if (dir == DungeonManager.Dir.Right) {
                                    shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Left;
                                }
                                else if (dir == DungeonManager.Dir.Down) {
                                    shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Up;
                                }
                                else if (dir == DungeonManager.Dir.Left) {
                                    shouldRenderChatPrompt = player.lastMoveDir == ActiveDungeonTile.Dir.Right;
                                }
                                break;
                            }
                        }

                    }
                }
                if (shouldRenderChatPrompt) {
                    // Places the prompt 2 units above the player and keeps the prompt's own z.
                    chatKeyPrompt.transform.position = new Vector3(potentialPrompt.transform.position.x,
                                                                          potentialPrompt.transform.position.y + 2.0f,
                                                                          chatKeyPrompt.transform.position.z);
                }
                chatKeyPrompt.gameObject.SetActive(shouldRenderChatPrompt);
            }
            else {
                chatKeyPrompt.gameObject.SetActive(false);
            }
        }
    }
}
