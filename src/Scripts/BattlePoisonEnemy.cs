/*
 * Poisons the player: the player's poison status is kept active, and after every duel the enemy
 * switches to the Text state. Half a second later Invoke calls finishPoison, which deals one
 * damage. The turn passes back only if the player still has health; otherwise the state is left
 * unchanged here.
 */
using UnityEngine;

public class BattlePoisonEnemy : Enemy {

	public override void updateHealthText(){

		base.updateHealthText();
		GameManager.instance.playerStatusEffects.poisonEffect.activateEffect();
	}

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){
		GameManager.instance.playerStatusEffects.poisonEffect.shake();

		GameManager.instance.spawnMagicEffect(_spriteRender,.5f,GameManager.instance.enemyColor);
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile,.5f,GameManager.instance.enemyColor);
		GameManager.instance.currentState = GameManager.GameState.Text;

		Invoke("finishPoison",.5f);

	}

	public void finishPoison(){
		GameManager.instance.receiveDamageOutsideDuel(1);
		if (GameManager.instance.playerHp > 0){
			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		}
	}

}
