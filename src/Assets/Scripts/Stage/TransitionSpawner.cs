/*
 * Keeps a single transition object across scene loads. The first spawner instantiates the prefab
 * and makes it persistent; later spawners destroy their own GameObject instead.
 */
using UnityEngine;

public class TransitionSpawner : MonoBehaviour {
	public static GameObject existingTransitionObj = null;
	
	public GameObject transitionObjPrefab;
	
	void Awake() {
		if (TransitionSpawner.existingTransitionObj != null) {
			GameObject.Destroy(this.gameObject);
		} else {
			TransitionSpawner.existingTransitionObj = (GameObject)GameObject.Instantiate(transitionObjPrefab);
			GameObject.DontDestroyOnLoad(TransitionSpawner.existingTransitionObj);
		}
	}
}
