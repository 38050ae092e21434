/*
 * A reward card that adds SpecialValue to the player's money when granted. In battle it updates
 * the GameManager's money, flies a neutral text to the money label, slides the card down, enters
 * Transition and has GameManager run doneButtonPressedNoSound half a second later. Without a
 * GameManager it only changes the DungeonManager's money and slides the card away. Any stored
 * reward callback then runs once and is cleared.
 */
using UnityEngine;

public class InstantMoneyCard : Card
{
	protected int _amountToIncreaseMoney = 0;
	
	public override void Start()
	{
		base.Start();
		_amountToIncreaseMoney = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void grantAsReward()
	{
		if (GameManager.instance != null)
		{
			GameManager.instance.playCardClickSound();
			
			// Store current money.
			int oldMoney = GameManager.instance.playerMoney;
			
			// Update the money.
			GameManager.instance.playerMoney += _amountToIncreaseMoney;
			int recovered = GameManager.instance.playerMoney - oldMoney;
			
			// Spawn a fly text.
			GameObject prefabCopy = Instantiate(GameManager.instance.neutralFlyTextPrefab) as GameObject;
			prefabCopy.transform.position = new Vector3(transform.position.x, transform.position.y, prefabCopy.transform.position.z);
			FlyText flyText = prefabCopy.GetComponent<FlyText>();
			// A gain of 15 shows "+$15" and a loss of 15 shows "-$15"; Mathf.Abs keeps the minus
			// sign from appearing twice.
			string message = (recovered >= 0) ? string.Format("+${0}", recovered) : string.Format("-${0}", Mathf.Abs(recovered));
			flyText.setText(message);
			flyText.target = GameManager.instance.playerMoneyText.gameObject;
			flyText.targetOffset = new Vector2(2.0f, -0.3f);
			
			GameManager.instance.currentState = GameManager.GameState.Transition;
			iTween.MoveTo(gameObject, iTween.Hash(
				"islocal", true, 
				"y", -20, 
				"time", 0.25f));
			GameManager.instance.Invoke("doneButtonPressedNoSound", 0.5f);
		}
		else
		{
			// This path changes money with no sound, fly text or state change.
			DungeonManager.instance.playerMoney += _amountToIncreaseMoney;
			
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
