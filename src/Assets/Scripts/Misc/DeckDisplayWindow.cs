using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Keeps three parallel lists, colliders, cards and descriptors, that share one index per card.
/// Every insert, remove or swap must change all three together. Each displayed card is parented
/// under its collider object.
/// </summary>
public class DeckDisplayWindow : MonoBehaviour {

	// Descriptor of a card, to store whether this card was originally in the deck,
	// its unique ID and the orginal index in the deck it was in
	public class CardDescriptor {
		public string cardID;
		/// <summary>
		/// The index in the source list the card came from, not its position in the display. It
		/// counts within the discard list when wasInDiscard is set.
		/// </summary>
		public int deckIndex;
		public bool wasInDiscard;
	}

	// Function to use to run a list of cards through to check which ones are
	// allowed to be displayed by the display window
	public delegate bool CardAllowedFunc(string cardID);
	/// <summary>
	/// One-shot filter: it is cleared at the end of every activateDeckDisplay, so it must be set
	/// right before each call that needs it.
	/// </summary>
	protected CardAllowedFunc _allowedFunc;
	public CardAllowedFunc allowedCardsFunc { get { return _allowedFunc; } set { _allowedFunc = value; } }

	// Cards this window can display
	public GameObject colliderPrefab;
	public tk2dTextMesh headerText;
	public tk2dTextMesh cardDescriptionText;
	public SpriteRenderer deckDisplayLeft;
	public SpriteRenderer deckDisplayRight;
	public SpriteRenderer deckDisplayCenter;

    public float minWidth = 120.0f;
    public float maxWidth = 280.0f;
	public float expandSpeed = 0.5f;

	public float distanceBetweenCards = 0.6f;
	public float cardWidth = 3.9f;
	public float cardHeight = 5.6f;
	public float selectedCardOffset = 3.0f;
	public float selectedCardMoveSpeed = 10.0f;
	public float cardY = -2.5f;

	// Whether the window is showing or not
	protected bool _isUp = false;
	public bool isUp { get { return _isUp; } set { _isUp = value; } }

	// The selected card, null if nothing is selected
	protected Card _selectedCard = null;
	protected int _selectedCardIndex;
	public Card selectedCard { get { return _selectedCard; } set { _selectedCard = value; } }
	public int selectedCardIndex { get { return _selectedCardIndex; } }
	public int numCards { get { return _cardDescs.Count; } }
	public bool cardIsSelected { get { return _selectedCard != null; } }

	// The descriptor of the selected card, null if nothing is selected
	public CardDescriptor selectedCardDescriptor { get { return _selectedCard == null ? null : _cardDescs[_selectedCardIndex]; } }

	// The objet to send a notification to when the windows close
	protected GameObject _closeTarget;

	// Colliders corresponding to each card shown
	protected List<Collider2D> _cardColliders = new List<Collider2D>();

	// Card object representing each card
	protected List<Card> _cards = new List<Card>();

	// Descriptor object for each card
	protected List<CardDescriptor> _cardDescs = new List<CardDescriptor>(); 

	// Orders card descriptors by their card ID
	public int compareCardDescriptors(CardDescriptor descriptor1, CardDescriptor descriptor2) {
		// string.CompareTo is culture-sensitive. List.Sort is not stable, so cards with equal IDs
		// can come out in any order.
		return descriptor1.cardID.CompareTo(descriptor2.cardID);
	}

	void Update() {
		// Handle the card mousing over
		if (_isUp) {
			// Check if we moused over a card
			Vector3 worldPos = InputCamera.main.ScreenToWorldPoint(Input.mousePosition);
			Collider2D[] hitColliders = Physics2D.OverlapPointAll(worldPos);
			// The selection is cleared every frame and survives only while the pointer stays over
			// the cards.
			_selectedCard = null;
			bool colliderFound = false;
			int i;
			// This only finds whether the pointer is over any card collider. Because the cards
			// overlap, the card itself is picked from the x position below.
			foreach (Collider2D hitColl in hitColliders) {
				if (colliderFound) break;
				
				// Check if we mouse overed any of the card colliders
				foreach (Collider2D cardColl in _cardColliders) {
					if (hitColl == cardColl) {
						// Found the hit card collider, now determine where in the deck we
						// moused over
						colliderFound = true;
						break;
					}
				}
			}
			
			// If we found the hit card collider, it's in our deck view, so we can try to determine
			// which of the cards we moused over
			if (colliderFound) {
				// First we determine the width of all the cards, without extending the last card
				float localX = transform.InverseTransformPoint(worldPos).x;
				// Example with 5 cards, spacing 0.6 and width 3.9: 4 * 0.6 + 3.9 = 6.3 wide, left
				// edge -3.15. At localX 0 the index is floor(3.15 / 0.6) = 5, which is clamped to
				// 4.
				float cardWidth = ((_cards.Count - 1) * distanceBetweenCards) + this.cardWidth;
				
				// Then we determine the minimum x value of all the cards
				float minDeckX = -cardWidth/2.0f;
				
				// And from there we determine the x difference
				float deckXDiff = localX - minDeckX;
				
				// Finally, we can determine the index of the card we've moused over
				int cardIndex = Mathf.FloorToInt(deckXDiff / distanceBetweenCards);

				// The last card extends another distanceBetweenCards out, so we check for this condition
				if (cardIndex >= _cards.Count) {
					cardIndex = _cards.Count - 1;
				} else if (cardIndex < 0) {
					cardIndex = 0;
				}

				_selectedCard = _cards[cardIndex];
				_selectedCardIndex = cardIndex;
			}

			// Update the description based on what card is selected
			if (_selectedCard != null)
				cardDescriptionText.text = _selectedCard.description;
			else
				cardDescriptionText.text = string.Empty;

			// Raise the hovered card and lower the others
			for (i = 0; i < _cards.Count; i++) {
				Card card = _cards[i];

				// Set the hovered card in position
				if (card == _selectedCard) {
					// Lerping by speed * deltaTime eases the card toward the target each frame.
					// The hovered card's z of -1 sets it apart from the others, which use Count -
					// i.
					float newY = Mathf.Lerp(card.transform.localPosition.y, 
				                          selectedCardOffset,
					                      selectedCardMoveSpeed * Time.deltaTime);
					card.transform.localPosition = new Vector3(card.transform.localPosition.x,
					                                            newY, -1.0f);

				} else {
					float newY = Mathf.Lerp(card.transform.localPosition.y, 
					                          0.0f,
					                          selectedCardMoveSpeed * Time.deltaTime);
					card.transform.localPosition = new Vector3(card.transform.localPosition.x,
					                                            newY,
					                                            _cards.Count - i);
				}
			}
		}

		// Update the spacing of the cards overtime when the window is opening and closing
		if (_cards.Count > 0) {
			float newCardWidth = ((_cards.Count - 1) * distanceBetweenCards) + cardWidth;
			float minDeckX = (cardWidth - newCardWidth)/2.0f;
			for (int i=0; i < _cards.Count; i++) {
                // Only cards whose parent is a separate holder object are slid into place. The
                // selected card is left alone while the window is closing.
                if (_cards[i] == null || _cards[i].transform.parent == this.transform || _cards[i].transform.parent == null ||
                    (!_isUp && _cards[i] == _selectedCard))
					continue;

				float newCardPos = minDeckX + (i * distanceBetweenCards);
				float newCardX = Mathf.Lerp(_cards[i].transform.parent.localPosition.x,
				                            newCardPos,
				                            selectedCardMoveSpeed * Time.deltaTime);
				float newCardY = _cards[i].transform.parent.localPosition.y;
				_cards[i].transform.parent.localPosition = new Vector3(newCardX,
				                                                       newCardY,
				                                                       0.0f);
			}

			// Example: 5 cards give 6.3 * 10 + 5 = 68, clamped up to 120, so the x scale is 60. 20
			// cards give 15.3 * 10 + 5 = 158, so the x scale is 79.
			float newWidth = Mathf.Clamp((newCardWidth * 10.0f) + 5.0f, minWidth, maxWidth);
			float newXScale = newWidth / 2.0f;
			float currXScale = deckDisplayCenter.transform.localScale.x;

			// Also update the scale of the deck texture if needed
			if (currXScale != newXScale) {
				// Lerp the X scaling
				if (currXScale > newXScale) {
					// Moves the scale at a fixed 100 units per second and snaps to the target, so
					// it never overshoots and oscillates.
					currXScale -= 100.0f * Time.deltaTime;
					if (currXScale < newXScale) currXScale = newXScale;
				} else {
					currXScale += 100.0f * Time.deltaTime;
					if (currXScale > newXScale) currXScale = newXScale;
				}
				// Matches desiredWidth / (PTMRatio * 2) in activateDeckDisplay, because the scale
				// is half the width.
				float deckX = currXScale / CameraResize.PTMRatio;

				// And set the sorting boxes to the end
				deckDisplayCenter.transform.localScale = new Vector3(currXScale, 1.0f, 1.0f);
				deckDisplayLeft.transform.localPosition = new Vector3(-deckX, 0f, 0f);
				deckDisplayRight.transform.localPosition = new Vector3(deckX, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Rebuilds the display from scratch. Destroying the old colliders also removes the cards
	/// parented under them.
	/// </summary>
	public void activateDeckDisplay(GameObject closeTarget, List<string> cardIDs, string headerString, bool sortCardsFirst = true, 
                                    bool tweenUp = true, int extraCardsForWidth = 0) {
		// Save the target to send the deck closing message to
		_closeTarget = closeTarget;

		// Make sure that the previous round of cards are disposed of
		foreach (Collider2D cardColl in _cardColliders) {
			GameObject.Destroy(cardColl.gameObject);
		}
		_cardColliders.Clear();
		_cards.Clear();
		_cardDescs.Clear();

		// Set up the header string
		headerText.text = headerString;
		if (cardIDs.Count == 0) {
			headerText.text = "\n" + headerText.text + "\n\n(Currently Empty)";
		}
		
		// Make a list of card descriptors, filtered by the function
		for (int i = 0; i < cardIDs.Count; i++) {
			if (_allowedFunc != null && !_allowedFunc(cardIDs[i]))
				continue;

			CardDescriptor newCardDesc = new CardDescriptor();
			newCardDesc.cardID = cardIDs[i];
			// Records the position in the unfiltered list, so cards skipped by the filter leave
			// gaps in deckIndex.
			newCardDesc.deckIndex = i;
			newCardDesc.wasInDiscard = false;
			_cardDescs.Add(newCardDesc);
		}

		// Sort the cards in proper order if need be
		if (sortCardsFirst)
			_cardDescs.Sort(compareCardDescriptors);
		
		// Determine the desired scaling the deck texture
		float cardWidth = ((_cardDescs.Count + extraCardsForWidth - 1) * distanceBetweenCards) + this.cardWidth;
		float desiredWidth = Mathf.Clamp((cardWidth * 10.0f) + 5.0f, minWidth, maxWidth);
		float desiredXScale = desiredWidth / 2.0f;
		float desiredDeckX = (desiredWidth / (CameraResize.PTMRatio * 2.0f)); // Yay for magic numbers
	
		// Set the scaling of the sprites appropriately
		deckDisplayCenter.transform.localScale = new Vector3(desiredXScale, 1.0f, 1.0f);
		deckDisplayLeft.transform.localPosition = new Vector3(-desiredDeckX, 0f, 0f);
		deckDisplayRight.transform.localPosition = new Vector3(desiredDeckX, 0f, 0f);

		// Now let's show the cards
		cardWidth = ((_cardDescs.Count - 1) * distanceBetweenCards) + this.cardWidth;
		float minDeckX = (this.cardWidth - cardWidth)/2.0f;
		for (int i=0; i < _cardDescs.Count; i++) {
			float newCardX = minDeckX + (i * distanceBetweenCards);

			// First create a collider to attach the card to
			GameObject cardCollider = (GameObject)GameObject.Instantiate(colliderPrefab);
			cardCollider.transform.parent = this.transform;
			cardCollider.transform.localPosition = new Vector3(newCardX,
			                                                   cardY,
			                                                   0f);
			_cardColliders.Add(cardCollider.GetComponent<Collider2D>());

			// Now spawn a card of the specified type and attach it to said object
			GameObject newCardObj = DungeonManager.instance.deck.spawnCard(_cardDescs[i].cardID);
			newCardObj.transform.parent = cardCollider.transform;
			// Each card gets a distinct z by index, so overlapping cards sort in a fixed order.
			newCardObj.transform.localPosition = new Vector3(0f, 0f, (_cardDescs.Count - i));
			Card newCard = newCardObj.GetComponent<Card>();
			newCard.showFront();
			newCard.showTooltip = false;
			_cards.Add(newCard);
		}

		// Tween the window up to bring it on screen
		if (!_isUp && tweenUp)
			iTween.MoveTo(this.gameObject, iTween.Hash("y", -3.05f, "time", 0.25f));
		
		_isUp = true;

		// Reset the allowed card func so it doesn't carry through opens
		_allowedFunc = null;
	}

	public void activateDeckDisplay(GameObject closeTarget, List<string> deckCardIDs, List<string> discardCardIDs, 
	                                string headerString, bool sortCardsFirst = true, bool tweenUp = true, int extraCardsForWidth = 0) {
		// Save the target to send the deck closing message to
		_closeTarget = closeTarget;
		
		// Make sure that the previous round of cards are disposed of
		foreach (Collider2D cardColl in _cardColliders) {
			GameObject.Destroy(cardColl.gameObject);
		}
		_cardColliders.Clear();
		_cards.Clear();
		_cardDescs.Clear();
		
		// Set up the header string
		headerText.text = headerString;
		if ((deckCardIDs.Count + discardCardIDs.Count) == 0) {
			headerText.text = headerText.text + "\n\n(Currently Empty)";
		}

		// Discard cards are added before deck cards, and deckIndex restarts at 0 for each list.
		// The pair (wasInDiscard, deckIndex) identifies where a card came from.
		for (int i = 0; i < discardCardIDs.Count; i++) {
			if (_allowedFunc != null && !_allowedFunc(discardCardIDs[i]))
				continue;

			CardDescriptor newCardDesc = new CardDescriptor();
			newCardDesc.cardID = discardCardIDs[i];
			newCardDesc.deckIndex = i;
			newCardDesc.wasInDiscard = true;
			_cardDescs.Add(newCardDesc);
		}

		for (int i = 0; i < deckCardIDs.Count; i++) {
			if (_allowedFunc != null && !_allowedFunc(deckCardIDs[i]))
				continue;

			CardDescriptor newCardDesc = new CardDescriptor();
			newCardDesc.cardID = deckCardIDs[i];
			newCardDesc.deckIndex = i;
			newCardDesc.wasInDiscard = false;
			_cardDescs.Add(newCardDesc);

		}

		// Sort the cards in proper order if need be
		if (sortCardsFirst)
			_cardDescs.Sort(compareCardDescriptors);
		
		// Determine the desired scaling the deck texture
		float cardWidth = ((_cardDescs.Count + extraCardsForWidth - 1) * distanceBetweenCards) + this.cardWidth;
		float desiredWidth = Mathf.Clamp((cardWidth * 10.0f) + 5.0f, minWidth, maxWidth);
		float desiredXScale = desiredWidth / 2.0f;
		float desiredDeckX = (desiredWidth / (CameraResize.PTMRatio * 2.0f)); // Yay for magic numbers
		
		// Set the scaling of the sprites appropriately
		deckDisplayCenter.transform.localScale = new Vector3(desiredXScale, 1.0f, 1.0f);
		deckDisplayLeft.transform.localPosition = new Vector3(-desiredDeckX, 0f, 0f);
		deckDisplayRight.transform.localPosition = new Vector3(desiredDeckX, 0f, 0f);
		
		// Now let's show the cards
		cardWidth = ((_cardDescs.Count - 1) * distanceBetweenCards) + this.cardWidth;
		float minDeckX = (this.cardWidth - cardWidth)/2.0f;
		for (int i=0; i < _cardDescs.Count; i++) {
			float newCardX = minDeckX + (i * distanceBetweenCards);
			
			// First create a collider to attach the card to
			GameObject cardCollider = (GameObject)GameObject.Instantiate(colliderPrefab);
			cardCollider.transform.parent = this.transform;
			cardCollider.transform.localPosition = new Vector3(newCardX,
			                                                   cardY,
			                                                   0f);
			_cardColliders.Add(cardCollider.GetComponent<Collider2D>());
			
			// Now spawn a card of the specified type and attach it to said object
			GameObject newCardObj = DungeonManager.instance.deck.spawnCard(_cardDescs[i].cardID);
			newCardObj.transform.parent = cardCollider.transform;
			newCardObj.transform.localPosition = new Vector3(0f, 0f, (_cardDescs.Count - i));
			Card newCard = newCardObj.GetComponent<Card>();
			newCard.showFront();
			newCard.showTooltip = false;
			_cards.Add(newCard);
		}
		// Tween the window up to bring it on screen
		if (!_isUp && tweenUp)
			iTween.MoveTo(this.gameObject, iTween.Hash("y", -3.05f, "time", 0.25f));
		
		_isUp = true;
		
		// Reset the allowed card func so it doesn't carry through opens
		_allowedFunc = null;
	}

	/// <summary>
	/// Replaces the card in a slot but keeps the slot's source info. The old card object is left to
	/// the caller.
	/// </summary>
	public void swapInNewCard(int indexToSet, Card newCard) {
		_cardDescs[indexToSet].cardID = newCard.cardID;
		_cards[indexToSet] = newCard;
		newCard.transform.parent = _cardColliders[indexToSet].transform;
	}

	public void swapCardPositions(int index1, int index2) {
		// Swap the old physics gameobjects
		Collider2D temp = _cardColliders[index1];
		_cardColliders[index1] = _cardColliders[index2];
		_cardColliders[index2] = temp;

		// Swap the card objects
		Card tempCard = _cards[index1];
		_cards[index1] = _cards[index2];
		_cards[index2] = tempCard;

		// Swap the descriptors
		CardDescriptor desc1 = _cardDescs[index1];
		CardDescriptor desc2 = _cardDescs[index2];
		_cardDescs[index1] = desc2;
		_cardDescs[index2] = desc1;
		// Trades the source info back, so wasInDiscard and deckIndex stay with the slot positions
		// and only the card IDs move.
		bool tempwasInDiscard = desc2.wasInDiscard;
		int tempDeckIndex = desc2.deckIndex;
		desc2.wasInDiscard = desc1.wasInDiscard;
		desc2.deckIndex = desc1.deckIndex;
		desc1.wasInDiscard = tempwasInDiscard;
		desc1.deckIndex = tempDeckIndex;

		// finally reset the Z coords
		tempCard.transform.localPosition = new Vector3(tempCard.transform.localPosition.x,
		                                                   tempCard.transform.localPosition.y, 
		                                                   (_cardDescs.Count - index2));
		_cards[index1].transform.localPosition = new Vector3(_cards[index1].transform.localPosition.x,
		                                                   _cards[index1].transform.localPosition.y, 
		                                                   (_cardDescs.Count - index1));
	}

	public int compareCards(Card card1, Card card2) {
	    return card1.cardID.CompareTo(card2.cardID);
	}

	public void resortCardZs() {
		for (int i = 0; i < _cards.Count; i++) {
			_cards[i].transform.localPosition = new Vector3(_cards[i].transform.localPosition.x,
			                                                _cards[i].transform.localPosition.y, 
			                                                (_cards.Count - i));
		}
	}

	/// <summary>
	/// Only touches _cards. The holder created here has no collider, which is why Update slides it
	/// and finishClose destroys it through its parent.
	/// </summary>
	public void insertNewCard(Card newCard, bool sortCards = true) {
		GameObject newCardParent = new GameObject("new_card_parent");
		newCardParent.transform.parent = this.transform;
		newCardParent.transform.position = newCard.transform.position;
		newCard.transform.parent = newCardParent.transform;
		_cards.Add(newCard);

		if(sortCards){
			_cards.Sort(compareCards);
		}

		float deckWidth = ((_cards.Count - 1) * distanceBetweenCards) + cardWidth;
		float minDeckX = (cardWidth - deckWidth)/2.0f;
		for (int i = 0; i < _cards.Count; i++) {
			float newCardX = minDeckX + (i * distanceBetweenCards);
			Transform tempParent = _cards[i].transform.parent;
			if (tempParent == newCardParent.transform) {
				// The new card is detached while its holder moves so it stays where it is on
				// screen, then reattached.
				newCard.transform.parent =  null;
			}
			tempParent.transform.localPosition = new Vector3(newCardX, cardY, 0f);
			if (tempParent == newCardParent.transform) {
				newCard.transform.parent = newCardParent.transform;
				newCard.transform.localPosition = new Vector3(newCard.transform.localPosition.x,
				                                              newCard.transform.localPosition.y, 
				                                              (_cards.Count - i));
			} else {
				_cards[i].transform.localPosition = new Vector3(0f, 0f, (_cards.Count - i));
			}
		}
	}

	/// <summary>
	/// The collider starts at the card's current world x, and Update slides it into its sorted
	/// slot. A tie with an existing ID inserts before it.
	/// </summary>
	public void addNewSortedCard(Card newCard) {
		GameObject cardCollider = (GameObject)GameObject.Instantiate(colliderPrefab);
		cardCollider.transform.parent = this.transform;
		cardCollider.transform.localPosition = new Vector3(0f,
		                                                   cardY,
		                                                   0f);
		cardCollider.transform.position = new Vector3(newCard.transform.position.x,
		                                              cardCollider.transform.position.y,
		                                              cardCollider.transform.position.z);
		newCard.transform.parent = cardCollider.transform;

		int indexToInsert = _cards.Count;
		for (int i = 0; i < _cards.Count; i++) {
			if (newCard.cardID.CompareTo(_cards[i].cardID) <= 0) {
				indexToInsert = i;
				break;
			}
		}

		// deckIndex and wasInDiscard keep their defaults, 0 and false.
		CardDescriptor newCardDesc = new CardDescriptor ();
		newCardDesc.cardID = newCard.cardID;

		_cardColliders.Insert (indexToInsert, cardCollider.GetComponent<Collider2D>());
		_cards.Insert(indexToInsert, newCard);
		_cardDescs.Insert(indexToInsert, newCardDesc);

		for (int i = 0; i < _cards.Count; i++) {
			_cards[i].transform.localPosition = new Vector3(_cards[i].transform.localPosition.x,
			                                                _cards[i].transform.localPosition.y, 
			                                                (_cards.Count - i));
		}
	}

	public void removeCardFromDisplay(int cardIndexToRemove) {
		CardDescriptor desc = _cardDescs [cardIndexToRemove];
		foreach (CardDescriptor desc2 in _cardDescs) {
			// Shifts later cards from the same source list down by one so indices stay contiguous.
			// For example, removing discard index 2 turns discard 3 and 4 into 2 and 3.
			if(desc.wasInDiscard && desc2.wasInDiscard && desc2.deckIndex > desc.deckIndex)
				desc2.deckIndex -= 1;
			else if (!desc.wasInDiscard && !desc2.wasInDiscard && desc2.deckIndex > desc.deckIndex)
				desc2.deckIndex -= 1;
		}

		// Objects are only dropped from the lists, not destroyed.
		_cards.RemoveAt (cardIndexToRemove);
		_cardColliders.RemoveAt (cardIndexToRemove);
		_cardDescs.RemoveAt (cardIndexToRemove);

		if(cardIndexToRemove == _selectedCardIndex){
			_selectedCard = null;
		}
	}
	
	// Tween the window off screen and notify the close target when done
	public void closeWindow() {
		if (_isUp) {
			// Indicate that the window is closed
			_isUp = false;
			
			// Have it fall off screen and close
			iTween.MoveTo(this.gameObject, iTween.Hash("y", -20, "time", 0.25f, "oncompletetarget", this.gameObject,
			                                           "oncomplete", "finishClose"));
		}
	}
	
	// Close the window without tweening it
	public void closeWindowWithoutTween() {
		_isUp = false;
	}
	
	public void finishClose(){
		// The target is notified before the lists are cleared.
		_closeTarget.SendMessage("deckWindowClosed");

		// Destroy the card colliders
		foreach (Collider2D cardColl in _cardColliders) {
            GameObject.Destroy(cardColl.gameObject);
		}

		foreach (Card card in _cards) {
			// Cards under a plain holder from insertNewCard are not removed along with the
			// colliders, so their holders are destroyed here.
			if (card != null && card.transform.parent.GetComponent<Collider2D>() == null) { 
				GameObject.Destroy(card.transform.parent.gameObject);
			}
		}
		
		// Clear out the lists
		_cardColliders.Clear();
		_cards.Clear();
		_cardDescs.Clear();
	}

	// Close button handler
	public void closeButtonPressed() {
		if(_isUp){
			DungeonManager.instance.playNormalClickSound();
			closeWindow();
		}
	}
}
