/*
 * Boss enemy whose defeat outcome depends on the dungeon's running win and loss counts. init
 * records battlesLost as a baseline, and die compares the current counts with it to choose the
 * normal death or one of two outro chats, then stores the new baseline. The counts are published
 * through ChatWindow.val0 and val1 for the chat text.
 */
using UnityEngine;

public class AccountingBossDungeonEnemy : DungeonNPCEnemy {

	protected bool _playerActuallyWon = false;
	protected int _lastNumBattlesLost = 0;

	public string failedOutroFile = "Levels/[lvl]/Chat/boss_outro_failed";
	public string partialSuccessOutroFile = "Levels/[lvl]/boss_outro_partial_success";

	public override void init()
    {
		base.init();
		
		_lastNumBattlesLost = DungeonManager.instance.battlesLost;
	}
	
	
	public override void die() {
		ChatWindow.val0 = DungeonManager.instance.battlesWon.ToString();
		ChatWindow.val1 = DungeonManager.instance.battlesLost.ToString();

		// Example: 3 won and 3 lost ends normally; 4 won and 2 lost with a baseline of 1 shows the
		// partial outro; 4 won and 1 lost with a baseline of 1 shows the failed outro.
		if (DungeonManager.instance.battlesWon == DungeonManager.instance.battlesLost) {
			base.die();
		} else if (DungeonManager.instance.battlesLost > _lastNumBattlesLost) {
			ChatWindow.val0 = DungeonManager.instance.battlesWon.ToString();
			ChatWindow.val1 = DungeonManager.instance.battlesLost.ToString();
			DungeonManager.instance.activateChatWindow(partialSuccessOutroFile);
		} else {
			ChatWindow.val0 = DungeonManager.instance.battlesWon.ToString();
			ChatWindow.val1 = DungeonManager.instance.battlesLost.ToString();
			DungeonManager.instance.activateChatWindow(failedOutroFile);
		}
		
		_lastNumBattlesLost = DungeonManager.instance.battlesLost;
	}
	
	public override void onChat() {
		ChatWindow.val0 = DungeonManager.instance.battlesWon.ToString();
		ChatWindow.val1 = DungeonManager.instance.battlesLost.ToString();

        base.onChat();
    }
	
	public override void onPlayerLost () {
		// Losing to this boss returns from battle with HP set to 1.
		DungeonManager.instance.currentState = DungeonManager.GameState.ReturnFromBattle;
		DungeonManager.instance.playerHp = 1;
	}
}
