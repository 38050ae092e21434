/*
 * Runs a card-picking window on top of a sibling DeckDisplayWindow, in which the chosen card is
 * removed from the deck or discard and appended to the end of deckList. Activation repositions the
 * shared display's texts and sprites, shuffles the discard into the deck, opens the display and
 * slides the window up. Update waits for a mouse release with a card selected, moves that card,
 * animates it into the last slot and tells the DungeonFrontFiler it was used. finishMoveToFront
 * then either allows another pick or closes the window. Closing slides the window down, refreshes
 * the deck and sends moveToFrontCardWindowClosed to the object that opened it.
 */
using UnityEngine;

public class MoveToFrontCardWindow : MonoBehaviour
{
    // card description.
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh builderInfoText;
    protected DeckDisplayWindow _deckDisplayWindow;
    protected bool _isUp;
    public Transform closeButton;

    /// <summary>
    /// Receives moveToFrontCardWindowClosed and may carry the DungeonFrontFiler that sets the
    /// builder text and how many picks are allowed.
    /// </summary>
    protected GameObject _closeTarget;

    /// <summary>
    /// Null when the close target has no DungeonFrontFiler, and every use checks for that.
    /// </summary>
    protected DungeonFrontFiler _filerTarget;

    // positions for all the various texts and stuff
    public float builderTextY = 4.5f;
    public float closeButtonY = 4.8f;
    public float deckDisplayCardY = -2.7f;
    public float titleTextY = 5.2f;
    public float descriptionTextY = 1.7f;

    // display sprites
    public Sprite leftDisplaySprite;
    public Sprite centerDisplaySprite;
    public Sprite rightDisplaySprite;

    void Start()
    {
        // Cached in Start, so activation relies on Start having already run on this object.
        _deckDisplayWindow = GetComponent<DeckDisplayWindow>();
    }

    public void activateMoveToFrontCardWindow( GameObject closeTarget )
    {
        _closeTarget = closeTarget;
        _filerTarget = _closeTarget.GetComponent<DungeonFrontFiler>();

        closeButton.localPosition = new Vector3( closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z );
        closeButton.gameObject.SetActive( true );
        // The close button is shared, so its message is repointed to this window's handler on
        // every activation.
        closeButton.GetComponent<SelranexButton>().messageName = "closeMoveToFrontWindowButtonPressed";

        _deckDisplayWindow.cardY = deckDisplayCardY;

        _deckDisplayWindow.headerText.transform.localPosition = new Vector3( _deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z );
        _deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3( _deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z );

        _deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
        _deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
        _deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;

        builderInfoText.transform.localPosition = new Vector3( builderInfoText.transform.localPosition.x, builderTextY, builderInfoText.transform.localPosition.z );

        if( _filerTarget != null )
        {
            builderInfoText.text = _filerTarget.builderInfoText();
        }

        // The shuffle and list refresh happen before the display reads currentDeck and
        // currentDiscard.
        DungeonManager.instance.deck.shuffleDiscardIntoBackOfDeck();
        DungeonManager.instance.updateDeckAndDiscardLists();
        DungeonManager.instance.deck.updateDeck();

        _deckDisplayWindow.activateDeckDisplay( gameObject, DungeonManager.instance.currentDeck, DungeonManager.instance.currentDiscard, "Swap a card!", false, false, 0 );

        // Only slides up when it isn't already up, so a repeated activation doesn't restart the
        // tween.
        if( !_isUp )
        {
            iTween.MoveTo( gameObject, iTween.Hash( "y", 0.0f, "time", 0.25f ) );
            _isUp = true;
        }
    }

    void Update()
    {
        if( _isUp && _filerTarget != null )
        {
            builderInfoText.text = _filerTarget.builderInfoText();
        }

        if( _isUp && Input.GetMouseButtonUp( 0 ) )
        {
            // Both _isUp flags are cleared first, so clicks are ignored during the 0.5 s before
            // finishMoveToFront runs.
            if( _deckDisplayWindow.cardIsSelected )
            {
                // move the card to the front and close
                _isUp = false;
                _deckDisplayWindow.isUp = false;
                DungeonManager.instance.playCardClickSound();

                DeckDisplayWindow.CardDescriptor card = _deckDisplayWindow.selectedCardDescriptor;
                Card temp = null;

                // deckIndex points into discardList or deckList depending on wasInDiscard.
                // Removing the card and adding it back leaves it as the last entry of deckList.
                if( card.wasInDiscard )
                {
                    temp = DungeonManager.instance.deck.discardList[card.deckIndex];
                    DungeonManager.instance.deck.discardList.RemoveAt( card.deckIndex );
                }
                else
                {
                    temp = DungeonManager.instance.deck.deckList[card.deckIndex];
                    DungeonManager.instance.deck.deckList.RemoveAt( card.deckIndex );
                }

                DungeonManager.instance.deck.deckList.Add( temp );

                // Pairwise swaps move the selected card to the last slot. For example, index 2 of
                // 5 cards swaps slots 2 and 3, then 3 and 4, and every card after it shifts left
                // by one.
                for( int i = _deckDisplayWindow.selectedCardIndex; i < _deckDisplayWindow.numCards - 1; i++ )
                {
                    _deckDisplayWindow.swapCardPositions( i, i + 1 );
                }

                if( _filerTarget != null )
                {
                    _filerTarget.justUsed();
                    builderInfoText.text = _filerTarget.builderInfoText();
                }

                _deckDisplayWindow.selectedCard = null;

                Invoke( "finishMoveToFront", 0.5f );
            }
        }
    }

    public void finishMoveToFront()
    {
        // reset _isUp based on whether filer can be used again or not
        if( _filerTarget != null && _filerTarget.canUseAgain() )
        {
            _isUp = true;
            _deckDisplayWindow.isUp = true;
        }
        else
        {
            Invoke( "closeMoveToFrontWindow", 0.4f );
        }
    }

    public void closeMoveToFrontWindowButtonPressed()
    {
        // The _isUp check ignores presses while a swap is still pending.
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            _deckDisplayWindow.isUp = false;
            closeMoveToFrontWindow();
        }
    }

    public void closeMoveToFrontWindow()
    {
        _isUp = false;
        // When the slide to y -20 finishes, iTween calls finishMoveToFrontClose on this object.
        iTween.MoveTo( gameObject, iTween.Hash( "y", -20, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "finishMoveToFrontClose" ) );
    }

    public void finishMoveToFrontClose()
    {
        _deckDisplayWindow.finishClose();
        DungeonManager.instance.updateDeckAndDiscardLists();
        DungeonManager.instance.deck.updateDeck();
        _closeTarget.SendMessage( "moveToFrontCardWindowClosed" );
    }

    public void deckWindowClosed()
    {

    }
}
