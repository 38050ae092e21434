/*
 * Burning this item heals the opponent to full, then shields the player until the duel ends. After
 * the burn, destroySelf frees this card's slot, shifts later cards one slot left and starts
 * doContract. That coroutine restores the enemy's HP and shows the amount healed. It then spawns a
 * lasting effect, sets playerBlocking and adds disableShield to postDuelEvent, which clears both
 * after the duel.
 */
using UnityEngine;
using System.Collections;

public class ShieldContractItemCard : Card {

	protected bool _burning;
	protected bool _waitingForTween;
	
	protected GameObject _shieldMagicEffect;
	
	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		_burning = true;
		flipToBackAndBurn();
	}
	
	protected IEnumerator doContract() {
		GetComponent<SpriteRenderer>().enabled = false;
		GameManager.instance.flavorText.setText("Your opponent heals!");
		GameManager.instance.spawnMagicEffect(GameManager.instance.currentEnemy.enemySprite, 0.5f, GameManager.instance.playerColor, true);
		yield return new WaitForSeconds(0.5f);
		// Amount healed is the missing HP, so an enemy at 7 of 20 shows "+13HP".
		int hpRecovered = GameManager.instance.currentEnemy.maxHp - GameManager.instance.currentEnemy.hp;
		GameManager.instance.currentEnemy.hp = GameManager.instance.currentEnemy.maxHp;
		GameManager.instance.enemyDamageText.setText(string.Format("+{0}HP", hpRecovered));
		GameManager.instance.enemyDamageText.doFlipInAndOut(false);
		yield return new WaitForSeconds(0.5f);
		GameManager.instance.flavorText.setText("You are protected from damage!");
		_shieldMagicEffect = GameManager.instance.spawnPersistentMagicEffect(GameManager.instance.playerTile, GameManager.instance.playerColor, true);
		yield return new WaitForSeconds(0.5f);
		// Blocking is set only after both half-second pauses and stays on until postDuelEvent
		// fires disableShield.
		GameManager.instance.playerBlocking = true;
		GameManager.instance.postDuelEvent += disableShield;
		
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		// Calls the base version directly, because this class's override would run the burning
		// path again.
		base.destroySelf();
	}
	
	public void tweenDone() {
		_waitingForTween = false;
	}
	
	public void disableShield()
	{
		if(_shieldMagicEffect != null) {
			Destroy(_shieldMagicEffect);
		}
		GameManager.instance.playerBlocking = false;
	}
	
	public override void destroySelf()
	{
		if(!_burning) {
			base.destroySelf();
			return;
		}
		
		
		// Stays 0 if no slot matches; later cards each move down one slot to fill the gap.
		int cardSlot = 0;
		for(int i = 0; i < GameManager.instance.cardSlots.Length; i++) {
			if(GameManager.instance.cardSlots[i] == _ourSlot) {
				cardSlot = i;
				break;
			}
		}

		removeFromSlot();

		for(int i = cardSlot + 1; i < GameManager.instance.cardSlots.Length; i++) {
			if(GameManager.instance.cardSlots[i].hasCard) {
				Card currCard = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
				currCard.removeFromSlot();
				currCard.moveToSlot(GameManager.instance.cardSlots[i - 1]);
			}
		}
	
		StartCoroutine(doContract());
	}
}
