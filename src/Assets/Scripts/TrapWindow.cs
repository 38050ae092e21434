using UnityEngine;

//this is the window that pops up for basically any amount of time where the user can click
//it handles trap stuff, card upgrading stuff, loot gotten stuff, etc.
public class TrapWindow : MonoBehaviour {

	/// <summary>
	/// Exactly one of these two groups is active at a time. Each activate method switches them, so
	/// the trap layout and the spell-gain layout never show together.
	/// </summary>
	public GameObject normalTrapObjs;
	public GameObject spellGainTrapObjs;

	//general regular buttons
	public Transform defaultDeckSlot;
	public Transform defaultDiscardSlot;

	public SelranexButton cardOneButton;
	public SelranexButton cardTwoButton;
	public SelranexButton cardThreeButton;
	public tk2dTextMesh descriptionText;

	//spell gain stuff
	public SelranexButton newSpellButton;
	public SelranexButton spellSlot1Button;
	public SelranexButton spellSlot2Button;
	public SelranexButton spellSlot3Button;
	public SelranexButton spellConfirmButton;
	public SpriteRenderer newSpellFrame;
	public SpriteRenderer spellSlot1Frame;
	public SpriteRenderer spellSlot2Frame;
	public SpriteRenderer spellSlot3Frame;
	public Sprite normalFrameSprite;
	public Sprite selectedFrameSprite;
	public tk2dTextMesh spellDescriptionText;

	//protected variables
	protected bool _isUp = false;
	/// <summary>
	/// When the window closes, this object is sent "trapWindowClosed" through SendMessage, so it
	/// needs a method of that name.
	/// </summary>
	protected GameObject _closeTarget;

	//spell gain variables
	protected bool _haveToReplaceSpell = false;
	protected Transform _slotToSendNewSpellTo;
	protected GameObject _newSpellObj;
	protected string _newSpellID;

	//activate info:
	public void activateTrapWindow(GameObject closeTarget, string description) {
		// If the window is already up, this only swaps the content; the move-up tween is not
		// started again.
		normalTrapObjs.SetActive(true);
		spellGainTrapObjs.SetActive(false);

		_closeTarget = closeTarget;
		descriptionText.text = description;

		//if we're not up, move up!
		if (_isUp == false) {
			// y 0 is the shown position; closeWindow moves the window back down to y -20.
			iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.25f));
		}

		_isUp = true;
	}
	
	public void activateSpellGainWindow(GameObject closeTarget, string spellToGainID, bool forceReplace = false) {
		normalTrapObjs.SetActive(false);
		spellGainTrapObjs.SetActive(true);

		_closeTarget = closeTarget;

		newSpellFrame.sprite = normalFrameSprite;
		spellSlot1Frame.sprite = normalFrameSprite;
		spellSlot2Frame.sprite = normalFrameSprite;
		spellSlot3Frame.sprite = normalFrameSprite;

		// Turned back on because deactivateAllButtons leaves it disabled after the previous
		// confirm.
		spellConfirmButton.enabled = true;

		_haveToReplaceSpell = false;
		_slotToSendNewSpellTo = null;
		//spawn the new spell
		GameObject newSpellCardObj = DungeonManager.instance.deck.spawnCard(spellToGainID);
		newSpellCardObj.transform.parent = newSpellButton.transform;
		newSpellCardObj.transform.localPosition = Vector3.zero;
		newSpellCardObj.GetComponent<Card>().showFront();

		_newSpellObj = newSpellCardObj;
		_newSpellID = spellToGainID;

		//check if we have to replace a spell
		//first - check which spells have stuff in.
		bool slot1Full = DungeonManager.instance.spellID1 != null && DungeonManager.instance.spellID1 != string.Empty;
		bool slot2Full = DungeonManager.instance.spellID2 != null && DungeonManager.instance.spellID2 != string.Empty;
		bool slot3Full = DungeonManager.instance.spellID3 != null && DungeonManager.instance.spellID3 != string.Empty;

		// A replacement choice is forced only when all three slots hold an ID. An ID that is null
		// or "" counts as empty.
		_haveToReplaceSpell = (slot1Full && slot2Full && slot3Full);

		if (_haveToReplaceSpell == true) {
			newSpellButton.childToMove = newSpellCardObj.transform;	
			newSpellButton.enabled = true;
		}

		//force replace
		if (forceReplace == true) {
			// This runs after the replace check, so it overrides the enabled state set just above.
			newSpellButton.enabled = false;
			newSpellFrame.enabled = false;
		}
		else {
			newSpellButton.enabled = true;
			newSpellFrame.enabled = true;
		}

		//spawn and place the spells
		if (slot1Full == true) {
			newSpellCardObj = DungeonManager.instance.deck.spawnCard(DungeonManager.instance.spellID1);
			newSpellCardObj.transform.parent = spellSlot1Button.transform;
			newSpellCardObj.transform.localPosition = Vector3.zero;

			//if we have to replace, add a sprite
			if (_haveToReplaceSpell == true) {
				spellSlot1Button.spriteRender = newSpellCardObj.GetComponentInChildren<SpriteRenderer>();
				spellSlot1Button.enabled = true;
			}
		}
		//if we don't have to replace, this is an empty slot and we're auto-placing into it
		else if (slot2Full == false && slot3Full == false) {
			// The new spell goes to the lowest empty slot, but only when every slot before it is
			// full. For example, slot 1 full and slots 2 and 3 empty selects slot 2.
			_slotToSendNewSpellTo = spellSlot1Button.transform;
			spellSlot1Frame.sprite = selectedFrameSprite;
		}

		if (slot2Full == true) {
			newSpellCardObj = DungeonManager.instance.deck.spawnCard(DungeonManager.instance.spellID2);
			newSpellCardObj.transform.parent = spellSlot2Button.transform;
			newSpellCardObj.transform.localPosition = Vector3.zero;

			//if we have to replace, add a sprite
			if (_haveToReplaceSpell == true) {
				spellSlot2Button.spriteRender = newSpellCardObj.GetComponentInChildren<SpriteRenderer>();
				spellSlot2Button.enabled = true;
			}
		}
		//if we don't have to replace, this is an empty slot and we're auto-placing into it
		//but only if the slot before it is placed
		else if (slot1Full == true && slot3Full == false) {
			_slotToSendNewSpellTo = spellSlot2Button.transform;
			spellSlot2Frame.sprite = selectedFrameSprite;
		}

		if (slot3Full == true) {
			newSpellCardObj = DungeonManager.instance.deck.spawnCard(DungeonManager.instance.spellID3);
			newSpellCardObj.transform.parent = spellSlot3Button.transform;
			newSpellCardObj.transform.localPosition = Vector3.zero;

			//if we have to replace, add a sprite
			if (_haveToReplaceSpell == true) {
				spellSlot3Button.spriteRender = newSpellCardObj.GetComponentInChildren<SpriteRenderer>();
				spellSlot3Button.enabled = true;
			}
		}
		//if we don't have to replace, this is an empty slot and we're auto-placing into it
		//but only if the slot before it is placed
		else if (slot1Full == true && slot2Full == true) {
			_slotToSendNewSpellTo = spellSlot3Button.transform;
			spellSlot3Frame.sprite = selectedFrameSprite;
		}

		//show descriptions, etc.
		if (_haveToReplaceSpell == true) {
			spellDescriptionText.color = DungeonManager.instance.enemyColor;
			spellDescriptionText.text = "Spell slots are all full. choose a spell to discard.";
			// Hidden until a slot is picked; each selection handler shows it again.
			spellConfirmButton.gameObject.SetActive(false);
		}
		else {
			spellDescriptionText.color = DungeonManager.instance.neutralColor;
			spellDescriptionText.text = CardsDatabase.getAttribute(spellToGainID, "Description");
		}

		//if we're not up, move up!
		if (_isUp == false) {
			iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.25f));
		}

		_isUp = true;
	}

	public void spellConfirmPressed() {
		// Disabled first so a second press cannot start another move while the cards are still
		// animating.
		deactivateAllButtons();

		DungeonManager.instance.playNormalClickSound();

		//put the new spell in the slot sent to
		if (_haveToReplaceSpell == false) {
			// Reparenting keeps the card's world position, so the local move to 0,0 below slides
			// it from the new-spell spot into the slot.
			_newSpellObj.transform.parent = _slotToSendNewSpellTo;

			if (_slotToSendNewSpellTo == spellSlot1Button.transform) {
				DungeonManager.instance.spellID1 = _newSpellID;
			}
			else if (_slotToSendNewSpellTo == spellSlot2Button.transform) {
				DungeonManager.instance.spellID2 = _newSpellID;
			}
			else if (_slotToSendNewSpellTo == spellSlot3Button.transform) {
				DungeonManager.instance.spellID3 = _newSpellID;
			}

			//animate it in place
			iTween.MoveTo(_newSpellObj, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "closeWindow"));
		}
		//move the child you're replacing to the discard, then put the new one in place
		else {
			//if this is not the new spell, do the replace animation
			if (_slotToSendNewSpellTo != newSpellButton.transform) {
				// This runs before the new card is parented here, so child 0 is the card being
				// replaced. That card stays a child of the slot until purgeAllButtons destroys it.
				iTween.MoveTo(_slotToSendNewSpellTo.GetChild(0).gameObject, iTween.Hash("islocal", true, "y", -20, "time", 0.25f));
				_newSpellObj.transform.parent = _slotToSendNewSpellTo;

				if (_slotToSendNewSpellTo == spellSlot1Button.transform) {
					DungeonManager.instance.spellID1 = _newSpellID;
				}
				else if (_slotToSendNewSpellTo == spellSlot2Button.transform) {
					DungeonManager.instance.spellID2 = _newSpellID;
				}
				else if (_slotToSendNewSpellTo == spellSlot3Button.transform) {
					DungeonManager.instance.spellID3 = _newSpellID;
				}

				//animate it in place
				iTween.MoveTo(_newSpellObj, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "closeWindow"));
			}
			//if this IS the new spell, we'll discard it.
			else {
				GlobalFuncs.setLocalZ(_newSpellObj.transform, -1);
				iTween.MoveTo(_newSpellObj, iTween.Hash("islocal", true, "x", 0, "y", -20, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "closeWindow"));
			}
		}
		
	}
	
	//these are the different slot selections
	public void newSpellSelected() {
		// The click sound plays only when the selection changes, so clicking the selected slot
		// again is silent. The same holds for the three slot handlers below.
		if (_slotToSendNewSpellTo != newSpellButton.transform) {
			DungeonManager.instance.playNormalClickSound();
		}

		_slotToSendNewSpellTo = newSpellButton.transform;
		newSpellFrame.sprite = selectedFrameSprite;
		spellSlot1Frame.sprite = normalFrameSprite;
		spellSlot2Frame.sprite = normalFrameSprite;
		spellSlot3Frame.sprite = normalFrameSprite;

		spellDescriptionText.text = "Discard this spell?";

		spellConfirmButton.gameObject.SetActive(true);
	}
	public void spellSlot1Selected() {
		if (_slotToSendNewSpellTo != spellSlot1Button.transform) {
			DungeonManager.instance.playNormalClickSound();
		}

		_slotToSendNewSpellTo = spellSlot1Button.transform;
		newSpellFrame.sprite = normalFrameSprite;
		spellSlot1Frame.sprite = selectedFrameSprite;
		spellSlot2Frame.sprite = normalFrameSprite;
		spellSlot3Frame.sprite = normalFrameSprite;

		spellDescriptionText.text = "Discard this spell?";

		spellConfirmButton.gameObject.SetActive(true);
	}
	public void spellSlot2Selected() {
		if (_slotToSendNewSpellTo != spellSlot2Button.transform) {
			DungeonManager.instance.playNormalClickSound();
		}

		_slotToSendNewSpellTo = spellSlot2Button.transform;
		newSpellFrame.sprite = normalFrameSprite;
		spellSlot1Frame.sprite = normalFrameSprite;
		spellSlot2Frame.sprite = selectedFrameSprite;
		spellSlot3Frame.sprite = normalFrameSprite;

		spellDescriptionText.text = "Discard this spell?";

		spellConfirmButton.gameObject.SetActive(true);
	}
	public void spellSlot3Selected() {
		if (_slotToSendNewSpellTo != spellSlot3Button.transform) {
			DungeonManager.instance.playNormalClickSound();
		}

		_slotToSendNewSpellTo = spellSlot3Button.transform;
		newSpellFrame.sprite = normalFrameSprite;
		spellSlot1Frame.sprite = normalFrameSprite;
		spellSlot2Frame.sprite = normalFrameSprite;
		spellSlot3Frame.sprite = selectedFrameSprite;

		spellDescriptionText.text = "Discard this spell?";

		spellConfirmButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// _isUp makes repeated calls harmless: the move down and the trapWindowClosed message happen
	/// once per opening. The flag is cleared before the message is sent, so a receiver that reopens
	/// the window starts the move up again.
	/// </summary>
	public void closeWindow() {
		//if we're up, move down!
		if (_isUp == true) {
			_isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -20, "time", 0.75f));
			_closeTarget.SendMessage("trapWindowClosed");
		}

	}

	public void positionDeckAndDiscard() {
		normalTrapObjs.SetActive(true);
		spellGainTrapObjs.SetActive(false);

		// The piles become children of the window's slots so they move with it. Only x and y are
		// reset, and each pile keeps its z depth.
		DungeonManager.instance.deck.deckParent.parent = defaultDeckSlot;
		DungeonManager.instance.deck.deckParent.localPosition = new Vector3(0, 0, DungeonManager.instance.deck.deckParent.localPosition.z);
		DungeonManager.instance.deck.discardParent.parent = defaultDiscardSlot;
		DungeonManager.instance.deck.discardParent.localPosition = new Vector3(0, 0, DungeonManager.instance.deck.discardParent.localPosition.z);
	}

	/// <summary>
	/// This only disables the button components. The activate methods re-enable the confirm and
	/// new-spell buttons; the slot buttons are enabled only when a replacement is needed.
	/// </summary>
	public void deactivateAllButtons() {
		cardOneButton.enabled = false;
		cardTwoButton.enabled = false;
		cardThreeButton.enabled = false;

		newSpellButton.enabled = false;
		spellSlot1Button.enabled = false;
		spellSlot2Button.enabled = false;
		spellSlot3Button.enabled = false;

		spellConfirmButton.enabled = false;
	}

	//this is VITALLY important when reusing traps.
	//we have to clean out the buttons so we don't have some card/sprite that we don't want to worry about hanging around and causing errors.
	public void purgeAllButtons() {
		// Destroy takes effect at the end of the frame, so these children are still present, and
		// still returned by GetChild, until then.
		foreach (Transform childCardButton in cardOneButton.transform) {
			Destroy(childCardButton.gameObject);
		}
		foreach (Transform childCardButton in cardTwoButton.transform) {
			Destroy(childCardButton.gameObject);
		}
		foreach (Transform childCardButton in cardThreeButton.transform) {
			Destroy(childCardButton.gameObject);
		}
		foreach (Transform childCardButton in newSpellButton.transform) {
			Destroy(childCardButton.gameObject);
		}
		foreach (Transform childCardButton in spellSlot1Button.transform) {
			Destroy(childCardButton.gameObject);
		}
		foreach (Transform childCardButton in spellSlot2Button.transform) {
			Destroy(childCardButton.gameObject);
		}
		foreach (Transform childCardButton in spellSlot3Button.transform) {
			Destroy(childCardButton.gameObject);
		}
	}
}
