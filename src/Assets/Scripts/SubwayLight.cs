/*
 * Slides the light left along local x at moveSpeed. Once it passes minX, it jumps to maxX and
 * waits delayBetweenMovesTime before moving again; SubwayCar changes moveSpeed to slow or restart
 * it.
 */
using UnityEngine;

public class SubwayLight : MonoBehaviour {
  public float maxX = 9;
  public float minX = -9;
  public float moveSpeed = 20;
  protected float _delayCounter;
  public float delayBetweenMovesTime = 1;

	// Use this for initialization
	void Start () {
    _delayCounter = delayBetweenMovesTime;
	}
	
	// Update is called once per frame
	void Update () {
    if (_delayCounter > 0) {
      _delayCounter -= Time.deltaTime;
    }
    else {
      transform.localPosition -= Vector3.right * Time.deltaTime * moveSpeed;
      if (transform.localPosition.x <= minX) {
        _delayCounter = delayBetweenMovesTime;
        transform.localPosition = new Vector3(maxX, transform.localPosition.y, transform.localPosition.z);
      }
    }
	}
}
