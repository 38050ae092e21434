/*
 * Shows downSprite while InputMan reports keyToCheck held and upSprite otherwise, on the first
 * SpriteRenderer found on this object or its children.
 */
using UnityEngine;

public class KeyPressSymbol : MonoBehaviour {
	public KeyCode keyToCheck;
	public Sprite upSprite;
	public Sprite downSprite;
	protected SpriteRenderer _spriteRender;

	void Start() {
		_spriteRender = this.GetComponentInChildren<SpriteRenderer>();
	}

	void Update() {
		// The renderer lookup is retried each frame while it is still null.
		if (_spriteRender == null) {
			_spriteRender = this.GetComponentInChildren<SpriteRenderer>();
		}
		if (InputMan.GetKey(keyToCheck)) {
			_spriteRender.sprite = downSprite;
		}
		else {
			_spriteRender.sprite = upSprite;
		}
	}
}
