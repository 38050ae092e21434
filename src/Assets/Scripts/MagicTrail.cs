/*
 * Colours its child sprite with colorOfTrail every frame and steps toward the target's position at
 * moveSpeed units per second, so it follows a moving target; on Start it plays its AudioSource
 * once if playSound is set and one exists.
 */
using UnityEngine;

// A magic sparkle that travels to its target sprite and stays on it; destroyed after destroyTime when destroyAfterDelay.
public class MagicTrail : MonoBehaviour {
	public SpriteRenderer target;
	public Color colorOfTrail = Color.white;
	public bool destroyAfterDelay;
	public float destroyTime = 0.6f;
	public bool playSound = true;
	public float moveSpeed = 30f;

	protected SpriteRenderer _spriteRender;

	void Start() {
		_spriteRender = GetComponentInChildren<SpriteRenderer>();
		AudioSource sound = GetComponent<AudioSource>();
		if(playSound && sound != null) {
			sound.Play();
		}
		if(destroyAfterDelay) {
			destroyAfterTime(destroyTime);
		}
	}

	void Update() {
		if(_spriteRender != null) {
			_spriteRender.color = colorOfTrail;
		}
		if(target != null) {
			Vector2 next = Vector2.MoveTowards(transform.position, target.transform.position, moveSpeed * Time.deltaTime);
			transform.position = new Vector3(next.x, next.y, transform.position.z);
		}
	}

	public void destroyAfterTime(float time) {
		// Invoke calls destroySelf by name after time seconds, so renaming that method breaks the
		// delayed destruction.
		Invoke("destroySelf", time);
	}

	public void destroySelf() {
		Destroy(gameObject);
	}
}
