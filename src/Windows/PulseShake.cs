/*
 * Calls the sibling ObjShake's shake at random intervals between minTimeBetweenShakes and
 * maxTimeBetweenShakes, picking a new interval after each shake. It counts scaled time, so it
 * stops when timeScale is zero.
 */
using UnityEngine;

public class PulseShake : MonoBehaviour
{
    public float minTimeBetweenShakes = 1.0f;
    public float maxTimeBetweenShakes = 3.0f;

    protected float _timeUntilShake;

    protected ObjShake _shake;

    void Start()
    {
        _shake = GetComponent<ObjShake>();
        _timeUntilShake = Random.Range( minTimeBetweenShakes, maxTimeBetweenShakes );
    }

    void Update()
    {
        _timeUntilShake -= Time.deltaTime;
        if( _timeUntilShake <= 0.0f )
        {
            _shake.shake();
            _timeUntilShake = Random.Range( minTimeBetweenShakes, maxTimeBetweenShakes );
        }
    }
}
