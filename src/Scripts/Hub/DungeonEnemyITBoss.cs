/*
 * A boss enemy whose chat goes to the base chat, and whose death switches the global audio to the
 * victory music and sound before the base death handling runs. knockBackPlayer pushes the player
 * one row back along negative y, moves them on the creature grid to match, marks them as pushed,
 * and spawns a zap and explosion sound. It then sets the game to Running and runs the enemy turns.
 */
using UnityEngine;

public class DungeonEnemyITBoss : DungeonNPCEnemy
{
	public AudioClip victoryMusic;
	public AudioClip victorySound;
	
	public string knockPlayerFile = "Levels/[lvl]/Chat/it_boss_knock_back";
	
	public override void onChat()
	{
		bool haveGoodInfo = true;
		
		if (haveGoodInfo)
		{
			base.onChat();
		}
		else
		{
			DungeonManager.instance.chatWindowCloseEvent += knockBackPlayer;
			DungeonManager.instance.activateChatWindow(knockPlayerFile);
		}
	}
	
	public override void finishDie()
	{
		Debug.Log("Hello");
		Debug.Log(victorySound);
		GlobalAudio.instance.transitionToBattleAudio(victoryMusic, victorySound);
		
		base.finishDie();
	}
	
	public void knockBackPlayer()
	{
		DungeonManager.instance.piecesMoving = true;
		
		Vector2 newPos = DungeonManager.instance.player.gridPos - Vector2.up;
		Vector2 newActualPos = DungeonManager.instance.toActualCoord(newPos);
		DungeonManager.instance.player.moveToPoint(newActualPos, DungeonManager.instance.player.defaultMoveSpeed);
		// The grid entry moves from the old gridPos before the next line overwrites it. In the
		// other order the move would start from the new point.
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
