/*
 * Runs the base setup, then blocks for the whole fight.
 */
using UnityEngine;

public class BattleInvincibleEnemy : Enemy {

	public override void init(){
		base.init();
		_blocking = true;
	}

}
