/*
 * Removes itself once the first budget trigger is seen, otherwise fires as usual.
 */
using UnityEngine;

public class DavidIntroTrigger : DungeonEventTrigger
{
	public override void activateTrap()
	{
		if(GlobalManager.instance.haveWeSeenSequenceTrigger("Budget-1"))
		{
			DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
			Object.Destroy(this.gameObject);
		}
		else
		{
			base.activateTrap();			
		}
	}
}
