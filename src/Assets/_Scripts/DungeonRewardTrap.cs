/*
 * Trap that opens the add-card window for trapID under GameState.Trap. When the window closes, the
 * previous state returns, and the trap leaves the floor grid and is destroyed, so it fires once.
 */
using UnityEngine;


public class DungeonRewardTrap : DungeonTrap 
{
	public string trapID = "reward_trap_1";
	
	protected DungeonManager.GameState _lastState;
	
	public override void activateTrap ()
	{
		_lastState = DungeonManager.instance.currentState;
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;

		DungeonManager.instance.addCardWindow.activateAddCardWindow(this.gameObject, trapID);
	}
	
	public void addCardWindowClosed()
	{
		DungeonManager.instance.currentState = _lastState;
		DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
		Destroy(this.gameObject);
	}
}
