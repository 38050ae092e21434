/*
 * Puts the game into Transition at once, then after half a second deals damage equal to the
 * player's current HP outside the duel and triggers a big screen shake.
 */
using UnityEngine;

public class DeathCard : Card
{
	public override void performEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;

		Invoke("performDeath", 0.5F);
	}

	public void performDeath()
	{
		// First, receive lethal amount of damage.
		int lethalDamage = GameManager.instance.playerHp;
		GameManager.instance.receiveDamageOutsideDuel(lethalDamage);

		Camera.main.GetComponent<ScreenShake>().bigShake();
	}
}
