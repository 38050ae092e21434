/*
 * Wraps a tk2dTextMesh and rewrites tags into colour codes built from DungeonManager's colours.
 * [h] opens the enemy colour, [b] opens the player colour, and either closing tag returns to
 * neutral.
 */
using UnityEngine;

/// <summary>
/// Text mesh wrapper that turns [h] and [b] tags into the enemy and player colours.
/// </summary>
public class StyledText : MonoBehaviour
{
	protected tk2dTextMesh _text;
	protected string _neutralColorStr;
	protected string _redColorStr;
	protected string _blueColorStr;

	public tk2dTextMesh text
	{
		get { return _text; }
	}

	private void Start()
	{
		maybeInit();
	}

	public Bounds textBounds()
	{
		maybeInit();
		return _text.GetEstimatedMeshBoundsForString(_text.text);
	}

	public void maybeInit()
	{
		// Setup runs once, keyed on _text, and needs DungeonManager.instance to exist.
		if (_text == null)
		{
			_text = GetComponent<tk2dTextMesh>();
			_neutralColorStr = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
			_redColorStr = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
			_blueColorStr = GlobalFuncs.ColorToStr(DungeonManager.instance.playerColor);
		}
	}

	public void setText(string newText)
	{
		maybeInit();

		string styledText = newText.Replace("[h]", _redColorStr).Replace("[b]", _blueColorStr).Replace("[/h]", _neutralColorStr).Replace("[/b]", _neutralColorStr);
		// The leading neutral code makes untagged text start out neutral.
		_text.text = _neutralColorStr + styledText;
	}
}
