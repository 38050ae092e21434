/*
 * Keeps the fullscreen/windowed buttons and the zoom level 3–5 buttons in step with SaveData.
 * Start picks which toggle button is shown and, in windowed mode, shows the zoom group with the
 * saved level checked. Each press saves the new setting, updates the buttons and then calls
 * GlobalManager.initResolution, so the value is saved before the resolution is applied. In every
 * zoom state the checked button has its SelranexButton disabled, so the current level can't be
 * pressed again while the other two stay clickable.
 */
using UnityEngine;

public class ResolutionController : MonoBehaviour
{
    /// <summary>
    /// Shown while fullscreen, and pressing it switches to windowed. windowDeToggleButton is shown
    /// while windowed and switches to fullscreen.
    /// </summary>
    public GameObject windowToggleButton;
    public GameObject windowDeToggleButton;

    /// <summary>
    /// Parent of the zoom buttons, active only in windowed mode.
    /// </summary>
    public GameObject windowZoomObjs;
    public GameObject zoomLevel3Button;
    public GameObject zoomLevel4Button;
    public GameObject zoomLevel5Button;

    public Sprite checkedSprite;
    public Sprite uncheckedSprite;

    void Start()
    {
        if( SaveData.isFullscreen() )
        {
            windowDeToggleButton.SetActive( false );
            windowToggleButton.SetActive( true );
            windowZoomObjs.SetActive( false );
        }
        else
        {
            windowToggleButton.SetActive( false );
            windowDeToggleButton.SetActive( true );
            windowZoomObjs.SetActive( true );

            // A saved level other than 3, 4 or 5 matches no branch, and the buttons keep the state
            // they had in the scene.
            int zoomLevel = SaveData.windowZoomLevel();
            if( zoomLevel == 3 )
            {
                zoomLevel3Button.GetComponent<SelranexButton>().enabled = false;
                zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
                zoomLevel4Button.GetComponent<SelranexButton>().enabled = true;
                zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
                zoomLevel5Button.GetComponent<SelranexButton>().enabled = true;
                zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
            }
            else if( zoomLevel == 4 )
            {
                zoomLevel3Button.GetComponent<SelranexButton>().enabled = true;
                zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
                zoomLevel4Button.GetComponent<SelranexButton>().enabled = false;
                zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
                zoomLevel5Button.GetComponent<SelranexButton>().enabled = true;
                zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
            }
            else if( zoomLevel == 5 )
            {
                zoomLevel3Button.GetComponent<SelranexButton>().enabled = true;
                zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
                zoomLevel4Button.GetComponent<SelranexButton>().enabled = true;
                zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
                zoomLevel5Button.GetComponent<SelranexButton>().enabled = false;
                zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
            }

        }
    }

    public void windowToggleButtonPressed()
    {
        SaveData.setFullscreen( false );
        windowToggleButton.SetActive( false );
        windowDeToggleButton.SetActive( true );
        windowZoomObjs.SetActive( true );

        // Repeats Start's windowed setup, so the zoom group shows the saved level as soon as it
        // becomes visible.
        int zoomLevel = SaveData.windowZoomLevel();
        if( zoomLevel == 3 )
        {
            zoomLevel3Button.GetComponent<SelranexButton>().enabled = false;
            zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
            zoomLevel4Button.GetComponent<SelranexButton>().enabled = true;
            zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
            zoomLevel5Button.GetComponent<SelranexButton>().enabled = true;
            zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        }
        else if( zoomLevel == 4 )
        {
            zoomLevel3Button.GetComponent<SelranexButton>().enabled = true;
            zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
            zoomLevel4Button.GetComponent<SelranexButton>().enabled = false;
            zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
            zoomLevel5Button.GetComponent<SelranexButton>().enabled = true;
            zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        }
        else if( zoomLevel == 5 )
        {
            zoomLevel3Button.GetComponent<SelranexButton>().enabled = true;
            zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
            zoomLevel4Button.GetComponent<SelranexButton>().enabled = true;
            zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
            zoomLevel5Button.GetComponent<SelranexButton>().enabled = false;
            zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
        }
        GlobalManager.initResolution();
    }

    public void windowDeToggleButtonPressed()
    {
        // Going fullscreen hides the zoom group, but the saved zoom level is kept for the next
        // switch to windowed.
        SaveData.setFullscreen( true );
        windowDeToggleButton.SetActive( false );
        windowToggleButton.SetActive( true );
        windowZoomObjs.SetActive( false );
        GlobalManager.initResolution();
    }

    public void zoomLevel3Pressed()
    {
        // For example, pressing level 3 saves 3, checks and disables that button, and unchecks and
        // re-enables 4 and 5.
        SaveData.setWindowZoomLevel( 3 );
        zoomLevel3Button.GetComponent<SelranexButton>().enabled = false;
        zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
        zoomLevel4Button.GetComponent<SelranexButton>().enabled = true;
        zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        zoomLevel5Button.GetComponent<SelranexButton>().enabled = true;
        zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        GlobalManager.initResolution();
    }

    public void zoomLevel4Pressed()
    {
        SaveData.setWindowZoomLevel( 4 );
        zoomLevel3Button.GetComponent<SelranexButton>().enabled = true;
        zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        zoomLevel4Button.GetComponent<SelranexButton>().enabled = false;
        zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
        zoomLevel5Button.GetComponent<SelranexButton>().enabled = true;
        zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        GlobalManager.initResolution();
    }

    public void zoomLevel5Pressed()
    {
        SaveData.setWindowZoomLevel( 5 );
        zoomLevel3Button.GetComponent<SelranexButton>().enabled = true;
        zoomLevel3Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        zoomLevel4Button.GetComponent<SelranexButton>().enabled = true;
        zoomLevel4Button.GetComponent<SpriteRenderer>().sprite = uncheckedSprite;
        zoomLevel5Button.GetComponent<SelranexButton>().enabled = false;
        zoomLevel5Button.GetComponent<SpriteRenderer>().sprite = checkedSprite;
        GlobalManager.initResolution();
    }
}
