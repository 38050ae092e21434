/*
 * Holds the card placed in this slot. Each frame it enables its SelranexButton, aimed at that
 * card, only on the player's turn when the card is a burner; a press then runs the card's burn
 * effect under the same check.
 */
using UnityEngine;

public class CardSlot : MonoBehaviour {
	protected Transform _ourCard;

	public Transform ourCard {
		get {
			return _ourCard;
		}
		set {
			_ourCard = value;
		}
	}

	public bool hasCard {
		get {
			return (_ourCard != null);
		}
	}

	void Update()
	{
		bool hasBurner = GameManager.instance.isPlayerTurn && _ourCard != null && _ourCard.GetComponent<Card> ().isBurner;
		if(hasBurner) {
			SelranexButton selranex = GetComponent<SelranexButton>();
			selranex.childToMove = _ourCard.transform;
			selranex.enabled = true;
		} else {
			GetComponent<SelranexButton>().enabled = false;
		}
	}

	public void onSlotPressed()
	{
		bool hasBurner = GameManager.instance.isPlayerTurn && _ourCard != null && _ourCard.GetComponent<Card> ().isBurner;
		if(hasBurner) {
			_ourCard.GetComponent<Card> ().performBurnEffect();
		}
	}
}
