/*
 * Moves a title-screen card at a random velocity with a random front sprite, then plays
 * EndlessFlip after a random number of frames. randomizeCard rerolls the speed and sprite and
 * restarts the flip from the card back.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A card on the title screen that drifts across the screen and flips after a random delay.
/// </summary>
public class TitleCard : MonoBehaviour
{
	public Sprite[] possibleFrontSprites;

	protected bool _waitingToPlayAnim;

	public Vector2 fallSpeed = new Vector2(1f, -2f);
	public float minFallX = 1f;
	public float maxFallX = 1.5f;
	public float minFallY = -2.5f;
	public float maxFallY = -2f;

	private void Start()
	{
		fallSpeed = new Vector2(Random.Range(minFallX, maxFallX), Random.Range(minFallY, maxFallY));
		GetComponent<Card>().cardFrontSprite.sprite = GlobalFuncs.getRandom<Sprite>(possibleFrontSprites);

		if (!_waitingToPlayAnim)
		{
			StartCoroutine(playAnimAfterFrames(Random.Range(0, 29)));
		}
	}

	public void randomizeCard()
	{
		fallSpeed = new Vector2(Random.Range(minFallX, maxFallX), Random.Range(minFallY, maxFallY));
		GetComponent<Card>().cardFrontSprite.sprite = GlobalFuncs.getRandom<Sprite>(possibleFrontSprites);

		// While a delayed flip is pending, only the speed and sprite change, so no second
		// coroutine is started.
		if (!_waitingToPlayAnim)
		{
			GetComponent<Card>().showBack();
			StartCoroutine(playAnimAfterFrames(Random.Range(1, 29)));
		}
	}

	private void Update()
	{
		transform.localPosition += (Vector3)fallSpeed * Time.deltaTime;
	}

	protected IEnumerator playAnimAfterFrames(int numFrames)
	{
		_waitingToPlayAnim = true;

		for (int i = 0; i < numFrames; i++)
		{
			// Each loop waits one frame.
			yield return 0;
		}

		GetComponent<Animator>().Play("EndlessFlip");
		_waitingToPlayAnim = false;
	}
}
