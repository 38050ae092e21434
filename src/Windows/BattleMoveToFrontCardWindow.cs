/*
 * Reuses the DeckDisplayWindow on the same object to let the player pick one card from the deck or
 * discard pile and put it back into the deck. activateMoveToFrontCardWindow lays out the shared
 * display with this window's positions and sprites, then slides it up. Update waits for a mouse
 * release with a card selected, moves that card between GameManager's card lists, and bubbles its
 * display slot to the end. It then closes after a delay. Closing slides the window down and, when
 * the tween completes, notifies the stored close target by SendMessage.
 */
using UnityEngine;

public class BattleMoveToFrontCardWindow : MonoBehaviour
{
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh builderInfoText;

	protected DeckDisplayWindow _deckDisplayWindow;
    protected bool _isUp;
	protected GameObject _closeTarget;

	// Positions
	public Transform closeButton;
	public Sprite leftDisplaySprite;
	public Sprite centerDisplaySprite;
	public Sprite rightDisplaySprite;

	public float builderTextY = 4.5f;
	public float closeButtonY = 4.8f;
	public float deckDisplayCardY = -2.7f;
	public float titleTextY = 5.2f;
	public float descriptionTextY = 1.7f;

	// Use this for initialization
	void Start()
	{
		_deckDisplayWindow = GetComponent<DeckDisplayWindow>();
	}
	
	public void activateMoveToFrontCardWindow(GameObject closeTarget)
	{
		_closeTarget = closeTarget;

		builderInfoText.text = string.Empty;

		closeButton.gameObject.SetActive(false);
		_deckDisplayWindow.cardY = deckDisplayCardY;
		// Only y changes on these transforms; x and z are kept as they were.
		_deckDisplayWindow.headerText.transform.localPosition = new Vector3(_deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z);
		_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3(_deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z);
		_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
		_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
		_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;
		builderInfoText.transform.localPosition = new Vector3(builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z);
		_deckDisplayWindow.activateDeckDisplay(gameObject, GameManager.instance.deck.cardIDList, GameManager.instance.discardPile.cardIDList, "Swap a card!", false, false);

		// _isUp guards the slide, so activating again while the window is shown does not restart
		// the tween.
		if (!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", 0.0f, "time", 0.25f));
			
			_isUp = true;
		}
	}

	// Update is called once per frame
	void Update()
    {
		// Requires all three conditions: the window is up, the mouse was released this frame, and
		// a card is selected. _isUp is cleared at once, so the same release cannot move a second
		// card.
		if (_isUp && Input.GetMouseButtonUp(0) && _deckDisplayWindow.cardIsSelected)
		{
			_isUp = false;
			_deckDisplayWindow.isUp = false;
			GameManager.instance.playCardClickSound();
			
			// Move this card forward!
			DeckDisplayWindow.CardDescriptor cardDescriptor = _deckDisplayWindow.selectedCardDescriptor;
			Card card = null;
			// deckIndex indexes whichever list the card came from. That list is re-sorted after
			// the removal, and a discard card is flipped to its back before it is added to the
			// deck.
			if (!cardDescriptor.wasInDiscard)
			{
				// Move it to the front
				card = GameManager.instance.deck.cardList[cardDescriptor.deckIndex];
				iTween.Stop(card.gameObject);
				
				GameManager.instance.deck.cardList.RemoveAt(cardDescriptor.deckIndex);
				GameManager.instance.deck.reSortPositions();
				
			}
			else
			{
				// Move it to the front
				card = GameManager.instance.discardPile.cardList[cardDescriptor.deckIndex];
				iTween.Stop(card.gameObject);
				
				GameManager.instance.discardPile.cardList.RemoveAt(cardDescriptor.deckIndex);
				GameManager.instance.discardPile.reSortPositions();

				card.flipToBack();
			}
			GameManager.instance.deck.addCard(card);
			GameManager.instance.deck.reSortPositions();

			// Bubbles the selected slot to the last display position by adjacent swaps. For
			// example, with 5 cards and slot 1 selected, the swaps are 1-2, 2-3, then 3-4.
			for (int i = _deckDisplayWindow.selectedCardIndex; i < _deckDisplayWindow.numCards-1; i++)
			{
				_deckDisplayWindow.swapCardPositions(i, i + 1);
			}
			_deckDisplayWindow.selectedCard = null;
			// Gives the swaps 0.9 s before the close slide starts.
			Invoke("closeMoveToFrontWindow", 0.9f);
		}
	}
	
	public void finishMoveToFront()
	{
	}
	
	/// <summary>
	/// Clears the display's isUp itself before closing; on the automatic path, Update has already
	/// cleared it.
	/// </summary>
	public void closeMoveToFrontWindowButtonPressed()
	{
		if (_isUp)
		{
			DungeonManager.instance.playNormalClickSound();
			// Already down if exit button
			_deckDisplayWindow.isUp = false;
			closeMoveToFrontWindow();
		}
	}
	
	public void closeMoveToFrontWindow()
	{
		_isUp = false;
		iTween.MoveTo(gameObject, iTween.Hash("y", -20,
			"time", 0.25f,
			"oncompletetarget", gameObject,
			"oncomplete", "finishMoveToFrontClose"
			));
	}
	
	/// <summary>
	/// Runs as the iTween oncomplete of the slide down. The close target receives
	/// moveToFrontCardWindowClosed only after the shared display has finished closing.
	/// </summary>
	public void finishMoveToFrontClose()
	{
		_deckDisplayWindow.finishClose();
		_closeTarget.SendMessage("moveToFrontCardWindowClosed");
	}

	public void deckWindowClosed()
	{
	}
}
