using UnityEngine;

public class DungeonEnemyITArm : DungeonNPCEnemy
{
	protected bool _haveStartedBattle;
	
	public override void init()
	{
		base.init();
		
		type = 1036;
	}
	
	void Start()
	{
		type = 1032; // set this back after our level gen, since we had to set gridmap
	}
	
	public override void onChat()
	{
		if (!_haveStartedBattle)
		{
			base.onChat();
		}
	}
	
	public override void startBattle()
	{
		_haveStartedBattle = true;
		type = 4;
		chatKeyPrompt.GetComponent<SpriteRenderer>().enabled = false;
		base.startBattle();
	}
}
