/*
 * smallShake and bigShake choose the size and restart a shakeTime countdown; each LateUpdate then
 * sets a random offset around the saved start position, and restores that position once the
 * countdown ends.
 */
using UnityEngine;

// Shakes the camera it sits on for a moment, as ObjShake does an object.
public class ScreenShake : MonoBehaviour
{
    public float smallShakeMagnitude = 0.2f;
    public float bigShakeMagnitude = 0.6f;
    public float shakeTime = 0.3f;

    protected float _shakeCounter;
    protected float _shakeMagnitude;
    protected Vector3 _startPos;

    void LateUpdate()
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
                transform.localPosition = _startPos + Vector3.right * Random.Range( -_shakeMagnitude, _shakeMagnitude ) + Vector3.up * Random.Range( -_shakeMagnitude, _shakeMagnitude );
            }
        }
    }

    public void smallShake()
    {
        shake( smallShakeMagnitude );
    }

    public void bigShake()
    {
        shake( bigShakeMagnitude );
    }

    protected void shake( float magnitude )
    {
        if( _shakeCounter <= 0.0f )
        {
            // The start is saved only when no shake is running, so a shake that lands mid-shake
            // keeps the true rest spot instead of a jittered one.
            _startPos = transform.localPosition;
        }
        _shakeMagnitude = magnitude;
        _shakeCounter = shakeTime;
    }
}
