/*
 * When burned, spawns token cards at cardSpawnPos, with the type and count read from the card
 * database. Each one tweens down to y 0 with a stagger and is randomly inserted into the deck. The
 * last tween's completion inserts the final card and starts this card's burn. destroySelf then
 * closes the gap this card leaves in the card slots and returns to the player's turn.
 */
using UnityEngine;

public class TokenItemCard : Card 
{
	public Vector3 cardSpawnPos = new Vector3(0, 15, -1);
	public float betweenCardsDelay = 0.1f;
	public float distanceBetweenCards = 1f;
	public float cardWidth = 3.9f;

	protected string _tokenCardToSpawn;
	protected int _numTokens;
	protected bool _burning;
	protected Card _lastCard;
	
	public override void Start()
	{
		base.Start();
		
		_tokenCardToSpawn = CardsDatabase.getAttribute(cardID, "SpecialValue");
		_numTokens = int.Parse( CardsDatabase.getAttribute(cardID, "SpecialValue2") );
	}
	
	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Text;

		// Centers the row on cardSpawnPos.x: with 3 tokens, spacing 1 and width 3.9, totalWidth is
		// 5.9 and left is -1, giving x positions -1, 0 and 1.
		float totalWidth = (_numTokens - 1) * distanceBetweenCards + cardWidth;
		float left = cardSpawnPos.x + (cardWidth - totalWidth) / 2f;
		
		for (int i = 0; i < _numTokens; ++i)
		{
			GameObject cardObj = GameManager.instance.spawnTokenCard(_tokenCardToSpawn);

			Vector3 tokenCardSpawnPos = new Vector3(left + distanceBetweenCards * i, cardSpawnPos.y, cardSpawnPos.z);
			// Each card is moved a further unit along -z, so later cards sit at lower z than
			// earlier ones.
			cardObj.transform.position = tokenCardSpawnPos - Vector3.forward * i;
			cardObj.GetComponent<Card>().showFront();
			
			float delay = betweenCardsDelay * i;
			// Only the last card reports back to this object; with zero tokens no tween runs and
			// the state stays Text.
			if (i < _numTokens - 1)
			{
				iTween.MoveTo(cardObj, iTween.Hash(
				                                  "y", 0,
				                                  "time", 0.5f,
				                                  "delay", delay,
				                                  "oncompletetarget", cardObj,
				                                  "oncomplete", "randomlyInsertIntoDeck"
				                                  ));
			}
			else
			{
				_lastCard = cardObj.GetComponent<Card>();
				iTween.MoveTo(cardObj, iTween.Hash(
				                                   "y", 0,
				                                   "time", 0.5f,
				                                   "delay", delay,
				                                   "oncompletetarget", gameObject,
				                                   "oncomplete", "finishAddingCards"
				                                   ));
			}
		}
	}
	
	public void finishAddingCards()
	{
		_lastCard.randomlyInsertIntoDeck();
		GameManager.instance.deck.updateZs();
		
		// Marks the burn so that destroySelf takes the slot-shifting path instead of the plain
		// one.
		_burning = true;
		flipToBackAndBurn();
	}
	
	public override void destroySelf()
	{
		if (!_burning)
		{
			base.destroySelf();
			return;
		}
		
		GameManager.instance.deck.reSortPositions();
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		
		// Stays 0 if _ourSlot matches no slot; the index is found before this card leaves its
		// slot.
		int ourSlotIndex = 0;
		for (int i = 0; i < GameManager.instance.cardSlots.Length; i++)
		{
			if (GameManager.instance.cardSlots[i] == _ourSlot)
			{
				ourSlotIndex = i;
				break;
			}
		}
		
		removeFromSlot();
		
		for (int i = ourSlotIndex + 1; i < GameManager.instance.cardSlots.Length; i++)
		{
			if (GameManager.instance.cardSlots[i].hasCard)
			{
				Card otherCard = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
				otherCard.removeFromSlot();
				otherCard.moveToSlot(GameManager.instance.cardSlots[i-1]);
			}
		}
		
		base.destroySelf();
	}
}
