/*
 * Keeps one dungeon object alive across scene loads. The first loader to wake instantiates the
 * prefab and marks it persistent; later loaders reactivate it and point DungeonManager.instance at
 * its manager. A temporary exit hides the dungeon a frame later. A final exit parents it under
 * this loader, which moves it into the scene being unloaded.
 */
using UnityEngine;
using System.Collections;

public class DungeonLoader : MonoBehaviour {

	protected static DungeonLoader _instance = null;
	public  static DungeonLoader instance { get { return _instance; } }

	public GameObject dungeonPrefab;
	public static GameObject existingDungeon;

	void Awake() {
		_instance = this;

		if (existingDungeon == null) {
			existingDungeon = (GameObject)GameObject.Instantiate(dungeonPrefab);
			DontDestroyOnLoad(existingDungeon);
		} else {
			existingDungeon.SetActive(true); 
			DungeonManager.instance = existingDungeon.GetComponentInChildren<DungeonManager>();
		}
	}

	public void switchToLocalScene(string scene) {
		Application.LoadLevel(scene);
		StartCoroutine(finishLeaveDungeon());
	}

	protected IEnumerator finishLeaveDungeon() {
		// Hiding waits for the end of the frame rather than happening inside switchToLocalScene.
		yield return new WaitForEndOfFrame();
		existingDungeon.SetActive(false);
	}
	
	public void deleteDungeonAndSwitchScene(string scene) {
		GlobalAudio.instance.stopDungeonMusic();
		existingDungeon.transform.parent = transform;
		DungeonManager.instance.onLeaveDungeonScene();
		Application.LoadLevel(scene);
	}

	public void reloadDungeonScene() {
		DungeonManager.instance.onReloadDungeonScene();
		deleteDungeonAndSwitchScene("DungeonScene");
	}
}
