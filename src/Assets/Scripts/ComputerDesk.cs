/*
 * Makes a desk tile that fills extra grid cells and shows a chat prompt when the player is next to
 * it. init sets the tile type to NPC and looks up the hub intro events object that onChat later
 * uses to open the computer window. addSelfToGrid first places the tile at its own cell through
 * the base class, then writes the same tile into every offset cell. Update runs each frame and
 * checks every occupied cell for a player who is standing beside it and facing it. Only the base
 * grid cell and the offset cells count as part of the desk.
 */
using UnityEngine;

public class ComputerDesk : ActiveDungeonTile
{
	protected HubIntro _hubManager;
    /// <summary>
    /// Offsets are added to _gridPos and cast to int for the layer index, so (4,6) plus (1,0) gives
    /// cell (5,6). Each result must fall inside the layer arrays.
    /// </summary>
    public Vector2[] additionalGridPos;
	
	public SpriteRenderer chatKeyPrompt;
	
	public override void init()
	{
		base.init();
		
		this.type = DungeonTile.TileTypes.NPC;
		// The "as" cast gives null if the events object is not a HubIntro. onChat dereferences
		// _hubManager without a check.
		_hubManager = DungeonManager.instance.getLevelEventsById("hub_intro") as HubIntro;
	}
	
    public override void addSelfToGrid()
    {
        base.addSelfToGrid();

        foreach(Vector2 pos in additionalGridPos)
        {
            // The layer is chosen from the desk itself, so every extra cell goes into the same
            // layer as the base cell.
            if(DungeonManager.isFloorTile(this))
            {
                DungeonManager.instance.floorLayer[(int)(_gridPos.x + pos.x), (int)(_gridPos.y+pos.y)] = this;
            }
            else
            {
                DungeonManager.instance.creatureLayer[(int)(_gridPos.x + pos.x), (int)(_gridPos.y + pos.y)] = this;
            }
        }
    }

	public virtual void Update()
	{
		if(this.chatKeyPrompt != null)
		{
			if(DungeonManager.instance.playerCanMove)
			{
				bool isNearPlayer = false;
				DungeonTile nearPlayerInstance = null;
				
				// A neighbour counts only if the player's last move pointed at the desk. A player
				// in the Up neighbour must have last moved Down, a player to the Right must have
				// moved Left, and so on.
				foreach(DungeonManager.Dir d in DungeonManager.cardinalDirs)
				{
					Vector2 targetPos = DungeonManager.pointFromDir(this._gridPos, d);
					if(DungeonManager.instance.inGrid(targetPos))
					{
						DungeonTile targetTile = DungeonManager.instance.creatureAtPoint(targetPos);
						if(targetTile != null && targetTile.hasType(DungeonTile.TileTypes.PLAYER))
						{						
							DungeonPlayer player = targetTile as DungeonPlayer;
							// The first player found is kept as the anchor for the prompt, even if
							// that player is not facing the desk.
							if(!isNearPlayer)
							{
								nearPlayerInstance = player;
							}							
							
							if(d == DungeonManager.Dir.Up)
							{
								isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Down;
							}
							else if(d == DungeonManager.Dir.Right)
							{
								isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Left;
							}
							else if(d == DungeonManager.Dir.Down)
							{
								isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Up;
							}
							else if(d == DungeonManager.Dir.Left)
							{
								isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Right;
							}
							// This only leaves the direction loop for this cell, after the first
							// player found around it.
							break;
						}
					}
				}
				
				// The offset cells are scanned the same way. A player found here overwrites
				// isNearPlayer, so the last match decides whether the prompt shows.
				foreach(Vector2 offsetPos in this.additionalGridPos)
				{
					Vector2 gridPos = this._gridPos + offsetPos;
					foreach(DungeonManager.Dir d in DungeonManager.cardinalDirs)
					{
						Vector2 targetPos = DungeonManager.pointFromDir(gridPos, d);
						if(DungeonManager.instance.inGrid(targetPos))
						{
							DungeonTile targetTile = DungeonManager.instance.creatureAtPoint(targetPos);
							if(targetTile != null && targetTile.hasType(DungeonTile.TileTypes.PLAYER))
							{						
								DungeonPlayer player = targetTile as DungeonPlayer;
								if(!isNearPlayer)
								{
									nearPlayerInstance = player;
								}
								
								if(d == DungeonManager.Dir.Up)
								{
									isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Down;
								}
								else if(d == DungeonManager.Dir.Right)
								{
									isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Left;
								}
								else if(d == DungeonManager.Dir.Down)
								{
									isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Up;
								}
								else if(d == DungeonManager.Dir.Left)
								{
									isNearPlayer = player.lastMoveDir == ActiveDungeonTile.Dir.Right;
								}
								break;
							}
						}
					}				
				}				
				
				if(isNearPlayer)
				{
					// The prompt sits 2 units above the player and keeps its own z, so its draw
					// depth stays fixed.
					this.chatKeyPrompt.transform.position = new Vector3(nearPlayerInstance.transform.position.x, nearPlayerInstance.transform.position.y+2, this.chatKeyPrompt.transform.position.z);
				}
				
				
				this.chatKeyPrompt.gameObject.SetActive(isNearPlayer);				
			}
			else
			{
				// The prompt is hidden whenever player movement is locked.
				this.chatKeyPrompt.gameObject.SetActive(false);
			}
		}
	}
	
	public override void onChat()
	{
		_hubManager.activateComputerWindow();
	}
}
