/*
 * Drives the title menu. Start picks the dev or normal button set from GlobalManager.devMode and
 * fills the three save-slot labels with play time. _currentState gates every button so only one
 * action runs at a time. Starting a game prepares GlobalManager and then begins a transition that
 * calls finishStartingGame by name to load DungeonScene. Delete and test-data actions open a
 * chatWindow confirm dialog whose yes and no handlers are also passed by name, and those handlers
 * put the menu back to Normal.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public enum MenuState
    {
        Normal,
        Options,
        Transition,
        Text,
    }

    public AudioClip normalClickSound;

    public GameObject demoMenuButtons;
    public GameObject devMenuButtons;
    public GameObject normalMenuButtons;

    public tk2dTextMesh slot1Text;
    public tk2dTextMesh slot2Text;
    public tk2dTextMesh slot3Text;

    public GameObject deleteSlot1Button;
    public GameObject deleteSlot2Button;
    public GameObject deleteSlot3Button;

    public GameObject optionsButton;
    public GameObject quitButton;
    public GameObject optionsObjs;

    public ChatWindow chatWindow;

    /// <summary>
    /// Slot, delete, new-game, part and quit buttons respond only in Normal; Options accepts only
    /// the back button; Transition and Text ignore input until a callback changes the state.
    /// </summary>
    protected MenuState _currentState = MenuState.Normal;
    /// <summary>
    /// Zero-based slot index held between deleteSlotButtonPressed and the slotDeleteYes callback.
    /// </summary>
    protected int _slotToDelete;

    public void playNormalClickSound()
    {
        GlobalAudio.instance.audio.PlayOneShot (normalClickSound);
    }

    void Update()
    {
    }

    void Start()
    {
        // Runs before devMode is read so the global state exists.
        GlobalManager.maybeInit();

        // The demo button set is hidden in both branches.
        if(GlobalManager.devMode)
        {
            demoMenuButtons.SetActive(false);
            normalMenuButtons.SetActive(false);
            devMenuButtons.SetActive(true);

        }
        else
        {
            devMenuButtons.SetActive(false);
            demoMenuButtons.SetActive(false);
            normalMenuButtons.SetActive(true);
        }

        // Slot labels are filled only when the normal set is active, which is not the case in dev
        // mode.
        if(normalMenuButtons.activeInHierarchy)
        {
            if(SaveData.isSlotInUse(0))
            {
                // Splits the seconds into h:mm:ss, e.g. 3725 seconds gives hours 1, minutes
                // (int)62.08 % 60 = 2, seconds 3725 % 60 = 5, shown as "1:02:05".
                float seconds = SaveData.getTotalPlayTime(0);
                int hours = (int)(seconds / 3600f);
                int minutes = (int)(seconds / 60f) % 60;
                int remainingSeconds = (int)seconds % 60;
                slot1Text.text = string.Format("1. Continue ({0}:{1}:{2} Played)", hours, minutes.ToString("d2"), remainingSeconds.ToString("d2"));

                deleteSlot1Button.SetActive(true);
            }
            else
            {
                slot1Text.text = "1. New Game";
                deleteSlot1Button.SetActive(false);
            }

            if(SaveData.isSlotInUse(1))
            {
                float seconds = SaveData.getTotalPlayTime(1);
                int hours = (int)(seconds / 3600f);
                int minutes = (int)(seconds / 60f) % 60;
                int remainingSeconds = (int)seconds % 60;
                slot2Text.text = string.Format("2. Continue ({0}:{1}:{2} Played)", hours, minutes.ToString("d2"), remainingSeconds.ToString("d2"));

                deleteSlot2Button.SetActive(true);
            }
            else
            {
                slot2Text.text = "2. New Game";
                deleteSlot2Button.SetActive(false);
            }

            if(SaveData.isSlotInUse(2))
            {
                float seconds = SaveData.getTotalPlayTime(2);
                int hours = (int)(seconds / 3600f);
                int minutes = (int)(seconds / 60f) % 60;
                int remainingSeconds = (int)seconds % 60;
                slot3Text.text = string.Format("3. Continue ({0}:{1}:{2} Played)", hours, minutes.ToString("d2"), remainingSeconds.ToString("d2"));

                deleteSlot3Button.SetActive(true);
            }
            else
            {
                slot3Text.text = "3. New Game";
                deleteSlot3Button.SetActive(false);
            }
        }

        GlobalAudio.instance.stageDirectorControlsMusic = false;
    }

    public void slotButtonPressed(int slotIndex)
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();

        // The chosen slot is stored before loading or starting, so later saves target it.
        GlobalManager.indexToSave = slotIndex;

        if(SaveData.isSlotInUse(slotIndex))
        {
            GlobalManager.instance.loadGame();
        }
        else
        {
            // Start a new game...
            GlobalManager.instance.resetToStartValues ();

            SaveData.justStartedGame(slotIndex);
        }

        // Set in both branches, for a new game as well as a loaded one.
        DungeonManager.loadingSaveFile = true;
        _currentState = MenuState.Transition;
        // finishStartingGame is named as a string, so renaming that method breaks the callback.
        TransitionEffect.instance.transitionIn(gameObject, "finishStartingGame", TransitionEffect.TransitionMode.Random);
    }

    public void deleteSlotButtonPressed(int slotIndex)
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();

        _slotToDelete = slotIndex;

        _currentState = MenuState.Text;
        // The prompt shows the slot one-based, e.g. index 0 reads "Delete Slot 1?"; the two
        // handler names must match methods on this object.
        chatWindow.activateConfirmWindow(gameObject, string.Format("Delete Slot {0}?", _slotToDelete + 1), "slotDeleteYes", "slotDeleteNo");
    }

    public void loadTestDataButtonPressed()
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();

        _currentState = MenuState.Text;
        chatWindow.activateConfirmWindow(gameObject, "Load Test Saves (Slot 3 Deleted)?", "loadTestDataYes", "loadTestDataNo");
    }

    public void loadTestDataYes()
    {
        // If the resource is absent, nothing is replaced or reloaded.
        TextAsset testTextAsset = Resources.Load("testSave", typeof(TextAsset)) as TextAsset;

        if(testTextAsset != null)
        {
            SaveData.replaceData(testTextAsset.text);
            // Reloading the current scene reruns Start, which refreshes the slot labels from the
            // replaced data.
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    public void loadTestDataNo()
    {
        _currentState = MenuState.Normal;
        playNormalClickSound();
    }

    public void slotDeleteYes()
    {
        SaveData.deleteData(_slotToDelete);

        // Only the deleted slot's label and delete button are reset, rather than rebuilding all
        // three.
        if(_slotToDelete == 0)
        {
            slot1Text.text = "1. New Game";
            deleteSlot1Button.SetActive(false);
        }
        else if(_slotToDelete == 1)
        {
            slot2Text.text = "2. New Game";
            deleteSlot2Button.SetActive(false);
        }
        else if(_slotToDelete == 2)
        {
            slot3Text.text = "3. New Game";
            deleteSlot3Button.SetActive(false);
        }

        playNormalClickSound();
        _currentState = MenuState.Normal;
    }

    public void slotDeleteNo()
    {
        _currentState = MenuState.Normal;
        playNormalClickSound();
    }

    /// <summary>
    /// Zero-argument wrappers for button events, mapping one-based button numbers to zero-based
    /// slot indexes.
    /// </summary>
    public void slot1ButtonPressed()
    {
        slotButtonPressed(0);
    }

    public void deleteSlot1Pressed()
    {
        deleteSlotButtonPressed(0);
    }

    public void slot2ButtonPressed()
    {
        slotButtonPressed(1);
    }

    public void deleteSlot2Pressed()
    {
        deleteSlotButtonPressed(1);
    }

    public void slot3ButtonPressed()
    {
        slotButtonPressed(2);
    }

    public void deleteSlot3Pressed()
    {
        deleteSlotButtonPressed(2);
    }

    public void newGameButtonPressed()
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();
        GlobalManager.instance.resetToStartValues ();
        // Day 0 with the "Start" level set; part 2 and part 3 use days 1 and 2 with the "Hub" set.
        GlobalManager.instance.setDayNumber(0);
        DungeonManager.currentLevelSetName = "Start";
        _currentState = MenuState.Transition;
        TransitionEffect.instance.transitionIn(gameObject, "finishStartingGame", TransitionEffect.TransitionMode.Random);
    }

    public void part2ButtonPressed()
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();
        GlobalManager.instance.resetToStartValues ();
        GlobalManager.instance.setDayNumber(1);
        DungeonManager.currentLevelSetName = "Hub";
        _currentState = MenuState.Transition;
        TransitionEffect.instance.transitionIn(gameObject, "finishStartingGame", TransitionEffect.TransitionMode.Random);
    }

    public void part3ButtonPressed()
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();
        GlobalManager.instance.resetToStartValues ();
        GlobalManager.instance.setDayNumber(2);
        // Part 3 also sets starting money and marks two sequence triggers as already seen before
        // entering the hub.
        GlobalManager.instance.currentMoney = 350;
        GlobalManager.instance.justSawSequenceTrigger("Test-complete");
        GlobalManager.instance.justSawSequenceTrigger("auxDeckActive");
        DungeonManager.currentLevelSetName = "Hub";
        _currentState = MenuState.Transition;
        TransitionEffect.instance.transitionIn(gameObject, "finishStartingGame", TransitionEffect.TransitionMode.Random);
    }

    public void finishStartingGame()
    {
        Application.LoadLevel("DungeonScene");
        TransitionEffect.instance.transitionOut();
    }

    public void continueButtonPressed()
    {
    }

    public void optionsButtonPressed()
    {
        if(_currentState != MenuState.Normal) { return; }

        playNormalClickSound();

        _currentState = MenuState.Options;

        // Hides all three button sets together with options and quit, so only the options objects
        // remain.
        optionsButton.SetActive(false);
        quitButton.SetActive(false);

        demoMenuButtons.SetActive(false);
        devMenuButtons.SetActive(false);
        normalMenuButtons.SetActive(false);

        optionsObjs.SetActive(true);
    }

    public void optionsBackPressed()
    {
        if(_currentState != MenuState.Options) { return; }

        playNormalClickSound();

        _currentState = MenuState.Normal;

        optionsButton.SetActive(true);
        quitButton.SetActive(true);

        // Restores the same button set that Start chose.
        if(GlobalManager.devMode)
        {
            demoMenuButtons.SetActive(false);
            normalMenuButtons.SetActive(false);
            devMenuButtons.SetActive(true);
        }
        else
        {
            devMenuButtons.SetActive(false);
            demoMenuButtons.SetActive(false);
            normalMenuButtons.SetActive(true);
        }

        optionsObjs.SetActive(false);
    }

    public void quitButtonPressed()
    {
        // Quitting is only allowed from the Normal state.
        if(_currentState != MenuState.Normal) { return; }

        Application.Quit ();
    }
}
