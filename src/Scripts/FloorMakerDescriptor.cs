using UnityEngine;

// The settings of one of RandomLevelGenerator's floor makers, set on a prefab in floorMakerProps.
public class FloorMakerDescriptor : MonoBehaviour {
	public float roomChance = 0.25f;
	public int roomWidth = 2;
	public int roomHeight = 2;
	public float turnLeftChance = 0.25f;
	public float turnRightChance = 0.25f;
	public float turn180Chance = 0;
	public LevelGenerator.Dir startingDir;
	public int maxFloorMakers = 3;
	public float spawnFloorMakerChance;
	public int minFloorMakersBeforeDelete = 3;
	public float deleteChance = 0.2f;
}
