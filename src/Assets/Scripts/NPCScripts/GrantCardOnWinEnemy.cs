/*
 * Makes an enemy that gives the player a card when beaten instead of dying at once: die plays the
 * outro chat when one is set and then opens the forced add-card window. When that window closes,
 * the game returns to Running and the enemy either really dies or stays, after which talking to it
 * plays afterWinChatFile.
 */
using UnityEngine;

public class GrantCardOnWinEnemy : DungeonNPCEnemy
{
    public string cardToGrantID;
    public string afterWinChatFile;
    public bool dieAfterWin;
    protected bool _alreadyDefeated;

    public override void die()
    {
        if (outroTextFile != null && outroTextFile != string.Empty)
        {
            DungeonManager.instance.chatWindowCloseEvent += grantCard;
            DungeonManager.instance.activateChatWindow(outroTextFile);
        }
        else
        {
            grantCard();
        }
    }

    public void grantCard()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        DungeonManager.instance.addCardWindow.activateForceCardWindow(this.gameObject, cardToGrantID, false);
    }

    public void addCardWindowClosed()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        if (dieAfterWin)
        {
            actuallyDie();
        }
        else
        {
            _alreadyDefeated = true;
        }
    }

    public override void onChat()
    {
        if (_alreadyDefeated)
        {
            DungeonManager.instance.activateChatWindow(afterWinChatFile);
        }
        else
        {
            base.onChat();
        }
    }
}
