/*
 * Grants a once-per-day budget top-up through chat. The first chat of a day works out the
 * shortfall from a per-day target and hooks grantMoney to the chat close. grantMoney marks the day
 * as done and opens a follow-up chat. When there is money to pay, finishGrantMoney adds it once
 * that follow-up closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DavidBudgetNPC : DungeonNPC
{
	protected int _moneyToGrant;
	
	public string noExtraMoneyChat = "Levels/[lvl]/Chat/david_no_extra_budget";
	public string extraMoneyChat = "Levels/[lvl]/Chat/david_extra_budget";
	
	/// <summary>
	/// Indexed by dayNumber, so the day must be 0 to 9 or the lookup throws.
	/// </summary>
	protected int[] _expectedBudgets = new int[10]{0,0,300,250,300,350,250,150,250,150};
	
	public override void onChat()
	{
		if(GlobalManager.instance.haveWeSeenSequenceTrigger("Budget-"+GlobalManager.instance.dayNumber))
		{
			usesGenericText = true;
			
			base.onChat();
			return;
		}
		
		// Day 2 with 120 at the start of the day gives 300 - 120 = 180. Starting with 400 gives
		// -100, which is clamped to 0.
		_moneyToGrant = _expectedBudgets[GlobalManager.instance.dayNumber] - GlobalManager.instance.moneyAtStartOfDay;
		if(_moneyToGrant <= 0)
		{
			_moneyToGrant = 0;			
		}
		
		DungeonManager.instance.chatWindowCloseEvent += grantMoney;
		
		base.onChat();
	}
	
	public void grantMoney()
	{
		GlobalManager.instance.justSawSequenceTrigger("Budget-"+GlobalManager.instance.dayNumber);	
		
		if(_moneyToGrant <= 0)
		{
			DungeonManager.instance.activateChatWindow(noExtraMoneyChat);
		}
		else
		{
			ChatWindow.val0 = _moneyToGrant.ToString();
		
			// grantMoney itself runs from a chat close event, so hooking finishGrantMoney is put
			// off one frame past that close.
			StartCoroutine(addFinishFuncInOneFrame());
			
			DungeonManager.instance.activateChatWindow(extraMoneyChat);	
		}
	}
	
	protected IEnumerator addFinishFuncInOneFrame()
	{
		yield return 0;
		DungeonManager.instance.chatWindowCloseEvent += finishGrantMoney;		
	}
			
	
	public void finishGrantMoney()
	{	
		DungeonManager.instance.playerMoney += _moneyToGrant;
		DungeonManager.instance.spawnNeutralFlyText(this.transform.position, string.Format("+${0}", _moneyToGrant), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));		
		DungeonManager.instance.playCashSound();
		
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
}
