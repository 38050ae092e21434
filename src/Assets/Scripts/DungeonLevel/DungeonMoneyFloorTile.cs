/*
 * A floor tile that pays moneyAmount once when it is triggered. activateTrap adds the money, shows
 * fly text, plays the cash sound and flashes the player. It then removes itself from the floor
 * grid and destroys its object, so it cannot pay a second time.
 */
using UnityEngine;

public class DungeonMoneyFloorTile : DungeonTile
{
	public int moneyAmount = 20;
	
	// ------------------------------------------------------------------------------------
	// Unity Interface

    public override void init()
    {
        base.init();
        type = DungeonTile.ACTIVATED_TRAP;
    }

	override public void activateTrap()
	{
		DungeonManager.instance.playerMoney += moneyAmount;
		DungeonManager.instance.spawnNeutralFlyText(transform.position, string.Format("+${0}", moneyAmount), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2.0f, -0.4f));
		DungeonManager.instance.playCashSound();
		
		DungeonManager.instance.spawnMagicEffect(DungeonManager.instance.player.spriteRender, 0.1f, DungeonManager.instance.neutralColor, false);
        DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
		Destroy(gameObject);
	}
}
