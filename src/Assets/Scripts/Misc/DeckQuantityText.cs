/*
 * Each frame, shows the deck's card count as an "x" label and hides this renderer and its parent's
 * when the deck is empty.
 */
using UnityEngine;

public class DeckQuantityText : MonoBehaviour {

	protected tk2dTextMesh _text;

	// Use this for initialization
	void Start () {
		_text = GetComponent<tk2dTextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		int numCards = GameManager.instance.deck.cardList.Count;

		if (numCards == 0) {
			transform.parent.GetComponent<Renderer>().enabled = false;
			GetComponent<Renderer>().enabled = false;
		} else {
			transform.parent.GetComponent<Renderer>().enabled = true;
			GetComponent<Renderer>().enabled = true;
		}
		// Pads single digits, so 7 shows as "x07" and 12 as "x12".
		if (numCards < 10)
			_text.text = string.Format("x0{0}", numCards);
		else
			_text.text = string.Format("x{0}", numCards);
	}
}
