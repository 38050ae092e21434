/*
 * Runs an NPC that asks the player to show one specific card and gives a reward card in return. A
 * first chat hooks requestCard to chat close, which opens the card selection window with this
 * object as receiver. That window calls back the selectCardWindow methods, which delay and burn a
 * card matching desiredCard or shake and return any other. Closing after a match plays the granted
 * chat, then the forced add-card window gives cardToGrant; from then on chats play afterChatFile
 * only.
 */
using UnityEngine;

public class CardRequestNPC : DungeonNPC
{
    public string requestWindowText;
    public string cardJustGrantedFile;
    public string afterChatFile;
    public string desiredCard;
    public string cardToGrant;
    protected bool _grantedCard;

    public override void onChat()
    {
        if (_grantedCard)
        {
            chatFilename = afterChatFile;
            DungeonManager.instance.activateChatWindow(chatFilename);
        }
        else
        {
            DungeonManager.instance.chatWindowCloseEvent += requestCard;
            base.onChat();
        }
    }

    public void requestCard()
    {
        // Trap state holds the game while selection is open; Running returns when the window
        // closes without a match or after the reward window closes.
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        string requestText = string.Format("{0}{1}",
            GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor),
            requestWindowText);
        DungeonManager.instance.selectCardWindow.activateSelectCardWindow(this.gameObject, requestText);
    }

    public void selectCardWindowCardSelected()
    {
        // Matched by cardID: a match delays the card, whose callback burns it and closes the
        // window; a mismatch shakes it, and the shake callback returns it.
        if (DungeonManager.instance.selectCardWindow.selectedCard.cardID == desiredCard)
        {
            _grantedCard = true;
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(
                string.Format("{0}That's it!",
                GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.delayCard();
        }
        else
        {
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(
                string.Format("{0}That's not it!",
                GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.shakeCard();
        }
    }

    public void selectCardWindowCardBurned()
    {
        DungeonManager.instance.selectCardWindow.closeSelectWindow();
    }

    public void selectCardWindowCardShaked()
    {
        DungeonManager.instance.selectCardWindow.returnCard();
    }

    public void selectCardWindowCardDelayed()
    {
        DungeonManager.instance.selectCardWindow.burnCard();
    }

    public void selectCardWindowClosed()
    {
        // Without a match the game goes back to Running; after a match the state is not reset here
        // but only once the reward window closes.
        if (!_grantedCard)
        {
            DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        }
        else
        {
            onCardGranted();
        }
    }

    /// <summary>
    /// Virtual so a subclass can change what follows a successful hand-over.
    /// </summary>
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
