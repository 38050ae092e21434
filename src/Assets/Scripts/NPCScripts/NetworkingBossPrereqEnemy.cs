/*
 * Quest NPC whose quest counts as done once the player has chatted with it and each of the three
 * sage cards sits in the current deck or the discard pile. On completion it walks
 * questCompletePath, registers itself as a moving piece and sets the dungeon back to Running.
 */
using UnityEngine;

public class NetworkingBossPrereqEnemy : DungeonQuestNPC
{
    public UnityEngine.Vector2[] questCompletePath;
    public string firstSageCard = "tom_card";
    public string secondSageCard = "snake_card";
    public string thirdSageCard = "fire_card";

    protected override bool isQuestComplete()
    {
        // Checks return false at the first failure; a card in either pile counts, e.g. fire_card
        // only in the discard still passes.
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
