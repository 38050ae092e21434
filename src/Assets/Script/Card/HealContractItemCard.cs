/*
 * A burnable card that fully heals the player at the cost of multiplying all three enemy attack
 * powers by SpecialValue. performBurnEffect sets Transition, marks the card burning and flips it.
 * The following destroySelf closes the slot gap and starts doContract. doContract runs the heal,
 * then the enemy boost, each with its effects, in half-second steps, then returns the game to
 * PlayerTurn and destroys the card.
 */
using UnityEngine;
using System.Collections;

public class HealContractItemCard : Card 
{
	protected bool _burning = false;
	/// <summary>
	/// Starts at 1, but Start always overwrites it from SpecialValue.
	/// </summary>
	protected int _enemyAttackMultiplier = 1;

	public override void Start()
	{
		base.Start();
		_enemyAttackMultiplier = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}

	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		_burning = true;
		flipToBackAndBurn();
	}
	
	protected IEnumerator doContract()
	{
		GetComponent<SpriteRenderer>().enabled = false;
		
		GameManager.instance.flavorText.setText("You heal!");
		// The boost texts start halfway horizontally between the player tile and the enemy sprite,
		// at the tile's height. These positions are read before the first wait.
		float centerX = (GameManager.instance.playerTile.transform.position.x
		                 + GameManager.instance.currentEnemy.enemySprite.transform.position.x) / 2.0f;
		float centerY = GameManager.instance.playerTile.transform.position.y;
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f,
		                                      GameManager.instance.playerColor, true);
		yield return new WaitForSeconds(0.5f);

		// The heal is the gap to maximum HP: at 12 of 20 HP the text shows "+8HP", and at full HP
		// it shows "+0HP".
		int hpRecovered = GameManager.instance.maxPlayerHp - GameManager.instance.playerHp;
		GameManager.instance.playerHp = GameManager.instance.maxPlayerHp;
		GameManager.instance.playerDamageText.setText(string.Format("+{0}HP", hpRecovered));
		GameManager.instance.playerDamageText.doFlipInAndOut(false);
		yield return new WaitForSeconds(0.5f);
		
		GameManager.instance.flavorText.setText("Your opponent grows stronger!");
		GameManager.instance.spawnMagicEffect(GameManager.instance.currentEnemy.enemySprite, 0.5f,
		                                      GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(0.5f);

		// For example, a multiplier of 2 turns enemy powers 3, 4 and 5 into 6, 8 and 10.
		GameManager.instance.currentEnemy.rockPower *= _enemyAttackMultiplier;
		GameManager.instance.currentEnemy.paperPower *= _enemyAttackMultiplier;
		GameManager.instance.currentEnemy.scissorsPower *= _enemyAttackMultiplier;

		Vector3 textSpawnPos = new Vector3(centerX, centerY);
		GameManager.instance.spawnRedFlyText(textSpawnPos, 
		                                     string.Format("x{0}}}", _enemyAttackMultiplier),
		                                     GameManager.instance.currentEnemy.rockPowerText.gameObject,
		                                     new Vector2(0.4f, 0.0f), true);
		GameManager.instance.spawnRedFlyText(textSpawnPos, 
		                                     string.Format("x{0}}}", _enemyAttackMultiplier),
		                                     GameManager.instance.currentEnemy.paperPowerText.gameObject,
		                                     new Vector2(0.4f, 0.0f), true);
		GameManager.instance.spawnRedFlyText(textSpawnPos, 
		                                     string.Format("x{0}}}", _enemyAttackMultiplier),
		                                     GameManager.instance.currentEnemy.scissorsPowerText.gameObject,
		                                     new Vector2(0.4f, 0.0f), true);
		yield return new WaitForSeconds(0.5f);

		// Control returns to the player only after all four half-second waits, about two seconds
		// after the coroutine starts.
		GameManager.instance.flavorText.setText("Choose your action!");
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;

		base.destroySelf();
	}

	/// <summary>
	/// Clears the current enemy's blocking flag. Nothing in this class calls it.
	/// </summary>
	public void stopEnemyBlock()
	{
		GameManager.instance.currentEnemy.blocking = false;
	}

	public override void destroySelf()
	{
		if (!_burning)
		{
			base.destroySelf();
		}
		else
		{
			// If our slot is not found, slotIdx stays 0 and every card from slot 1 onward shifts
			// down one slot.
			int slotIdx = 0;
			for (int i = 0 ; i < GameManager.instance.cardSlots.Length ; i++)
			{
				if (GameManager.instance.cardSlots[i] == _ourSlot)
				{
					slotIdx = i;
					break;
				}
			}
			removeFromSlot();
			
			for (int i = slotIdx + 1 ; i < GameManager.instance.cardSlots.Length ; i++)
			{
				if (GameManager.instance.cardSlots[i].hasCard)
				{
					Card card = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
					card.removeFromSlot();
					card.moveToSlot(GameManager.instance.cardSlots[i-1]);
				}
			}
			
			StartCoroutine(doContract());
		}
	}
}
