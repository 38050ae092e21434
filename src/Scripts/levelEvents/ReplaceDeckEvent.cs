/*
 * On level load, replaces the deck with newDeck, empties the discard, shuffles and refreshes. A
 * frame later it subscribes openDeckDisplay to the chat-close event and opens the deck-replaced
 * chat, so the new deck is shown once the chat is dismissed.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class ReplaceDeckEvent : LevelEvents
{
    public string[] newDeck;
    public string deckReplacedFilename = "GeneralChat/deck_replaced";

    public override void onLevelFinishedLoad ()
    {
        // Both deck and discard are cleared, so the player keeps none of the old cards.
        DungeonManager.instance.currentDeck.Clear();
        DungeonManager.instance.currentDiscard.Clear();

        // Don't just assign, it'll be by reference. Separate lists.
        foreach (string newCardID in newDeck) 
        {
            DungeonManager.instance.currentDeck.Add(newCardID);
        }

        GlobalFuncs.shuffle(DungeonManager.instance.currentDeck);
        DungeonManager.instance.deck.updateDeck ();

        StartCoroutine (chatInOneFrame());
    }

    protected IEnumerator chatInOneFrame()
    {
        // Waits one frame before opening the chat.
        yield return 0;

        // Time for Kaizo Deck!
        DungeonManager.instance.chatWindowCloseEvent += openDeckDisplay;
        DungeonManager.instance.activateChatWindow(deckReplacedFilename);
    }

    public void deckWindowClosed()
    {
        // Sets the dungeon back to Running.
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void openDeckDisplay()
    {
        DungeonManager.instance.updateDeckAndDiscardLists();
        // The window gets deck and discard joined into a fresh list, titled "Contents of Deck".
        DungeonManager.instance.deckDisplayWindow.activateDeckDisplay(gameObject, (DungeonManager.instance.currentDeck.Concat(DungeonManager.instance.currentDiscard)).ToList(), "Contents of Deck", true, true, 0);
    }
}
