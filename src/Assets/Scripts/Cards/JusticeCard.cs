/*
 * Shows two running hit counters during a battle and, when this card is played, sends them back as
 * damage. Start clones the player and enemy damage texts as counters and records the battle's
 * dealt and received damage totals as baselines. Update then adds each rise in damage dealt to the
 * enemy counter and each rise in damage received to the player counter. doJusticeSequence animates
 * the enemy counter into the player, who takes its total, then the player counter into the enemy,
 * which takes its total as Magic damage. Each step waits on iTween callbacks through tweenDone.
 */
using UnityEngine;
using System.Collections;

public class JusticeCard : Card {
	public GameObject flipTextPrefab;
	
	
	/// <summary>
	/// Counters shown under the player and enemy sides; both are null on a display card or when no
	/// GameManager exists.
	/// </summary>
	protected FlipText _playerDamageCounter;
	protected FlipText _enemyDamageCounter;
	/// <summary>
	/// Makes the end-of-battle flip-out happen once, not every frame.
	/// </summary>
	protected bool _removedCounters;
	/// <summary>
	/// Totals seen on the last counted frame; Update adds only the difference, so damage before
	/// this card arrived never counts.
	/// </summary>
	protected int _lastDamageDealt;
	protected int _lastDamageReceived;
	
	
	/// <summary>
	/// Running totals shown as "N HIT"; the player counter collects damage received and the enemy
	/// counter collects damage dealt.
	/// </summary>
	protected int _playerHitCounter;
	protected int _enemyHitCounter;
	
	/// <summary>
	/// Stops Update from counting while the sequence runs and changes the totals itself.
	/// </summary>
	protected bool _doingJustice;
	
	/// <summary>
	/// Set for cards drawn without a tooltip; such copies make no counters and skip all tracking in
	/// Update.
	/// </summary>
	protected bool _isDisplayCard;
	
	
	/// <summary>
	/// Raised before each tween that names tweenDone as its oncomplete callback; the sequence polls
	/// it once per frame until the callback clears it.
	/// </summary>
	protected bool _waitingForTween;
	
	public override void Start() {
		base.Start();
		
		if(!showTooltip) {
			_isDisplayCard = true;
		}
		
		// create damage text
		if(GameManager.instance != null && !_isDisplayCard) {
			GameObject playerCounterObj = (GameObject)Instantiate(GameManager.instance.playerDamageText.gameObject);
			_playerDamageCounter = playerCounterObj.GetComponent<FlipText>();
			// Clones start where the source damage texts sit, so each is moved down 2 units to
			// avoid covering them.
			_playerDamageCounter.transform.position -= Vector3.up * 2.0f;
			_playerDamageCounter.setText("0 HIT");
			_playerDamageCounter.GetComponent<Renderer>().sortingLayerName = "BelowCards";
			_playerDamageCounter.doFlipIn();
			
			GameObject enemyCounterObj = (GameObject)Instantiate(GameManager.instance.enemyDamageText.gameObject);
			_enemyDamageCounter = enemyCounterObj.GetComponent<FlipText>();
			_enemyDamageCounter.transform.position -= Vector3.up * 2.0f;
			_enemyDamageCounter.setText("0 HIT");
			_enemyDamageCounter.GetComponent<Renderer>().sortingLayerName = "BelowCards";
			_enemyDamageCounter.doFlipIn();
			
			// Baselines taken now, so a total of 12 dealt before this card appeared starts the
			// enemy counter at 0, not 12.
			_lastDamageReceived = GameManager.instance.damageReceived;
			_lastDamageDealt = GameManager.instance.damageDealt;
		}
	}
	
	public override void performEffect() {
		// The Text state is held for the whole sequence and is set back to PlayerTurn only at its
		// end.
		GameManager.instance.currentState = GameManager.GameState.Text;
		
		StartCoroutine(doJusticeSequence());
	}
	
	protected IEnumerator doJusticeSequence() {
		_doingJustice = true;
		
		GameManager.instance.flavorText.setText("Justice is done!");
			
		/// enemy first
		Vector2 enemyCounterPos = _enemyDamageCounter.transform.position;
		_waitingForTween = true;
		// Midpoint between the two fighters, used as the meeting point for both counters; for
		// example, x of -3 and 5 gives 1.
		float centerX = ((GameManager.instance.playerTile).transform.position.x +
			(GameManager.instance.currentEnemy.enemySprite).transform.position.x) / 2.0f;
		iTween.MoveTo(_enemyDamageCounter.gameObject, iTween.Hash("x", centerX,
			"y", 0,
			"time", 0.5f,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		while(_waitingForTween) {
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.4f);
		
		
		float playerX = GameManager.instance.playerTile.transform.position.x;
		_waitingForTween = true;
		iTween.MoveTo(_enemyDamageCounter.gameObject, iTween.Hash("x", playerX,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeInExpo,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		while(_waitingForTween) {
			yield return 0;
		}
			
		// The enemy counter's total, which is the damage the player dealt, is applied to the
		// player; the counter is then reset and sent back to where it started.
		GameManager.instance.receiveDamageOutsideDuel(_enemyHitCounter);
		_enemyHitCounter = 0;
		_enemyDamageCounter.doFlipOutAndIn("0 HIT");
			
		iTween.MoveTo(_enemyDamageCounter.gameObject, iTween.Hash("x", enemyCounterPos.x,
			"y", enemyCounterPos.y,
			"time", 0.25f));
		
		_waitingForTween = true;
		// Knocks the player tile 1 unit left as a hit reaction; the counter's return tween above
		// has no callback, so only this tween is awaited.
		iTween.MoveTo(GameManager.instance.playerTile.gameObject, iTween.Hash("x", playerX - 1.0f,
			"time", 0.15f,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		// If that damage just lost the battle, the rest of the sequence is skipped.
		if(GameManager.instance.currentState == GameManager.GameState.JustLost) {
			_doingJustice = false;
			yield break;
		}

		while(_waitingForTween) {
			yield return 0;
		}
		
		iTween.MoveTo(GameManager.instance.playerTile.gameObject, iTween.Hash("x", playerX,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeInExpo));
		
		
		/// player now
		Vector2 playerCounterPos = _playerDamageCounter.transform.position;
		_waitingForTween = true;
		iTween.MoveTo(_playerDamageCounter.gameObject, iTween.Hash("x", centerX,
			"y", 0,
			"time", 0.5f,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		while(_waitingForTween) {
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.4f);
		
		
		float enemyX = GameManager.instance.currentEnemy.enemySprite.transform.position.x;
		_waitingForTween = true;
		iTween.MoveTo(_playerDamageCounter.gameObject, iTween.Hash("x", enemyX,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeInExpo,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		while(_waitingForTween) {
			yield return 0;
		}
			
		// Flag raised early; the knockback tween below is the one whose callback clears it.
		_waitingForTween = true;
		// The player counter's total, which is the damage the player took, is dealt to the enemy
		// as Magic damage.
		GameManager.instance.currentEnemy.receiveDamage(_playerHitCounter, GameManager.AttackType.Magic);
		GameManager.instance.playScissorsHitSound();
		_playerHitCounter = 0;
		_playerDamageCounter.doFlipOutAndIn("0 HIT");
			
		iTween.MoveTo(_playerDamageCounter.gameObject, iTween.Hash("x", playerCounterPos.x,
			"y", playerCounterPos.y,
			"time", 0.25f)); 
			
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", enemyX + 1.0f,
			"time", 0.15f,
			"oncompletetarget", gameObject, 
			"oncomplete", "tweenDone"));
			
		while(_waitingForTween) {
			yield return 0;
		}
		
		iTween.MoveTo(GameManager.instance.currentEnemy.enemySprite.gameObject, iTween.Hash("x", enemyX,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeInExpo));
			
		// A defeated enemy ends the sequence in the Won state instead of handing the turn back.
		if(GameManager.instance.currentEnemy.hp <= 0) {
			GameManager.instance.currentState = GameManager.GameState.Won;
			
			GameManager.instance.finishResolvingSpell();
			
			_doingJustice = false;
			yield break;
		}
		
		GameManager.instance.flavorText.setText("Choose your action!");
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		
		// Baselines resynced so changes made while Update was paused, including this sequence's
		// own damage, are not added to the fresh counters.
		_lastDamageDealt = GameManager.instance.damageDealt;
		_lastDamageReceived = GameManager.instance.damageReceived;
		_doingJustice = false;
	}
	
	/// <summary>
	/// Called by iTween as the oncomplete message on this card's GameObject, so its name must match
	/// the "oncomplete" strings.
	/// </summary>
	public void tweenDone() {
		_waitingForTween = false;
	}
	
	public override void Update() {
		
		base.Update();
		
		if(GameManager.instance == null || _isDisplayCard) {
			return;
		}
		
		// Any end-of-battle state flips both counters out once and stops all further counting.
		if(GameManager.instance.currentState == GameManager.GameState.JustLost ||
				GameManager.instance.currentState == GameManager.GameState.Losing ||
				GameManager.instance.currentState == GameManager.GameState.Lost ||
				GameManager.instance.currentState == GameManager.GameState.Won) {
			if(!_removedCounters) {
				_removedCounters = true;
				_enemyDamageCounter.doFlipOut();
				_playerDamageCounter.doFlipOut();
			}
			return;
		}
		
		if(_doingJustice) {
			return;
		}

		// During Transition the baselines are left alone, so damage from that time is counted in
		// one step on the next frame outside it.
		if(GameManager.instance.currentState == GameManager.GameState.Transition) {
			return;
		}
		int currentDamageDealt = GameManager.instance.damageDealt;
		int currentDamageReceived = GameManager.instance.damageReceived;
		
		// Only rises are counted: dealt going from 10 to 13 adds 3, so an enemy counter at 2 shows
		// "5 HIT".
		if(currentDamageDealt > _lastDamageDealt) {
			int newDamage = currentDamageDealt - _lastDamageDealt;
			
			_enemyHitCounter += newDamage;
			
			_enemyDamageCounter.doFlipOutAndIn(_enemyHitCounter.ToString() + " HIT");
		}
		
		if(currentDamageReceived > _lastDamageReceived) {
			int newDamage = currentDamageReceived - _lastDamageReceived;
			
			_playerHitCounter += newDamage;
			
			_playerDamageCounter.doFlipOutAndIn(_playerHitCounter.ToString() + " HIT");
		}
		
		// Baselines follow the totals every counted frame, including frames where a total fell.
		_lastDamageReceived = currentDamageReceived;
		_lastDamageDealt = currentDamageDealt;
	}
	
	
}
