/*
 * Popup that shows an enemy's portrait and colored description. It slides up on activation and
 * closes on the next mouse release, then calls back into GameManager one frame later.
 */
using UnityEngine;
using System.Collections;

public class EnemyInfoWindow : MonoBehaviour {
	public SpriteRenderer portraitSprite;
	public tk2dTextMesh infoText;

	protected Enemy _ourEnemy;
	protected bool _isUp = false;
	/// <summary>
	/// Set on activation so that a mouse release in the same frame as opening is skipped and does
	/// not close the window at once.
	/// </summary>
	protected bool _waitOneFrame = false;

	public void activateWindow(Enemy enemy,bool tweenUp = true) {
		_ourEnemy = enemy;
		// [h] and [/h] switch between the enemy and neutral colors, and [n] becomes a line break.
		string enemyDesc = GlobalFuncs.ColorToStr(GameManager.instance.neutralColor) + _ourEnemy.description.Replace("[h]",GlobalFuncs.ColorToStr(GameManager.instance.enemyColor)).Replace("[/h]",GlobalFuncs.ColorToStr(GameManager.instance.neutralColor)).Replace("[n]","\n");
		infoText.text = enemyDesc;
		if (!_isUp) {
			if (tweenUp) {
				iTween.MoveTo(this.gameObject,iTween.Hash("y",0.0f,"time",0.25f));
			}
			else {
				// Without a tween the window is snapped straight to y 0.
				transform.position = new Vector3(transform.position.x,0.0f,transform.position.z);
			}
		}
		_isUp = true;
		_waitOneFrame = true;
	}

	void Update() {
		if (_isUp) {
			// The portrait is copied from the enemy's sprite every frame while the window is up,
			// so it follows any change to that sprite.
			portraitSprite.sprite = _ourEnemy.enemySprite.sprite;
			if (_waitOneFrame) {
				_waitOneFrame = false;
			}
			else if (Input.GetMouseButtonUp(0)) {
				GameManager.instance.playNormalClickSound();
				closeWindow();
			}
		}
	}

	public void closeWindow() {
		if (_isUp) {
			_isUp = false;
			iTween.MoveTo(this.gameObject,iTween.Hash("y",-20,"time",0.25f));
			StartCoroutine(returnToPlayerTurnInOneFrame());
		}
	}

	/// <summary>
	/// The GameManager callbacks run on the frame after the close tween starts, not in the same
	/// frame as the click.
	/// </summary>
	protected IEnumerator returnToPlayerTurnInOneFrame() {
		yield return 0;
		GameManager.instance.returnToPlayerTurn();
		GameManager.instance.infoWindowClosed();
	}
}
