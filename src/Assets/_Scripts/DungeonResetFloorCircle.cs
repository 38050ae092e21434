/*
 * Exit tile asking "Reset Floor?"; confirming restores the floor's money and restarts the floor.
 */
using UnityEngine;

public class DungeonResetFloorCircle : DungeonExit 
{
	public override void steppedOnExit()
	{
		DungeonManager.instance.activateExitConfirm(this, "Reset Floor?");
	}

	public override void onExit ()
	{
		DungeonManager.instance.restoreCurrentFloorMoney();
		DungeonManager.instance.startRestoringCurrentFloor();
	}
}
