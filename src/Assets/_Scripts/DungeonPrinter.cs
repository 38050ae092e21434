/*
 * Card printer NPC. onChat fills the chat placeholders, shows a stat tooltip and picks a dialogue.
 * The not-enough-money, out-of-uses and too-many-cards messages end in printerWindowClosed.
 * Otherwise the player sees the intro text the first time, and after that goes straight to the
 * choice. activateChoice opens a confirm window that calls activateYes or activateNo on this
 * GameObject by name, and Yes opens the add-card window. addCardWindowClosed keeps the three
 * offered cards so the next print shows them again. canUseAgain, justUsed and builderInfoText
 * apply the same limits and charge for a use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DungeonPrinter : DungeonNPC
{
	/// <summary>
	/// Caps deck size, counted as deck plus discard list, unless overrideMaxCards is set.
	/// </summary>
	public const int MAX_CARDS = 25;
	
	public bool limitedUses = true;
	/// <summary>
	/// justUsed lowers this by one; at zero the sprite becomes usedSprite and onChat refuses while
	/// limitedUses is on.
	/// </summary>
	public int numUses = 3;
	
	/// <summary>
	/// Chooses whether the add-card window gets the single rewardID or the possibleRewards array.
	/// </summary>
	public bool usingRewardID = true;
	public string rewardID;
	public string[] possibleRewards;

	public string printerIntroFilename = "GeneralChat/printer_limited_uses";
	public string printerDisabledFilename = "GeneralChat/printer_out_of_uses";
	public string printerNotEnoughMoneyFilename = "GeneralChat/printer_not_enough_money";
	public string printerTooManyCardsFilename = "GeneralChat/printer_too_many_cards";

	public string printerCardTypes = "Basic";
	
	public GameObject printerTooltip;
	public tk2dTextMesh printerTooltipText;

	public Sprite usedSprite;
	public Sprite unusedSprite;
	
	public int printerCost = 0;

	/// <summary>
	/// The cards offered last time, captured when the window closes; while all three are null, the
	/// overloads without them are used.
	/// </summary>
	protected string _oldCardID1;
	protected string _oldCardID2;
	protected string _oldCardID3;

	public bool overrideMaxCards = false;
	
	public override void onChat()
	{
		// Make all the text file values correct
		ChatWindow.val0 = numUses.ToString();
		// val0, val1 and val2 are static fields the chat text reads: uses left, cost and the
		// player's money.
		ChatWindow.val1 = printerCost.ToString();
		ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();
		
		// Don't activate anything in here if we have too many cards already.
		int sum = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count; // The number of cards in the player's deck.
		
		// Activate the fancy tooltip with what info you can get from here
		printerTooltip = DungeonManager.instance.tallDeckbuilderTooltip;
		printerTooltipText = DungeonManager.instance.tallDeckbuilderTooltipText;
		// Both tooltip fields are replaced from the manager's shared tooltip on every chat, so
		// inspector values for them are overwritten; if the tooltip is null, no tooltip shows but
		// the chat goes on.
		if(printerTooltip != null)
		{
			printerTooltip.transform.position = this.transform.position + Vector3.up * 3.0f;
			// The tooltip has a "Card Types" line and then either a Uses or a Cost line, depending
			// on limitedUses.
			string tooltipText = string.Format("{0}Card Types:\n{1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), printerCardTypes);
			
			if(limitedUses)
				tooltipText += string.Format("\n{0}Uses: {1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), numUses);
			else
				tooltipText += string.Format("\n{0}Cost: {1}${2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), printerCost);
			
			printerTooltipText.text = tooltipText;
			printerTooltip.SetActive(true);
			
			DungeonManager.instance.spawnMagicEffect(printerTooltip.GetComponent<SpriteRenderer>(), 0.6f, DungeonManager.instance.playerColor,false);
		}
		
		// Money is checked first, then uses, then deck size. Example: with cost 5, $3 and no uses
		// left, the not-enough-money text shows. With the default cost 0 the money check always
		// passes.
		if (printerCost > DungeonManager.instance.playerMoney)
		{
			this.chatFilename = this.printerNotEnoughMoneyFilename;
			// When the chat closes, the state returns to Running and the tooltip hides.
			DungeonManager.instance.chatWindowCloseEvent += this.printerWindowClosed;
		}
		else if (limitedUses && numUses <= 0)
		{
			this.chatFilename = this.printerDisabledFilename;
			DungeonManager.instance.chatWindowCloseEvent += this.printerWindowClosed;
		}
		else if (sum >= MAX_CARDS && !overrideMaxCards)
		{
			this.chatFilename = this.printerTooManyCardsFilename;
			DungeonManager.instance.chatWindowCloseEvent += this.printerWindowClosed;
		}
		else if (showIntroText())
		{
			// On the first visit for this mode the intro text plays, and closing it opens the
			// choice.
			DungeonManager.instance.chatWindowCloseEvent += this.activateChoice;
			
			this.chatFilename = this.printerIntroFilename;
		}
		else
		{
			// With no text to show, the state goes to Text at once and the choice opens a frame
			// later; the return skips base.onChat.
			StartCoroutine(activateChoiceNextFrame());
			return;
		}
		
		base.onChat();
	}
	
	public void resetUsedSprite()
	{
		_spriteRender.sprite = unusedSprite;
	}
	
	/// <summary>
	/// Same three limits as onChat, in a different order, as a yes/no answer.
	/// </summary>
	public virtual bool canUseAgain()
	{
		int sum = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count; // The number of cards in the player's deck.
		
		if(sum >= MAX_CARDS && !overrideMaxCards)
		{
			return false;
		}
		
		if(limitedUses)
		{
			if(numUses <= 0)
			{
				return false;
			}
		}
		if(DungeonManager.instance.playerMoney < printerCost)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Uses one charge and takes the cost. The "-$" fly text starts at the mouse's world position
	/// with z set to 0 and heads toward the money display.
	/// </summary>
	public virtual void justUsed()
	{
		if(limitedUses)
		{
			numUses -= 1;
			if(numUses <= 0)
			{
				_spriteRender.sprite = usedSprite;
			}
		}
		
		if(printerCost > 0)
		{
			DungeonManager.instance.playerMoney -= printerCost;
			
			Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			mouseWorldPos.z = 0;
			DungeonManager.instance.spawnNeutralFlyText(mouseWorldPos, string.Format("-${0}", printerCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));
		}
	}

	public virtual string builderInfoText()
	{
		if(limitedUses)
		{
			return string.Format("{0}Uses Left: {1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), numUses);
		}
		else
		{
			return string.Format("{0}Cost: {1}${2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), printerCost);
		}
	}
	
	protected IEnumerator activateChoiceNextFrame()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Text;
		// Waits one frame after entering Text before the confirm window opens.
		yield return 0;
		activateChoice();
	}
	
	/// <summary>
	/// Intro text is tracked apart for the two modes, through the "printer-uses" and "printer-cost"
	/// sequence triggers.
	/// </summary>
	protected bool showIntroText()
	{
		if(limitedUses)
		{
			return (GlobalManager.instance.haveWeSeenSequenceTrigger("printer-uses") == false);
		}
		else
		{
			return (GlobalManager.instance.haveWeSeenSequenceTrigger("printer-cost") == false);
		}
	}
	
	public void printerWindowClosed()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		
		if(printerTooltip != null)
		{
			printerTooltip.SetActive(false);
		}
	}

	public void activateChoice()
	{
		string choiceText = "Print a card?";
		
		if(printerCost > 0)
		{
			// Example: cost 10 with 2 uses left reads "Print a card? It costs $ 10 2 uses left".
			choiceText += " It costs $ " + printerCost;
		}
		
		if(limitedUses)
		{
			choiceText += " " + numUses +" uses left";
		}

		DungeonManager.instance.chatWindow.activateConfirmWindow(this.gameObject, choiceText, "activateYes", "activateNo");
	}
	
	public void activateNo()
	{
		if(printerTooltip != null)
		{
			printerTooltip.SetActive(false);
		}
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	public void activateYes()
	{
		if(printerTooltip != null)
		{
			printerTooltip.SetActive(false);
		}
		
		// A limited printer marks "printer-uses"; an unlimited or paid printer marks
		// "printer-cost". A free limited printer marks only the first.
		if(limitedUses)
		{
			GlobalManager.instance.justSawSequenceTrigger("printer-uses");
		}
		if(!limitedUses || printerCost > 0)
		{
			GlobalManager.instance.justSawSequenceTrigger("printer-cost");
		}
		
		// The Trap state holds play while the add-card window is open; the window reports back
		// through addCardWindowClosed.
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		
		if(_oldCardID1 == null && _oldCardID2 == null && _oldCardID3 == null)
		{
			if(usingRewardID)
			{
				DungeonManager.instance.addCardWindow.activateAddCardWindow(this.gameObject, rewardID);
			}
			else
			{
				DungeonManager.instance.addCardWindow.activateAddCardWindow(this.gameObject, possibleRewards);
			}
		}
		else
		{
			if(usingRewardID)
			{
				DungeonManager.instance.addCardWindow.activateAddCardWindow(this.gameObject, rewardID, _oldCardID1, _oldCardID2, _oldCardID3);
			}
			else
			{
				DungeonManager.instance.addCardWindow.activateAddCardWindow(this.gameObject, possibleRewards, _oldCardID1, _oldCardID2, _oldCardID3);
			}
		}
	}
	
	public virtual void addCardWindowClosed()
	{
		// The offered cards are kept so reopening the printer shows the same choices.
		_oldCardID1 = DungeonManager.instance.addCardWindow.cardID1;
		_oldCardID2 = DungeonManager.instance.addCardWindow.cardID2;
		_oldCardID3 = DungeonManager.instance.addCardWindow.cardID3;
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
}
