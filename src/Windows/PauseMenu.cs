/*
 * Drives the pause menu. activateMenu resets it to the main button group and slides it into view.
 * Closing slides it away and, one frame later, sends pauseMenuClosed to the object that opened it.
 * Button handlers switch between the main buttons, a quit confirmation, an options group and a
 * spell display, and each handler does nothing unless the menu is up. The deck and discard buttons
 * disable the main buttons and open a deck display with this object as its target, and
 * deckWindowClosed turns them back on. Deck, discard and quit use GameManager when it exists and
 * DungeonManager otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class PauseMenu : MonoBehaviour
{
    public GameObject normalButtons;
    public GameObject quitConfirmButtons;
    public GameObject optionsMenu;

    public SpellDisplayWindow spellDisplayWindow;

    /// <summary>
    /// Set by activateMenu and cleared by closeWindow and quitYesButtonPressed. It gates every
    /// button and the menu key.
    /// </summary>
    protected bool _isUp;

    protected GameObject _closeTarget;

    public bool isUp { get { return _isUp; } }

    void Update()
    {
        // The menu key closes the menu the same way the resume button does, but plays no click
        // sound.
        if( _isUp && InputMan.GetMenuButtonDown() )
        {
            closeWindow();
        }
    }

    public void activateMenu( GameObject closeTarget )
    {
        _closeTarget = closeTarget;
        normalButtons.SetActive( true );
        quitConfirmButtons.SetActive( false );
        optionsMenu.SetActive( false );
        // If the menu is already up, the button groups are still reset but the slide isn't
        // restarted.
        if( !_isUp )
        {
            iTween.MoveTo( gameObject, iTween.Hash( "y", 0.0f, "time", 0.25f ) );
        }
        _isUp = true;
    }

    public void closeWindow()
    {
        if( _isUp )
        {
            _isUp = false;
            iTween.MoveTo( gameObject, iTween.Hash( "y", -20, "time", 0.25f ) );
            StartCoroutine( finishCloseInOneFrame() );
        }
    }

    protected IEnumerator finishCloseInOneFrame()
    {
        // we need to delay SendMessage by one frame so that mouse-click events that triggered
        // the pause menu to close to start with don't affect whatever is after the message is received
        yield return 0;
        _closeTarget.SendMessage( "pauseMenuClosed" );
    }

    public void resumeButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            closeWindow();
        }
    }

    public void quitButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            normalButtons.SetActive( false );
            quitConfirmButtons.SetActive( true );
        }
    }

    public void optionsButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            normalButtons.SetActive( false );
            optionsMenu.SetActive( true );
        }
    }

    public void optionsBackPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            normalButtons.SetActive( true );
            optionsMenu.SetActive( false );
        }
    }

    public void quitYesButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            // Cleared before leaving for the title, so no other button can act afterwards.
            // pauseMenuClosed is not sent on this path.
            _isUp = false;
            if( GameManager.instance != null )
            {
                GameManager.instance.goToTitle();
            }
            else
            {
                DungeonManager.instance.goToTitle();
            }
        }
    }

    public void quitNoButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            quitConfirmButtons.SetActive( false );
            normalButtons.SetActive( true );
        }
    }

    public void deckButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            // Disabling the SelranexButton components makes the main buttons ignore input while
            // the deck display is open. deckWindowClosed enables them again.
            SelranexButton[] buttons = normalButtons.GetComponentsInChildren<SelranexButton>();
            for( int i = 0; i < buttons.Length; i++ )
            {
                buttons[i].enabled = false;
            }

            if( GameManager.instance != null )
            {
                // The deck view lists the deck followed by the discard. The discard button shows
                // the discard pile alone.
                GameManager.instance.deckDisplayWindow.activateDeckDisplay( gameObject, GameManager.instance.deck.cardIDList.Concat( GameManager.instance.discardPile.cardIDList ).ToList(), "Contents of Deck", true, true, 0 );
            }
            else
            {
                // The DungeonManager lists are refreshed before they are read, here and in the
                // discard path.
                DungeonManager.instance.updateDeckAndDiscardLists();
                DungeonManager.instance.deckDisplayWindow.activateDeckDisplay( gameObject, DungeonManager.instance.currentDeck.Concat( DungeonManager.instance.currentDiscard ).ToList(), "Contents of Deck", true, true, 0 );
            }
        }
    }

    public void spellsButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();

            spellDisplayWindow.activateSpellDisplay();
            normalButtons.SetActive( false );
        }
    }

    public void spellsBackPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            spellDisplayWindow.deactivateSpellDisplay();
            normalButtons.SetActive( true );
        }
    }

    public void discardButtonPressed()
    {
        if( _isUp )
        {
            DungeonManager.instance.playNormalClickSound();
            SelranexButton[] buttons = normalButtons.GetComponentsInChildren<SelranexButton>();
            for( int i = 0; i < buttons.Length; i++ )
            {
                buttons[i].enabled = false;
            }
            
            if( GameManager.instance != null )
            {
                GameManager.instance.deckDisplayWindow.activateDeckDisplay( gameObject, GameManager.instance.discardPile.cardIDList, "Contents of Discard Pile\n(In Order)", false, true, 0 );
            }
            else
            {
                DungeonManager.instance.updateDeckAndDiscardLists();
                DungeonManager.instance.deckDisplayWindow.activateDeckDisplay( gameObject, DungeonManager.instance.currentDiscard, "Contents of Discard Pile\n(In Order)", false, true, 0 );
            }
        }
    }

    /// <summary>
    /// Has no _isUp check, so the buttons are re-enabled even if the menu has closed in the
    /// meantime.
    /// </summary>
    public void deckWindowClosed()
    {
        SelranexButton[] buttons = normalButtons.GetComponentsInChildren<SelranexButton>();
        for( int i = 0; i < buttons.Length; i++ )
        {
            buttons[i].enabled = true;
        }
    }
}
