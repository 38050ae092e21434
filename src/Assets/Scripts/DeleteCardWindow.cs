/*
 * Reuses the DeckDisplayWindow on the same object as a picker for removing one card from the
 * current deck or discard. activateDeleteCardWindow lays out the shared display, limits selectable
 * cards through CardsDatabase.canShred, opens it and slides this window up. Update waits for a
 * mouse release on a selected card, removes that card from its list, and tweens it onto this
 * window. The tween's completion chains burnDeletedCard, then finishBurn, which either reopens for
 * another pick or closes. The close tween ends in finishDeleteClose, which refreshes the deck
 * lists and messages the object given at activation.
 */
using UnityEngine;

public class DeleteCardWindow : MonoBehaviour {
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh builderInfoText;
	/// <summary>
	/// These local Y positions are applied to the shared display's elements and to the close button
	/// on every activation, so the same display can be laid out differently for shredding.
	/// </summary>
	public float builderTextY = 6.2f;
	public float closeButtonY = 6.8f;
	public float deckDisplayCardY = -5.7f;
	public float titleTextY = 8.2f;
	public float descriptionTextY = -1.3f;

	protected DeckDisplayWindow _deckDisplayWindow;
	/// <summary>
	/// Gates both the opening tween and click handling. Update clears it while a chosen card is
	/// being removed, so further clicks are ignored until finishBurn restores it.
	/// </summary>
	protected bool _isUp = false;
	protected GameObject _closeTarget;
	protected DungeonShredder _shredderTarget;
	public Transform closeButton;

	protected Card _cardToDelete;

	public Sprite leftDisplaySprite;
	public Sprite centerDisplaySprite;
	public Sprite rightDisplaySprite;

	void Start() {
		_deckDisplayWindow = GetComponent<DeckDisplayWindow>();
	}

	protected bool cardCanBeShredded(string cardID) {
		return CardsDatabase.canShred(cardID);
	}

	public void activateDeleteCardWindow(GameObject closeTarget) {
		_closeTarget = closeTarget;
		// closeTarget may have no DungeonShredder. In that case the builder text is never written,
		// and finishBurn closes the window after a single shred.
		_shredderTarget = _closeTarget.GetComponent<DungeonShredder>();
		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(true);
		// Button presses are routed by message name, so this points the shared close button at
		// closeDeleteWindowButtonPressed.
		closeButton.GetComponent<SelranexButton>().messageName = "closeDeleteWindowButtonPressed";
		_deckDisplayWindow.cardY = deckDisplayCardY;
		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;
		// The display only lets the player choose cards for which this returns true.
		_deckDisplayWindow.allowedCardsFunc = cardCanBeShredded;
		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		if (_shredderTarget != null) {
			builderInfoText.text = _shredderTarget.builderInfoText();
		}
		_deckDisplayWindow.activateDeckDisplay(this.gameObject, DungeonManager.instance.currentDeck, DungeonManager.instance.currentDiscard, "Shred a card!", true, false, 0);
		if (!_isUp) {
			iTween.MoveTo(this.gameObject, iTween.Hash("y", 0.0f, "time", 0.25f));
			_isUp = true;
		}
	}

	public void closeDeleteWindow() {
		_isUp = false;
		iTween.MoveTo(this.gameObject, iTween.Hash("y",-20,"time",0.25f,"oncompletetarget",this.gameObject,"oncomplete","finishDeleteClose"));
	}

	public void closeDeleteWindowButtonPressed() {
		if (this._isUp) {
			this._deckDisplayWindow.isUp = false;
			DungeonManager.instance.playNormalClickSound();
			this.closeDeleteWindow();
		}
	}
		
	void Update() {
		if (_isUp && _shredderTarget != null) {
			builderInfoText.text = _shredderTarget.builderInfoText();
		}
		if (_isUp && Input.GetMouseButtonUp(0) && _deckDisplayWindow.cardIsSelected) {
			_isUp = false;
			_deckDisplayWindow.isUp = false;
			DungeonManager.instance.playCardClickSound();
			DeckDisplayWindow.CardDescriptor selectedDesc = _deckDisplayWindow.selectedCardDescriptor;
			// deckIndex is an index into the list chosen by wasInDiscard. onRemoveFromDeck runs
			// before RemoveAt, while the card is still at that index.
			if (selectedDesc.wasInDiscard) {
				DungeonManager.instance.deck.discardList[selectedDesc.deckIndex].onRemoveFromDeck();
				DungeonManager.instance.deck.discardList.RemoveAt(selectedDesc.deckIndex);
			}
			else {
				DungeonManager.instance.deck.deckList[selectedDesc.deckIndex].onRemoveFromDeck();
				DungeonManager.instance.deck.deckList.RemoveAt(selectedDesc.deckIndex);
			}
			descriptionText.text = string.Empty;
			_cardToDelete = _deckDisplayWindow.selectedCard;
			// Reparenting keeps the card object alive after removeCardFromDisplay. It also makes
			// the local tween to (0, 2) place the card relative to this window.
			_cardToDelete.transform.parent = this.transform;
			iTween.MoveTo(_cardToDelete.gameObject, iTween.Hash("islocal",true,"x",0,"y",2.0f,"time",0.25f,"oncompletetarget",this.gameObject,"oncomplete","burnDeletedCard"));
			_deckDisplayWindow.removeCardFromDisplay(_deckDisplayWindow.selectedCardIndex);
			if (_shredderTarget != null) {
				_shredderTarget.justUsed();
				builderInfoText.text = _shredderTarget.builderInfoText();
			}
		}
	}

	public void burnDeletedCard() {
		_cardToDelete.flipToBackAndBurn();
		DungeonManager.instance.playBurnSound();
		Invoke("finishBurn",0.5f);
	}

	public void finishBurn() {
		// Setting isUp on both windows makes clicks count again, so another card can be picked
		// without reopening.
		if (_shredderTarget != null && _shredderTarget.canUseAgain()) {
			_isUp = true;
			_deckDisplayWindow.isUp = true;
		}
		else {
			Invoke("closeDeleteWindow",0.4f);
		}
	}

	public void finishDeleteClose() {
		_deckDisplayWindow.finishClose();
		DungeonManager.instance.updateDeckAndDiscardLists();
		DungeonManager.instance.deck.updateDeck();
		// The object given to activateDeleteCardWindow is told by message name that the window has
		// finished closing, after both deck lists are refreshed.
		_closeTarget.SendMessage("deleteCardWindowClosed");
	}

	public void deckWindowClosed() {}
}
