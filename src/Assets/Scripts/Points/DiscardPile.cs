/*
 * Holds played cards face up in arrival order, with the last entry on top, built at Start from
 * DungeonManager's current discard list. addCard tweens an arriving card into place and renumbers
 * every card's z. reshuffleAndSendToDeck flips the cards face down, shuffles them, hands them all
 * to the deck and asks the deck to animate them. showDiscardContents opens a list of the pile, and
 * deckWindowClosed gives the turn back to the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiscardPile : MonoBehaviour {
	
	protected List<Card> _cardList; //arranged in order
	public List<Card> cardList {get {return _cardList;}}
	public GameObject cardPrefab;
	public Transform cardsParent;
	
	//performance
	protected List<string> _cardIDList = new List<string>();
	/// <summary>
	/// One list is reused, so each read overwrites the previous result.
	/// </summary>
	public List<string> cardIDList {
		get {
			_cardIDList.Clear ();
			foreach (Card c in _cardList){
				_cardIDList.Add(c.cardID);
			}
			return _cardIDList;
		}
	}
	
	/// <summary>
	/// Burns every card, then empties the list.
	/// </summary>
	public void burnAllCards(){
		foreach (Card c in _cardList){
			c.burn();
		}
		
		_cardList.Clear ();		
		
	}
	
	// Use this for initialization
	void Start () {
		_cardList = new List<Card>(DungeonManager.instance.currentDiscard.Count);
		int count = DungeonManager.instance.currentDiscard.Count;
		for (int i = 0; i < count; i++){
			//spawn cards at deck position
			GameObject cardObj = GameManager.instance.spawnCard(DungeonManager.instance.currentDiscard[i]);
			cardObj.transform.parent = cardsParent;
			if (i == 0){
				cardObj.transform.localPosition = new Vector3(0.4f, -0.4f, (count - i - 1) * 0.2f);
			} else if (i == 1){
				cardObj.transform.localPosition = new Vector3(0.2f, -0.2f, (count - i - 1) * 0.2f);
			} else {
				cardObj.transform.localPosition = new Vector3(0.0f, 0.0f, (count - i - 1) * 0.2f);
			}
			
			Card card = cardObj.GetComponent<Card>();
			// Discard cards start face up, unlike the deck's cards.
			card.showFront ();
			
			_cardList.Add (card);
		}
	}
	
	public void addCard (Card card, float delay){
		card.removeFromSlot();
		float offsetX = 0.0f;
		float offsetY = 0.0f;
		// The offset is chosen from the count before adding, so the first card lands at
		// (0.4,-0.4), the second at (0.2,-0.2), and later cards at the origin.
		if (_cardList.Count == 0){
			offsetX = 0.4f;
			offsetY = -0.4f;
		} else if (_cardList.Count == 1){
			offsetX = 0.2f;
			offsetY = -0.2f;
		}
		card.transform.parent = cardsParent;
		// Stops any running tween on the card so that it does not compete with this move.
		iTween.Stop(card.gameObject);
		iTween.MoveTo(card.gameObject, iTween.Hash("islocal", true, "x", offsetX, "y", offsetY, "time", 0.5f, "delay", delay));
		_cardList.Add(card);
		
		//change z to match
		for (int i = 0; i < _cardList.Count; i++){
			Vector3 cardPos = _cardList[i].transform.localPosition;
			_cardList[i].transform.localPosition = new Vector3(cardPos.x, cardPos.y, (_cardList.Count - 1 - i) * 0.2f);
			_cardList[i].nextZ = (_cardList.Count - 1 - i) * 0.2f;
			_cardList[i].updateZ();
		}
		
	}
	
	public void reSortPositions(){
		int count = _cardList.Count;
		for (int i = 0; i < count; i++){
			Card card = _cardList[i];

			if (i == 0){
				card.transform.localPosition = new Vector3(0.4f, -0.4f, (count - i - 1) * 0.2f);
			} else if (i == 1){
				card.transform.localPosition = new Vector3(0.2f, -0.2f, (count - i - 1) * 0.2f);
			} else {
				card.transform.localPosition = new Vector3(0.0f, 0.0f, (count - i - 1) * 0.2f);
			}
		}
	}
	
	public void updateZs(){
		for (int i = 0; i < _cardList.Count; i++){
			_cardList[i].nextZ = (_cardList.Count - 1 - i) * 0.2f;
			_cardList[i].updateZ ();
		}
	}
	
	public void reshuffleAndSendToDeck(){
		// Cards are flipped face down, shuffled, and then appended to the deck in shuffled order,
		// so the last card after shuffling becomes the deck's top.
		foreach (Card c in _cardList){
			c.flipToBack();
		}
		GlobalFuncs.shuffle<Card>(_cardList);
		for (int i = 0; i < _cardList.Count; i++){
			GameManager.instance.deck.addCard(_cardList[i]);
		}
		// Cleared after the handover, so each card is now in the deck's list only.
		_cardList.Clear ();
		GameManager.instance.deck.finishReceivingCards();
		GameManager.instance.playShuffleSound();
	}
	
	//interact
	public void showDiscardContents(){
		// Nothing opens for an empty pile.
		if (_cardList.Count > 0){
			GameManager.instance.currentState = GameManager.GameState.Text;
			DungeonManager.instance.playNormalClickSound();
			GameManager.instance.deckDisplayWindow.activateDeckDisplay(gameObject, cardIDList, "Contents of Discard Pile", false, true, 0);
		}
	}
	
	public void deckWindowClosed(){
		// Sets PlayerTurn whatever the state was before the window opened.
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
	
}
