/*
 * An item card that attacks when burned. performBurnEffect marks it burning and plays the
 * flip-and-burn animation. destroySelf then, instead of destroying, frees its slot, shifts the
 * later cards one slot left and runs doAttack. doAttack flies the player's symbol for the card's
 * attack type to the enemy, deals the player's power for that type, knocks the enemy back and
 * returns the symbol. It then destroys the card through the base method. advanceSequence is the
 * iTween callback that releases each wait in doAttack.
 */
using UnityEngine;
using System.Collections;

public class AttackItemCard : Card {
	protected GameManager.AttackType _attackType;
	protected bool _waitingToAdvance;
	protected bool _burning;
	// Use this for initialization

	public override void Start()
	{
		base.Start();
		// An unrecognised value leaves _attackType at its default.
		string attackType = CardsDatabase.getAttribute(cardID, "SpecialValue2");
		if(attackType == "rock")
		{
			_attackType = GameManager.AttackType.Rock;
		}
		else if(attackType == "paper")
		{
			_attackType = GameManager.AttackType.Paper;
		}
		else if(attackType == "scissors")
		{
			_attackType = GameManager.AttackType.Scissors;
		}
	}

	public override void performBurnEffect()
	{
		_burning = true;
		flipToBackAndBurn();
	}

	protected IEnumerator doAttack()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		GameObject attackSymbol = GameManager.instance.playerRockIcon.gameObject;
		// The rock icon and 1 damage are used if the type matches none of the three branches.
		int attackDamage = 1;

		if(_attackType == GameManager.AttackType.Rock)
		{
			attackSymbol = GameManager.instance.playerRockIcon.gameObject;
			attackDamage = GameManager.instance.playerRockPower;
		}
		else if(_attackType == GameManager.AttackType.Paper)
		{
			attackSymbol = GameManager.instance.playerPaperIcon.gameObject;
			attackDamage = GameManager.instance.playerPaperPower;
		}
		else if(_attackType == GameManager.AttackType.Scissors)
		{
			attackSymbol = GameManager.instance.playerScissorsIcon.gameObject;
			attackDamage = GameManager.instance.playerScissorsPower;
		}
		Vector3 symbolStartPos = attackSymbol.transform.position;
		Transform symbolStartParent = attackSymbol.transform.parent;
		// The symbol is reparented to the GameManager for the flight, so the local move to (0, 2)
		// is relative to it. The old parent and position are restored on the way back.
		attackSymbol.transform.parent = GameManager.instance.transform;
		iTween.MoveTo(attackSymbol, iTween.Hash("islocal", true, "x", 0, "y", 2, "time", 0.25f));
		yield return new WaitForSeconds(0.6f);
		GameManager.instance.flavorText.setText("Sneak Attack!");
		yield return new WaitForSeconds(0.5f);
		
		_waitingToAdvance = true;
		iTween.MoveTo(attackSymbol, iTween.Hash("x", GameManager.instance.currentEnemy.enemySprite.transform.position.x,
		                                        "y", GameManager.instance.currentEnemy.enemySprite.transform.position.y,
		                                        "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "oncompletetarget",
		                                        gameObject, "oncomplete", "advanceSequence"));
		
		// Waits one frame at a time until advanceSequence runs from the tween's oncomplete.
		while(_waitingToAdvance)
		{
			yield return 0;
		}
		GameManager.instance.flash(0.2f, GameManager.instance.playerColor);
		GameManager.instance.currentEnemy.receiveDamage(attackDamage, _attackType);
		if(GameManager.instance.currentEnemy.hp <= 0)
		{
			GameManager.instance.currentState = GameManager.GameState.Won;
		}
		
		float oldEnemyX = GameManager.instance.currentEnemy.enemySprite.transform.position.x;
		
		if(_attackType == GameManager.AttackType.Rock)
		{
			GameManager.instance.playRockHitSound();
		}
		else if(_attackType == GameManager.AttackType.Paper)
		{
			GameManager.instance.playPaperHitSound();
		}
		else if(_attackType == GameManager.AttackType.Scissors)
		{
			GameManager.instance.playScissorsHitSound();
		}
		// This wait ends on the enemy knockback's 0.15 s callback, not on the symbol's 0.25 s
		// return.
		_waitingToAdvance = true;
		attackSymbol.transform.parent = symbolStartParent;
		iTween.MoveTo(attackSymbol, iTween.Hash("x", symbolStartPos.x, "y", symbolStartPos.y, "time", 0.25f));
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, 
		              iTween.Hash("x", oldEnemyX + 1f, "time", 0.15f,
		            "oncompletetarget", gameObject, "oncomplete", "advanceSequence"));
		while(_waitingToAdvance)
		{
			yield return 0;
		}
		
		iTween.Stop(GameManager.instance.currentEnemy.enemySprite.gameObject);
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", oldEnemyX, "easetype", iTween.EaseType.easeInExpo, "time", 0.25f));
		
		GameManager.instance.finishResolvingSpell();
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		// Calls base.destroySelf because the override would start another attack while _burning is
		// set.
		base.destroySelf();
	}

	public void advanceSequence()
	{
		_waitingToAdvance = false;
	}

	public override void destroySelf()
	{
		if(_burning)
		{
			// slotIndex stays 0 if the slot is not found. Later cards shift left in ascending
			// order, so each lands in the slot just emptied: with this card in slot 1 of 4, the
			// cards in slots 2 and 3 move to 1 and 2.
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
			StartCoroutine(doAttack());
		}
		else
		{
			base.destroySelf();
		}

	}
}
