/*
 * A reward card that heals the player when granted. In battle it updates the GameManager's HP,
 * flies a text to the health label, slides the card down, enters Transition and has GameManager
 * run doneButtonPressedNoSound half a second later. Without a GameManager it only raises the
 * DungeonManager's HP and slides the card away. In both cases any stored reward callback runs once
 * and is cleared.
 */
using UnityEngine;

public class InstantHealCard : Card
{
	protected int _amountToHeal = 0;

	public override void Start()
	{
		base.Start();
		_amountToHeal = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}

	public override void grantAsReward()
	{
		if (GameManager.instance != null)
		{
			GameManager.instance.playCardClickSound();
			
			// Store current HP.
			int oldHp = GameManager.instance.playerHp;
			
			// Update the health.
			GameManager.instance.playerHp += _amountToHeal;
			// The shown value is measured after the update, so it matches what playerHp actually
			// holds. A negative difference is shown without a plus sign.
			int recovered = GameManager.instance.playerHp - oldHp;
			
			// Spawn a fly text.
			GameObject prefabCopy = Instantiate(GameManager.instance.redFlyTextPrefab) as GameObject;
			prefabCopy.transform.position = new Vector3(transform.position.x, transform.position.y, prefabCopy.transform.position.z);
			FlyText flyText = prefabCopy.GetComponent<FlyText>();
			string message = (recovered >= 0) ? string.Format("+{0}", recovered) : string.Format("{0}", recovered);
			flyText.setText(message);
			flyText.target = GameManager.instance.playerHealthText.gameObject;
			flyText.targetOffset = new Vector2(2.0f, -0.3f);
			
			GameManager.instance.currentState = GameManager.GameState.Transition;
			// Slides the card in local space to y = -20 over 0.25 seconds, finishing before the
			// half-second delayed call.
			iTween.MoveTo(gameObject, iTween.Hash(
				"islocal", true, 
				"y", -20, 
				"time", 0.25f));
			GameManager.instance.Invoke("doneButtonPressedNoSound", 0.5f);
		}
		else
		{
			DungeonManager.instance.playerHp += _amountToHeal;
			
			iTween.MoveTo(gameObject, iTween.Hash(
				"islocal", true, 
				"y", -20, 
				"time", 0.25f));
		}
		
		if (_grantAsRewardEvent != null)
		{
			_grantAsRewardEvent();
			// Clearing the callback after calling it means a second grant will not fire it again.
			_grantAsRewardEvent = null;
		}
	}
}
