/*
 * One-shot pickup tile: when triggered, it adds manaAmount to the player's MP and shows fly-text
 * and a magic effect.
 */
using UnityEngine;

public class DungeonManaFloorTile : DungeonTile {
	public int manaAmount = 3;
	
	override public void init() {
		base.init();
		type = DungeonTile.ACTIVATED_TRAP;
	}
	
	override public void activateTrap() {
		DungeonManager.instance.playerMp += manaAmount;
		DungeonManager.instance.spawnBlueFlyText(transform.position, string.Format("+{0}MP", manaAmount), DungeonManager.instance.playerMpText.gameObject, new Vector2(2f, -0.4f));
		DungeonManager.instance.spawnMagicEffect(DungeonManager.instance.player.spriteRender, 0.2f, DungeonManager.instance.playerColor, false);
		// The tile is taken off the grid and then destroyed, so its bonus is granted once.
		DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
		Destroy(gameObject);
	}
}
