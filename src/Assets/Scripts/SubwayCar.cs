/*
 * Drives a subway car's motion effects. While moving, it bumps the main camera upward at random
 * intervals. stopMoving eases the child SubwayLight's moveSpeed down to zero, and startMoving
 * eases it back to the speed saved at stop time. Door methods play a beep and an Animator state.
 */
using UnityEngine;

public class SubwayCar : MonoBehaviour {
  protected bool _moving = true;
  protected float _timeUntilShake;
  public float minTimeBetweenShakes = 0.2f;
  public float maxTimeBetweenShakes = 1f;
  public float shakeMagnitude = 0.5f;
  protected float _lightMoveSpeed;
  public Animator subwayDoors;
  public float stopStartSpeed = 2;
  protected bool _stopping;
  protected bool _starting;

  public bool stopping { get { return _stopping; } }
  public bool starting { get { return _starting; } }

  public void openDoors() {
    DungeonManager.instance.playLowBeepSound();
    subwayDoors.Play("DoorsOpening");
  }

  public void closeDoors() {
    DungeonManager.instance.playLowBeepSound();
    subwayDoors.Play("DoorsClosing");
  }

  public void startMoving() {
    _starting = true;
  }

  public void stopMoving() {
    // The light's speed is remembered here because the starting branch of Update eases back toward
    // this value.
    _lightMoveSpeed = GetComponentInChildren<SubwayLight>().moveSpeed;
    _moving = false;
    _stopping = true;
  }

  // Use this for initialization
  void Start () {
    _timeUntilShake = Random.Range(minTimeBetweenShakes, maxTimeBetweenShakes);
  }
	
	// Update is called once per frame
	void Update () {
    // The branches are checked in order, so a startMoving call made while still stopping only
    // takes effect after the light has fully stopped.
    if (_moving) {
      if (_timeUntilShake > 0) {
        _timeUntilShake -= Time.deltaTime;
      }
      else {
        // Shake the screen
        Camera.main.transform.position += Vector3.up * shakeMagnitude;
        _timeUntilShake = Random.Range(minTimeBetweenShakes, maxTimeBetweenShakes);
      }
    }
    else if (_stopping) {
      float originalSpeed = GetComponentInChildren<SubwayLight>().moveSpeed;
      // Lerp closes a fixed fraction of the gap each frame. For example, with stopStartSpeed 2 at
      // 60 fps, a speed of 20 becomes about 19.33, so it shrinks geometrically and needs the 0.2
      // threshold to snap to exactly zero.
      float newSpeed = Mathf.Lerp(originalSpeed, 0, Time.deltaTime * stopStartSpeed);
      if (newSpeed <= .2f) {
        newSpeed = 0;
        _stopping = false;
      }
      GetComponentInChildren<SubwayLight>().moveSpeed = newSpeed;
    }
    else if (_starting) {
      float originalSpeed = GetComponentInChildren<SubwayLight>().moveSpeed;
      float newSpeed = Mathf.Lerp(originalSpeed, _lightMoveSpeed, Time.deltaTime * stopStartSpeed);
      // The upward ease also never quite reaches the target, so it snaps within 0.2 of it and
      // resumes shaking.
      if (newSpeed >= _lightMoveSpeed - .2f) {
        newSpeed = _lightMoveSpeed;
        _starting = false;
        _moving = true;
      }
      GetComponentInChildren<SubwayLight>().moveSpeed = newSpeed;
    }
	}
}
