/*
 * Drives a piece through a turn: preTurn resets nextPoint to gridPos, performTurn (empty here, for
 * subclasses) may change it, and postTurn commits it to gridPos. moveToPoint separately animates
 * the transform in Update, and isTurnReady stays false until that movement ends.
 */
using UnityEngine;

// A piece on GridManager's grid: it chooses nextPoint in its turn, then moves there.
public class GridPiece : MonoBehaviour
{
    public Vector2 gridPos;
    public Vector2 nextPoint;
    public bool turnPerformed;

    protected Vector2 _moveTarget;
    protected float _moveSpeed;
    protected bool _moving;

    public float x
    {
        get { return transform.position.x; }
    }

    public float y
    {
        get { return transform.position.y; }
    }

    public virtual bool isTurnReady()
    {
        return !_moving;
    }

    public virtual void preTurn()
    {
        nextPoint = gridPos;
    }

    public virtual void performTurn()
    {
    }

    public virtual void postTurn()
    {
        gridPos = nextPoint;
    }

    public void moveToPoint(Vector2 point, float speed)
    {
        _moveTarget = point;
        _moveSpeed = speed;
        _moving = true;
    }

    protected virtual void Update()
    {
        if(_moving)
        {
            Vector2 next = Vector2.MoveTowards(transform.position, _moveTarget, _moveSpeed * Time.deltaTime);
            transform.position = new Vector3(next.x, next.y, transform.position.z);
            // MoveTowards returns the target itself once it is within reach, so this equality ends
            // the movement without a distance tolerance.
            _moving = next != _moveTarget;
        }
    }
}
