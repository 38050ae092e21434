/*
 * As a trap, opens the delete-card window, but only if the deck and discard together hold at least
 * MIN_CARDS_FOR_DELETE cards. Below that it shows a chat and stays on the map. When the window
 * closes, deleteCardWindowClosed restores the saved game state, takes the tile off the grid and
 * destroys the trap.
 */
using System.Linq;
using UnityEngine;

public class DungeonDeleteTrap : DungeonTrap
{
    public const int MIN_CARDS_FOR_DELETE = 4;

    protected DungeonManager.GameState _lastState;

    public override void activateTrap()
    {
        base.activateTrap();
        int deckCount = DungeonManager.instance.deck.deckList.Count + DungeonManager.instance.deck.discardList.Count;
        if(deckCount < MIN_CARDS_FOR_DELETE)
        {
            DungeonManager.instance.activateChatWindow("GeneralChat/notenoughcardstodelete");
            return;
        }
        // Saved so that deleteCardWindowClosed can restore whatever state was active before the
        // Trap state.
        _lastState = DungeonManager.instance.currentState;
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;

        DungeonManager.instance.deleteCardWindow.activateDeleteCardWindow(this.gameObject);
    }

    public void deleteCardWindowClosed()
    {
        DungeonManager.instance.currentState = _lastState;
        DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
        // remove the trap from the map
        Destroy(this.gameObject);
    }
}
