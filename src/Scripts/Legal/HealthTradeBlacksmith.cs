/*
 * An NPC that trades three quarters of the player's HP for a card. Below 4 HP it shows a
 * not-enough chat (the intro version before the first chat) and returns. Otherwise closing the
 * chat opens a yes/no confirm. Yes subtracts the HP, shows red fly text and forces the card
 * window, and closing that window shows the after chat.
 */
using UnityEngine;
using System;

public class HealthTradeBlacksmith : DungeonNPC
{
	public string cardToGrant = "heal_contract_item";
	public string introFilename = "Levels/[lvl]/Chat/legal_heal_contract_0";
	public string introNotEnoughFilename = "Levels/[lvl]/Chat/health_trade_intro_not_enough";
	public string notEnoughHpFilename = "Levels/[lvl]/Chat/health_trade_not_enough";
	public string afterFilename = "Levels/[lvl]/Chat/health_trade_after";
	
	public override void onChat()
	{
		if (DungeonManager.instance.playerHp < 4)
		{
			chatFilename = notEnoughHpFilename;
			if (_haveChatted)
			{
				DungeonManager.instance.activateChatWindow(notEnoughHpFilename);
			}
			else
			{
				DungeonManager.instance.activateChatWindow(introNotEnoughFilename);
			}
			return;
		}
		
		DungeonManager.instance.chatWindowCloseEvent += activateChoice;
		chatFilename = introFilename;
		base.onChat();
	}
	
	public void activateChoice()
	{
		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, 
				 "Trade 3/4 of your HP for a contract?",
				 "activateYes", "activateNo");
	}
	
	public void activateNo()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	public void activateYes()
	{
		// Integer division rounds down: 10 HP loses 7 and keeps 3, and at the minimum of 4 HP, 3
		// are lost, leaving 1.
		int hpLost = (3 * DungeonManager.instance.playerHp) / 4;
		
		DungeonManager.instance.playerHp -= hpLost;
		
		DungeonManager.instance.spawnRedFlyText(transform.position, String.Format("-{0}HP", hpLost),
												DungeonManager.instance.playerHealthText.gameObject,
												new Vector2(2f, -0.4f));

		
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		DungeonManager.instance.addCardWindow.activateForceCardWindow(gameObject, cardToGrant, false);
	}
	
	public void addCardWindowClosed()
	{
		DungeonManager.instance.activateChatWindow(afterFilename);
	}
}
