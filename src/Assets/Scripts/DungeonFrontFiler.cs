using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// This filer moves cards in the deck to the top of the pile, much like the trap does.
public class DungeonFrontFiler : DungeonNPC {
	public Sprite usedSprite;
	public Sprite unusedSprite;
	public int filerCost;
	public string filerIntroFilename = "GeneralChat/filer_limited_uses";
	public string filerDisabledFilename = "GeneralChat/filer_out_of_uses";
	public string filerNotEnoughMoneyFilename = "GeneralChat/filer_not_enough_money";
	
	public bool limitedUses = true;
	public int numUses = 3;
	
	protected GameObject _tooltip;
	protected tk2dTextMesh _tooltipText;
	
	// Handling chat: currently two supported cases
	// - filer has a fixed number of uses, which are used up over multiple encounters
	// - player pays filer a cost for one time usage 
	override public void onChat() {
		// Handle the filer diag differently depending on whether it's an infinitely usable filer or not
		ChatWindow.val0 = numUses.ToString();
		ChatWindow.val1 = filerCost.ToString();
		ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();
		_tooltip = DungeonManager.instance.deckbuilderTooltip;
		_tooltipText = DungeonManager.instance.deckbuilderTooltipText;
		
		if (_tooltip != null) {
			_tooltip.transform.position = this.transform.position + (new Vector3(0f, 2.4f));
			string neutralTextColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
			string badTextColor     = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
			string tooltipText = string.Format("{0}Filer", neutralTextColor);
			if (limitedUses) {
				tooltipText += string.Format("\n{0}Uses: {1}{2}", neutralTextColor, badTextColor, numUses);
			} else {
				tooltipText += string.Format("\n{0}Cost: {1}${2}", neutralTextColor, badTextColor, filerCost);
			}
			_tooltipText.text = tooltipText;
			_tooltip.SetActive(true);
			DungeonManager.instance.spawnMagicEffect(_tooltip.GetComponent<SpriteRenderer>(), 0.6f, DungeonManager.instance.playerColor, false);
		}
		
		
		// Money is checked before uses, so a used-up filer the player also can't afford shows the
		// not-enough-money chat.
		if (filerCost > DungeonManager.instance.playerMoney) {
			chatFilename = filerNotEnoughMoneyFilename;
			DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(builderWindowClosed);
		} else if (limitedUses && numUses <= 0) {
			chatFilename = filerDisabledFilename;
			DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(builderWindowClosed);
		} else if (showIntroText()) {
			DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(activateChoice);
			chatFilename = filerIntroFilename;
		} else {
			// This returns before base.onChat, so on later visits no chat window opens and the
			// confirm choice comes straight up next frame.
			StartCoroutine(activateChoiceNextFrame());
			return;
		}
		
		base.onChat();
	}
	
	public void resetUsedSprite() {
		_spriteRender.sprite = unusedSprite;
	}
	
	/// <summary>
	/// These are the same two limits onChat checks: uses left (only when limited) and enough money
	/// for filerCost.
	/// </summary>
	public virtual bool canUseAgain() {
		if (limitedUses && numUses <= 0) {
			return false;
		}
		if (DungeonManager.instance.playerMoney < filerCost) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Spends one use and pays filerCost. With numUses 3, the sprite switches to used on the third
	/// call. The deduction has no floor of its own, because affordability is checked in canUseAgain
	/// and onChat.
	/// </summary>
	public virtual void justUsed() {
		if (limitedUses) {
			numUses--;
			if (numUses <= 0) {
				_spriteRender.sprite = usedSprite;
			}
		}
		
		if (filerCost > 0) {
			DungeonManager.instance.playerMoney -= filerCost;
			Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// ScreenToWorldPoint keeps the camera's depth here, so z is zeroed to start the fly
			// text on the 2D plane.
			screenPos.z = 0f;
			DungeonManager.instance.spawnNeutralFlyText(screenPos, string.Format("-${0}", filerCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2f, -0.4f));
		}
	}
	
	public virtual string builderInfoText() {
		if (limitedUses) {
			return string.Format("{0}Uses Left: {1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor),
															GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor),
															numUses);
		} else {
			return string.Format("{0}Cost: {1}${2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor),
													 GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor),
													 filerCost);
		}
	}
	
	// it's safest to set the current state to chat, and wait a frame, before activating the deck builder.
	protected IEnumerator activateChoiceNextFrame() {
		DungeonManager.instance.currentState = DungeonManager.GameState.Text;
		yield return 0;
		activateChoice();
	}
	
	// which "intro" text do we show to describe this filer?
	// show if we haven't seen it before
	protected bool showIntroText() {
		if (limitedUses) {
			return !GlobalManager.instance.haveWeSeenSequenceTrigger("filer-uses");
		} else {
			return !GlobalManager.instance.haveWeSeenSequenceTrigger("filer-cost");
		}
	}
	
	/// <summary>
	/// Registered as the close handler for the no-money and out-of-uses chats. It restores Running
	/// and hides the tooltip shown in onChat.
	/// </summary>
	public void builderWindowClosed() {
		// Set state back.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		if (_tooltip != null) {
			_tooltip.SetActive(false);
		}
	}
	
	// User can move a card up front. Confirm this though, and have them choose the card.
	public void activateChoice() {
		string choiceText = "Move a card up front?";
		if (filerCost > 0) {
			choiceText = choiceText + " It costs $ " + filerCost;
		}
		if (limitedUses) {
			choiceText = choiceText + " " +numUses + " uses left";
		}
		
		DungeonManager.instance.chatWindow.activateConfirmWindow(this.gameObject, choiceText, "activateYes", "activateNo");
	}
	
	// builder was closed, cleanup.
	public void activateNo() {
		// Set state back.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		if (_tooltip != null) {
			_tooltip.SetActive(false);
		}
	}
	
	// open the deckbuilder window!
	public void activateYes() {
		if (_tooltip != null) {
			_tooltip.SetActive(false);
		}
		// remember that the player saw this sequence, so the intro isn't shown again.
		if (limitedUses) {
			GlobalManager.instance.justSawSequenceTrigger("filer-uses");
		}
		// A limited filer with a cost marks both triggers. An unlimited filer always marks
		// filer-cost, which is the trigger showIntroText checks for it.
		if (!limitedUses || filerCost > 0) {
			GlobalManager.instance.justSawSequenceTrigger("filer-cost");
		}
		
		// The state stays Trap while the move-to-front window is open, and
		// moveToFrontCardWindowClosed sets it back to Running.
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		
		DungeonManager.instance.moveToFrontCardWindow.activateMoveToFrontCardWindow(this.gameObject);
	}
	
	//move to front card window was closed. cleanup.
	public void moveToFrontCardWindowClosed() {
		// Set state back.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}	
}
