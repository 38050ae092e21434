/*
 * Component whose one public method, exitAfterFade, does nothing.
 */
using UnityEngine;

public class FakeEnemyOracle : MonoBehaviour {

	public void exitAfterFade()
	{
	}

}
