using UnityEngine;

/// <summary>
/// Screen-to-world conversion that undoes the scene scale applied when rendering through a render
/// quad.
/// </summary>
public class InputCamera : MonoBehaviour {
	public static InputCamera _instance = null;

    protected Camera _camera;

	public static InputCamera main{get{return _instance;}}

	// Use this for initialization
    private void Awake()
    {
        _camera = GetComponent<Camera>();
        // The most recently awoken instance becomes main.
        _instance = this;
    }

    /// <summary>
    /// Example with orthographicSize 5, aspect 16/9 and width 1920: x=960 gives 1 * 1.778 * 5 -
    /// 8.889 = 0, the camera centre. x=1920 gives 8.889, which becomes 4.444 with totalSceneScale
    /// 2. The quad branches assume an orthographic camera.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 screenPos)
    {
        // check if we're using a render quad whose size is
        // different from the screen size
        if(RenderQuad.usingRenderQuad)
        {
            // get the position as viewport point
            // do the screen point to viewport matrix conversion
            // which should be (x / Screen.width)
            float x = screenPos.x / Screen.width;
            // x is now 0-1
            // double it to 0-2
            x *= 2;
            // then multiply by aspect ratio
            // which gives us the width of our camera view
            // as 0-aspect ratio
            x *= _camera.aspect;
            // then multiply by camera view size
            // which gives us our x direction screen size in
            // terms of coords
            x *= _camera.orthographicSize;
            // x is now 0-width of screen
            // but we want to move it as if it's -width/2-width/2
            // so we subtract half aspect ratio understanding that
            // by now we've multiplied our start value by the aspect
            // and our camera view size
            x -= _camera.aspect * _camera.orthographicSize;
            // x is now as we want it
            // but we need to take into our fake scaling
            x /= RenderQuad.totalSceneScale;
            // then add our local position
            x += transform.position.x;

            // do the same with y, except we don't account
            // for aspect ratio
            float y = screenPos.y / Screen.height;
            // Example with height 1080: y=0 gives 0 * 5 - 5 = -5, the bottom edge before scaling.
            y *= 2;
            // skip the aspect ratio
            y *= _camera.orthographicSize;
            // x is now 0-height of screen
            // but we want to move it as if it's -height/2-height/2
            // so we subtract half aspect ratio understanding that
            // by now we've multiplied our start value by the camera view size
            y -= _camera.orthographicSize;
            // y is now as we want it
            // but we need to take into our fake scaling
            y /= RenderQuad.totalSceneScale;
            // then add our local position
            y += transform.position.y;

            // z is always 0 here, while the fallback derives z from screenPos.z.
            return new Vector3(x, y, 0);
        }
        else if(TwoPhaseRenderQuad.usingTwoPhaseRendering)
        {
            // get the position as viewport point
            // do the screen point to viewport matrix conversion
            // which should be (x / Screen.width)
            float x = screenPos.x / Screen.width;
            // x is now 0-1
            // double it to 0-2
            x *= 2;
            // then multiply by aspect ratio
            // which gives us the width of our camera view
            // as 0-aspect ratio
            x *= _camera.aspect;
            // then multiply by camera view size
            // which gives us our x direction screen size in
            // terms of coords
            x *= _camera.orthographicSize;
            // x is now 0-width of screen
            // but we want to move it as if it's -width/2-width/2
            // so we subtract half aspect ratio understanding that
            // by now we've multiplied our start value by the aspect
            // and our camera view size
            x -= _camera.aspect * _camera.orthographicSize;
            // x is now as we want it
            // but we need to take into our fake scaling
            x /= TwoPhaseRenderQuad.totalSceneScale;
            // then add our local position
            x += transform.position.x;

            // do the same with y, except we don't account
            // for aspect ratio
            float y = screenPos.y / Screen.height;
            // Identical to the RenderQuad branch except for where the scene scale comes from.
            y *= 2;
            // skip the aspect ratio
            y *= _camera.orthographicSize;
            // x is now 0-height of screen
            // but we want to move it as if it's -height/2-height/2
            // so we subtract half aspect ratio understanding that
            // by now we've multiplied our start value by the camera view size
            y -= _camera.orthographicSize;
            // y is now as we want it
            // but we need to take into our fake scaling
            y /= TwoPhaseRenderQuad.totalSceneScale;
            // then add our local position
            y += transform.position.y;

            return new Vector3(x, y, 0);
        }
        // No quad scaling is active, so Unity's own conversion already matches the screen.
        return _camera.ScreenToWorldPoint(screenPos);
    }
}
