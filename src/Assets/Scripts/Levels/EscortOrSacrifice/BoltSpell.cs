using UnityEngine;
using System.Collections;

/// <summary>
/// Bolt spell!
/// </summary>
public class BoltSpell : MonoBehaviour {
	public EscortStageDirector myDirector;
	public GameObject lightningPrefab;
	public AudioClip lightningSound;

	protected int _mpCost = 20;
	public Vector3 boltSpawnPos = new Vector3(5.7f, 4.2f, 0);
	protected int _minBoltDamage = 6;
	protected int _maxBoltDamage = 9;
	/// <summary>
	/// A one-shot override: any value other than -1 replaces the random roll for the next bolt and
	/// is then cleared.
	/// </summary>
	protected int _nextBoltDamage = -1; // -1 means no bolt damage is next!

	public int nextBoltDamage { get { return _nextBoltDamage; } set { _nextBoltDamage = value; } }

	/// <summary>
	/// Call when we should check if our button is pressed.
	/// </summary>
	public void buttonPressed() {
		// Order matters: turn check, then the director override, then MP. A director override
		// returns before MP is checked or spent.
		if (GameManager.instance == null || !GameManager.instance.isPlayerTurn)
			return;

		// check with our director for an override
		if (myDirector.boltSpellOverride())
			return;

		if (EscortStageDirector.scottMp < _mpCost) {
			return;
		}

		GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
		
		StartCoroutine(doBoltSequence());
	}
	
	/// <summary>
	/// Scripting function to cast that sprangle spell
	/// </summary>
	public void castBolt() {
		// Skips the turn, override and MP checks. MP is still deducted in the sequence.
		StartCoroutine(doBoltSequence());
	}

	/// <summary>
	/// Does the bolt sequence.
	/// </summary>
	/// <returns>The bolt sequence.</returns>
	protected IEnumerator doBoltSequence() {
		EscortStageDirector.scottMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, 
		                                      string.Format("-{0}", _mpCost),
		                                      myDirector.scottStats.manaText.gameObject,
		                                      new Vector2(2f, -0.4f));
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.playerColor, true);
		
		GameManager.instance.flavorText.setText("Scott E calls lightning!");
		GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
		yield return new WaitForSeconds(0.5f); // wait for effect!
		
		GameObject boltObj = (GameObject)Instantiate(lightningPrefab, boltSpawnPos, Quaternion.identity);
		// Random.Range with ints excludes the max, so +1 gives 6 to 9 inclusive.
		int boltDamage = Random.Range(_minBoltDamage, _maxBoltDamage+1);
		if (_nextBoltDamage != -1) {
			boltDamage = _nextBoltDamage;
			_nextBoltDamage = -1;
		}
		GameManager.instance.currentEnemy.receiveDamage(boltDamage, GameManager.AttackType.Magic);
		GlobalAudio.instance.playOneShot(lightningSound);
		
		// shaky cam for this attack sequence!
		Camera.main.GetComponent<ScreenShake>().bigShake();
		GameManager.instance.flash(0.2f, GameManager.instance.neutralColor);
		
		yield return new WaitForSeconds(0.3f);
		Destroy(boltObj);
		
		// The bolt either wins the fight or hands the turn to the enemy after 0.4 seconds.
		if (GameManager.instance.currentEnemy.hp <= 0) {
			GameManager.instance.currentState = GameManager.GameState.Won;
			GameManager.instance.finishResolvingSpell();
		} else {
			GameManager.instance.playerAttackChoice = GameManager.AttackType.None;
			GameManager.instance.currentEnemy.Invoke("chooseAttack", 0.4f);
		}
	}
}
