/*
 * One-shot pickup tile: when triggered, it adds healthAmount to the player's HP and shows fly-text
 * and a magic effect.
 */
using UnityEngine;

public class DungeonHealthFloorTile : DungeonTile {
	public int healthAmount = 2;
	
	override public void init() {
		base.init();
		type = DungeonTile.ACTIVATED_TRAP;
	}
	
	override public void activateTrap() {
		DungeonManager.instance.playerHp += healthAmount;
		DungeonManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}HP", healthAmount), DungeonManager.instance.playerHealthText.gameObject, new Vector2(2f, -0.4f));
		DungeonManager.instance.spawnMagicEffect(DungeonManager.instance.player.spriteRender, 0.2f, DungeonManager.instance.enemyColor, false);
		// The tile is taken off the grid and then destroyed, so its bonus is granted once.
		DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
		Destroy(gameObject);
	}
}
