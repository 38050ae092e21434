/*
 * An NPC that ranks up one of the player's cards in return for money, a limited number of uses, or
 * both. onChat counts the cards in deck and discard that can rank up and shows a tooltip. It then
 * either opens a refusal chat that closes through builderWindowClosed, opens an intro chat that
 * leads to activateChoice when it closes, or opens the confirm window on the next frame.
 * activateYes records the sequence triggers and opens the upgrade card window. justUsed charges
 * the cost, spends a use and recomputes a tiered price from the static tieredUsesDone, which every
 * microwave shares.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DungeonMicrowave : DungeonNPC
{
	// -----------------------------------------------
	// Public Interface

	static public int tieredUsesDone = 0;
	public Sprite usedSprite;
	public Sprite unusedSprite;

	public bool limitedUses;
	/// <summary>
	/// Only read when limitedUses is true; when it reaches zero the microwave refuses further use
	/// and shows usedSprite.
	/// </summary>
	public int numUses = 3;
	public int microwaveCost;
	public bool tieredPricing;
	/// <summary>
	/// With tieredPricing, justUsed sets the cost to this value times the shared counter, e.g. 50 *
	/// 2 = 100.
	/// </summary>
	public int pricingMultiplier = 50;
	
	/// <summary>
	/// Per-instance flag that lets the first use of this microwave skip the shared counter, unless
	/// the counter is still zero.
	/// </summary>
	public bool usedFreeUseYet;
	
	public string microwaveIntroFilename = "GeneralChat/microwave_limited_uses";
	public string microwaveDisabledFilename = "GeneralChat/microwave_out_of_uses";
	public string microwaveNotEnoughMoneyFilename = "GeneralChat/microwave_not_enough_money";
	public string microwaveNotEnoughCardsFilename = "GeneralChat/microwave_not_enough_cards";
	
	// -----------------------------------------------
	// Unity Interface

	protected GameObject _tooltip;
	protected tk2dTextMesh _tooltipText;

	void OnDestroy()
	{
		// Resets the counter shared by all microwaves, so any microwave being destroyed also
		// resets it for the others.
		tieredUsesDone = 0;
	}
	
	override public void onChat ()
	{
		// Publishes uses, cost and current money as strings on ChatWindow's static fields before
		// any chat is opened.
		ChatWindow.val0 = numUses.ToString();
		ChatWindow.val1 = microwaveCost.ToString();
		ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();

		// Counts cards in both the draw deck and the discard pile; if nothing can rank up, the
		// microwave refuses.
		int numRankUps = 0;
		foreach(string card in DungeonManager.instance.currentDeck)
		{
			if(CardsDatabase.canRankUp(card))
			{
				numRankUps++;
			}
		}
		foreach(string card in DungeonManager.instance.currentDiscard)
		{
			if(CardsDatabase.canRankUp(card))
			{
				numRankUps++;
			}
		}

		_tooltip = DungeonManager.instance.deckbuilderTooltip;
		_tooltipText = DungeonManager.instance.deckbuilderTooltipText;
		if(_tooltip != null)
		{
			// Places the tooltip 2.4 world units above the microwave.
			_tooltip.transform.position = transform.position + (Vector3.up*2.4f);

			string neutralColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
			string numColor = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);

			string tooltipText = string.Format("{0}Microwave", neutralColor);

			if(limitedUses)
			{
				tooltipText += string.Format("\n{0}Uses: {1}{2}", neutralColor, numColor, numUses);
			}
			else
			{
				tooltipText += string.Format("\n{0}Cost: {1}${2}", neutralColor, numColor, microwaveCost);
			}

			_tooltipText.text = tooltipText;
			_tooltip.SetActive(true);
			DungeonManager.instance.spawnMagicEffect(_tooltip.GetComponent<SpriteRenderer>(), 0.6f, DungeonManager.instance.playerColor, false);
		}

		// Checks run in this order, so a player who lacks both money and cards only sees the money
		// message. Each refusal hooks builderWindowClosed to hide the tooltip and return the state
		// to Running.
		if(microwaveCost > DungeonManager.instance.playerMoney)
		{
			chatFilename = microwaveNotEnoughMoneyFilename;
			DungeonManager.instance.chatWindowCloseEvent += builderWindowClosed;
		}
		else if(limitedUses && numUses <= 0)
		{
			chatFilename = microwaveDisabledFilename;
			DungeonManager.instance.chatWindowCloseEvent += builderWindowClosed;
		}
		else if(numRankUps <= 0)
		{
			chatFilename = microwaveNotEnoughCardsFilename;
			DungeonManager.instance.chatWindowCloseEvent += builderWindowClosed;
		}
		else if (showIntroText() == true)
		{
			DungeonManager.instance.chatWindowCloseEvent += activateChoice;
			chatFilename = microwaveIntroFilename;
		}
		else
		{
			// Skips the chat window entirely and returns before base.onChat, so no chat file is
			// opened. The coroutine sets the Text state at once and opens the confirm window a
			// frame later.
			StartCoroutine(activateChoiceNextFrame());
			return;
		}

		base.onChat ();
	}

	/// <summary>
	/// Applies the same three conditions as onChat in a different order. Money equal to the cost is
	/// enough.
	/// </summary>
	virtual public bool canUseAgain()
	{
		int numRankUps = 0;
		foreach(string card in DungeonManager.instance.currentDeck)
		{
			if(CardsDatabase.canRankUp(card))
			{
				numRankUps++;
			}
		}

		foreach(string card in DungeonManager.instance.currentDiscard)
		{
			if(CardsDatabase.canRankUp(card))
			{
				numRankUps++;
			}
		}

		if(numRankUps <= 0)
		{
			return false;
		}

		if(limitedUses && numUses <= 0)
		{
			return false;
		}

		if(DungeonManager.instance.playerMoney < microwaveCost)
		{
			return false;
		}

		return true;
	}
	
	virtual public void justUsed()
	{
		if(limitedUses)
		{
			numUses--;
			
			if(numUses <= 0)
			{
				// Uses are decremented before this check, so with 3 uses the sprite changes on the
				// third call.
				_spriteRender.sprite = usedSprite;
			}
		}

		if(microwaveCost > 0)
		{
			DungeonManager.instance.playerMoney -= microwaveCost;
			// The "-$" fly text starts at the mouse position, flattened to z = 0.
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			pos.z = 0;
			DungeonManager.instance.spawnNeutralFlyText(pos, string.Format("-${0}", microwaveCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2.0f, -0.4f));
		}
		
		// Trace with a multiplier of 50: on this microwave's first use with the counter at 0, the
		// counter becomes 1 and the cost 50. On a first use with the counter already at 2 from
		// other microwaves, the counter stays at 2 and the cost becomes 100. Every later use adds
		// one, so the counter goes to 3 and the cost to 150.
		if(tieredPricing)
		{
			if(usedFreeUseYet == false)
			{
				usedFreeUseYet = true;
				
				if(tieredUsesDone == 0)
				{
					tieredUsesDone++;
				}
			}
			else
			{
				tieredUsesDone++;
			}
			
			microwaveCost = pricingMultiplier*tieredUsesDone;
		}
	}

	virtual public string builderInfoText()
	{
		if(limitedUses)
		{
			return string.Format("{0}Uses Left: {1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), numUses);
		}
		else
		{
			return string.Format("{0}Cost: {1}${2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), microwaveCost);
		}
	}

	protected IEnumerator activateChoiceNextFrame()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Text;
		yield return 0;
		activateChoice();
	}
	
	/// <summary>
	/// Returns true until the matching trigger has been seen: "microwave-uses" for limited
	/// microwaves, "microwave-cost" otherwise.
	/// </summary>
	protected bool showIntroText()
	{
		if(limitedUses == true)
		{
			return(GlobalManager.instance.haveWeSeenSequenceTrigger("microwave-uses") == false);
		}
		else
		{
			return(GlobalManager.instance.haveWeSeenSequenceTrigger("microwave-cost") == false);
		}
	}
	
	public void builderWindowClosed()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		if(_tooltip != null)
		{
			_tooltip.SetActive(false);
		}
	}
	
	public void activateChoice()
	{
		// Example: with a cost of 100 and 2 uses left, the text becomes "Microwave a card? It
		// costs $ 100 2 uses left".
		string confirmText = "Microwave a card?";
		if(microwaveCost > 0)
		{
			confirmText += string.Format(" It costs $ {0}", microwaveCost);
		}
		
		if(limitedUses)
		{
			confirmText += string.Format(" {0} uses left", numUses);
		}
		
		// The two strings name the methods below that handle the answer on this object.
		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, confirmText, "activateYes", "activateNo");
	}

	public void activateNo()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		if(_tooltip != null)
		{
			_tooltip.SetActive(false);
		}
	}
	
	public void activateYes()
	{
		if(_tooltip != null)
		{
			_tooltip.SetActive(false);
		}

		// A limited microwave with a cost above zero marks both triggers, so neither intro is
		// shown again.
		if(limitedUses)
		{
			GlobalManager.instance.justSawSequenceTrigger("microwave-uses");
		}
		if(microwaveCost > 0)
		{
			GlobalManager.instance.justSawSequenceTrigger("microwave-cost");
		}

		// Stays in the Trap state while the upgrade window is open; upgradeCardWindowClosed
		// returns the state to Running.
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		DungeonManager.instance.upgradeCardWindow.activateUpgradeCardWindow(gameObject);
	}
	
	public void upgradeCardWindowClosed()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
}
