/*
 * Warp that teleports the player to warpPos instead of loading a room, keeping the base trap's
 * half-second shroud delay. It moves the player in the creature grid and on screen, plays a zap,
 * hides the shroud, returns to Running and resets its puzzle spawner.
 */
using UnityEngine;

public class DungeonEncounterWarpTeleporter : DungeonEncounterWarp
{
	public Vector2 warpPos;
	public SweeperPuzzleSpawner mySpawner;

    public override void enterEncounter() {
		DungeonPlayer player = DungeonManager.instance.player;
		DungeonManager.instance.moveCreaturePoint(player.gridPos, warpPos);
		player.gridPos = warpPos;
		Vector2 warpActualPos = DungeonManager.instance.toActualCoord(warpPos);
		player.x = warpActualPos.x;
		player.y = warpActualPos.y;
		player.moveToPoint(warpActualPos, player.defaultMoveSpeed);
		DungeonManager.instance.piecesMoving = true;
		
		Instantiate(zapPrefab, player.transform.position - Vector3.forward*.10f, Quaternion.identity);
		DungeonManager.instance.playZapSound();
		voidShroudObj.SetActive(false);
		if (hidden) {
			_anim.Play("VoidHidden");
		}

		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		
		mySpawner.resetPuzzle();
    }
}
