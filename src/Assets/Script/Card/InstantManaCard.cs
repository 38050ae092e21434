/*
 * A reward card that adds SpecialValue to the player's mana when granted. In battle it updates the
 * GameManager's MP, flies a blue text to the MP label, slides the card down, enters Transition and
 * has GameManager run doneButtonPressedNoSound half a second later. Without a GameManager it only
 * raises the DungeonManager's MP and slides the card away. Any stored reward callback then runs
 * once and is cleared.
 */
using UnityEngine;

public class InstantManaCard : Card
{
	protected int _amountToIncreaseMana = 0;

	public override void Start()
	{
		base.Start();
		_amountToIncreaseMana = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}

	public override void grantAsReward()
	{
		if (GameManager.instance != null)
		{
			GameManager.instance.playCardClickSound();
			
			// Store current MP.
			int oldMp = GameManager.instance.playerMp;
			
			// Update the mana.
			GameManager.instance.playerMp += _amountToIncreaseMana;
			// The shown gain is measured after the update; for example, going from 3 to 8 MP shows
			// "+5".
			int recovered = GameManager.instance.playerMp - oldMp;
			
			// Spawn a fly text.
			GameObject prefabCopy = Instantiate(GameManager.instance.blueFlyTextPrefab) as GameObject;
			prefabCopy.transform.position = new Vector3(transform.position.x, transform.position.y, prefabCopy.transform.position.z);
			FlyText flyText = prefabCopy.GetComponent<FlyText>();
			string message = (recovered >= 0) ? string.Format("+{0}", recovered) : string.Format("{0}", recovered);
			flyText.setText(message);
			flyText.target = GameManager.instance.playerMpText.gameObject;
			flyText.targetOffset = new Vector2(2.0f, -0.3f);
			
			GameManager.instance.currentState = GameManager.GameState.Transition;
			iTween.MoveTo(gameObject, iTween.Hash(
				"islocal", true, 
				"y", -20, 
				"time", 0.25f));
			// GameManager runs doneButtonPressedNoSound itself after 0.5 seconds, after the 0.25
			// second slide has ended.
			GameManager.instance.Invoke("doneButtonPressedNoSound", 0.5f);
		}
		else
		{
			DungeonManager.instance.playerMp += _amountToIncreaseMana;

			iTween.MoveTo(gameObject, iTween.Hash(
				"islocal", true, 
				"y", -20, 
				"time", 0.25f));
		}
		
		if (_grantAsRewardEvent != null)
		{
			// The callback is called and then cleared, so a repeated grant does not call it again.
			_grantAsRewardEvent();
			_grantAsRewardEvent = null;
		}
	}
}
