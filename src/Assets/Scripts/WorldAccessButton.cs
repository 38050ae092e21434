/*
 * When pressed, stores the target world and optional spawn point in DungeonManager statics and
 * starts a transition whose callback, finishChangingWorld, reloads the dungeon scene and then
 * plays the transition out.
 */
using UnityEngine;

public class WorldAccessButton : MonoBehaviour {

	public string worldToAccess = "Test";

	public bool useCustomPlayerLocation = false;
	public Vector2 customPlayerLocation;

	public bool returnToHub = false;
	
	public void buttonPressed() {
		if (DungeonManager.instance.currentState == DungeonManager.GameState.Transition) return;

		DungeonManager.instance.playNormalClickSound();
		DungeonManager.instance.playZapSound();

		// Setting Transition before the effect starts makes the guard above drop repeat presses.
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		DungeonManager.currentLevelSetName = worldToAccess;

		if (useCustomPlayerLocation == true) {
			// When the flag is off these statics are left as they are.
			DungeonManager.useCustomPlayerLocation = true;
			DungeonManager.customPlayerLocation = customPlayerLocation;
		}

		TransitionEffect.instance.transitionIn(gameObject, "finishChangingWorld", TransitionEffect.TransitionMode.Random);
	}

	public void finishChangingWorld() {
		//load stuff
		DungeonLoader.instance.reloadDungeonScene();

		//if we're returning to the hub, set our bools so it doesn't do the intro again
		if (returnToHub == true) {
			HubIntro.haveShownIntroAlready = true;
		}
		
		TransitionEffect.instance.transitionOut();
	}
}
