using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// Lets the player rank up one card from the deck or discard. It uses the DeckDisplayWindow on the
/// same GameObject for layout and selection.
/// </summary>
public class UpgradeCardWindow : MonoBehaviour {

	public tk2dTextMesh descriptionText;
	public tk2dTextMesh builderInfoText;

	protected DeckDisplayWindow _deckDisplayWindow;

	/// <summary>
	/// Also cleared while an upgrade or reject sequence plays, which blocks both new clicks and the
	/// close button.
	/// </summary>
	protected bool _isUp = false;
	protected GameObject _closeTarget;
	protected DungeonMicrowave _microwaveTarget;

	public Transform closeButton;

	protected Card _cardToDelete;

	//decks can have different background sprites
	public Sprite leftDisplaySprite;
	public Sprite centerDisplaySprite;
	public Sprite rightDisplaySprite;

	//changed depending on microwave or builder in values
	public float builderTextY = 6.2f;
	public float closeButtonY = 6.8f;
	public float deckDisplayCardY = -5.7f;
	public float titleTextY = 8.2f;
	public float descriptionTextY = -1.3f;

	/// <summary>
	/// A handshake with iTween: set false before a tween, and set true by continueUpgrade when the
	/// tween completes.
	/// </summary>
	protected bool _canContinueUpgrade = true;
	
	void Start() {
		// activateUpgradeCardWindow dereferences this field, so it must not run before Start.
		_deckDisplayWindow = GetComponent<DeckDisplayWindow>();
	}

	protected bool cardCanBeUpgraded(string cardID) {
		return (CardsDatabase.canRankUp(cardID));
	}

	public void activateUpgradeCardWindow(GameObject closeTarget) {
		_closeTarget = closeTarget;
		// Null when the close target has no DungeonMicrowave. Then builder text is not refreshed
		// and upgrades never run out.
		_microwaveTarget = _closeTarget.GetComponent<DungeonMicrowave>();

		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(true);
		closeButton.GetComponent<SelranexButton>().messageName = "closeUpgradeWindowButtonPressed";

		_deckDisplayWindow.cardY = deckDisplayCardY;
		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;
		// Only cards that can rank up pass the display's filter.
		_deckDisplayWindow.allowedCardsFunc = cardCanBeUpgraded;

		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);

		if (_microwaveTarget != null) {
			builderInfoText.text = _microwaveTarget.builderInfoText();
		}
		
		//we don't want to start any saves or mark the state until we actually modify stuff
		//so this window has to modify the array without copying it, right away
		//we use bool false for this
		_deckDisplayWindow.activateDeckDisplay(gameObject, DungeonManager.instance.currentDeck, DungeonManager.instance.currentDiscard, "Upgrade a card!", true, false);

		//if we're not up, move up!
		if (_isUp == false) {
			// Guarded so a repeat activation while the window is already up does not restart the
			// tween.
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.25f));
			_isUp = true;
		}

	}

	public void closeUpgradeWindow() {
		_isUp = false;
		// The window slides to y -20, and finishUpgradeClose runs only when that tween ends.
		iTween.MoveTo(gameObject, iTween.Hash("y", -20, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "finishUpgradeClose"));
	}

	public void closeUpgradeWindowButtonPressed() {
		if (_isUp == true) {
			_deckDisplayWindow.isUp = false;
			DungeonManager.instance.playNormalClickSound();
			closeUpgradeWindow();
		}
	}

	void Update () {
		if (_isUp == true && _microwaveTarget != null) {
			builderInfoText.text = _microwaveTarget.builderInfoText();
		}

		// _isUp is cleared first so the same click cannot start a second sequence on a later
		// frame.
		if (_isUp == true && Input.GetMouseButtonUp(0) == true && _deckDisplayWindow.cardIsSelected == true) {
			_isUp = false;
			_deckDisplayWindow.isUp = false;

			DungeonManager.instance.playCardClickSound();

			if (cardCanBeUpgraded(_deckDisplayWindow.selectedCardDescriptor.cardID)) {
				StartCoroutine(upgradeSequence());
			}
			else {
				StartCoroutine(rejectCardSequence());
			}
		}
	}

	//the card is clicked and needs to go through a sequence.
	//there needs to be feedback - the chosen card pops out and flips with the new card
	protected IEnumerator upgradeSequence() {
		//first grab all the important stuff.
		int selectedCardIndex = _deckDisplayWindow.selectedCardIndex;
		// Captured up front because the coroutine yields and the selection may change meanwhile.
		DeckDisplayWindow.CardDescriptor selectedCardDesc = _deckDisplayWindow.selectedCardDescriptor;
		Card selectedCard = _deckDisplayWindow.selectedCard;

		descriptionText.text = string.Empty;

		string nextRankCardID = CardsDatabase.getAttribute(selectedCardDesc.cardID, "NextRank");

		//remove it from deck and do The Change
		selectedCard.onRemoveFromDeck();
		if (selectedCardDesc.wasInDiscard == true) {
			// deckIndex indexes the discard or the deck, depending on wasInDiscard. The ID is
			// replaced in place, so the count stays the same.
			DungeonManager.instance.currentDiscard[selectedCardDesc.deckIndex] = nextRankCardID;
		}
		else {
			DungeonManager.instance.currentDeck[selectedCardDesc.deckIndex] = nextRankCardID;
		}


		//this ensures it's top of display but below others being moved. Can be overridden by window code that automatically sorts children though (there's activateOnTop bool on that for that reason.)
		_canContinueUpgrade = false;
		// Reparented to this window so the local tween to (0, 2) is measured from the window.
		selectedCard.transform.parent = transform;
		iTween.MoveTo(selectedCard.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 2f, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "continueUpgrade"));

		if (_microwaveTarget != null) {
			_microwaveTarget.justUsed();
			builderInfoText.text = _microwaveTarget.builderInfoText();
		}

		//wait for the base display, then continue
		while (_canContinueUpgrade == false) {
			// yield return 0 waits a single frame before checking the flag again.
			yield return 0;
		}

		//make it burn
		selectedCard.flipToBackAndBurn();
		DungeonManager.instance.playBurnSound();
		yield return new WaitForSeconds(0.2f);

		GameObject newCardObj = DungeonManager.instance.deck.spawnCard(nextRankCardID);
		Card newCard = newCardObj.GetComponent<Card>();
		newCard.transform.parent = transform;
		// Offset 0.1 on z from the burning card so the two do not share a depth.
		newCard.transform.localPosition = new Vector3(selectedCard.transform.localPosition.x, selectedCard.transform.localPosition.y, selectedCard.transform.localPosition.z + 0.1f);
		newCard.showTooltip = false;

		//wait for flip
		yield return new WaitForSeconds(0.3f);
		//flip to new card
		newCard.flipToFrontNoEffect();
		yield return new WaitForSeconds(0.5f);
		
		// onAddToDeck runs only after the flip has shown the new card.
		newCard.onAddToDeck();

		//swap it in (changes the parent and makes sure it's not rotated)
		//also resorts card z indexes!
		_deckDisplayWindow.swapInNewCard(selectedCardIndex, newCard);
		_deckDisplayWindow.resortCardZs();

		//put it in place
		_canContinueUpgrade = false;
		iTween.MoveTo(newCard.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "continueUpgrade"));

		//when it's in, refresh the window so the player can select another card
		while (_canContinueUpgrade == false) {
			yield return 0;
		}

		//is the microwave/builder still usable?
		if (_microwaveTarget == null || _microwaveTarget.canUseAgain() == true) {
			_isUp = true;
			_deckDisplayWindow.isUp = true;
		}
		else {
			//give it a delay before closing
			yield return new WaitForSeconds(0.4f);

			//if not, close this controller.
			closeUpgradeWindow();
		}
	}

	public void continueUpgrade() {
		_canContinueUpgrade = true;
	}

	protected IEnumerator rejectCardSequence() {
		Card selectedCard = _deckDisplayWindow.selectedCard;

		descriptionText.text = string.Empty;

		//this ensures it's top of display but below others being moved. Can be overridden by window code that automatically sorts children though (there's activateOnTop bool on that for that reason.)
		_canContinueUpgrade = false;
		Transform oldCardParent = selectedCard.transform.parent;
		selectedCard.transform.parent = transform;
		iTween.MoveTo(selectedCard.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 2f, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "continueUpgrade"));

		//wait for the base display, then continue
		while (_canContinueUpgrade == false) {
			yield return 0;
		}

		// The colour prefix comes from ColorToStr and comes before the fixed text.
		builderInfoText.text = string.Format("{0}at max rank!", GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor));

		yield return new WaitForSeconds(0.5f);

		//put it in place
		_canContinueUpgrade = false;
		// The card goes back under its original parent, because nothing in the deck changed.
		selectedCard.transform.parent = oldCardParent;
		iTween.MoveTo(selectedCard.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "continueUpgrade"));

		//when it's in, refresh the window so the player can select another card
		while (_canContinueUpgrade == false) {
			yield return 0;
		}
		
		//we can always use this again since the upgrade was rejected
		_isUp = true;
		_deckDisplayWindow.isUp = true;

	}

	public void finishUpgradeClose() {
		_deckDisplayWindow.finishClose();

		// Refreshes the deck after the window is gone, so every rank change made while it was open
		// is picked up. SendMessage then notifies the object that opened the window.
		DungeonManager.instance.deck.updateDeck();
		_closeTarget.SendMessage("upgradeCardWindowClosed");
	}

	public void deckWindowClosed() {

	}
}
