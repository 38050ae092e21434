/*
 * Reveals a tk2dTextMesh's text a few characters at a time, using unscaled time so the reveal
 * keeps running when timeScale is changed. setText can wrap [h]...[/h] spans in highlight and
 * normal color codes, formats the string through the mesh and restarts the reveal. Update then
 * extends the shown substring each frame until the whole string is out, and forceFinishScroll
 * jumps straight to the end. A '^' in the formatted string makes one step skip ahead past the
 * characters after it. Start copies the mesh's own color into normalColor and then sets the mesh
 * to white.
 */
using UnityEngine;

public class ScrollText : MonoBehaviour
{
    public float timeBetweenChars = 0.01f;

    public Color highlightColor;
    public Color normalColor;

    protected tk2dTextMesh _text;

    protected string _fullString = string.Empty;
    protected float _nextCharCounter;
    protected int _currentCharIndex;

    public bool startWithExistingText = false;

    protected bool _scrolledThisUpdate;
    protected int _numCharsScrolledThisUpdate;

    public bool useInTextFormatting = true;
    public tk2dTextMesh textMesh { get { return _text; } }
    public string text { get { return _text.text; } }
    public bool isScrolling { get { return _fullString != string.Empty && _fullString != null && _currentCharIndex < _fullString.Length; } }
    public int currentCharIndex { get { return _currentCharIndex; } }
    public bool scrolledThisUpdate { get { return _scrolledThisUpdate; } }
    public int numCharsScrolledThisUpdate { get { return _numCharsScrolledThisUpdate; } }

    void Start()
    {
        _text = GetComponent<tk2dTextMesh>();
        normalColor = _text.color;
        _text.color = Color.white;

        if( startWithExistingText )
        {
            setText( _text.text );
        }
    }

    void Update()
    {
        // Reset every frame, so callers only see progress made during the current frame.
        _scrolledThisUpdate = false;
        _numCharsScrolledThisUpdate = 0;

        if( _fullString != string.Empty && _fullString != null && _currentCharIndex < _fullString.Length )
        {
            _nextCharCounter -= Time.unscaledDeltaTime;

            // Several characters can appear in one frame. With timeBetweenChars 0.01 and a 0.033 s
            // frame, the counter goes from 0.01 to -0.023 and the loop runs three times before it
            // turns positive again.
            while( _nextCharCounter <= 0.0f && _currentCharIndex < _fullString.Length )
            {
                _scrolledThisUpdate = true;

                _currentCharIndex++;
                char c = _fullString[_currentCharIndex - 1];
                // With '^' at index 4 of a 30-character string, the index goes to 5 and then 15,
                // so characters 4 to 14 appear in one step. Min keeps Substring inside the string
                // when fewer than ten characters remain.
                if( c == '^' )
                {
                    // add an invisible block
                    _currentCharIndex = Mathf.Min( _currentCharIndex + 10, _fullString.Length );
                    c = _fullString[_currentCharIndex - 1];
                }
                else
                {
                    // Only ordinary single-character steps are counted, so a '^' block adds
                    // nothing here.
                    _numCharsScrolledThisUpdate++;
                }

                _text.text = _fullString.Substring( 0, _currentCharIndex );
                // Adding to the counter instead of resetting it keeps the leftover time, which
                // keeps the average rate steady.
                _nextCharCounter += timeBetweenChars;
            }
        }
    }

    public void forceFinishScroll()
    {
        _currentCharIndex = _fullString.Length;
        _text.text = _fullString;
    }

    public void setText( string text )
    {
        // Fetched here as well, so setText works even before Start has run.
        if( _text == null )
        {
            _text = GetComponent<tk2dTextMesh>();
        }

        if( _fullString == text )
        {
            return;
        }

        string coloredText = text;
        if( useInTextFormatting )
        {
            // For "a [h]b[/h]" the result is the normal color code, "a ", the highlight color
            // code, "b", and then the normal color code again.
            coloredText = GlobalFuncs.ColorToStr( normalColor ) + text.Replace( "[h]", GlobalFuncs.ColorToStr( highlightColor ) ).Replace( "[/h]", GlobalFuncs.ColorToStr( normalColor ) );
        }

        _fullString = _text.FormatText( coloredText );

        _currentCharIndex = 0;
        _text.text = string.Empty;
        // The first character only appears after one full interval.
        _nextCharCounter = timeBetweenChars;

        if( !string.IsNullOrEmpty( _fullString ) && _fullString[0] == '^' )
        {
            // add an invisible block
            _currentCharIndex += 10;
        }
    }

    public void setColor( Color color )
    {
        if( _text == null )
        {
            _text = GetComponent<tk2dTextMesh>();
        }

        _text.color = color;
    }
}
