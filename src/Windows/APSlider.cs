/*
 * The mouse position comes from InputCamera.main in world units, and the handle follows
 * sliderValue every frame, whether dragged or not.
 */
using UnityEngine;

// A horizontal slider: pressing the mouse on it and dragging sets sliderValue from 0 (left end) to 1 (right end).
public class APSlider : MonoBehaviour
{
    public float sliderValue;
    public float sliderWidth = 6.0f;
    public Transform handle;

    protected bool _dragging;
    public bool dragging { get { return _dragging; } }

    void Update()
    {
        Vector2 mousePos = InputCamera.main.ScreenToWorldPoint( Input.mousePosition );
        if( !_dragging && Input.GetMouseButtonDown( 0 ) && GetComponent<Collider2D>().OverlapPoint( mousePos ) )
        {
            _dragging = true;
        }
        if( _dragging )
        {
            float left = transform.position.x - sliderWidth / 2.0f;
            // Example: a slider at x 10 with width 6 has left 7, so the mouse at x 8.5 sets 0.25,
            // and any x past 13 clamps to 1.
            sliderValue = Mathf.Clamp( ( mousePos.x - left ) / sliderWidth, 0.0f, 1.0f );
            // The frame on which the button is released still sets a value before the drag ends.
            _dragging = Input.GetMouseButton( 0 );
        }
        if( handle != null )
        {
            handle.localPosition = new Vector3( ( sliderValue - 0.5f ) * sliderWidth, handle.localPosition.y, handle.localPosition.z );
        }
    }
}
