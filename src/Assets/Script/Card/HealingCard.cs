/*
 * Heals the player by SpecialValue when the effect runs. A red fly text then travels from the card
 * to the health label, showing the change playerHp actually recorded.
 */
using UnityEngine;

public class HealingCard : Card
{
	protected int _amountToHeal;
	
	public override void Start()
	{
		base.Start();
		_amountToHeal = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void performEffect()
	{
		// Store current HP.
		int oldHp = GameManager.instance.playerHp;
		
		// Update the health.
		GameManager.instance.playerHp += _amountToHeal;
		// The shown change is measured after the update rather than taken from _amountToHeal, so
		// it matches what playerHp holds. A negative result is shown without a plus sign.
		int recovered = GameManager.instance.playerHp - oldHp;
		
		// Spawn a fly text.
		GameObject prefabCopy = Instantiate(GameManager.instance.redFlyTextPrefab) as GameObject;
		// Keeps the prefab's own z, so only x and y come from the card.
		prefabCopy.transform.position = new Vector3(transform.position.x, transform.position.y, prefabCopy.transform.position.z);
		FlyText flyText = prefabCopy.GetComponent<FlyText>();
		string message = (recovered >= 0) ? string.Format("+{0}", recovered) : string.Format("{0}", recovered);
		flyText.setText(message);
		flyText.target = GameManager.instance.playerHealthText.gameObject;
		flyText.targetOffset = new Vector2(2.0f, -0.3f);
	}
}
