/*
 * A trap tile that, when triggered while more than one enemy remains, opens a chat. Once that chat
 * closes, it pushes the player one row back along negative y and moves them on the creature grid.
 * It then plays a zap effect and explosion sound, sets the game to Running and runs the enemy
 * turns.
 */
using UnityEngine;
using System;

public class ITBossKnockBackTrap : DungeonTile
{
	public GameObject zapPrefab;
	public string knockPlayerFile = "Levels/[lvl]/Chat/it_boss_knock_back";
	
	public override void init()
	{
		base.init();

		type = DungeonTile.ACTIVATED_TRAP;
	}
	
	public override void activateTrap()
	{			
		// Example: with 2 enemies left the knock-back fires; with 1 or 0 the trap does nothing.
		bool haveGoodInfo = DungeonManager.instance.enemies.Count <= 1;
		
		if (!haveGoodInfo)
		{
			DungeonManager.instance.chatWindowCloseEvent += knockBackPlayer;
			DungeonManager.instance.activateChatWindow(knockPlayerFile);
		}
	}
	
	public void knockBackPlayer()
	{
		DungeonManager.instance.piecesMoving = true;
		
		Vector2 newPos = DungeonManager.instance.player.gridPos - Vector2.up;
		Vector2 newActualPos = DungeonManager.instance.toActualCoord(newPos);
		DungeonManager.instance.player.moveToPoint(newActualPos, DungeonManager.instance.player.defaultMoveSpeed);
		DungeonManager.instance.moveCreaturePoint(DungeonManager.instance.player.gridPos, newPos);
		DungeonManager.instance.player.gridPos = newPos;
		DungeonManager.instance.player.beingPushed = true;
		
		GameObject.Instantiate(zapPrefab,
							   DungeonManager.instance.player.transform.position - Vector3.forward,
							   Quaternion.identity);
		
		DungeonManager.instance.playExplosionSound();
		
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		DungeonManager.instance.performEnemyTurns();
	}
}
