/*
 * An anvil enemy whose HP is recomputed from the player's rock power on each chat and shown as
 * half that value in the chat text. Its chat ends in a strike confirm that starts the battle or
 * not. When the player retreats, it grants a card through a forced add-card window only if
 * grantContractAfterBattle is set; otherwise it shows a failure chat.
 */
using UnityEngine;
using System;

public class AnvilDungeonEnemy : DungeonNPCEnemy
{
	public string cardToGrant = "life_contract";
	
	protected bool _grantContractAfterBattle;
	public bool grantContractAfterBattle
	{
		get
		{
			return _grantContractAfterBattle;
		}
		
		set
		{
			_grantContractAfterBattle = value;
		}
	}
	public string cardGrantedFile = "Levels/[lvl]/Chat/anvil_granted";
	public string failedFile = "Levels/[lvl]/Chat/anvil_failed";
	
	public override void onChat()
	{
		// Example: rock power 3 gives 3*4+2 = 14 HP, and val0 shows 7. The HP is set even before
		// the _dying check returns.
		_hp = DungeonManager.instance.playerRockPower * 4 + 2;
		
		if (_dying)
		{
			return;
		}
		
		DungeonManager.instance.chatWindowCloseEvent += startBattleConfirm;
		ChatWindow.val0 = (_hp/2).ToString();
		
		if (_haveSeenIntro && (repeatTextFile != String.Empty) && (repeatTextFile != null))
		{
			introTextFile = repeatTextFile;
		}
		
		_haveSeenIntro = true;
		
		DungeonManager.instance.activateChatWindow(introTextFile);
	}
	
	public override void onPlayerRetreated()
	{
		if (_grantContractAfterBattle)
		{
			DungeonManager.instance.chatWindowCloseEvent += grantContract;
			DungeonManager.instance.activateChatWindow(cardGrantedFile);
		}
		else
		{
			DungeonManager.instance.activateChatWindow(failedFile);
		}
	}
	
	public void grantContract()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		DungeonManager.instance.addCardWindow.activateForceCardWindow(gameObject, cardToGrant, false);
	}
	
	public void addCardWindowClosed()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}

	
	public override void startBattleConfirm()
	{
		activateTooltip();

		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject,
				 "Strike the Anvil?",
				 "startBattle", "dontStartBattle");
	}
}
