/*
 * Builds a blocking enemy that takes its own attack's power as damage after any duel the player
 * did not win. chooseAttack remembers the power of the chosen attack. The post-duel move switches
 * to the Text state, and half a second later Invoke calls finishHurtSelf. finishHurtSelf applies
 * the loss, then ends the battle or returns the turn.
 */
using UnityEngine;

public class BattleHurtsSelfEnemy : Enemy {

	protected int _lastDamageDealt = 1;

	public override void init(){
		_blocking = true;
	}

	public override void chooseAttack(){
		base.chooseAttack();
		if (_attackChoice == GameManager.AttackType.Rock){
			_lastDamageDealt = _rockPower;
		}else if (_attackChoice == GameManager.AttackType.Paper){
			_lastDamageDealt = _paperPower;
		}else if (_attackChoice == GameManager.AttackType.Scissors){
			_lastDamageDealt = _scissorsPower;
		}
	}

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){
		// A zero or negative power skips the self-damage and leaves the state unchanged.
		if (lastDuelResult != GameManager.DuelResult.PlayerWon && _lastDamageDealt > 0){
			GameManager.instance.spawnMagicEffect(_spriteRender,.5f,GameManager.instance.enemyColor);
			GameManager.instance.currentState = GameManager.GameState.Text;

			Invoke("finishHurtSelf",.5f);
		}
	}

	public void finishHurtSelf(){
		hp -= _lastDamageDealt;
		GameManager.instance.enemyDamageText.setText(string.Format("-{0}",_lastDamageDealt));
		GameManager.instance.enemyDamageText.doFlipInAndOut(false);

		if (hp <= 0){
			GameManager.instance.currentState = GameManager.GameState.Won;
			GameManager.instance.actuallyFinishResolvingAttack(false);
		}else{
			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		}
	}
}
