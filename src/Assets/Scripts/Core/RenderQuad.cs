// Set when the scene is drawn to a scaled quad instead of the screen; InputCamera then maps clicks through the scale.
public class RenderQuad {
    public static bool usingRenderQuad = false;
    /// <summary>
    /// Stays 1 unless set, which leaves clicks unscaled.
    /// </summary>
    public static float totalSceneScale = 1f;
}
