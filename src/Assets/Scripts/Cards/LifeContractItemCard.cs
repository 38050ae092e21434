/*
 * Burning this item costs the player life and then gives endurance until the duel ends.
 * performBurnEffect sets the Transition state and starts the flip-and-burn. destroySelf, while
 * burning, frees this card's slot, shifts later cards one slot left and starts doContract. That
 * coroutine applies the life loss, plays a knockback, sets playerEnduring and adds
 * disableEndurance to postDuelEvent, which clears the flag and the effect after the duel.
 */
using UnityEngine;
using System.Collections;

public class LifeContractItemCard : Card {

	protected bool _burning;
	protected bool _waitingForTween;
	
	protected GameObject _endureMagicEffect;
	
	/// <summary>
	/// Replaced in Start by the card's SpecialValue; int.Parse throws if that value is not a whole
	/// number.
	/// </summary>
	protected int _lifeToLose = 4;
	
	public override void Start() {
		base.Start();
		
		_lifeToLose = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		_burning = true;
		flipToBackAndBurn();
	}
	
	protected IEnumerator doContract() {
		GetComponent<SpriteRenderer>().enabled = false;
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.enemyColor, true);
		GameManager.instance.flavorText.setText("You give life!");
		yield return new WaitForSeconds(0.5f);
		
		float playerX = GameManager.instance.playerTile.transform.position.x;

		int damage = _lifeToLose;
		// If the cost would use up all current HP, for example 4 against 3 HP, playerEnduring is
		// raised for this one hit and cleared right after it.
		if(damage >= GameManager.instance.playerHp) {
			GameManager.instance.playerEnduring = true;
		}
		
		GameManager.instance.receiveDamageOutsideDuel(damage);
		GameManager.instance.playerEnduring = false;
		_waitingForTween = true;
		iTween.MoveTo(GameManager.instance.playerTile.gameObject, iTween.Hash("x", playerX - 1.0f,
			"time", 0.15f,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		
		while(_waitingForTween) {
			yield return 0;
		}

		iTween.MoveTo(GameManager.instance.playerTile.gameObject, iTween.Hash("x", playerX,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeInExpo));
			
			
		GameManager.instance.flavorText.setText("But you will endure!");
			
		_endureMagicEffect = GameManager.instance.spawnPersistentMagicEffect(GameManager.instance.playerTile, GameManager.instance.playerColor, true);
		yield return new WaitForSeconds(0.5f);
		// Endurance stays on from here until postDuelEvent fires disableEndurance.
		GameManager.instance.playerEnduring = true;
		/// keep playerEnduring through the duel, then remove it after
		GameManager.instance.postDuelEvent += disableEndurance;
		
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		// Calls the base version directly, because this class's override would run the burning
		// path again.
		base.destroySelf();
	}
	
	public void tweenDone() {
		_waitingForTween = false;
	}
	
	public void disableEndurance()
	{
		if(_endureMagicEffect != null) {
			Destroy(_endureMagicEffect);
		}
		GameManager.instance.playerEnduring = false;
	}
	
	public override void destroySelf()
	{
		if(!_burning) {
			base.destroySelf();
			return;
		}
		
		
		// Stays 0 if no slot matches, so the shift then starts from slot 1.
		int cardSlot = 0;
		for(int i = 0; i < GameManager.instance.cardSlots.Length; i++) {
			if(GameManager.instance.cardSlots[i] == _ourSlot) {
				cardSlot = i;
				break;
			}
		}

		removeFromSlot();

		// Each later card moves back one slot to close the gap; for example, cards in slots 3 and
		// 4 move to 2 and 3 after slot 2 is freed.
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
