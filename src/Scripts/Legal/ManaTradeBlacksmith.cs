/*
 * An NPC that trades requiredMp MP for a card, passing the amount to the chat text through
 * ChatWindow.val0. With too little MP it shows the not-enough chat, using the intro version before
 * the first chat, and returns. Otherwise closing the chat opens a yes/no confirm. Yes subtracts
 * the MP, shows blue fly text and opens a forced card window, and closing that window shows the
 * after chat.
 */
using UnityEngine;
using System;

public class ManaTradeBlacksmith : DungeonNPC
{
	public string cardToGrant = "shield_contract_item";
	public string introFilename = "Levels/[lvl]/Chat/mp_contract_intro";
	public string introNotEnoughFilename = "Levels/[lvl]/Chat/mp_contract_intro_not_enough";
	public string notEnoughMpFilename = "Levels/[lvl]/Chat/mp_contract_not_enough";
	public string afterFilename = "Levels/[lvl]/Chat/mp_contract_after";
	public int requiredMp = 3;

	public override void onChat()
	{
		ChatWindow.val0 = requiredMp.ToString();
		
		// Example: with requiredMp 3, a player with 2 MP is refused, while exactly 3 is allowed
		// and leaves 0.
		if (DungeonManager.instance.playerMp < requiredMp)
		{
			if (_haveChatted)
			{
				DungeonManager.instance.activateChatWindow(notEnoughMpFilename);
			}
			else
			{
				DungeonManager.instance.activateChatWindow(introNotEnoughFilename);
			}
			chatFilename = notEnoughMpFilename;
			return;
		}
		
		DungeonManager.instance.chatWindowCloseEvent += activateChoice;
		chatFilename = introFilename;
		base.onChat();
	}

	public void activateChoice()
	{
		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, 
				 String.Format("Trade {0} MP for a contract?", requiredMp),
				 "activateYes", "activateNo");
	}
	
	public void activateNo()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	public void activateYes()
	{
		DungeonManager dm = DungeonManager.instance;
		
		dm.playerMp -= requiredMp;
		
		dm.spawnBlueFlyText(transform.position, String.Format("-{0}MP", requiredMp),
							dm.playerMpText.gameObject, new Vector2(2f, -0.4f));
		

		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		DungeonManager.instance.addCardWindow.activateForceCardWindow(gameObject, cardToGrant, false);
	}
	
	public void addCardWindowClosed()
	{
		DungeonManager.instance.activateChatWindow(afterFilename);
	}
}
