using UnityEngine;

public class DungeonEnemyITArm : DungeonNPCEnemy
{
	protected bool _haveStartedBattle;
	
	public override void init()
	{
		base.init();
		
		type = DungeonTile.TileTypes.IT_ARM | DungeonTile.TileTypes.NPC | DungeonTile.TileTypes.ENEMY;
	}
	
	void Start()
	{
		type = DungeonTile.TileTypes.IT_ARM | DungeonTile.TileTypes.NPC; // set this back after our level gen, since we had to set gridmap
	}
	
	public override void onChat()
	{
		// Once startBattle has run, chatting does nothing; before that the base dialogue plays as
		// normal.
		if (!_haveStartedBattle)
		{
			base.onChat();
		}
	}
	
	public override void startBattle()
	{
		_haveStartedBattle = true;
		// The flags are replaced outright, so the tile carries ENEMY alone and no longer IT_ARM or
		// NPC.
		type = DungeonTile.TileTypes.ENEMY;
		chatKeyPrompt.GetComponent<SpriteRenderer>().enabled = false;
		base.startBattle();
	}
}
