/*
 * Animates text with a flip about the Y axis. Flipping in turns it from angleToFlipFrom to face
 * front. Flipping out turns it away, hides the renderer and can destroy the object. Each public
 * call starts a coroutine and repeats itself on every FlipText below this one, so a hierarchy of
 * texts flips together. The coroutines wait on _inMiddleOfFlip, which the iTween callback
 * finishFlip clears, and _flipping makes new requests no-ops while a flip runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlipText : MonoBehaviour {
	public float flipInTime = 0.2f;
	public float flipOutTime = 0.2f;
	public float visibleTime = 0.5f;
	public float angleToFlipFrom = 90.0f;

	/// <summary>
	/// Set before each tween and cleared by finishFlip. The coroutines poll it every frame to learn
	/// when the tween has ended.
	/// </summary>
	protected bool _inMiddleOfFlip = false;

	protected tk2dTextMesh _text;
	/// <summary>
	/// While true, every doFlip call does nothing, so requests made during a flip are dropped
	/// rather than queued.
	/// </summary>
	protected bool _flipping = false;

	protected void maybeInitText() {
		if (_text == null) {
			_text = GetComponent<tk2dTextMesh>();
		}
	}

	public bool flipping {
		get {
			return _flipping;
		}
	}

	public void setText(string text) {
		maybeInitText();
		_text.text = text;
		// GetComponentsInChildren also returns this component, so the self check keeps the call
		// from recursing on itself.
		FlipText[] childFlipTexts = GetComponentsInChildren<FlipText>();
		foreach (FlipText childFlipText in childFlipTexts) {
			if (childFlipText != this) {
				childFlipText.setText(text);
			}
		}
	}

	public string getText() {
		maybeInitText();
		return _text.text;
	}

	public void setColor(Color color) {
		maybeInitText();
		_text.color = color;
	}
		
	public void doFlipIn() {
		if (!_flipping) {
			StartCoroutine(flipInProcess());
			FlipText[] childFlipTexts = GetComponentsInChildren<FlipText>();
			foreach (FlipText childFlipText in childFlipTexts) {
				if (childFlipText != this) {
					childFlipText.doFlipIn();
				}
			}
		}
	}

	protected IEnumerator flipInProcess() {
		_flipping = true;
		maybeInitText();
		// Starts from angleToFlipFrom (90 by default, which is edge-on) so the text turns into
		// view from there.
		this.transform.rotation = Quaternion.Euler(0.0f,angleToFlipFrom,0.0f);
		_text.GetComponent<Renderer>().enabled = true;
		_inMiddleOfFlip = true;
		iTween.RotateTo(this.gameObject,iTween.Hash("y",0,"time",flipInTime,"oncompletetarget",this.gameObject,"oncomplete","finishFlip","easetype",iTween.EaseType.easeOutCirc));
		while (_inMiddleOfFlip) {
			yield return 0;
		}
		// Snapping to identity after the tween makes the final rotation exact.
		this.transform.rotation = Quaternion.identity;
		_flipping = false;
	}

	/// <summary>
	/// The parameterless form destroys the object once it has flipped out.
	/// </summary>
	public void doFlipOut() {
		doFlipOut(true);
	}

	public void doFlipOut(bool destroyAfterFlip) {
		if (!_flipping) {
			StartCoroutine(flipOutProcess(destroyAfterFlip));
			FlipText[] childFlipTexts = GetComponentsInChildren<FlipText>();
			foreach (FlipText childFlipText in childFlipTexts) {
				if (childFlipText != this) {
					childFlipText.doFlipOut(destroyAfterFlip);
				}
			}
		}
	}

	protected IEnumerator flipOutProcess(bool destroyAfterFlip) {
		_flipping = true;
		maybeInitText();
		_inMiddleOfFlip = true;
		iTween.RotateTo(this.gameObject,iTween.Hash("y",angleToFlipFrom,"time",flipOutTime,"oncompletetarget",this.gameObject,"oncomplete","finishFlip"));
		while (_inMiddleOfFlip) {
			yield return 0;
		}
		this.transform.rotation = Quaternion.Euler(0.0f,angleToFlipFrom,0.0f);
		_text.GetComponent<Renderer>().enabled = false;
		if (destroyAfterFlip) {
			// Destroy takes effect at the end of the frame, so the line after it still runs and
			// resets _flipping.
			Destroy(this.gameObject);
		}
		_flipping = false;
	}

	public void doFlipInAndOut() {
		doFlipInAndOut(true);
	}

	public void doFlipInAndOut(bool destroyAfterFlip) {
		if (!_flipping) {
			StartCoroutine(flipInAndOutProcess(destroyAfterFlip));
			FlipText[] childFlipTexts = GetComponentsInChildren<FlipText>();
			foreach (FlipText childFlipText in childFlipTexts) {
				if (childFlipText != this) {
					childFlipText.doFlipInAndOut(destroyAfterFlip);
				}
			}
		}
	}

	protected IEnumerator flipInAndOutProcess(bool destroyAfterFlip) {
		_flipping = true;
		maybeInitText();
		this.transform.rotation = Quaternion.Euler(0.0f,angleToFlipFrom,0.0f);
		_text.GetComponent<Renderer>().enabled = true;
		_inMiddleOfFlip = true;
		iTween.RotateTo(this.gameObject,iTween.Hash("y",0,"time",flipInTime,"oncompletetarget",this.gameObject,"oncomplete","finishFlip","easetype",iTween.EaseType.easeOutCirc));
		while (_inMiddleOfFlip) {
			yield return 0;
		}
		this.transform.rotation = Quaternion.identity;
		// The text stays fully facing for visibleTime between the two halves. With the defaults
		// the whole animation takes 0.2 + 0.5 + 0.2 = 0.9 seconds.
		yield return new WaitForSeconds(visibleTime);
		_inMiddleOfFlip = true;
		iTween.RotateTo(this.gameObject,iTween.Hash("y",angleToFlipFrom,"time",flipOutTime,"oncompletetarget",this.gameObject,"oncomplete","finishFlip"));
		while (_inMiddleOfFlip) {
			yield return 0;
		}
		this.transform.rotation = Quaternion.Euler(0.0f,angleToFlipFrom,0.0f);
		_text.GetComponent<Renderer>().enabled = false;
		if (destroyAfterFlip) {
			Destroy(this.gameObject);
		}
		_flipping = false;
	}

	/// <summary>
	/// iTween calls this by name through oncomplete, so it must stay public and keep this name.
	/// </summary>
	public void finishFlip() {
		_inMiddleOfFlip = false;
	}

	public void doFlipOutAndIn(string newMessage) {
		if (!_flipping) {
			StartCoroutine(flipOutAndInProcess(newMessage));
			FlipText[] childFlipTexts = GetComponentsInChildren<FlipText>();
			foreach (FlipText childFlipText in childFlipTexts) {
				if (childFlipText != this) {
					childFlipText.doFlipOutAndIn(newMessage);
				}
			}
		}
	}

	protected IEnumerator flipOutAndInProcess(string newMessage) {
		_flipping = true;
		maybeInitText();
		this.transform.rotation = Quaternion.identity;
		_inMiddleOfFlip = true;
		iTween.RotateTo(this.gameObject,iTween.Hash("y",angleToFlipFrom,"time",flipOutTime,"oncompletetarget",this.gameObject,"oncomplete","finishFlip"));
		while (_inMiddleOfFlip) {
			yield return 0;
		}
		this.transform.rotation = Quaternion.Euler(0.0f,angleToFlipFrom,0.0f);
		_text.GetComponent<Renderer>().enabled = false;
		// The text is swapped only while the renderer is hidden at the turned-away angle. setText
		// also pushes the new message to every FlipText below this one.
		setText(newMessage);
		_text.GetComponent<Renderer>().enabled = true;
		_inMiddleOfFlip = true;
		iTween.RotateTo(this.gameObject,iTween.Hash("y",0,"time",flipInTime,"oncompletetarget",this.gameObject,"oncomplete","finishFlip","easetype",iTween.EaseType.easeOutCirc));
		while (_inMiddleOfFlip) {
			yield return 0;
		}
		this.transform.rotation = Quaternion.identity;
		_flipping = false;
	}
}
