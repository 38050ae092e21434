using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkingBossPrereqEnemy : DungeonQuestNPC
{
    public UnityEngine.Vector2[] questCompletePath;
    public String firstSageCard = "tom_card";
    public String secondSageCard = "snake_card";
    public String thirdSageCard = "fire_card";

    public NetworkingBossPrereqEnemy()
    {

    }

    protected override Boolean isQuestComplete()
    {
        if (!_haveChatted)
        {
            return false;
        }
        else if (!DungeonManager.instance.currentDeck.Contains(firstSageCard) &&
            !DungeonManager.instance.currentDiscard.Contains(firstSageCard))
        {
            return false;
        }
        else if (!DungeonManager.instance.currentDeck.Contains(secondSageCard) &&
            !DungeonManager.instance.currentDiscard.Contains(secondSageCard))
        {
            return false;
        }
        else if (!DungeonManager.instance.currentDeck.Contains(thirdSageCard) &&
            !DungeonManager.instance.currentDiscard.Contains(thirdSageCard))
        {
            return false;
        }
        return true;
    }

    protected override void onCompletedQuest()
    {
        followPath(questCompletePath, defaultMoveSpeed, true, null);
        DungeonManager.instance.addMovingPiece(this);
        DungeonManager.instance.piecesMoving = true;
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }
}
