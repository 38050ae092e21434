/*
 * Runs a shop tile that deletes a card from the player's deck for a fee, for a limited number of
 * uses, or both. onChat checks money, then uses left, then deck size, and opens a refusal chat for
 * the first check that fails. If every check passes, it shows an intro chat the first time, or
 * opens a yes/no prompt directly. A yes sets the intro trigger as seen and opens the delete-card
 * window. justUsed then charges the player, uses up a use and, with tiered pricing, raises the
 * cost through a counter shared by every shredder.
 */
using System.Collections;
using UnityEngine;

public class DungeonShredder : DungeonNPC
{
    public string shredderIntroFilename = "GeneralChat/shredder_limited_uses";
    public string shredderDisabledFilename = "GeneralChat/shredder_out_of_uses";
    public string shredderNotEnoughMoneyFilename = "GeneralChat/shredder_not_enough_money";
    public string shredderNotEnoughCardsFilename = "GeneralChat/notenoughcardstodelete";
    /// <summary>
    /// When true, the shredder has a use count and the tooltip shows uses left; when false, it
    /// shows the cost.
    /// </summary>
    public bool limitedUses = true;
    public int numUses = 3;
    public int shredderCost;
    /// <summary>
    /// When set, justUsed recomputes shredderCost as pricingMultiplier times tieredShredsDone after
    /// each use.
    /// </summary>
    public bool tieredPricing;
    public int pricingMultiplier = 20;
    public Sprite usedSprite;
    public Sprite unusedSprite;
    /// <summary>
    /// Per-shredder flag: the first use of each shredder does not add to the shared count unless
    /// that count is still 0.
    /// </summary>
    public bool usedFreeUseYet;
    /// <summary>
    /// Deck plus discard must hold at least this many cards; with 3 cards the shredder refuses.
    /// </summary>
    public const int MIN_CARDS_FOR_DELETE = 4;
    /// <summary>
    /// Static, so one count is shared by every shredder in the scene and drives tiered prices for
    /// all of them.
    /// </summary>
    static public int tieredShredsDone = 0;
    protected GameObject _tooltip;
    protected tk2dTextMesh _tooltipText;

    private void OnDestroy()
    {
        // Destroying any one shredder resets the shared tiered count for all of them back to zero.
        DungeonShredder.tieredShredsDone = 0;
    }

    public override void onChat()
    {
        // These three values are stored on ChatWindow just before the chat file is chosen, so the
        // chat window can read current uses, cost and money.
        ChatWindow.val0 = numUses.ToString();
        ChatWindow.val1 = shredderCost.ToString();
        ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();
        // Counts cards in the draw pile and the discard pile together.
        int numCards = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count;
        _tooltip = DungeonManager.instance.deckbuilderTooltip;
        _tooltipText = DungeonManager.instance.deckbuilderTooltipText;
        if (_tooltip != null)
        {
            // Places the tooltip 2.4 units above the shredder before filling it in.
            _tooltip.transform.position = transform.position + Vector3.up * 2.4f;
            string neutralTextColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
            string badTextColor = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
            // Each part starts with a color prefix string, so the label is in the neutral color
            // and the number is in the enemy color.
            string tooltipText = string.Format("{0}Shredder", neutralTextColor);
            if (limitedUses)
            {
                tooltipText += string.Format("\n{0}Uses: {1}{2}", neutralTextColor, badTextColor, numUses);
            }
            else
            {
                tooltipText += string.Format("\n{0}Cost: {1}${2}", neutralTextColor, badTextColor, shredderCost);
            }
            _tooltipText.text = tooltipText;
            _tooltip.SetActive(true);
            DungeonManager.instance.spawnMagicEffect(_tooltip.GetComponent<SpriteRenderer>(), 0.6f, DungeonManager.instance.playerColor, false);
        }
        // Checks run in this order: money, then uses, then card count. With cost 20, money 15 and
        // 0 uses left, the player sees the money message. Each refusal subscribes
        // builderWindowClosed, which restores the Running state and hides the tooltip when the
        // chat closes.
        if (shredderCost > DungeonManager.instance.playerMoney)
        {
            chatFilename = shredderNotEnoughMoneyFilename;
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(builderWindowClosed);
        }
        else if (limitedUses && numUses <= 0)
        {
            chatFilename = shredderDisabledFilename;
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(builderWindowClosed);
        }
        else if (numCards < MIN_CARDS_FOR_DELETE)
        {
            chatFilename = shredderNotEnoughCardsFilename;
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(builderWindowClosed);
        }
        else if (showIntroText())
        {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(activateChoice);
            chatFilename = shredderIntroFilename;
        }
        else
        {
            // Once the intro has been seen, the base chat is skipped and the prompt opens after a
            // frame, so the return also skips base.onChat.
            StartCoroutine(activateChoiceNextFrame());
            return;
        }
        base.onChat();
    }

    protected IEnumerator activateChoiceNextFrame()
    {
        // Puts the game in the Text state for the one-frame wait before the prompt appears.
        DungeonManager.instance.currentState = DungeonManager.GameState.Text;
        yield return 0;
        activateChoice();
    }

    protected bool showIntroText()
    {
        // A shredder with limited uses and one without check separate triggers, so seeing one
        // kind's intro does not hide the other's.
        if (limitedUses)
        {
            return !GlobalManager.instance.haveWeSeenSequenceTrigger("shredder-uses");
        }
        return !GlobalManager.instance.haveWeSeenSequenceTrigger("shredder-cost");
    }

    public void builderWindowClosed()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        if (_tooltip != null)
        {
            _tooltip.SetActive(false);
        }
    }

    public void activateChoice()
    {
        string displayText = "Shred a card?";
        if (shredderCost > 0)
        {
            // With cost 20 and 3 uses this reads "Shred a card? It costs $ 20 3 uses left".
            displayText = displayText + " It costs $ " + shredderCost;
        }
        if (limitedUses)
        {
            displayText = displayText + " " + numUses + " uses left";
        }
        // The last two arguments match the names of activateYes and activateNo in this class.
        DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, displayText, "activateYes", "activateNo");
    }

    public void activateNo()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        if (_tooltip != null)
        {
            _tooltip.SetActive(false);
        }
    }

    public void activateYes()
    {
        if (_tooltip != null)
        {
            _tooltip.SetActive(false);
        }
        // Marks the intro triggers as seen so that later chats skip straight to the prompt. A
        // limited shredder with a cost marks both triggers.
        if (limitedUses)
        {
            GlobalManager.instance.justSawSequenceTrigger("shredder-uses");
        }
        if (!limitedUses || shredderCost > 0)
        {
            GlobalManager.instance.justSawSequenceTrigger("shredder-cost");
        }
        // Holds the Trap state while the delete-card window is open. deleteCardWindowClosed sets
        // the state back to Running.
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        DungeonManager.instance.deleteCardWindow.activateDeleteCardWindow(gameObject);
    }

    public void deleteCardWindowClosed()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void resetUsedSprite()
    {
        _spriteRender.sprite = unusedSprite;
    }

    /// <summary>
    /// Makes the same three checks as onChat, in a different order. Money equal to the cost is
    /// enough here, as it is in onChat.
    /// </summary>
    public virtual bool canUseAgain()
    {
        int numCards = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count;
        if (numCards < MIN_CARDS_FOR_DELETE)
        {
            return false;
        }
        if (limitedUses && numUses <= 0)
        {
            return false;
        }
        if (DungeonManager.instance.playerMoney < shredderCost)
        {
            return false;
        }
        return true;
    }

    public virtual void justUsed()
    {
        if (limitedUses)
        {
            // The used sprite is swapped in once the count reaches zero. resetUsedSprite puts the
            // unused sprite back but does not restore the count.
            numUses--;
            if (numUses <= 0)
            {
                _spriteRender.sprite = usedSprite;
            }
        }
        if (shredderCost > 0)
        {
            // Charges the cost in effect before this use. The tiered recomputation below only
            // affects the next use.
            DungeonManager.instance.playerMoney -= shredderCost;
            // The cost text starts at the mouse position, turned into world space with z flattened
            // to 0, and is sent toward the money display.
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            position.z = 0f;
            DungeonManager.instance.spawnNeutralFlyText(position, string.Format("-${0}", shredderCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2f, -0.4f));
        }
        if (tieredPricing)
        {
            // With multiplier 20: the first shred anywhere raises the shared count from 0 to 1, so
            // the next cost is 20. A second shred on the same shredder raises it to 2, so the cost
            // is 40. The first use of another shredder leaves 2 unchanged and also sets its cost
            // to 40.
            if (!usedFreeUseYet)
            {
                usedFreeUseYet = true;
                if (DungeonShredder.tieredShredsDone == 0)
                {
                    DungeonShredder.tieredShredsDone++;
                }
            }
            else
            {
                DungeonShredder.tieredShredsDone++;
            }
            shredderCost = pricingMultiplier * DungeonShredder.tieredShredsDone;
        }
    }

    /// <summary>
    /// Builds the same uses or cost line as the tooltip in onChat, for use outside the chat.
    /// </summary>
    public virtual string builderInfoText()
    {
        if (limitedUses)
        {
            return string.Format("{0}Uses Left: {1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), numUses);
        }
        return string.Format("{0}Cost: {1}${2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), shredderCost);
    }
}
