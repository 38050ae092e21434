using UnityEngine;

public class DreamIntro : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Clears the lost woods statics so a new run starts at woods index 0, with no old expected
		// directions or chat progress.
		LostWoodsLevelGenerator.resetStatics();
	}
}
