/*
 * On level load, shuffles the discard into the back of the deck, drops a "death" card if the deck
 * holds one, and refreshes the deck. It then puts the dungeon in Transition and opens the outro
 * chat half a second later.
 */
using UnityEngine;

public class BurnoutEvent : LevelEvents
{
    public string manaOutroChat = "Levels/[lvl]/Chat/mana_overdose_outro";
    public override void onLevelFinishedLoad ()
    {
        DungeonManager.instance.deck.shuffleDiscardIntoBackOfDeck();
        DungeonManager.instance.updateDeckAndDiscardLists();

        if(DungeonManager.instance.currentDeck.Contains("death"))
        {
            DungeonManager.instance.currentDeck.Remove("death");
        }

        DungeonManager.instance.deck.updateDeck();

        // The Transition state holds the dungeon during the 0.5 second delay before the chat
        // opens.
        DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
        // Invoke finds doChat by name, so the string must match the method.
        Invoke ("doChat",0.5f);
        
    }

    public void doChat()
    {
        DungeonManager.instance.activateChatWindow(manaOutroChat);
    }
}
