using UnityEngine;

// Keeps the camera pixel-perfect: a world unit is PTMRatio pixels times the whole zoom that fits the window's height.
public class CameraResize : MonoBehaviour {
    public const float PTMRatio = 10f;

    protected Camera _camera;
    protected bool _resizeNextFrame = true;

    void Awake(){
        _camera = GetComponent<Camera>();
    }

    public void setCameraSizeNextFrame(){
        _resizeNextFrame = true;
    }

    void Update(){
        if(_resizeNextFrame){
            _resizeNextFrame = false;
            // Whole zoom only: a 1080-high screen gives 1080 / 180 = 6, and a size of 1080 / (2 *
            // 10 * 6) = 9. Screens under 180 high clamp to 1.
            int zoom = Screen.height / GlobalManager.SCALE_ONE_WINDOW_HEIGHT;
            if(zoom < 1){
                zoom = 1;
            }
            _camera.orthographicSize = Screen.height / (2f * PTMRatio * zoom);
        }
    }
}
