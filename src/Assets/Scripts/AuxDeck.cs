/*
 * Side pile of face-down cards. The player can push a slotted card into it for a rising MP cost
 * and later pull the top one back into the next free slot, last in first out. Cards move in and
 * out with iTween and are restacked in depth every LateUpdate, and level events are told about
 * each push and pull.
 */
using UnityEngine;
using System.Collections.Generic;

public class AuxDeck : MonoBehaviour 
{
	public Transform cardsParent;
	protected List<Card> _cardList = new List<Card>();
	public List<Card> cardList { get { return _cardList; } }
	
	public GameObject pushButton;
	public tk2dTextMesh pushText;
	
	public int mpCost;
	
	// Use this for initialization
	void Start () 
	{
		// Stays hidden until the "auxDeckActive" sequence trigger has been seen.
		if(!GlobalManager.instance.haveWeSeenSequenceTrigger("auxDeckActive"))
		{
			gameObject.SetActive(false);
		}
	}
	
	void Update()
	{

		// The push button shows only on the player's turn with at least one card slotted.
		bool activate = (!GameManager.instance.slotsAreEmpty() && GameManager.instance.isPlayerTurn);

		pushButton.SetActive(activate);
		
	}
	
	public void burnAllCards()
	{
		foreach(Card card in _cardList)
		{
			card.burn();
		}
		 
		_cardList.Clear();
	}
	
	void LateUpdate()
	{
		for(int iIndex = 0; iIndex < _cardList.Count; iIndex++)
		{
			Vector3 locPos = _cardList[iIndex].transform.localPosition;
			
			// Restacks depth by list order: with 3 cards z is 0.4, 0.2, 0, so the last card, the
			// one pull takes, gets 0.
			_cardList[iIndex].transform.localPosition = new Vector3(locPos.x, locPos.y, (_cardList.Count - 1 - iIndex) * 0.2f);
		}
	}
	
	public void pullButtonPressed()
	{
		CardSlot slot = GameManager.instance.getNextCardSlot();
		
		if(slot == null) //equivalent to slots not being empty
		{
			foreach(var item in GameManager.instance.cardSlots)
			{
				item.GetComponent<ObjShake>().shake(); //each one should shake to indicate which button should be pushed
			}
			return;
		}

		// The top card is the last in the list; as it leaves the pile its z becomes 10 minus its
		// stacked z.
		if(GameManager.instance.isPlayerTurn && slot != null && _cardList.Count > 0)
		{
			Card card = _cardList[_cardList.Count - 1];
			_cardList.RemoveAt(_cardList.Count -1);
			card.transform.parent = null;
			card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, 10-card.transform.localPosition.z);
			
			card.flipToFront();
			card.moveToSlot(slot);
			GameManager.instance.playDrawCardSound();
			
			if(GameManager.instance.currentEnemy != null)
			{
				GameManager.instance.currentEnemy.performSubMove();
			}

			foreach(var item in DungeonManager.instance.currentLevelEvents)
			{
				item.onCardDrawn();
				item.onAuxDeckPull();
			}

		}
	}
	
	public void pushButtonPressed()
	{
		if(GameManager.instance.playerMp < mpCost) return;
				
		Card card = null;
		
		// Takes the card from the last filled slot in cardSlots order.
		foreach(var item in GameManager.instance.cardSlots)
		{
			if(item.hasCard)
				card = item.ourCard.GetComponent<Card>();				
		}
		
		if(card == null) return;

		foreach(var item in DungeonManager.instance.currentLevelEvents)
		{
			item.onAuxDeckPush();
		}
		GameManager.instance.playDrawCardSound();
		
			
		// The cost is paid first, then raised by one and capped at 9: a cost of 8 is paid and
		// becomes 9, then stays 9.
		GameManager.instance.playerMp-=mpCost;
		if(mpCost > 0)
			GameManager.instance.spawnBlueFlyText(pushButton.transform.position, string.Format("-{0}", mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2, -0.3f));
		mpCost ++;
		if(mpCost >= 9)
			mpCost = 9;
		pushText.text = string.Format("Hide-{0}mp", mpCost);
		
		card.removeFromSlot();
		
		card.flipToBack();
	
		float xTarg = 0;
		float yTarg = 0;
		
		// Only the first two cards get offsets, (0.4,-0.4) then (0.2,-0.2); later cards sit at the
		// origin, forming a fanned stack.
		if(_cardList.Count == 0)
		{
			xTarg = 0.4f;
			yTarg = -0.4f;
		}
		else if(_cardList.Count == 1)
		{
			xTarg = 0.2f;
			yTarg = -0.2f;
		}
		
		card.transform.parent = cardsParent;
		
		iTween.Stop(card.gameObject);
		_cardList.Add(card);
		iTween.MoveTo(card.gameObject, iTween.Hash("islocal", true, "x", xTarg, "y", yTarg, "time", 0.5f));		
	}
	
	public void addCard(Card card)
	{
		float xTarg = 0;
		float yTarg = 0;
		
		if(_cardList.Count == 0)
		{
			xTarg = 0.4f;
			yTarg = -0.4f;
		}
		else if(_cardList.Count == 1)
		{
			xTarg = 0.2f;
			yTarg = -0.2f;
		}

		
		card.transform.parent = cardsParent;
		
		iTween.Stop(card.gameObject);
		_cardList.Add(card);
		iTween.MoveTo(card.gameObject, iTween.Hash("islocal", true, "x", xTarg, "y", yTarg, "time", 0.5f));		
	}
	
	/// <summary>
	/// Empties the pile face up into the discard pile, then slides the deck itself downward.
	/// </summary>
	public void sendAllToDiscard()
	{
		for(int iIndex = 0; iIndex < _cardList.Count; iIndex++)
		{
			Card card = _cardList[iIndex];

			card.flipToFrontNoEffect();

			GameManager.instance.discardPile.addCard(card, 0);
		}


		_cardList.Clear();

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", -20, "time", 0.5f ));
	}
}
