/*
 * Drives a card-picking overlay built on the DeckDisplayWindow on the same object.
 * activateSelectCardWindow moves that window's parts to this class's Y values, swaps its frame
 * sprites, opens it over the current deck and discard, then slides this object up. A left click
 * while a card is highlighted moves that card onto displayCardTransform and, when the tween ends,
 * sends selectCardWindowCardSelected to the close target. That target then calls an action (shake,
 * delay, burn, return, return and close), and each action reports back by SendMessage after a
 * fixed delay or tween. _isUp gates input here and in the deck display while animations run.
 */
using UnityEngine;


	public class SelectCardWindow : MonoBehaviour
	{
		public tk2dTextMesh descriptionText;
		public tk2dTextMesh extraDescriptionText;
		
		
		/// <summary>
		/// Fetched in Start; every other method uses it, so activation has to come after Start has
		/// run.
		/// </summary>
		protected DeckDisplayWindow _deckDisplayWindow;
		protected bool _isUp;
		/// <summary>
		/// Receives every SendMessage callback; it is replaced on each activation and used by all
		/// the finish methods.
		/// </summary>
		protected GameObject _closeTarget;
		
		public ObjShake displayCardTransform;
		public Transform closeButton;
		
		protected Card _selectedCard;
		/// <summary>
		/// Tells burnCard whether the card sits in the deck list or the discard list, and its index
		/// in that list.
		/// </summary>
		protected DeckDisplayWindow.CardDescriptor _selectedCardDesc;
		/// <summary>
		/// The card's position inside the deck display, which is separate from its index in the
		/// deck or discard list.
		/// </summary>
		protected int _selectedCardIndex;
		/// <summary>
		/// Parent the card had in the deck display; the return methods restore it before tweening
		/// the card back to local (0,0).
		/// </summary>
		protected Transform _selectedCardOldParent;
		
		public Sprite leftDisplaySprite;
		public Sprite centerDisplaySprite;
		public Sprite rightDisplaySprite;
		
		/// <summary>
		/// Text given at activation, put back by returnToCardSelect after setExtraDescriptionText
		/// has changed it.
		/// </summary>
		protected string _originalExtraDescription;
		
		/// <summary>
		/// Local Y values written on every activation, so they override whatever layout the deck
		/// display had before.
		/// </summary>
		public float extraDescriptionY = 6.2f;
		public float closeButtonY = 6.8f;
		public float deckDisplayCardY = -4.7f;
		public float titleTextY = 7.2f;
		public float descriptionTextY = -1f;
				
		
		public Card selectedCard
		{
			get { return _selectedCard; }
		}
		
		
		void Start()
		{
			_deckDisplayWindow = GetComponent<DeckDisplayWindow>();
		}
		
		
		public void activateSelectCardWindow( GameObject closeTarget, string extraDescription = "" )
		{
			_closeTarget = closeTarget;
			
			closeButton.localPosition = new Vector3( closeButton.localPosition.x, closeButtonY, closeButton.localPosition.z );
			closeButton.gameObject.SetActive( true );
			// Points the close button's message at closeSelectWindowButtonPressed, replacing any
			// message name set earlier.
			closeButton.GetComponent<SelranexButton>().messageName = "closeSelectWindowButtonPressed";
			
			_deckDisplayWindow.cardY = deckDisplayCardY;
			_deckDisplayWindow.headerText.transform.localPosition = new Vector3( _deckDisplayWindow.headerText.transform.localPosition.x, titleTextY, _deckDisplayWindow.headerText.transform.localPosition.z );
			_deckDisplayWindow.cardDescriptionText.transform.localPosition = new Vector3( _deckDisplayWindow.cardDescriptionText.transform.localPosition.x, descriptionTextY, _deckDisplayWindow.cardDescriptionText.transform.localPosition.z );
			
			_deckDisplayWindow.deckDisplayLeft.sprite = leftDisplaySprite;
			_deckDisplayWindow.deckDisplayCenter.sprite = centerDisplaySprite;
			_deckDisplayWindow.deckDisplayRight.sprite = rightDisplaySprite;
			
			extraDescriptionText.transform.localPosition = new Vector3( extraDescriptionText.transform.localPosition.x, extraDescriptionY, extraDescriptionText.transform.localPosition.z );
			
			extraDescriptionText.text = extraDescription;
			_originalExtraDescription = extraDescription;
			
			_deckDisplayWindow.activateDeckDisplay( gameObject, DungeonManager.instance.currentDeck, DungeonManager.instance.currentDiscard, "Select a card!", true, false, 0 );
			
			// Tweens only when not already up, so a second call while open just refreshes layout
			// and text.
			if( !_isUp )
			{
				iTween.MoveTo( gameObject, iTween.Hash( "y", 0f, "time", 0.25f ) );
				_isUp = true;
			}
		}
		
		
		public void setExtraDescriptionText( string description )
		{
			extraDescriptionText.text = description;
		}
		
		
		public void closeSelectWindowButtonPressed()
		{
			// Ignored while a card is being handled, since Update clears _isUp until a return
			// method sets it again.
			if( _isUp )
			{
				_deckDisplayWindow.isUp = false;
				
				DungeonManager.instance.playNormalClickSound();
				
				closeSelectWindow();
			}
		}
		
		
		public void closeSelectWindow()
		{
			_isUp = false;
			// Slides down to y -20; finishSelectClose runs when the tween completes.
			iTween.MoveTo( gameObject, iTween.Hash( "y", -20, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "finishSelectClose" ) );
		}
		
		
		public void finishSelectClose()
		{
			// Tears down the deck display, then refreshes the dungeon's deck lists so burned cards
			// are gone before the target is told the window closed.
			_deckDisplayWindow.finishClose();
			
			DungeonManager.instance.updateDeckAndDiscardLists();
			DungeonManager.instance.deck.updateDeck();
			
			_closeTarget.SendMessage( "selectCardWindowClosed" );
		}
		
		
		public void finishCardSelected()
		{
			_closeTarget.SendMessage( "selectCardWindowCardSelected" );
		}
		
		
		public void shakeCard()
		{
			// Each action method waits 0.5 s or a tween before reporting, and input stays locked
			// until the target calls returnCard or returnCardAndClose.
			displayCardTransform.shake();
			Invoke( "finishShakeCard", 0.5f );
		}
		
		
		public void finishShakeCard()
		{
			_closeTarget.SendMessage( "selectCardWindowCardShaked" );
		}
		
		
		public void delayCard()
		{
			Invoke( "finishDelayCard", 0.5f );
		}
		
		
		public void finishDelayCard()
		{
			_closeTarget.SendMessage( "selectCardWindowCardDelayed" );
		}
		
		
		public void burnCard()
		{
			// onRemoveFromDeck is called while the card is still in its list, then the same index
			// is removed; the display entry is dropped by its own index.
			if( _selectedCardDesc.wasInDiscard )
			{
				DungeonManager.instance.deck.discardList[_selectedCardDesc.deckIndex].onRemoveFromDeck();
				DungeonManager.instance.deck.discardList.RemoveAt( _selectedCardDesc.deckIndex );
			}
			else
			{
				DungeonManager.instance.deck.deckList[_selectedCardDesc.deckIndex].onRemoveFromDeck();
				DungeonManager.instance.deck.deckList.RemoveAt( _selectedCardDesc.deckIndex );
			}
			
			_deckDisplayWindow.removeCardFromDisplay( _selectedCardIndex );
			
			_selectedCard.flipToBackAndBurn();
			
			DungeonManager.instance.playBurnSound();
			
			Invoke( "finishBurnCard", 0.5f );
		}
		
		
		public void finishBurnCard()
		{
			_closeTarget.SendMessage( "selectCardWindowCardBurned" );
		}
		
		
		public void returnCard()
		{
			_selectedCard.transform.parent = _selectedCardOldParent;
			_deckDisplayWindow.resortCardZs();
			// The card tweens back to local origin under its old parent; returnToCardSelect then
			// reopens input and restores the extra text.
			iTween.MoveTo( _selectedCard.gameObject, iTween.Hash( "islocal", true, "x", 0, "y", 0, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "returnToCardSelect" ) );
		}
		
		
		public void returnCardAndClose()
		{
			_selectedCard.transform.parent = _selectedCardOldParent;
			_deckDisplayWindow.resortCardZs();
			iTween.MoveTo( _selectedCard.gameObject, iTween.Hash( "islocal", true, "x", 0, "y", 0, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "finishReturningAndClose" ) );
		}
		
		
		public void finishReturningAndClose()
		{
			// Both up flags are set again before closing, matching the state
			// closeSelectWindowButtonPressed would see.
			_isUp = true;
			_deckDisplayWindow.isUp = true;
			closeSelectWindow();
		}
		
		
		public void returnToCardSelect()
		{
			_isUp = true;
			_deckDisplayWindow.isUp = true;
			extraDescriptionText.text = _originalExtraDescription;
		}
				
		
		void Update()
		{
			// A click counts only while the window is up and the deck display reports a
			// highlighted card; both flags clear at once so no second card can be picked during
			// the tween.
			if( _isUp && Input.GetMouseButtonDown( 0 ) && _deckDisplayWindow.cardIsSelected )
			{
				_isUp = false;
				_deckDisplayWindow.isUp = false;
				
				DungeonManager.instance.playCardClickSound();
				
				_selectedCard = _deckDisplayWindow.selectedCard;
				_selectedCardDesc = _deckDisplayWindow.selectedCardDescriptor;
				_selectedCardOldParent = _selectedCard.transform.parent;
				_selectedCardIndex = _deckDisplayWindow.selectedCardIndex;
				
				descriptionText.text = string.Empty;
				
				// Reparenting makes local (0,0) the display spot, so the tween moves the card
				// there; finishCardSelected fires when it ends.
				_selectedCard.transform.parent = displayCardTransform.transform;
				iTween.MoveTo( _selectedCard.gameObject, iTween.Hash( "islocal", true, "x", 0, "y", 0, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "finishCardSelected" ) );
			}
		}
	}
