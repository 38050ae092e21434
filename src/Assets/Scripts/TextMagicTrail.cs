/*
 * A MagicTrail variant that stores a last target string and tk2d text meshes.
 */
using UnityEngine;

public class TextMagicTrail : MagicTrail {
  protected string _lastTargetString;
  protected tk2dTextMesh[] _textTrails;
}
