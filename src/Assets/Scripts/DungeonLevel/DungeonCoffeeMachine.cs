/*
 * Sells HP for money through a chat and confirm-window flow. onChat fills the chat values and
 * shows a price tooltip above the machine, then picks one of four paths. If HP is full or the
 * player is short of money, the player gets a refusal chat. If the intro has not been seen, the
 * confirm window follows the intro chat; otherwise it opens on the next frame. The player's choice
 * then arrives through activateYes or activateNo. With tiered pricing, a static use counter shared
 * by every machine raises the price after each purchase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonCoffeeMachine : DungeonNPC
{
    protected GameObject _tooltip;
    protected tk2dTextMesh _tooltipText;

    /// <summary>
    /// When true, each purchase sets coffeeCost to pricingMultiplier times the shared
    /// tieredUsesDone counter.
    /// </summary>
    public bool tieredPricing;
    public string coffeeIntroFilename = "GeneralChat/coffee_cost";
    public string coffeeNotEnoughMoneyFilename = "GeneralChat/coffee_not_enough_money";
    public string coffeeHpFullFilename = "GeneralChat/coffee_hp_full";
    public int coffeeCost = 50;
    public int hpAmount = 3;
    public int pricingMultiplier = 15;
    public bool usedFreeUseYet = true;
    /// <summary>
    /// Static, so every coffee machine reads and bumps the same counter.
    /// </summary>
    public static int tieredUsesDone = 1;

    private void OnDestroy()
    {
        // Destroying any machine resets the shared counter, so prices start over at the base tier.
        tieredUsesDone = 1;
    }

    public override void onChat()
    {
        // These values are handed to the chat text; val2 is the money the player holds when the
        // chat opens.
        ChatWindow.val0 = hpAmount.ToString();
        ChatWindow.val1 = coffeeCost.ToString();
        ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();

        _tooltip = DungeonManager.instance.deckbuilderTooltip;
        _tooltipText = DungeonManager.instance.deckbuilderTooltipText;

        if (_tooltip != null)
        {
            _tooltip.transform.position = transform.position + Vector3.up * 2.4f;

            string neutralTextColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
            string badTextColor = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);

            string tooltipStr = string.Format("{0}{1} HP", neutralTextColor, hpAmount);
            // With hpAmount 3 and coffeeCost 50 the tooltip reads "3 HP" and then "Cost: $50",
            // with only the price in the enemy colour.
            tooltipStr += string.Format("\n{0}Cost: {1}${2}", neutralTextColor, badTextColor, coffeeCost);
            _tooltipText.text = tooltipStr;

            _tooltip.SetActive(true);
            DungeonManager.instance.spawnMagicEffect(_tooltip.GetComponent<SpriteRenderer>(), 0.6f, DungeonManager.instance.playerColor, false);
        }

        // The order of checks matters: full HP wins over lack of money, and both win over the
        // intro, so the refusal paths never reach the buy window.
        if (DungeonManager.instance.playerHp >= DungeonManager.instance.maxPlayerHp)
        {
            DungeonManager.instance.chatWindowCloseEvent += activateNo;
            chatFilename = coffeeHpFullFilename;
        }
        else if (coffeeCost > DungeonManager.instance.playerMoney)
        {
            DungeonManager.instance.chatWindowCloseEvent += activateNo;
            chatFilename = coffeeNotEnoughMoneyFilename;
        }
        else if (showIntroText())
        {
            DungeonManager.instance.chatWindowCloseEvent += activateChoice;
            chatFilename = coffeeIntroFilename;
        }
        else
        {
            StartCoroutine(activateChoiceNextFrame());
            return;
        }

        // The first three branches only set chatFilename here; the last one returns early so no
        // chat file opens before the confirm window.
        base.onChat();
    }

    protected bool showIntroText()
    {
        return !GlobalManager.instance.haveWeSeenSequenceTrigger("coffee-cost");
    }

    // use a frame delay so don't open the activate chat still in the current onChat execution
    protected IEnumerator activateChoiceNextFrame()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Text;
        yield return 0;
        activateChoice();
    }

    public void activateChoice()
    {
        string confirmMesg = string.Format("Buy {0} HP for $ {1}", hpAmount, coffeeCost);
        // activateYes and activateNo are passed by name as strings along with this GameObject, so
        // renaming either method means changing these strings too.
        DungeonManager.instance.chatWindow.activateConfirmWindow(this.gameObject, confirmMesg, "activateYes", "activateNo");
    }

    public void activateNo()
    {
        if (_tooltip != null)
        {
            _tooltip.SetActive(false);
        }
        // Either answer hands control back to normal play.
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void activateYes()
    {
        if (_tooltip != null)
        {
            _tooltip.SetActive(false);
        }

        // purchase items by choosing "yes"
        DungeonManager.instance.playerMoney -= coffeeCost;
        DungeonManager.instance.playerHp += hpAmount;

        // Marks the intro as seen, so later chats skip straight to the confirm window.
        GlobalManager.instance.justSawSequenceTrigger("coffee-cost");

        DungeonManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}HP", hpAmount), DungeonManager.instance.playerHealthText.gameObject, new Vector2(2f, -0.4f));
        if (coffeeCost != 0)
        {
            DungeonManager.instance.spawnNeutralFlyText(transform.position, string.Format("-${0}", coffeeCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2f, -0.4f));
        }

        if (this.tieredPricing)
        {
            if (!usedFreeUseYet)
            {
                usedFreeUseYet = true;
                // With the counter at its reset value of 1 this does not fire, so the first
                // purchase on a machine flagged false keeps the price at pricingMultiplier times
                // 1.
                if (tieredUsesDone == 0)
                {
                    tieredUsesDone++;
                }
            }
            else
            {
                // Example with pricingMultiplier 15: the counter goes 1 to 2, so the next price is
                // 30, then 45.
                tieredUsesDone++;
            }

            this.coffeeCost = this.pricingMultiplier * tieredUsesDone;
        }

        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }
}
