/*
 * A stationary NPC that talks, and the base of DungeonMicrowave. Update shows the chat prompt only
 * while the player can move and an adjacent player last moved toward this NPC. onChat plays
 * chatFilename the first time and repeatTextFile on later chats when one is set, so subclasses set
 * chatFilename before calling it.
 */
using UnityEngine;

public class DungeonNPC : ActiveDungeonTile
{
	public string chatFilename;
	public SpriteRenderer chatKeyPrompt;
	public string repeatTextFile;
	public bool usesGenericText;
	protected bool _haveChatted;

    public override void init()
    {
        base.init();
        type = DungeonTile.TileTypes.NPC;
    }
	
	override public void Update()
	{
		base.Update();
		
		if(chatKeyPrompt != null)
		{
			if(DungeonManager.instance.playerCanMove)
			{
				bool facingPlayer = false;

				foreach(DungeonManager.Dir dir in DungeonManager.cardinalDirs)
				{
					Vector2 point = DungeonManager.pointFromDir(_gridPos, dir);
					if(DungeonManager.instance.inGrid(point))
					{
						DungeonTile tile = DungeonManager.instance.creatureAtPoint(point);
						if(tile != null && tile.hasType(DungeonTile.TileTypes.PLAYER))
						{
							DungeonPlayer player = tile as DungeonPlayer;

							// A player above must have last moved Down to face this NPC; each side
							// requires the opposite direction.
							if(dir == DungeonManager.Dir.Up)
							{
								facingPlayer = player.lastMoveDir == Dir.Down;
							}
							else if(dir == DungeonManager.Dir.Right)
							{
								facingPlayer = player.lastMoveDir == Dir.Left;
							}
							else if(dir == DungeonManager.Dir.Down)
							{
								facingPlayer = player.lastMoveDir == Dir.Up;
							}
							else if(dir == DungeonManager.Dir.Left)
							{
								facingPlayer = player.lastMoveDir == Dir.Right;
							}
							break;
						}
					}
				}
				
				chatKeyPrompt.gameObject.SetActive(facingPlayer);
			}
			else
			{
				chatKeyPrompt.gameObject.SetActive(false);
			}
		}
	}
	
	override public void onChat()
	{
		// Without a repeat file, chatFilename plays every time.
		if(_haveChatted == true && repeatTextFile != string.Empty && repeatTextFile != null)
		{
			DungeonManager.instance.activateChatWindow(repeatTextFile);
		}
		else
		{
			_haveChatted = true;
			DungeonManager.instance.activateChatWindow(chatFilename);
		}
	}
}
