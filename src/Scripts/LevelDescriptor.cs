using UnityEngine;

// The music of a level, on the level's prefab beside its generator.
public class LevelDescriptor : MonoBehaviour {
	public AudioClip dungeonMusic;
	public AudioClip battleMusic;
}
