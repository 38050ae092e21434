/*
 * Builds an always-blocking enemy that loses one health after every duel, with a poison effect
 * shown on its own status icons. The post-duel move sets the Text state, and half a second later
 * Invoke calls finishDecay by name. finishDecay applies the loss and then either declares the win
 * or returns the turn to the player.
 */
using UnityEngine;

public class BattleDecayEnemy : Enemy {

	public override void init(){

		_blocking = true;

	}

	public override void updateHealthText(){

		base.updateHealthText();
		statusEffects.poisonEffect.activateEffect();
	}

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){
		statusEffects.poisonEffect.shake();

		GameManager.instance.spawnMagicEffect(_spriteRender,.5f,GameManager.instance.enemyColor);
		GameManager.instance.currentState = GameManager.GameState.Text;

		Invoke("finishDecay",.5f);

	}

	public void finishDecay(){
		hp--;
		GameManager.instance.enemyDamageText.setText(string.Format("-{0}",1));
		GameManager.instance.enemyDamageText.doFlipInAndOut(false);

		if (hp <= 0){
			GameManager.instance.currentState = GameManager.GameState.Won;
			GameManager.instance.actuallyFinishResolvingAttack(false);
		}else{
			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		}
	}

}
