/*
 * Jitters the object's local position randomly on both axes for shakeTime seconds of scaled time
 * after shake(), then restores the position it had when the shake began. A shake() call during a
 * shake only restarts the timer and keeps the original position, so overlapping shakes don't drift
 * the object.
 */
using UnityEngine;

public class ObjShake : MonoBehaviour
{
    public float shakeMagnitude = 0.2f;
    public float shakeTime = 0.25f;

    protected float _shakeCounter;
    protected Vector3 _startPos;

    void Update()
    {
        if( _shakeCounter > 0.0f )
        {
            _shakeCounter -= Time.deltaTime;
            if( _shakeCounter <= 0.0f )
            {
                transform.localPosition = _startPos;
            }
            else
            {
                transform.localPosition = _startPos + Vector3.right * Random.Range( -shakeMagnitude, shakeMagnitude ) + Vector3.up * Random.Range( -shakeMagnitude, shakeMagnitude );
            }
        }
    }

    public void shake()
    {
        if( _shakeCounter <= 0.0f )
        {
            _startPos = transform.localPosition;
        }
        _shakeCounter = shakeTime;
    }
}
