/*
 * Lowers two of the current enemy's three powers by a fixed amount, paid for with the card's mana.
 * Start reads the amount and which pair to hit from the card database. performEffect applies the
 * drop and flies red text to the two affected power labels.
 */
using UnityEngine;

public class SpellShieldCard : SpellCard 
{
	/// <summary>
	/// Set from the "SpecialValue2" string; the pair lowered is this type plus the next one in
	/// rock, paper, scissors order, wrapping from scissors back to rock.
	/// </summary>
	protected GameManager.AttackType _shieldToIncrease;
	protected int _decreaseAmount;
	
	public override void Start() 
	{
		base.Start();
		
		cardText.color = DungeonManager.instance.playerColor;
		_decreaseAmount = int.Parse( CardsDatabase.getAttribute(cardID, "SpecialValue3") );
		string increaseType = CardsDatabase.getAttribute(cardID, "SpecialValue2");
		
		// Only the exact lowercase strings "rock", "paper" and "scissors" match; any other value
		// leaves the field at its default.
		if (increaseType == "rock")
		{
			_shieldToIncrease = GameManager.AttackType.Rock;
		}
		else if (increaseType == "paper")
		{
			_shieldToIncrease = GameManager.AttackType.Paper;
		}
		else if (increaseType == "scissors")
		{
			_shieldToIncrease = GameManager.AttackType.Scissors;
		}
	}
	
	
	public override void performEffect()
	{		
		if (GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost)
		{
			return;
		}
		
		GameManager.instance.playerMp -= _mpCost;
		
		GameObject spawnTextObj1 = null;
		GameObject spawnTextObj2 = null;
		// Example with an amount of 3 and type Paper: the enemy's paper and scissors powers each
		// drop by 3, and both of those labels get the red text.
		if (_shieldToIncrease == GameManager.AttackType.Rock)
		{
			GameManager.instance.currentEnemy.rockPower -= _decreaseAmount;
			GameManager.instance.currentEnemy.paperPower -= _decreaseAmount;
			spawnTextObj1 = GameManager.instance.currentEnemy.rockPowerText.gameObject;
			spawnTextObj2 = GameManager.instance.currentEnemy.paperPowerText.gameObject;
		}
		else if (_shieldToIncrease == GameManager.AttackType.Paper)
		{
			GameManager.instance.currentEnemy.paperPower -= _decreaseAmount;
			GameManager.instance.currentEnemy.scissorsPower -= _decreaseAmount;
			spawnTextObj1 = GameManager.instance.currentEnemy.paperPowerText.gameObject;
			spawnTextObj2 = GameManager.instance.currentEnemy.scissorsPowerText.gameObject;
		}
		else if (_shieldToIncrease == GameManager.AttackType.Scissors)
		{
			GameManager.instance.currentEnemy.scissorsPower -= _decreaseAmount;
			GameManager.instance.currentEnemy.rockPower -= _decreaseAmount;
			// Here the first label is rock and the second scissors, the reverse of the order in
			// which the powers change; both labels get the same text, so the display matches.
			spawnTextObj1 = GameManager.instance.currentEnemy.rockPowerText.gameObject;
			spawnTextObj2 = GameManager.instance.currentEnemy.scissorsPowerText.gameObject;
		}
		
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2, -0.3f));
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile);
		
		// The doubled brace is a format escape, so an amount of 3 yields the text "-3}".
		string flyString = string.Format("-{0}}}", _decreaseAmount);
		GameManager.instance.spawnRedFlyText(transform.position, flyString, spawnTextObj1, new Vector2(0.4f, 0), true);
		GameManager.instance.spawnRedFlyText(transform.position, flyString, spawnTextObj2, new Vector2(0.4f, 0), true);
		
	}
}
