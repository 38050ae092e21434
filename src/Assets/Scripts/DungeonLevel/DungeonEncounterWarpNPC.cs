/*
 * NPC that offers a doorway into a fixed encounter room. onChat hooks startEncounterConfirm to the
 * chat close, so a yes/no prompt follows the chat; yes places the shroud over the player and half
 * a second later loads EncounterRooms/encounterRoom, passing this NPC instead of a warp.
 */
using UnityEngine;

public class DungeonEncounterWarpNPC : DungeonNPCEnemy {
	public string encounterRoom;
	public GameObject voidShroudObj;

	public string confirmMessage = "Step into office?";

	public override void onChat() {
        DungeonManager.instance.chatWindowCloseEvent += startEncounterConfirm;

		// After the first chat, introTextFile is overwritten by repeatTextFile when one is set, so
		// every later chat shows the repeat text.
		if (_haveSeenIntro && repeatTextFile != string.Empty && repeatTextFile != null) {
			introTextFile = repeatTextFile;
		}
		_haveSeenIntro = true;
        DungeonManager.instance.activateChatWindow(introTextFile);
	}

	public override void die() {
		if (voidShroudObj != null) {
			voidShroudObj.SetActive(false);
		}

		base.die();
	}

    public void startEncounterConfirm() {
        // The window calls startEncounter or dontStartEncounter by name.
        DungeonManager.instance.chatWindow.activateConfirmWindow(this.gameObject, confirmMessage, "startEncounter", "dontStartEncounter");
    }


	public void startEncounter() {
		voidShroudObj.transform.position = DungeonManager.instance.player.transform.position;
		voidShroudObj.SetActive(true);
		
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		Invoke("finishEnterEncounter", .5f);
	}
    public void finishEnterEncounter() {
		string encounterRoomFilename = string.Format("EncounterRooms/{0}", encounterRoom);

		GameObject encounterRoomObject = (GameObject)Resources.Load(encounterRoomFilename, typeof(GameObject));

		DungeonManager.instance.startEnteringEncounterRoom(encounterRoomObject, null, this);
    }

    public void dontStartEncounter() {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

}
