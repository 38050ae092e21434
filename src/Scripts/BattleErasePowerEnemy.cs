/*
 * Wipes the player's rock, paper and scissors power to zero at two points: when the enemy's info
 * window first closes, and again after every duel. Both paths send x0 fly text from the enemy
 * sprite and play a magic effect. In Action mode the text goes to each power label; otherwise it
 * goes to the spell card pile. BattleShieldAndBuffEnemy reuses the post-duel wipe through its base
 * call.
 */
using UnityEngine;

public class BattleErasePowerEnemy : Enemy {

     public override void onInfoWindowClosedFirstTime()
     {
         // This first wipe lands before any duel, so the opening round already starts at zero
         // power.
         GameManager.instance.playerRockPower = 0;
        GameManager.instance.playerPaperPower = 0;
        GameManager.instance.playerScissorsPower = 0;
        if (GameManager.instance.currentActionMode == GameManager.ActionMode.Action){
          GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.playerRockPowerText.gameObject);
          GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.playerPaperPowerText.gameObject);
          GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.playerScissorsPowerText.gameObject);
        }else{
               GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.spellCardPile.gameObject);
        }
          GameManager.instance.spawnMagicEffect(_spriteRender);
     }

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){

		GameManager.instance.playerRockPower = 0;
		GameManager.instance.playerPaperPower = 0;
		GameManager.instance.playerScissorsPower = 0;
          if (GameManager.instance.currentActionMode == GameManager.ActionMode.Action){
               GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.playerRockPowerText.gameObject);
               GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.playerPaperPowerText.gameObject);
               GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.playerScissorsPowerText.gameObject);
          }else{
               GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x0}",GameManager.instance.spellCardPile.gameObject);
          }
		GameManager.instance.spawnMagicEffect(_spriteRender);
	
	}

}
