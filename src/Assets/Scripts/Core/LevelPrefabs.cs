using UnityEngine;

// The pieces every generated level uses, kept once by GlobalLevelPrefabs.
public class LevelPrefabs : MonoBehaviour
{
    public GameObject playerPrefab;
    public GameObject stairsPrefab;
    public Sprite defaultWallSprite;
    public Sprite[] wallSprites;
}
