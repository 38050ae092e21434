/*
 * Each sub-move lowers the player's rock, paper and scissors power by one, then shows -1 fly text
 * and a magic effect from the enemy sprite. In Action mode one text flies to each power label; in
 * any other mode a single text flies to the spell card pile.
 */
using UnityEngine;

public class BattleDebuffEnemy : Enemy {

	public override void performSubMove(){

		GameManager.instance.playerRockPower--;
		GameManager.instance.playerPaperPower--;
		GameManager.instance.playerScissorsPower--;
          if (GameManager.instance.currentActionMode == GameManager.ActionMode.Action){
     		GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"-1}",GameManager.instance.playerRockPowerText.gameObject);
     		GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"-1}",GameManager.instance.playerPaperPowerText.gameObject);
     		GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"-1}",GameManager.instance.playerScissorsPowerText.gameObject);
          }else{
               GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"-1}",GameManager.instance.spellCardPile.gameObject);
          }
		GameManager.instance.spawnMagicEffect(_spriteRender);

	}

}
