using UnityEngine;

// The button on this object works only while the battle is in expectedMode; not at all while this is disabled.
public class ButtonOnlyActiveOnMode : MonoBehaviour
{
	public GameManager.ActionMode expectedMode = GameManager.ActionMode.Action;

	void Update()
	{
		// Checked every frame, so a mode change takes effect on the next Update.
		GetComponent<SelranexButton>().enabled = GameManager.instance.currentActionMode == expectedMode;
	}

	void OnDisable()
	{
		GetComponent<SelranexButton>().enabled = false;
	}
}
