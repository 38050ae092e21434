/*
 * An item card that, when burned, switches to Transition. After the same slot shifting as the
 * attack item, it runs doBurn: the enemy takes SpecialValue magic damage, and if the enemy
 * survives, the player takes the same amount. tweenDone is the iTween callback that ends each
 * knockback wait.
 */
using UnityEngine;
using System.Collections;

public class BurnItemCard : Card {
	protected int _damageToDeal;
	protected bool _burning;
	protected bool _waitingForTween;
	// Use this for initialization
	public override void Start () {
		base.Start();
		// int.Parse throws if SpecialValue is not an integer.
		_damageToDeal = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}

	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		_burning = true;
		flipToBackAndBurn();
	}

	protected IEnumerator doBurn()
	{
		// Hides the card's own sprite while the coroutine keeps running on this object.
		GetComponent<SpriteRenderer>().enabled = false;
		GameManager.instance.flavorText.setText("All are burned!");
		float centerX = (GameManager.instance.playerTile.transform.position.x + GameManager.instance.currentEnemy.enemySprite.transform.position.x) / 2f;
		GameManager.instance.spawnMagicEffect(GameManager.instance.currentEnemy.enemySprite, 0.5f, GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(0.5f);
		
		float enemyX = GameManager.instance.currentEnemy.enemySprite.transform.position.x;
		GameManager.instance.currentEnemy.receiveDamage(_damageToDeal, GameManager.AttackType.Magic);
		GameManager.instance.playScissorsHitSound();
		_waitingForTween = true;
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", enemyX + 1f, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "tweenDone"));
		while(_waitingForTween)
		{
			yield return 0;
		}
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", enemyX, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo));
		
		// A defeated enemy ends the coroutine here, before the player is hurt and before the base
		// destroy.
		if(GameManager.instance.currentEnemy.hp <= 0)
		{
			GameManager.instance.currentState = GameManager.GameState.Won;
			GameManager.instance.finishResolvingSpell();
			yield break;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(0.5f);
		
		float playerX = GameManager.instance.playerTile.transform.position.x;
		GameManager.instance.receiveDamageOutsideDuel(_damageToDeal);
		_waitingForTween = true;
		iTween.MoveTo(GameManager.instance.playerTile.gameObject, iTween.Hash("x", playerX - 1f, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "tweenDone"));
		// Checked right after the damage, so a lost game stops without waiting for the tween or
		// restoring PlayerTurn.
		if(GameManager.instance.currentState == GameManager.GameState.JustLost)
		{
			yield break;
		}
		while(_waitingForTween)
		{
			yield return 0;
		}
		
		iTween.MoveTo(GameManager.instance.playerTile.gameObject, iTween.Hash("x", playerX, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo));
		
		GameManager.instance.flavorText.setText("Choose your action!");
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		// Calls the base method so the override does not restart doBurn.
		base.destroySelf();
	}

	public void tweenDone()
	{
		_waitingForTween = false;
	}

	public override void destroySelf()
	{
		if(_burning)
		{
			// Same shift as the attack item: slotIndex defaults to 0 and later cards move one slot
			// left.
			int slotIndex = 0;
			for(int i = 0; i < GameManager.instance.cardSlots.Length; i++)
			{
				if(GameManager.instance.cardSlots[i] == _ourSlot)
				{
					slotIndex = i;
					break;
				}
			}
			removeFromSlot();
			for(int i = slotIndex + 1; i < GameManager.instance.cardSlots.Length; i++)
			{
				if(GameManager.instance.cardSlots[i].hasCard)
				{
					Card leftCard = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
					leftCard.removeFromSlot();
					leftCard.moveToSlot(GameManager.instance.cardSlots[i-1]);
				}
			}
			StartCoroutine(doBurn());
		}
		else
		{
			base.destroySelf();
		}
	}
}
