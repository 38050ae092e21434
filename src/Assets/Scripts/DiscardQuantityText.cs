/*
 * Shows the discard pile's card count as two-digit text, and hides both this text and its parent's
 * renderer while the pile is empty.
 */
using UnityEngine;

public class DiscardQuantityText : MonoBehaviour {
	protected tk2dTextMesh _text;

	void Start() {
		_text = GetComponent<tk2dTextMesh>();
	}
	void Update() {
		int discardCount = GameManager.instance.discardPile.cardList.Count;
		if (discardCount == 0) {
			transform.parent.GetComponent<Renderer>().enabled = false;
			GetComponent<Renderer>().enabled = false;
		}
		else {
			transform.parent.GetComponent<Renderer>().enabled = true;
			GetComponent<Renderer>().enabled = true;
		}
		// Counts under 10 are zero-padded, so 7 shows as "x07" and 12 as "x12". Counts of 100 or
		// more just print wider.
		if (discardCount < 10) {
			_text.text = string.Format("x0{0}",discardCount);
		}
		else {
			_text.text = string.Format("x{0}",discardCount);
		}
	}
}
