/*
 * A chest that pays out money once. Update shows the key prompt only while the chest is unopened,
 * the player can move, and an adjacent player last moved toward it. onChat opens the chest, swaps
 * in the opened sprite, adds moneyToGrant to the player's money and shows "+$" fly text.
 */
using UnityEngine;

public class DungeonMoneyChest : ActiveDungeonTile
{
	public int moneyToGrant = 50;
	public string moneyGainChat = "GeneralChat/free_money";
	public SpriteRenderer chatKeyPrompt;

	protected bool _opened;
	public Sprite openedSprite;

    public override void init()
    {
        base.init();
        type = DungeonTile.TileTypes.NPC;
    }

	virtual public void Update()
	{
		if(chatKeyPrompt != null)
		{
			// Once opened, the prompt stays hidden for good.
			if(_opened == false && DungeonManager.instance.playerCanMove)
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

							// A player in the cell above faces the chest only if its last move was
							// Down; each side requires the opposite direction.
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
							// Stops at the first adjacent player found.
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
		// Later chats do nothing, so the money is granted only once.
		if(_opened)
		{
			return;
		}

		_opened = true;
		_spriteRender.sprite = openedSprite;
		
		DungeonManager.instance.playerMoney += moneyToGrant;
		DungeonManager.instance.spawnNeutralFlyText(transform.position, string.Format("+${0}", moneyToGrant), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2.0f, -0.4f));
	}
}
