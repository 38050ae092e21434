using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GrantCardOnWinEnemy : DungeonNPCEnemy
{
    public String cardToGrantID;
    public String afterWinChatFile;
    public Boolean dieAfterWin;
    protected Boolean _alreadyDefeated;

    public GrantCardOnWinEnemy()
    {

    }

    public override void die()
    {
        if (outroTextFile != null && outroTextFile != String.Empty)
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
