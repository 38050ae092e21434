using UnityEngine;
using System.Collections;

public class Charge : MonoBehaviour {
	public EscortStageDirector myDirector;
	/// <summary>
	/// Added per charge, then clamped to maxScottMp. At 50 with a max of 100, the result is 100,
	/// though the fly text still shows +60.
	/// </summary>
	protected int _chargeMp = 60;
	
	/// <summary>
	/// Call when we should check if our button is pressed.
	/// </summary>
	public void buttonPressed() {
		// No MP check, since charging costs none.
		if (GameManager.instance == null || !GameManager.instance.isPlayerTurn)
			return;
		
		// check with our director for an override
		if (myDirector.chargeOverride()) {
			return;
		}
		
		StartCoroutine(doChargeSequence());
	}

	/// <summary>
	/// Scripting function to cast a charge spell
	/// </summary>
	public void castCharge() {
		// Skips the turn and override checks.
		StartCoroutine(doChargeSequence());
	}

	/// <summary>
	/// Does the charge sequence.
	/// </summary>
	/// <returns>The charge sequence.</returns>
	protected IEnumerator doChargeSequence() {
		EscortStageDirector.scottMp += _chargeMp;
		if (EscortStageDirector.scottMp > EscortStageDirector.maxScottMp)
			EscortStageDirector.scottMp = EscortStageDirector.maxScottMp;
		GameManager.instance.spawnBlueFlyText(transform.position, 
		                                      string.Format("+{0}", _chargeMp),
		                                      myDirector.scottStats.manaText.gameObject,
		                                      new Vector2(2f, -0.4f));
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.playerColor, true);
		
		GameManager.instance.flavorText.setText("Scott E charges up!");
		GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
		yield return new WaitForSeconds(0.5f); // wait for effect!
		
		// Charging never ends the fight. It always passes the turn to the enemy.
		GameManager.instance.playerAttackChoice = GameManager.AttackType.None;
		GameManager.instance.currentEnemy.Invoke("chooseAttack", 0.4f);
	}
}
