/*
 * Each frame shows the discard pile's card count as "x" plus at least two digits, such as "x03" or
 * "x15". When the pile is empty it hides both its own renderer and its parent's renderer.
 */
using UnityEngine;

public class DungeonDiscardQuantityText : MonoBehaviour
{
    protected tk2dTextMesh _text;

    void Start()
    {
        _text = GetComponent<tk2dTextMesh>();
    }

    void Update()
    {
        int deckSize = DungeonManager.instance.deck.discardList.Count;
        if (deckSize == 0)
        {
            transform.parent.GetComponent<Renderer>().enabled = false;
            GetComponent<Renderer>().enabled = false;
        }
        else
        {
            transform.parent.GetComponent<Renderer>().enabled = true;
            GetComponent<Renderer>().enabled = true;
        }
        if (deckSize < 10)
        {
            _text.text = string.Format("x0{0}", deckSize);
        }
        else
        {
            _text.text = string.Format("x{0}", deckSize);
        }
    }
}
