/*
 * Bobs the object around the spot where it started: each frame its position is the start position
 * plus separate sine offsets on x and y, their periods and amplitudes taken from the public
 * fields.
 */
using System;
using UnityEngine;

public class AvatarBob : MonoBehaviour
{
    public float xPeriod = 1f;
    public float yPeriod = .5f;
    public float xOffset = 2f;
    public float yOffset = 1f;
    protected float _startTime;
    protected float _xOmega;
    protected float _yOmega;
    protected Vector3 _startPos;

    private void Start()
    {
        _startPos = transform.position;
        _startTime = Time.time;
        // Angular speed from period: xPeriod 1 gives 2π, one x swing per second; yPeriod .5 gives
        // 4π, two y swings per second.
        _xOmega = (float)Math.PI * 2 / xPeriod;
        _yOmega = (float)Math.PI * 2 / yPeriod;
    }

    private void Update()
    {
        float t = (Time.time - _startTime);
        float xAddition = xOffset * Mathf.Sin(_xOmega * t);
        float yAddition = yOffset * Mathf.Sin(_yOmega * t);
        transform.position = _startPos + new Vector3(xAddition, yAddition, 0);
    }
}
