using UnityEngine;

// This trap moves a card in the deck to the top. Unlike the heal trap, this triggers
// a special player window where the player can choose a card then. 
// Use this as a base class for other kinds of traps that demand deckbuilding 
public class DungeonFrontMoveTrap : DungeonTrap {
	protected DungeonManager.GameState _lastState;
	
	override public void activateTrap() {
		base.activateTrap();
		// The state from before the trap is saved, so closing the window restores it rather than
		// forcing Running.
		_lastState = DungeonManager.instance.currentState;
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		
		DungeonManager.instance.moveToFrontCardWindow.activateMoveToFrontCardWindow(this.gameObject);
	}
	
	public void moveToFrontCardWindowClosed() {
		DungeonManager.instance.currentState = _lastState;
		// The trap works once: it leaves the floor grid and is destroyed when the window closes.
		DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
		Destroy(gameObject);
	}
}
