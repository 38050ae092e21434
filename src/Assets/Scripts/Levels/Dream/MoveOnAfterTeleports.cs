/*
 * Each running frame, switches to the next level with a random transition once the shared teleport
 * count reaches neededTeleports.
 */
using UnityEngine;

public class MoveOnAfterTeleports : MonoBehaviour {
	public int neededTeleports = 10;

	// Update is called once per frame
	void Update () {
		if (DungeonManager.instance.currentState == DungeonManager.GameState.Running) {
			if (NormalTeleporter.numTeleports >= neededTeleports) {
				DungeonManager.instance.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
			}
		}
	}
}
