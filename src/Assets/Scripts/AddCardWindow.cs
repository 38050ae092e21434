/*
 * Shows the player a choice of up to three cards, or a single forced card, to add to their deck,
 * beside a deck view run by the DeckDisplayWindow on the same GameObject. Each activate method
 * restyles that deck view, fills the builder text, spawns cards under three SelranexButtons and
 * slides the window up with iTween. Each button is given a message name that matches one of this
 * class's public handlers. A pick puts the card into the deck and burns the other cards. If the
 * close target's DungeonPrinter can be used again, the window re-rolls from the stored reward
 * source; otherwise it slides down, and finishAddClose tidies up and sends "addCardWindowClosed"
 * to the close target.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AddCardWindow : MonoBehaviour 
{
	public tk2dTextMesh titleText;
	public tk2dTextMesh builderInfoText;
	public tk2dTextMesh descriptionText;
	public GameObject rewardObjs;
	public SelranexButton cardOneButton;
	public SelranexButton cardTwoButton;
	public SelranexButton cardThreeButton;

	/// <summary>
	/// Set in Start from this GameObject, and every activate method dereferences it, so activation
	/// must come after Start has run.
	/// </summary>
	protected DeckDisplayWindow _deckDisplayWindow;
	/// <summary>
	/// True while the window is shown and waiting for a pick. The click handlers check it, so a
	/// second click during the pick animations does nothing. Update and LateUpdate also only work
	/// while it is set.
	/// </summary>
	protected bool _isUp;
	
	/// <summary>
	/// The object that opened the window. It is searched for a DungeonPrinter and is told
	/// "addCardWindowClosed" once closing has finished.
	/// </summary>
	protected GameObject _closeTarget;

	/// <summary>
	/// Null when the close target has no DungeonPrinter. In that case a pick never leads to a
	/// re-roll and the builder text is not refreshed each frame.
	/// </summary>
	protected DungeonPrinter _printerTarget;

	public Transform closeButton;
	/// <summary>
	/// This and the other Y values below are local heights, applied again on every activation.
	/// </summary>
	public float closeButtonY = 7.8f;

	public float deckDisplayCardY = -5.7f;

	public float titleTextY = 8.2f;
	public float builderTextY = 7.2f;
	public float descriptionTextY = -1.3f;

	protected Card _cardOne;
	protected Card _cardTwo;
	protected Card _cardThree;

	public Sprite leftDisplaySprite;
	public Sprite centerDisplaySprite;
	public Sprite rightDisplaySprite;

	/// <summary>
	/// Picks the overload finishAddingCard re-rolls with: true uses _rewardID and the database
	/// lists, false uses _possibleRewards.
	/// </summary>
	protected bool _usingRewardID = true;
	protected string _rewardID;
	protected string[] _possibleRewards;

	/// <summary>
	/// Ids of the cards last placed in each slot, read through the properties below. The overloads
	/// that take oldCardID parameters accept such ids to show the same offer again.
	/// </summary>
	protected string _cardID1;
	protected string _cardID2;
	protected string _cardID3;

	/// <summary>
	/// Only read by forcedCardChosen: true appends the card with addDeckCardNoTween, false uses
	/// insertDeckCardNoTween.
	/// </summary>
	protected bool _forcedCardGoesToBackOfDeck = true;

	public string cardID1 {get {return _cardID1;}}
	public string cardID2 {get {return _cardID2;}}
	public string cardID3 {get {return _cardID3;}}

	void Start () 
	{
		_deckDisplayWindow = GetComponent<DeckDisplayWindow>();
	}
	
	/// <summary>
	/// Offers one card the player must take: the close button is hidden and only button one is
	/// enabled, wired to forcedCardChosen. It does not change _usingRewardID or the reward source,
	/// because the forced pick closes the window without a re-roll.
	/// </summary>
	public void activateForceCardWindow(GameObject closeTarget, string cardID, bool toBackOfDeck = true)
	{
		_forcedCardGoesToBackOfDeck = toBackOfDeck;

		_closeTarget = closeTarget;
		_printerTarget = _closeTarget.GetComponent<DungeonPrinter>();

		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(false);

		// Moves the deck view's cards and texts to this window's layout and swaps in this window's
		// frame sprites. The add-card activations do the same.
		_deckDisplayWindow.cardY = deckDisplayCardY;

		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;

		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		// Unlike the add-card activations, this path writes a neutral-coloured prompt when there
		// is no printer.
		if(_printerTarget != null)
		{
			builderInfoText.text = _printerTarget.builderInfoText();
		}
		else
		{
			builderInfoText.text = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor) + "Click card to accept";
		}
		
		rewardObjs.SetActive(true);

		GameObject cardObj;

		// The spawned card is parented under button one at local zero, so it sits on the button.
		// The button is handed its transform as childToMove.
		cardObj = DungeonManager.instance.deck.spawnCard(cardID);
		cardObj.GetComponent<Card>().showFront();
		cardObj.transform.parent = cardOneButton.transform;
		cardObj.transform.localPosition = Vector3.zero;
		cardOneButton.childToMove = cardObj.transform;
		cardOneButton.targetObject = gameObject;
		cardOneButton.messageName = "forcedCardChosen";
		_cardOne = cardObj.GetComponent<Card>();
		_cardOne.showTooltip = false;
		cardOneButton.enabled = true;
		
		// Slots two and three are disabled, but their earlier _cardTwo and _cardThree references
		// are left as they were.
		cardTwoButton.enabled = false;
		cardThreeButton.enabled = false;
		
		// The deck view lists the current deck followed by the current discard, joined into one
		// new list.
		_deckDisplayWindow.activateDeckDisplay(gameObject, DungeonManager.instance.currentDeck.Concat(DungeonManager.instance.currentDiscard).ToList(), "A card approaches!");
		
		// The window only tweens up to y 0 if it is not already up, so activating it while open
		// just refills it.
		if(!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.25f));
			_isUp = true;
		}
	}

	/// <summary>
	/// Fills up to three slots with distinct ids from a pool. Each later slot drops every entry
	/// equal to an id already chosen, so duplicates in the pool never appear twice. An empty pool
	/// disables all three slots and nulls their card references.
	/// </summary>
	public void spawnNewCards(string[] possibleRewards)
	{
		string cardID1;
		string cardID2;
		string cardID3;
		
		GameObject cardObj;
		
		List<string> optionsLeft = new List<string>();
		
		// Slot one is picked at random only when the pool has more than three entries; otherwise
		// it takes the first one. With exactly {"A","B","C"}, the three slots show A, B, C in that
		// order with no randomness.
		if(possibleRewards.Length > 0)
		{
			if(possibleRewards.Length > 3)
			{
				cardID1 = GlobalFuncs.getRandom<string>(possibleRewards);
			}
			else
			{
				cardID1 = possibleRewards[0];
			}

			_cardID1 = cardID1;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID1);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardOneButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardOneButton.childToMove = cardObj.transform;
			cardOneButton.targetObject = gameObject;
			cardOneButton.messageName = "cardOneChosen";
			_cardOne = cardObj.GetComponent<Card>();
			_cardOne.showTooltip = false;
			cardOneButton.enabled = true;
		}
		else
		{
			_cardOne = null;
			cardOneButton.enabled = false;
		}
		
		// Slot two is picked at random only if more than two candidates remain, otherwise it takes
		// the first. With {"A","A","B"}, slot one is A, the candidates become {"B"}, and slot two
		// is B.
		optionsLeft.Clear();
		foreach(string s in possibleRewards)
		{
			if(_cardID1 != s)
			{
				optionsLeft.Add(s);
			}
		}
		
		if(optionsLeft.Count > 0)
		{
			if(optionsLeft.Count > 2)
			{
				cardID2 = GlobalFuncs.getRandom<string>(optionsLeft);
			}
			else
			{
				cardID2 = optionsLeft[0];
			}
			
			_cardID2 = cardID2;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID2);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardTwoButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardTwoButton.childToMove = cardObj.transform;
			cardTwoButton.targetObject = gameObject;
			cardTwoButton.messageName = "cardTwoChosen";
			_cardTwo = cardObj.GetComponent<Card>();
			_cardTwo.showTooltip = false;
			cardTwoButton.enabled = true;
		}
		else
		{
			_cardTwo = null;
			cardTwoButton.enabled = false;
		}

		// Slot three is picked at random from two or more candidates, otherwise it takes the
		// single one. In the {"A","A","B"} example nothing is left, so slot three is disabled and
		// _cardThree becomes null.
		optionsLeft.Clear();
		foreach(string s in possibleRewards)
		{
			if((_cardID1 != s) && (_cardID2 != s))
			{
				optionsLeft.Add(s);
			}
		}
		
		if(optionsLeft.Count > 0)
		{
			if(optionsLeft.Count > 1)
			{
				cardID3 = GlobalFuncs.getRandom<string>(optionsLeft);
			}
			else
			{
				cardID3 = optionsLeft[0];
			}
			
			_cardID3 = cardID3;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID3);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardThreeButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardThreeButton.childToMove = cardObj.transform;
			cardThreeButton.targetObject = gameObject;
			cardThreeButton.messageName = "cardThreeChosen";
			_cardThree = cardObj.GetComponent<Card>();
			_cardThree.showTooltip = false;
			cardThreeButton.enabled = true;
		}
		else
		{
			_cardThree = null;
			cardThreeButton.enabled = false;
		}
	}

	/// <summary>
	/// Builds the offer from three semicolon-separated lists stored on the database entry for
	/// rewardID: FirstRewards, SecondRewards and ThirdRewards, one list per slot. A null or empty
	/// list disables its slot.
	/// </summary>
	public void spawnNewCards(string rewardID)
	{
		string cardID;
		
		GameObject cardObj;
		
		string attributeStr = EnemiesDatabase.getAttribute(rewardID, "FirstRewards");
		string[] attributes;
		
		List<string> optionsLeft = new List<string>();
		
		if(attributeStr != string.Empty && attributeStr != null)
		{
			attributes = attributeStr.Split(';');
			cardID = GlobalFuncs.getRandom<string>(attributes);
			
			_cardID1 = cardID;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardOneButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardOneButton.childToMove = cardObj.transform;
			cardOneButton.targetObject = gameObject;
			cardOneButton.messageName = "cardOneChosen";
			_cardOne = cardObj.GetComponent<Card>();
			_cardOne.showTooltip = false;
			cardOneButton.enabled = true;
		}
		else
		{
			_cardOne = null;
			cardOneButton.enabled = false;
		}
		
		// Slot two prefers ids that differ from slot one. If every entry equals slot one's id, it
		// falls back to the whole list, so a duplicate can appear: SecondRewards "X" after slot
		// one chose X gives X again.
		attributeStr = EnemiesDatabase.getAttribute(rewardID, "SecondRewards");
		if(attributeStr != string.Empty && attributeStr != null)
		{
			attributes = attributeStr.Split(';');
			optionsLeft.Clear();
			foreach(string a in attributes)
			{
				if(_cardID1 != a)
				{
					optionsLeft.Add(a);
				}
			}
			
			if(optionsLeft.Count > 0)
			{
				cardID = GlobalFuncs.getRandom<string>(optionsLeft);
			}
			else
			{
				cardID = GlobalFuncs.getRandom<string>(attributes);
			}
			
			_cardID2 = cardID;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardTwoButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardTwoButton.childToMove = cardObj.transform;
			cardTwoButton.targetObject = gameObject;
			cardTwoButton.messageName = "cardTwoChosen";
			_cardTwo = cardObj.GetComponent<Card>();
			_cardTwo.showTooltip = false;
			cardTwoButton.enabled = true;
		}
		else
		{
			_cardTwo = null;
			cardTwoButton.enabled = false;
		}
		
		// Slot three follows the same rule, excluding both earlier ids and falling back to the
		// full list when nothing else remains.
		attributeStr = EnemiesDatabase.getAttribute(rewardID, "ThirdRewards");
		if(attributeStr != string.Empty && attributeStr != null)
		{
			attributes = attributeStr.Split(';');
			optionsLeft.Clear();
			foreach(string a in attributes)
			{
				if((_cardID1 != a) && (_cardID2 != a))
				{
					optionsLeft.Add(a);
				}
			}
			
			if(optionsLeft.Count > 0)
			{
				cardID = GlobalFuncs.getRandom<string>(optionsLeft);
			}
			else
			{
				cardID = GlobalFuncs.getRandom<string>(attributes);
			}
			
			_cardID3 = cardID;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardThreeButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardThreeButton.childToMove = cardObj.transform;
			cardThreeButton.targetObject = gameObject;
			cardThreeButton.messageName = "cardThreeChosen";
			_cardThree = cardObj.GetComponent<Card>();
			_cardThree.showTooltip = false;
			cardThreeButton.enabled = true;
		}
		else
		{
			_cardThree = null;
			cardThreeButton.enabled = false;
		}
		
	}
	/// <summary>
	/// Respawns exactly the given ids with no randomness, so a saved offer can be shown again. A
	/// null or empty id disables its slot, but it is still stored in the id field and returned by
	/// the matching property.
	/// </summary>
	public void spawnNewCards(string newCardID1, string newCardID2, string newCardID3)
	{
		_cardID1 = newCardID1;
		_cardID2 = newCardID2;
		_cardID3 = newCardID3;
		
		string cardID;
		
		GameObject cardObj;

		if(_cardID1 != string.Empty && _cardID1 != null)
		{
			cardID = _cardID1;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardOneButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardOneButton.childToMove = cardObj.transform;
			cardOneButton.targetObject = gameObject;
			cardOneButton.messageName = "cardOneChosen";
			_cardOne = cardObj.GetComponent<Card>();
			_cardOne.showTooltip = false;
			cardOneButton.enabled = true;
		}
		else
		{
			_cardOne = null;
			cardOneButton.enabled = false;
		}
		
		if(_cardID2 != string.Empty && _cardID2 != null)
		{
			cardID = _cardID2;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardTwoButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardTwoButton.childToMove = cardObj.transform;
			cardTwoButton.targetObject = gameObject;
			cardTwoButton.messageName = "cardTwoChosen";
			_cardTwo = cardObj.GetComponent<Card>();
			_cardTwo.showTooltip = false;
			cardTwoButton.enabled = true;
		}
		else
		{
			_cardTwo = null;
			cardTwoButton.enabled = false;
		}
		
		if(_cardID3 != string.Empty && _cardID3 != null)
		{
			cardID = _cardID3;
			cardObj = DungeonManager.instance.deck.spawnCard(cardID);
			cardObj.GetComponent<Card>().showFront();
			cardObj.transform.parent = cardThreeButton.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardThreeButton.childToMove = cardObj.transform;
			cardThreeButton.targetObject = gameObject;
			cardThreeButton.messageName = "cardThreeChosen";
			_cardThree = cardObj.GetComponent<Card>();
			_cardThree.showTooltip = false;
			cardThreeButton.enabled = true;
		}
		else
		{
			_cardThree = null;
			cardThreeButton.enabled = false;
		}
	}

	/// <summary>
	/// Opens the normal add-card window from a pool of ids. The close button is shown and wired to
	/// closeAddWindowButtonPressed. The pool is stored with _usingRewardID false, so later re-rolls
	/// draw from the same pool.
	/// </summary>
	public void activateAddCardWindow(GameObject closeTarget, string[] possibleRewards)
	{
		_closeTarget = closeTarget;
		_printerTarget = _closeTarget.GetComponent<DungeonPrinter>();
		
		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(true);
		closeButton.GetComponent<SelranexButton>().messageName = "closeAddWindowButtonPressed";

		_deckDisplayWindow.cardY = deckDisplayCardY;

		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;

		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		// With no printer the builder text is left as it was, unlike activateForceCardWindow.
		if(_printerTarget != null)
		{
			builderInfoText.text = _printerTarget.builderInfoText();
		}

		_possibleRewards = possibleRewards;
		_usingRewardID = false;
		spawnNewCards(possibleRewards);
		
		rewardObjs.SetActive(true);
		
		_deckDisplayWindow.activateDeckDisplay(gameObject, DungeonManager.instance.currentDeck.Concat(DungeonManager.instance.currentDiscard).ToList(), "Print a card!");
		
		if(!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.25f));
			_isUp = true;
		}
	}
	/// <summary>
	/// Same as the pool version, but the offer comes from the database lists of rewardID, and later
	/// re-rolls use that id as well.
	/// </summary>
	public void activateAddCardWindow(GameObject closeTarget, string rewardID)
	{
		_closeTarget = closeTarget;
		_printerTarget = _closeTarget.GetComponent<DungeonPrinter>();
		
		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(true);
		closeButton.GetComponent<SelranexButton>().messageName = "closeAddWindowButtonPressed";

		_deckDisplayWindow.cardY = deckDisplayCardY;

		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;

		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		if(_printerTarget != null)
		{
			builderInfoText.text = _printerTarget.builderInfoText();
		}
		
		_rewardID = rewardID;
		_usingRewardID = true;
		spawnNewCards(rewardID);
		
		rewardObjs.SetActive(true);
		
		_deckDisplayWindow.activateDeckDisplay(gameObject, DungeonManager.instance.currentDeck.Concat(DungeonManager.instance.currentDiscard).ToList(), "Print a card!");
		
		if(!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.25f));
			_isUp = true;
		}
	}
	/// <summary>
	/// Shows the three given ids as they are, while keeping rewardID as the source for any re-roll
	/// after a pick.
	/// </summary>
	public void activateAddCardWindow(GameObject closeTarget, string rewardID, string oldCardID1, string oldCardID2, string oldCardID3)
	{
		_closeTarget = closeTarget;
		_printerTarget = _closeTarget.GetComponent<DungeonPrinter>();
		
		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(true);
		closeButton.GetComponent<SelranexButton>().messageName = "closeAddWindowButtonPressed";

		_deckDisplayWindow.cardY = deckDisplayCardY;

		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;

		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		if(_printerTarget != null)
		{
			builderInfoText.text = _printerTarget.builderInfoText();
		}
		
		_rewardID = rewardID;
		_usingRewardID = true;
		spawnNewCards(oldCardID1, oldCardID2, oldCardID3);
		
		rewardObjs.SetActive(true);
		
		_deckDisplayWindow.activateDeckDisplay(gameObject, DungeonManager.instance.currentDeck.Concat(DungeonManager.instance.currentDiscard).ToList(), "Print a card!");
		
		if(!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.25f));
			_isUp = true;
		}
	}
	/// <summary>
	/// Shows the three given ids as they are, while keeping the pool as the source for any re-roll
	/// after a pick.
	/// </summary>
	public void activateAddCardWindow(GameObject closeTarget, string[] possibleRewards, string oldCardID1, string oldCardID2, string oldCardID3)
	{
		_closeTarget = closeTarget;
		_printerTarget = _closeTarget.GetComponent<DungeonPrinter>();
		
		closeButton.localPosition = new Vector3(closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z);
		closeButton.gameObject.SetActive(true);
		closeButton.GetComponent<SelranexButton>().messageName = "closeAddWindowButtonPressed";

		_deckDisplayWindow.cardY = deckDisplayCardY;

		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;
	
		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		if(_printerTarget != null)
		{
			builderInfoText.text = _printerTarget.builderInfoText();
		}
		
		_possibleRewards = possibleRewards;
		_usingRewardID = false;
		spawnNewCards(oldCardID1, oldCardID2, oldCardID3);
		
		rewardObjs.SetActive(true);
		
		_deckDisplayWindow.activateDeckDisplay(gameObject, DungeonManager.instance.currentDeck.Concat(DungeonManager.instance.currentDiscard).ToList(), "Print a card!");
		
		if(!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.25f));
			_isUp = true;
		}
	}

	/// <summary>
	/// Runs on a short delay after a non-forced pick. If the printer allows another use, the window
	/// is reopened in place: _isUp and the deck view's isUp are set again, new cards are rolled
	/// from the stored source, and each spawned card plays printAndFlip. Otherwise the window
	/// closes after 0.4 s.
	/// </summary>
	public void finishAddingCard()
	{
		if(_printerTarget != null && _printerTarget.canUseAgain())
		{
			_isUp = true;
			_deckDisplayWindow.isUp = true;

			if(_usingRewardID)
			{
				spawnNewCards(_rewardID);
			}
			else
			{
				spawnNewCards(_possibleRewards);
			}
			
			if(_cardOne != null)
			{
				_cardOne.printAndFlip();
			}
			if(_cardTwo != null)
			{
				_cardTwo.printAndFlip();
			}
			if(_cardThree != null)
			{
				_cardThree.printAndFlip();
			}
		}
		else
		{
			Invoke("closeWindow", 0.4f);
		}
	}

	/// <summary>
	/// Takes the forced card. It is granted, added to the deck at the back or inserted depending on
	/// _forcedCardGoesToBackOfDeck, and inserted into the deck view, then tweened to local (0,0)
	/// after a 0.25 s delay. The deck view closes without its own tween, and this window slides
	/// away after 0.9 s.
	/// </summary>
	public void forcedCardChosen()
	{
		if(_isUp)
		{
			DungeonManager.instance.playCardClickSound();
			
			_cardOne.grantAsReward();

			if(_forcedCardGoesToBackOfDeck)
			{
				DungeonManager.instance.deck.addDeckCardNoTween(_cardOne);
			}
			else
			{
				DungeonManager.instance.deck.insertDeckCardNoTween(_cardOne);
			}
			
			_deckDisplayWindow.insertNewCard(_cardOne);
			
			iTween.MoveTo(_cardOne.gameObject, iTween.Hash("islocal", true,"x", 0, "y", 0, "time", 0.25f, "delay", 0.25f));
			
			_isUp = false;
			_deckDisplayWindow.closeWindowWithoutTween();
			
			Invoke("closeWindow", 0.9f);
		}
	}

	/// <summary>
	/// Keeps card one and burns the other slots' cards if they exist. The chosen card is inserted
	/// into the deck and added to the deck view in sorted order, then tweened to local y 0. Both
	/// windows stop taking input until finishAddingCard runs 0.5 s later.
	/// </summary>
	public void cardOneChosen()
	{
		if(_isUp)
		{
			if(_cardTwo != null)
			{
				_cardTwo.flipToBackAndBurn();
			}

			if(_cardThree != null)
			{
				_cardThree.flipToBackAndBurn();
			}
			
			DungeonManager.instance.playCardClickSound();
			
			_cardOne.grantAsReward();
			
			DungeonManager.instance.deck.insertDeckCardNoTween(_cardOne);
			_deckDisplayWindow.addNewSortedCard(_cardOne);

			iTween.MoveTo(_cardOne.gameObject, iTween.Hash("islocal", true,"y", 0, "time", 0.25f));
			
			_isUp = false;
			_deckDisplayWindow.isUp = false;
			
			// The builder text is rewritten here because Update stops refreshing it once _isUp is
			// false. This lets the printer's state after justUsed show during the delay.
			if(_printerTarget != null)
			{
				_printerTarget.justUsed();
				builderInfoText.text = _printerTarget.builderInfoText();
			}
			
			Invoke("finishAddingCard", 0.5f);
		}
	}

	/// <summary>
	/// Mirrors cardOneChosen for slot two, with finishAddingCard after 0.4 s.
	/// </summary>
	public void cardTwoChosen()
	{
		if(_isUp)
		{
			if(_cardOne != null)
			{
				_cardOne.flipToBackAndBurn();
			}
			
			if(_cardThree != null)
			{
				_cardThree.flipToBackAndBurn();
			}
			
			DungeonManager.instance.playCardClickSound();
			
			_cardTwo.grantAsReward();
			
			DungeonManager.instance.deck.insertDeckCardNoTween(_cardTwo);
			_deckDisplayWindow.addNewSortedCard(_cardTwo);
			
			iTween.MoveTo(_cardTwo.gameObject, iTween.Hash("islocal", true,"y", 0, "time", 0.25f));
			
			_isUp = false;
			_deckDisplayWindow.isUp = false;
			
			if(_printerTarget != null)
			{
				_printerTarget.justUsed();
				builderInfoText.text = _printerTarget.builderInfoText();
			}
			
			Invoke("finishAddingCard", 0.4f);
		}
	}

	/// <summary>
	/// Mirrors cardOneChosen for slot three, with finishAddingCard after 0.4 s.
	/// </summary>
	public void cardThreeChosen()
	{
		if(_isUp)
		{
			if(_cardOne != null)
			{
				_cardOne.flipToBackAndBurn();
			}
			
			if(_cardTwo != null)
			{
				_cardTwo.flipToBackAndBurn();
			}
			
			DungeonManager.instance.playCardClickSound();
			
			_cardThree.grantAsReward();
			
			DungeonManager.instance.deck.insertDeckCardNoTween(_cardThree);
			_deckDisplayWindow.addNewSortedCard(_cardThree);
			
			iTween.MoveTo(_cardThree.gameObject, iTween.Hash("islocal", true,"y", 0, "time", 0.25f));
			
			_isUp = false;
			_deckDisplayWindow.isUp = false;
			
			if(_printerTarget != null)
			{
				_printerTarget.justUsed();
				builderInfoText.text = _printerTarget.builderInfoText();
			}
			
			Invoke("finishAddingCard", 0.4f);
		}
	}

	/// <summary>
	/// Keeps the printer's builder text current every frame while the window is up.
	/// </summary>
	void Update() 
	{
		if(_isUp && _printerTarget != null)
		{
			builderInfoText.text = _printerTarget.builderInfoText();
		}
	}
	/// <summary>
	/// Shows the description of the card under the mouse. The pointer is turned into world space
	/// with InputCamera.main, and the single 2D collider at that point is compared with each
	/// button's collider, checking slots one, two, three in order. Checking button enabled first
	/// skips null card references in empty slots. When nothing matches, the last description stays
	/// on screen.
	/// </summary>
	void LateUpdate()
	{
		if(_isUp)
		{
			Vector3 mousePos = InputCamera.main.ScreenToWorldPoint(Input.mousePosition);
			
			Collider2D overlap = Physics2D.OverlapPoint((Vector2)mousePos);
			
			if(cardOneButton.enabled && overlap == cardOneButton.GetComponent<Collider2D>() && _cardOne.description != null)
			{
				descriptionText.text = _cardOne.description;
			}
			else if(cardTwoButton.enabled && overlap == cardTwoButton.GetComponent<Collider2D>() && _cardTwo.description != null)
			{
				descriptionText.text = _cardTwo.description;
			}
			else if(cardThreeButton.enabled && overlap == cardThreeButton.GetComponent<Collider2D>() && _cardThree.description != null)
			{
				descriptionText.text = _cardThree.description;
			}
		}
	}
	
	/// <summary>
	/// Ignored unless the window is up. It clears the deck view's isUp before the slide-down
	/// starts.
	/// </summary>
	public void closeAddWindowButtonPressed()
	{
		if(_isUp)
		{
			_deckDisplayWindow.isUp = false;
			DungeonManager.instance.playNormalClickSound();
			closeWindow();
		}
	}
	/// <summary>
	/// Clears _isUp at once, so input stops during the 0.25 s slide to y -20. When the tween ends,
	/// iTween calls finishAddClose on this GameObject.
	/// </summary>
	public void closeWindow()
	{
		_isUp = false;
		
		iTween.MoveTo(gameObject, iTween.Hash("y", -20f, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "finishAddClose"));
	}
	/// <summary>
	/// Destroys every child left under the three buttons; Unity defers Destroy to the end of the
	/// frame, so looping over the children while destroying them is fine. It then hides the reward
	/// objects, finishes closing the deck view and refreshes the manager's deck and discard lists.
	/// Unity's default SendMessage options require a receiver, so the close target needs an
	/// addCardWindowClosed method or an error is logged.
	/// </summary>
	public void finishAddClose()
	{
		foreach(Transform t in cardOneButton.transform)
		{
			Destroy (t.gameObject);
		}
		foreach(Transform t in cardTwoButton.transform)
		{
			Destroy (t.gameObject);
		}
		foreach(Transform t in cardThreeButton.transform)
		{
			Destroy (t.gameObject);
		}
		
		rewardObjs.SetActive(false);
		
		_deckDisplayWindow.finishClose();
		
		DungeonManager.instance.updateDeckAndDiscardLists();
		DungeonManager.instance.deck.updateDeck();
		_closeTarget.SendMessage("addCardWindowClosed");
	}

	/// <summary>
	/// Its body is empty, so a deckWindowClosed message reaching this component has no effect.
	/// </summary>
	public void deckWindowClosed()
	{

	}
}
