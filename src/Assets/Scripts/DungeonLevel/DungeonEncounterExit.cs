/*
 * Exit from an encounter room: stepping on it asks to return, and confirming fades the battle
 * audio and starts leaving.
 */
using UnityEngine;

public class DungeonEncounterExit : DungeonExit {

    public override void steppedOnExit() {
        DungeonManager.instance.activateExitConfirm(this, "Return to Office?");
    }

    public override void onExit() {
        GlobalAudio.instance.fadeOutBattleAudio();
		DungeonManager.instance.startLeavingEncounterRoom();
	}
}
