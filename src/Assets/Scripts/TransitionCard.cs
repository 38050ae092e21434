/*
 * A card whose burn plays its Animator's Burn state.
 */
using UnityEngine;

public class TransitionCard : MonoBehaviour {
  public Vector2 startLocalPos;

	public void burn () {
    GetComponent<Animator>().Play("Burn");
  }
}
