/*
 * Swaps the title text to a glitch string for glitchDuration seconds and then back. It waits a
 * random time between minTimeToGlitch and maxTimeToGlitch seconds between glitches.
 */
using UnityEngine;

/// <summary>
/// Title text that briefly glitches to a different number at random intervals.
/// </summary>
public class TitleText : MonoBehaviour
{
	protected float _timeUntilSwitch;
	protected bool _showingGlitch;
	protected tk2dTextMesh _text;

	public float minTimeToGlitch = 2f;
	public float maxTimeToGlitch = 8f;
	public float glitchDuration = 0.2f;

	private void Start()
	{
		_timeUntilSwitch = Random.Range(minTimeToGlitch, maxTimeToGlitch);
		_text = GetComponent<tk2dTextMesh>();
	}

	private void Update()
	{
		// One timer serves both phases: it counts the wait while the text is normal and the glitch
		// length while it is glitched.
		if (!_showingGlitch)
		{
			_timeUntilSwitch -= Time.deltaTime;

			if (_timeUntilSwitch <= 0f)
			{
				_text.text = "Fortune-500";
				_showingGlitch = true;
				_timeUntilSwitch = glitchDuration;
			}
		}
		else
		{
			_timeUntilSwitch -= Time.deltaTime;

			if (_timeUntilSwitch <= 0f)
			{
				_text.text = "Fortune-499";
				_showingGlitch = false;
				_timeUntilSwitch = Random.Range(minTimeToGlitch, maxTimeToGlitch);
			}
		}
	}
}
