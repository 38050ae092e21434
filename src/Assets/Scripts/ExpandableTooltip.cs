/*
 * Tooltip panel whose nine-slice background is fitted to its styled text. activateTooltip sets the
 * text, places the panel beside an anchor point on the chosen side, then shows it.
 */
using UnityEngine;

public class ExpandableTooltip : MonoBehaviour {
	public StyledText styledTooltipText;

	public enum Alignment {
		Above, Right, Below, Left
	}

	protected NineSliceWindow _nineSliceWindow;
	protected float _textHeight;

	protected void maybeInitSprite() {
		if (_nineSliceWindow == null) {
			_nineSliceWindow = GetComponent<NineSliceWindow>();
		}
	}

	public void setText(string text) {
		maybeInitSprite();
		styledTooltipText.setText(text);
		_textHeight = styledTooltipText.textBounds().size.y;
		// Width is fixed at 9, and height is the text height plus 0.4. For example, text 2.0 tall
		// gives a window 2.4 tall.
		_nineSliceWindow.sizeWindow(9,_textHeight + 0.4f);
		// Sets the text's local Y to half its height, so text 2.0 tall sits at y 1.0.
		styledTooltipText.transform.localPosition = new Vector3(styledTooltipText.transform.localPosition.x,_textHeight / 2.0f,styledTooltipText.transform.localPosition.z);
	}

	/// <summary>
	/// Moves the panel's center by half the window's size, so the chosen edge meets offset. Any
	/// alignment other than Above, Right or Below falls to Left. The nine-slice reference is set in
	/// setText, so setText must have run first.
	/// </summary>
	public void setTooltipPos(Vector2 offset,Alignment alignment) {
		float halfHeight = _nineSliceWindow.totalHeight / 2.0f;
		float halfWidth = _nineSliceWindow.totalWidth / 2.0f;
		if (alignment == Alignment.Above) {
			transform.position = new Vector3(offset.x,offset.y + halfHeight,transform.position.z);
		}
		else if (alignment == Alignment.Right) {
			transform.position = new Vector3(offset.x + halfWidth,offset.y,transform.position.z);
		}
		else if (alignment == Alignment.Below) {
			transform.position = new Vector3(offset.x,offset.y - halfHeight,transform.position.z);
		}
		else {
			transform.position = new Vector3(offset.x - halfWidth,offset.y,transform.position.z);
		}
	}

	public void activateTooltip(string text,Vector2 offset,Alignment alignment = Alignment.Above) {
		setText(text);
		setTooltipPos(offset,alignment);
		gameObject.SetActive(true);
	}
}
