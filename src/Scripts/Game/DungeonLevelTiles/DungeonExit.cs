/*
 * Makes a floor tile that asks for confirmation and then changes level: either the next level, or
 * a set level index in a named level set.
 */
using UnityEngine;

public class DungeonExit : DungeonTile {

    public bool exitToSpecificLevel;
    public string specificLevelName;
    public int specificLevelIndex;

	public override void init () {
		base.init ();

		type = DungeonTile.TileTypes.EXIT_TILE;
	}

    public virtual void steppedOnExit() {
        DungeonManager.instance.activateExitConfirm(this, "Go to next floor?");
    }

    public virtual void onExit() {
        if (exitToSpecificLevel) {
            // The static load fields are set before the transition, so they are in place when
            // finishChangingWorld reloads the scene.
            DungeonManager.loadingSpecificLevelIndex = true;
            DungeonManager.specificLevelIndexToLoad = specificLevelIndex;
            DungeonManager.currentLevelSetName = specificLevelName;
            // finishChangingWorld is passed by name as a string, so that name must match the
            // method below.
            TransitionEffect.instance.transitionIn(gameObject, "finishChangingWorld", TransitionEffect.TransitionMode.Random);
        }
        else {
            DungeonManager.instance.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
        }
    }

    public void finishChangingWorld() {
        DungeonLoader.instance.reloadDungeonScene();
        TransitionEffect.instance.transitionOut();
    }
}
