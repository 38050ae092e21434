using System.Collections;
using UnityEngine;

public class DungeonShredder : DungeonNPC
{
    public string shredderIntroFilename = "GeneralChat/shredder_limited_uses";
    public string shredderDisabledFilename = "GeneralChat/shredder_out_of_uses";
    public string shredderNotEnoughMoneyFilename = "GeneralChat/shredder_not_enough_money";
    public string shredderNotEnoughCardsFilename = "GeneralChat/notenoughcardstodelete";
    public bool limitedUses = true;
    public int numUses = 3;
    public int shredderCost;
    public bool tieredPricing;
    public int pricingMultiplier = 20;
    public Sprite usedSprite;
    public Sprite unusedSprite;
    public bool usedFreeUseYet;
    public const int MIN_CARDS_FOR_DELETE = 4;
    static public int tieredShredsDone = 0;
    protected GameObject _tooltip;
    protected tk2dTextMesh _tooltipText;

    private void OnDestroy()
    {
        DungeonShredder.tieredShredsDone = 0;
    }

    public override void onChat()
    {
        ChatWindow.val0 = this.numUses.ToString();
        ChatWindow.val1 = this.shredderCost.ToString();
        ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();
        int count = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count;
        this._tooltip = DungeonManager.instance.deckbuilderTooltip;
        this._tooltipText = DungeonManager.instance.deckbuilderTooltipText;
        if (this._tooltip != null)
        {
            this._tooltip.transform.position = this.transform.position + Vector3.up * 2.4f;
            string str = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
            string str2 = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
            string text = string.Format("{0}Shredder", str);
            if (this.limitedUses)
            {
                text += string.Format("\n{0}Uses: {1}{2}", new object[] { str, str2, this.numUses });
            }
            else
            {
                text += string.Format("\n{0}Cost: {1}${2}", new object[] { str, str2, this.shredderCost });
            }
            this._tooltipText.text = text;
            this._tooltip.SetActive(true);
            DungeonManager.instance.spawnMagicEffect(this._tooltip.GetComponent<SpriteRenderer>(), 0.6f, DungeonManager.instance.playerColor, false);
        }
        if (this.shredderCost > DungeonManager.instance.playerMoney)
        {
            this.chatFilename = this.shredderNotEnoughMoneyFilename;
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(this.builderWindowClosed);
        }
        else if (this.limitedUses && (this.numUses <= 0))
        {
            this.chatFilename = this.shredderDisabledFilename;
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(this.builderWindowClosed);
        }
        else if (count < 4)
        {
            this.chatFilename = this.shredderNotEnoughCardsFilename;
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(this.builderWindowClosed);
        }
        else if (this.showIntroText())
        {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(this.activateChoice);
            this.chatFilename = this.shredderIntroFilename;
        }
        else
        {
            base.StartCoroutine(this.activateChoiceNextFrame());
            return;
        }
        base.onChat();
    }

    protected IEnumerator activateChoiceNextFrame()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Text;
        yield return 0;
        this.activateChoice();
    }

    protected bool showIntroText()
    {
        if (this.limitedUses)
        {
            return !GlobalManager.instance.haveWeSeenSequenceTrigger("shredder-uses");
        }
        return !GlobalManager.instance.haveWeSeenSequenceTrigger("shredder-cost");
    }

    public void builderWindowClosed()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        if (this._tooltip != null)
        {
            this._tooltip.SetActive(false);
        }
    }

    public void activateChoice()
    {
        string displayText = "Shred a card?";
        if (this.shredderCost > 0)
        {
            displayText = displayText + " It costs $ " + this.shredderCost;
        }
        if (this.limitedUses)
        {
            string str2 = displayText;
            displayText = str2 + " " + this.numUses + " uses left";
        }
        DungeonManager.instance.chatWindow.activateConfirmWindow(base.gameObject, displayText, "activateYes", "activateNo");
    }

    public void activateNo()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        if (this._tooltip != null)
        {
            this._tooltip.SetActive(false);
        }
    }

    public void activateYes()
    {
        if (this._tooltip != null)
        {
            this._tooltip.SetActive(false);
        }
        if (this.limitedUses)
        {
            GlobalManager.instance.justSawSequenceTrigger("shredder-uses");
        }
        if (!this.limitedUses || this.shredderCost > 0)
        {
            GlobalManager.instance.justSawSequenceTrigger("shredder-cost");
        }
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        DungeonManager.instance.deleteCardWindow.activateDeleteCardWindow(base.gameObject);
    }

    public void deleteCardWindowClosed()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void resetUsedSprite()
    {
        this._spriteRender.sprite = this.unusedSprite;
    }

    public virtual bool canUseAgain()
    {
        int num = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count;
        if (num < 4)
        {
            return false;
        }
        if (this.limitedUses && (this.numUses <= 0))
        {
            return false;
        }
        if (DungeonManager.instance.playerMoney < this.shredderCost)
        {
            return false;
        }
        return true;
    }

    public virtual void justUsed()
    {
        if (this.limitedUses)
        {
            this.numUses--;
            if (this.numUses <= 0)
            {
                this._spriteRender.sprite = this.usedSprite;
            }
        }
        if (this.shredderCost > 0)
        {
            DungeonManager.instance.playerMoney -= this.shredderCost;
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            position.z = 0f;
            DungeonManager.instance.spawnNeutralFlyText(position, string.Format("-${0}", this.shredderCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2f, -0.4f));
        }
        if (this.tieredPricing)
        {
            if (!this.usedFreeUseYet)
            {
                this.usedFreeUseYet = true;
                if (DungeonShredder.tieredShredsDone == 0)
                {
                    DungeonShredder.tieredShredsDone++;
                }
            }
            else
            {
                DungeonShredder.tieredShredsDone++;
            }
            this.shredderCost = this.pricingMultiplier * DungeonShredder.tieredShredsDone;
        }
    }

    public virtual string builderInfoText()
    {
        if (this.limitedUses)
        {
            return string.Format("{0}Uses Left: {1}{2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), this.numUses);
        }
        return string.Format("{0}Cost: {1}${2}", GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor), GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor), this.shredderCost);
    }
}
