/*
 * A floor trigger that shows a chat file and, only once that chat window closes, sets the
 * manager's manaOverdose flag, adds a persistent effect to the player and removes itself.
 */
using UnityEngine;

public class DungeonManaOverdoseTrigger : DungeonTile {
	public string triggeredFilename = "Levels/[lvl]/mana_overdose_intro";
	
	override public void init() {
		base.init();
		type = DungeonTile.ACTIVATED_TRAP;
	}
	
	override public void activateTrap() {
		// Subscribing before opening the chat makes finishActivating run when the window closes.
		DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(finishActivating);
		DungeonManager.instance.activateChatWindow(triggeredFilename);
	}
	
	public void finishActivating() {
		DungeonManager.instance.manaOverdose = true;
		GameObject magicEffect = DungeonManager.instance.spawnPersistentMagicEffect(DungeonManager.instance.player.spriteRender, DungeonManager.instance.playerColor);
		// The effect is parented to the current generator.
		magicEffect.transform.parent = DungeonManager.instance.currentGenerator.transform;
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		DungeonManager.instance.removeFloorTileFromGrid(_gridPos);	
		Destroy(gameObject);
	}
}
