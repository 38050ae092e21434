/*
 * Runs a blacksmith NPC that asks for high-quality paper and trades a reward card for it. Every
 * chat resets the outcome flags and hooks requestCard to chat close, which opens card selection
 * with this object as receiver for the selectCardWindow callbacks. A card in validPaperCards is
 * delayed, burned and the window closed, then the granted chat and the forced add-card window give
 * cardToGrant. Any other card is shaken, returned and the window closed, then a chat says whether
 * it was low-quality paper or not paper at all.
 */
using UnityEngine;

public class PaperRequestBlacksmith : DungeonNPC
{
    protected string _wrongCardFile;
    protected bool _grantedCard;
    protected bool _choseWrongCard;

    /// <summary>
    /// Exact ids accepted; any other id starting with "paper" counts as low-quality.
    /// </summary>
    public string[] validPaperCards = new string[] {"paper_4", "paper_5", "paper_6", "paper_ace"};
    public string requestWindowText = "High Quality Paper?";
    public string cardJustGrantedFile = "Levels/[lvl]/Chat/paper_request_granted";
    public string cardToGrant = "burn_contract_item";
    public string wrongCardNotPaperFile = "Levels/[lvl]/Chat/paper_request_not_paper";
    public string wrongCardLowQuality = "Levels/[lvl]/Chat/paper_request_low_quality";

    public override void onChat()
    {
        DungeonManager.instance.chatWindowCloseEvent += requestCard;
        // Reset on every chat, so the request can be made again and an earlier result does not
        // carry over.
        _grantedCard = false;
        _choseWrongCard = false;
        base.onChat();
    }

    public void requestCard()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        string requestText = string.Format("{0}{1}",
            GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor),
            requestWindowText);
        DungeonManager.instance.selectCardWindow.activateSelectCardWindow(this.gameObject, requestText);
    }

    /// <summary>
    /// Exact, case-sensitive match against validPaperCards; an empty array accepts nothing.
    /// </summary>
    protected bool isValidCard(string cardID)
    {
        foreach (string validCard in validPaperCards)
        {
            if (validCard == cardID)
            {
                return true;
            }
        }
        return false;
    }

    public void selectCardWindowCardSelected()
    {
        if (isValidCard(DungeonManager.instance.selectCardWindow.selectedCard.cardID))
        {
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(
                string.Format("{0}That's it!",
                GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.delayCard();
            _grantedCard = true;
        }
        else
        {
            // e.g. paper_2 is not in the list but starts with "paper", so it gets the low-quality
            // chat.
            if (DungeonManager.instance.selectCardWindow.selectedCard.cardID.StartsWith("paper"))
            {
                _wrongCardFile = wrongCardLowQuality;
            }
            else
            {
                _wrongCardFile = wrongCardNotPaperFile;
            }
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(
                string.Format("{0}That's not it!",
                GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.shakeCard();
            _choseWrongCard = true;
        }
    }

    public void selectCardWindowCardDelayed()
    {
        DungeonManager.instance.selectCardWindow.burnCard();
    }

    public void selectCardWindowCardBurned()
    {
        DungeonManager.instance.selectCardWindow.closeSelectWindow();
    }

    public void selectCardWindowCardShaked()
    {
        DungeonManager.instance.selectCardWindow.returnCardAndClose();
    }

    public void selectCardWindowClosed()
    {
        // With neither flag set the game goes back to Running; a wrong card plays its explanation
        // chat, and a valid card starts the reward, neither of which resets the state here.
        if (!_grantedCard && !_choseWrongCard)
        {
            DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        }
        else if (!_grantedCard && _choseWrongCard)
        {
            DungeonManager.instance.activateChatWindow(_wrongCardFile);
        }
        else if (_grantedCard)
        {
            onCardGranted();
        }
    }

    protected virtual void onCardGranted()
    {
        DungeonManager.instance.chatWindowCloseEvent += grantRewardCard;
        DungeonManager.instance.activateChatWindow(cardJustGrantedFile);
    }

    public void grantRewardCard()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        DungeonManager.instance.addCardWindow.activateForceCardWindow(this.gameObject, cardToGrant, false);
    }

    public void addCardWindowClosed()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }
}
