/*
 * Holds the draw pile as a list of Card objects whose last entry is the top card. Start builds the
 * list from DungeonManager's current deck. The first two entries are offset down and right, and z
 * falls from the bottom of the list to 0 at the top. drawCard moves the top card to the next free
 * slot and refills from the discard pile when the deck empties, and LateUpdate also refills an
 * empty deck. finishReceivingCards animates the cards handed over by
 * DiscardPile.reshuffleAndSendToDeck and blocks drawing until the last tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deck : MonoBehaviour {
	
	public GameObject cardPrefab;
	public Transform cardsParent;
	
	protected List<Card> _cardList;
	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<Card> cardList {get {return _cardList;}}
	
	//performance
	protected List<string> _cardIDList = new List<string>();
	/// <summary>
	/// One list is reused, so each read overwrites the previous result. Copy it if it must be kept.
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

	protected bool _reshuffling;
	
	// Use this for initialization
	void Start () {
		_cardList = new List<Card>(DungeonManager.instance.currentDeck.Count);
		int count = DungeonManager.instance.currentDeck.Count;
		for (int i = 0; i < count; i++){
			//spawn cards at deck position
			GameObject card = GameManager.instance.spawnCard(DungeonManager.instance.currentDeck[i]);
			card.transform.parent = cardsParent;
			if (i == 0){
				// With 3 cards: index 0 sits at (0.4,-0.4,0.4), index 1 at (0.2,-0.2,0.2), and
				// index 2, the top, at (0,0,0).
				card.transform.localPosition = new Vector3(0.4f, -0.4f, (count - i - 1) * 0.2f);
			} else if (i == 1){
				card.transform.localPosition = new Vector3(0.2f, -0.2f, (count - i - 1) * 0.2f);
			} else {
				card.transform.localPosition = new Vector3(0.0f, 0.0f, (count - i - 1) * 0.2f);
			}
			
			_cardList.Add(card.GetComponent<Card>());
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
	
	private void LateUpdate(){
		if (GameManager.instance == null){
			return;
		}
		// Refills an empty deck whenever the discard pile has cards. It does nothing while
		// GameManager.instance is null.
		if (_cardList.Count == 0 && GameManager.instance.discardPile.cardList.Count > 0){
			GameManager.instance.discardPile.reshuffleAndSendToDeck();
		}
	}
	
	public void addCard(Card card){
		// Appends to the top without moving the card; finishReceivingCards or reSortPositions set
		// its position later.
		card.transform.parent = cardsParent;
		_cardList.Add (card);
	}
	
	public float insertRewardCard(Card card){
		card.transform.parent = cardsParent;
		// The index runs from 0 to Count inclusive, because the int Range max is exclusive. The z
		// returned falls halfway between its neighbours; for example, with 4 cards (z 0.6, 0.4,
		// 0.2, 0) and index 1 it is (4-1-1)*0.2+0.1 = 0.5.
		int cardZ = Random.Range (0, _cardList.Count + 1);
		float zPos = (_cardList.Count - cardZ - 1) * 0.2f + 0.1f;
		
		_cardList.Insert(cardZ, card);
		
		return zPos;
	}
	
	//when moving (ie adding newCard spell), where should we put the card
	public Vector2 nextCardOffset(){
		// Matches the offsets Start gives to index 0 and 1, for the card that would be added next.
		if (_cardList.Count == 0){
			return new Vector2(0.4f, -0.4f);
		} else if (_cardList.Count == 1){
			return new Vector2(0.2f, -0.2f);
		} else {
			return Vector2.zero;
		}
	}
	
	public void finishReceivingCards(){
		// drawCard refuses to draw until doneReshuffling clears this flag.
		_reshuffling = true;
		for (int i = 0; i < _cardList.Count; i++){
			float offsetX = 0.0f;
			float offsetY = 0.0f;
			if (i == 0){
				offsetX = 0.4f;
				offsetY = -0.4f;
			} else if (i == 1){
				offsetX = 0.2f;
				offsetY = -0.2f;
			}
			// Card i starts moving after 0.5 + 0.1*i s, and its z is applied 0.25 s into that
			// move.
			float delay = 0.5f + i * 0.1f;
			iTween.Stop(_cardList[i].gameObject);
			// Only the last card's tween calls doneReshuffling; it starts last and all tweens take
			// 0.5 s, so it also ends last.
			if (i < _cardList.Count - 1){
			iTween.MoveTo(_cardList[i].gameObject, iTween.Hash(
				"islocal", true, "x", offsetX, "y", offsetY, "time", 0.5f, "delay", delay));
			} else {
				iTween.MoveTo(_cardList[i].gameObject, iTween.Hash(
				"islocal", true, "x", offsetX, "y", offsetY, "time", 0.5f, "delay", delay,
				"oncompletetarget", gameObject, "oncomplete", "doneReshuffling"));
			}
			_cardList [i].nextZ = (_cardList.Count - i - 1) * 0.2f; //stack aesthetically
			_cardList[i].Invoke ("updateZ", delay + 0.25f);
		}
	}
	
	public void doneReshuffling(){
		_reshuffling = false;
	}
	
	public Card popCard(){
		if (_cardList.Count > 0){
			Card card = _cardList[_cardList.Count-1];
			_cardList.RemoveAt(_cardList.Count-1);
			card.transform.parent = null;
			// Unparented, the card's z becomes 10 minus its stacked z.
			card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, 10 -  card.transform.localPosition.z);
			return card;
		}			
		return null;	
	}

	public void drawCard(){
		CardSlot nextCardSlot = GameManager.instance.getNextCardSlot();
		// With no free slot every slot shakes, whether or not a draw would otherwise be allowed.
		if (nextCardSlot == null){
			foreach (CardSlot c in GameManager.instance.cardSlots){
				c.GetComponent<ObjShake>().shake ();
			}
		}
		if (!_reshuffling && GameManager.instance.isPlayerTurn){
			if (nextCardSlot != null){
				if (_cardList.Count > 0){
					Card card = _cardList[_cardList.Count-1];
					_cardList.RemoveAt(_cardList.Count-1);
					card.transform.parent = null;
					card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, 10 -  card.transform.localPosition.z);
					card.flipToFront();
					card.moveToSlot (nextCardSlot);
					GameManager.instance.playDrawCardSound();
					GameManager.instance.cardsDrawn++;
					// Taking the last card triggers an immediate refill from the discard pile.
					if (_cardList.Count == 0){
						GameManager.instance.discardPile.reshuffleAndSendToDeck();
					}
					// Each successful draw gives the current enemy one sub-move and notifies every
					// level event.
					if (GameManager.instance.currentEnemy != null){
						GameManager.instance.currentEnemy.performSubMove();
					}

					//level events
					foreach (LevelEvents e in DungeonManager.instance.currentLevelEvents) {
						e.onCardDrawn();
					}
				}			
			}
		}
	
	}
	
}
