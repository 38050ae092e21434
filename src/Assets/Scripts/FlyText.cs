/*
 * Rises riseHeight over riseTime, then iTween's oncomplete calls flyToTarget by name, which moves
 * it over flyTime and lets arrived destroy it; with no target it is destroyed at once.
 */
using UnityEngine;

// A number that rises where something happened, then flies to the stat it changes (target + targetOffset) and goes.
public class FlyText : MonoBehaviour {
	public GameObject target;
	public Vector2 targetOffset;
	public bool isLocal;

	public float riseHeight = 0.5f;
	public float riseTime = 0.4f;
	public float flyTime = 0.4f;

	protected tk2dTextMesh _text;

	public void setText(string text) {
		if(_text == null) {
			_text = GetComponentInChildren<tk2dTextMesh>();
		}
		_text.text = text;
	}

	void Start() {
		iTween.MoveBy(gameObject, iTween.Hash("y", riseHeight, "time", riseTime, "oncomplete", "flyToTarget"));
	}

	public void flyToTarget() {
		if(target == null) {
			Destroy(gameObject);
			return;
		}
		Vector2 destination = targetOffset;
		// Local mode reparents the text to the target so targetOffset is measured from it;
		// otherwise the offset is added to the target's world position.
		if(isLocal) {
			transform.parent = target.transform;
		} else {
			destination += (Vector2)target.transform.position;
		}
		iTween.MoveTo(gameObject, iTween.Hash("islocal", isLocal, "x", destination.x, "y", destination.y, "time", flyTime, "oncomplete", "arrived"));
	}

	public void arrived() {
		Destroy(gameObject);
	}
}
