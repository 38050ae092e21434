using UnityEngine;
/// <summary>
/// Drives the in-game computer as a small state machine. Every navigation handler acts only while
/// the window is up and in one expected state, so clicks arriving in any other state are ignored.
/// </summary>
public class ComputerWindow : MonoBehaviour {
	public const string desktopTitle = "/usr/cassie/Desktop";

	public enum ComputerState { Desktop, Inbox, Email, Spells, Stats, Text }

	// The various objects this window can display
	public GameObject desktopObjs;
	public GameObject spellObjs;
	public GameObject statsObjs;
	public GameObject inboxObj;
	public EmailButton[] emailButtons;
	public GameObject singleEmailObjs;
	public tk2dTextMesh singleEmailSubject;
	public tk2dTextMesh singleEmailBody;
	public tk2dTextMesh statsText;
	public tk2dTextMesh topMenuText;
	public SelranexButton inboxCloseButton;
	public SelranexButton bigCloseButton;
	
	// The current state this window is in, and which objects these buttons map to
    protected ComputerState _currentState = ComputerState.Inbox;

	// Whether the window is on or not at the moment
	protected bool _isUp = false;

	// The object to send a notification to when the computer closes
	protected GameObject _closeTarget;
    protected int _numEmails = 0;

	// Deactivates all screens besides the screen given
	protected void activateScreen(GameObject screen) {
		desktopObjs.SetActive(false);
		spellObjs.SetActive(false);
		inboxObj.SetActive(false);
		singleEmailObjs.SetActive(false);
		statsObjs.SetActive(false);
		screen.SetActive(true);
	}

    /// <summary>
    /// Buttons past the number of email files are hidden, and files past the number of buttons are
    /// never shown. The header still counts every file: with 3 buttons and 5 files it reads "Inbox
    /// (5)" but lists 3.
    /// </summary>
    public void activateComputerWindow(GameObject closeTarget, string[] emailFiles, bool tweenUp = true, bool startOnInbox = true) {
        _closeTarget = closeTarget;

        // Turn off/apply the email info to the print-outs of the various emails
        for (int i = 0; i < emailButtons.Length; i++) {
            if (i < emailFiles.Length) {
                emailButtons[i].applyEmailInfo(emailFiles[i]);
                emailButtons[i].gameObject.SetActive(true);
            } else {
                emailButtons[i].gameObject.SetActive(false);
            }
        }

		// Open the window to the appropriate screen
		if (startOnInbox) {
			_currentState = ComputerState.Inbox;
			activateScreen(inboxObj);
			topMenuText.text = string.Format("Inbox ({0})", emailFiles.Length);
		} else {
			_currentState = ComputerState.Desktop;
			activateScreen(desktopObjs);
			topMenuText.text = desktopTitle;
		}
        // Kept so the Back and Email handlers can rebuild the inbox header without the file list.
        _numEmails = emailFiles.Length;

		// If the window was closed, bring it up again
		if (!_isUp) {

			// Tween it up if requested
			if (tweenUp)
				iTween.MoveTo(this.gameObject, iTween.Hash("y", 0.0f, "time", 0.25f));
			
			// Or just move it up immediately
			else
                this.transform.position = new Vector3(this.transform.position.x, 0.0f, this.transform.position.z);
		}
		
		// Set after the check above, so the tween or snap only happens when the window was down.
		// Calling this while already up just refreshes the contents in place.
		_isUp = true;
	}

	// Deactivate all the buttons
	public void deactivateButtons() {
        foreach (var button in emailButtons)
            button.GetComponentInChildren<SelranexButton>().enabled = false;
        inboxCloseButton.enabled = false;
        bigCloseButton.enabled = false;
	}

	// Reactivate the buttons we need
	public void reactivateCloseButtons() {
        // Sets the message name explicitly, so the inbox close button closes the window whatever
        // message it held before.
        inboxCloseButton.messageName = "closeWindow";
        inboxCloseButton.enabled = true;
        bigCloseButton.enabled = true;
	}

	// Reset the emails without closing the window
	public void resetEmails(string[] emailFiles) {
		// Turn off/apply the email info to the print-outs of the various emails
		for (int i = 0; i < emailButtons.Length; i++) {
			if (i < emailFiles.Length) {
				emailButtons[i].applyEmailInfo(emailFiles[i]);
				emailButtons[i].gameObject.SetActive(true);
			} else {
				emailButtons[i].gameObject.SetActive(false);
			}

			// Update the number of emails waiting
			topMenuText.text = string.Format("Inbox ({0})", emailFiles.Length);
		}
		_numEmails = emailFiles.Length;
	}

	// Tween the window off screen and notify the close target when done
	public void closeWindow() {
		// Guards against a second close starting another fall tween and a second notification.
		if (_isUp) {
			// Indicate that the window is closed
			_isUp = false;

			// Have it fall off screen and close
			iTween.MoveTo(this.gameObject, iTween.Hash("y", -20.0f, "time", 0.25f, "oncompletetarget", this.gameObject,
				"oncomplete", "finishClose"));
		}
	}

	// Close the window without tweening it
	public void closeWindowWithoutTween() {
		// Only clears the flag; the window is not moved and the close target is not notified.
		_isUp = false;
	}

	/// <summary>
	/// Invoked by name from the iTween oncomplete above, so renaming it silently breaks the close
	/// notification.
	/// </summary>
	public void finishClose(){
		_closeTarget.SendMessage("computerWindowClosed");
	}

	// Back button handler
	public void backButtonPressed() {
        // Desktop is the root, so Back does nothing there. The Text state matches no branch, which
        // keeps Back inert while the chat window is open.
        if (_isUp && _currentState != ComputerState.Desktop) {
            DungeonManager.instance.playComputerClickSound();

            if (_currentState == ComputerState.Email) {
                _currentState = ComputerState.Inbox;
                activateScreen(inboxObj);
                topMenuText.text = string.Format("Inbox ({0})", _numEmails);
            } else if (_currentState == ComputerState.Spells) {
                // The spell switcher is shut down before its screen is hidden so it can clean up.
                spellObjs.GetComponent<SpellSwitcher>().deactivateSpellSwitcher();
                topMenuText.text = desktopTitle;
                _currentState = ComputerState.Desktop;
                activateScreen(desktopObjs);
            } else if (_currentState == ComputerState.Inbox || _currentState == ComputerState.Stats) {
                topMenuText.text = desktopTitle;
                _currentState = ComputerState.Desktop;
                activateScreen(desktopObjs);
            }
        }
	}

	// Close button handler
	public void closeButtonPressed() {
		if(_isUp){
			// Make sure that any screens that need it clean up 
			// after themselves when the computer shuts down
            if (_currentState == ComputerState.Spells) {
                spellObjs.GetComponent<SpellSwitcher>().deactivateSpellSwitcher();
            }

            DungeonManager.instance.playComputerClickSound();
            closeWindow();
        }
    }

	public void beglitchedButtonPressed(){
		// Only allow beglitched to be opened from desktop
		if(_isUp && _currentState == ComputerState.Desktop){
			// Text matches none of the other handlers' expected states, so the computer is locked
			// until onChatWindowClosed puts it back on Desktop.
			_currentState = ComputerState.Text;
			DungeonManager.instance.chatWindowCloseEvent += onChatWindowClosed;
			DungeonManager.instance.activateChatWindow("GeneralChat/beglitched_chat");

			// Disable all the buttons so no one can progress the game while the
			// chat window is open
			foreach (SelranexButton b in this.GetComponentsInChildren<SelranexButton>()){
				b.enabled = false;
			}

			foreach (SelranexButton b in this.desktopObjs.GetComponentsInChildren<SelranexButton>()){
				b.enabled = false;
			}
		}
	}

	public void onChatWindowClosed(){
		// Given that we're gauranteed to have beglitched in the list of icons on 
		// the desktop, we can safely turn these buttons back on again
		foreach (SelranexButton b in this.GetComponentsInChildren<SelranexButton>()){
			b.enabled = true;
		}

		foreach (SelranexButton b in this.desktopObjs.GetComponentsInChildren<SelranexButton>()){
			b.enabled = true;
		}

		// Set the game state back to text mode so we can continue the game
		// and we're back on the desktop again
		DungeonManager.instance.currentState = DungeonManager.GameState.Text;
		// Returns to Desktop, the only state the chat can be opened from.
		_currentState = ComputerState.Desktop;
	}

    // Spells screen handler
	public void spellsButtonPressed() {
        if (_isUp && _currentState == ComputerState.Desktop) {
            DungeonManager.instance.playComputerClickSound();
            _currentState = ComputerState.Spells;
            topMenuText.text = "Equip Spells";
            activateScreen(spellObjs);
            // This must come after activateScreen, because GetComponentInChildren finds nothing on
            // an inactive object.
            spellObjs.GetComponentInChildren<SpellSwitcher>().activateSpellSwitcher();
        }
	}

    // Stats screen handler
	public void statsButtonPressed() {
        if (_isUp && _currentState == ComputerState.Desktop) {
            DungeonManager.instance.playComputerClickSound();
            _currentState = ComputerState.Stats;
            topMenuText.text = "employee_stats.xls";
            // Filled before the screen is shown so the first visible frame already has current
            // values; Update keeps refreshing it afterwards.
            updateStatsText();
            activateScreen(statsObjs);
        }
	}

    // Email screen handler
	public void emailButtonPressed() {
        if (_isUp && _currentState == ComputerState.Desktop) {
            DungeonManager.instance.playComputerClickSound();
            _currentState = ComputerState.Inbox;
            activateScreen(inboxObj);
            topMenuText.text = string.Format("Inbox ({0})", _numEmails);
        }
    }

    // Message for when an email button is pressed, and Cassie will be presented with the print-out of that email
    public void emailButtonPressed(EmailInfo info) {
        if (_isUp && _currentState == ComputerState.Inbox) {
            DungeonManager.instance.playComputerClickSound();
            singleEmailSubject.text = info.subject;
            singleEmailBody.text = info.body;
            _currentState = ComputerState.Email;
            activateScreen(singleEmailObjs);
        }
    }

	// Updates the stats text
	protected void updateStatsText() {
		float totalSecondsPlayed = GlobalManager.instance.totalPlayTime;
		// Example: 3725.5 seconds gives hours 1, mins 62 % 60 = 2, secs 5, shown as "1:02:05".
		// Hours are neither padded nor wrapped.
		int hours = (int)(totalSecondsPlayed / 3600f);
		int mins = (int)(totalSecondsPlayed / 60f) % 60;
		int secs = (int)(totalSecondsPlayed % 60);

		// Placeholders follow argument position, not text order: {5} is karma, {6} is profit and
		// {7}, shown earlier in the text, is the last argument, lies told.
		statsText.text = string.Format("Employee Stats: Cassandra (MR#2222)\n\nTime Logged: {0}:{1}:{2}\n\nDuels Won: {3}\nDuels Lost: {4}\nLies Told: {7}\n\nKarma Earned: {5}\n\nProfit: ${6}",
            hours, mins.ToString("d2"), secs.ToString("d2"),
            GlobalManager.instance.numDuelsWon, GlobalManager.instance.numDuelsLost, GlobalManager.instance.karmaGained, GlobalManager.instance.totalProfit, GlobalManager.instance.liesTold);
	}

	/// <summary>
	/// Keeps the play time ticking on screen while the stats page is open.
	/// </summary>
	void Update() {
		if(_currentState == ComputerState.Stats){
			updateStatsText();
		}
	}
}
