/*
 * A spell card that acts on the player's turn when there is enough MP. It spends _mpCost, starts a
 * magic trail and, one second later, runs an iTween chain. performAttack lunges the player tile to
 * the enemy. returnFromPlayerHit deals the damage and knocks the enemy back while the player
 * returns. finishResolvingSpell eases the enemy back and ends the spell. Each step starts the next
 * through an oncomplete callback on this object.
 */
using UnityEngine;

public class ActionAttackCard : SpellCard {
	protected int _damage;
	public GameObject magicTrailPrefab;
	protected GameObject _magicTrail;

	protected float _oldPlayerX;
	protected float _oldEnemyX;

	public override void Start()
	{
		base.Start();
		cardText.color = DungeonManager.instance.playerColor;
		// Damage comes from SpecialValue2; int.Parse throws if it is not an integer.
		_damage = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue2"));
	}

	public override void performEffect()
	{
		if(GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost)
		{
			return;
		}
		GameManager.instance.playerMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format ("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2f, -0.3f));
		GameManager.instance.flavorText.setText("You cast a damaging spell!");
		GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
		_magicTrail = Instantiate(magicTrailPrefab);
		_magicTrail.GetComponent<MagicTrail>().target = GameManager.instance.playerTile;

		Invoke("performAttack", 1f);
	}

	public void performAttack()
	{
		// The player's x is saved so that returnFromPlayerHit can tween back to it.
		_oldPlayerX = GameManager.instance.playerTile.transform.position.x;
		iTween.MoveTo(GameManager.instance.playerTile.gameObject,iTween.Hash("x", GameManager.instance.currentEnemy.enemySprite.transform.position.x, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "returnFromPlayerHit"));
	}
	
	public void returnFromPlayerHit()
	{
		GameManager.instance.flash(0.2f, GameManager.instance.playerColor);
		GameManager.instance.currentEnemy.receiveDamage(_damage, GameManager.AttackType.Magic);
		// Won is set here, but the rest of the sequence still plays out.
		if(GameManager.instance.currentEnemy.hp <= 0)
		{
			GameManager.instance.currentState = GameManager.GameState.Won;
		}
		
		_oldEnemyX = GameManager.instance.currentEnemy.enemySprite.transform.position.x;
		
		GameManager.instance.playPaperHitSound();
		
		iTween.MoveTo(GameManager.instance.playerTile.gameObject,
		              iTween.Hash("x", _oldPlayerX, "time", 0.15f, "easetype", iTween.EaseType.easeOutExpo, 
		            "oncompletetarget", gameObject, "oncomplete", "finishResolvingSpell"));
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", _oldEnemyX + 1f, "time", 0.15f));
	}

	public void finishResolvingSpell()
	{
		// Any knockback tween still running is stopped before the ease back to the saved x starts.
		iTween.Stop(GameManager.instance.currentEnemy.enemySprite.gameObject);
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", _oldEnemyX, "easetype", iTween.EaseType.easeInExpo, "time", 0.25f));
		
		GameManager.instance.finishResolvingSpell();
		
		if(_magicTrail != null)
		{
			Destroy (_magicTrail);
			_magicTrail = null;
		}
	}
}
