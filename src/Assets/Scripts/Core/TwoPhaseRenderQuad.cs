// Set when the scene is drawn in two passes to a scaled quad; InputCamera then maps clicks through the scale.
public class TwoPhaseRenderQuad {
    public static bool usingTwoPhaseRendering = false;
    /// <summary>
    /// Stays 1 unless set, which leaves clicks unscaled.
    /// </summary>
    public static float totalSceneScale = 1f;
}
