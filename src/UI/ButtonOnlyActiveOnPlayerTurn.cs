using UnityEngine;

// The button on this object works only on the player's turn in battle; not at all while this is disabled.
public class ButtonOnlyActiveOnPlayerTurn : MonoBehaviour
{
	void Update()
	{
		// Checked every frame, so turn changes apply on the next Update.
		GetComponent<SelranexButton>().enabled = GameManager.instance.currentState == GameManager.GameState.PlayerTurn;
	}

	void OnDisable()
	{
		GetComponent<SelranexButton>().enabled = false;
	}
}
