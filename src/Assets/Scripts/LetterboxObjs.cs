/*
 * Keeps a single instance alive across scene loads. Any later copy destroys its own object in
 * Awake, leaving the first one as instance.
 */
using UnityEngine;

public class LetterboxObjs : MonoBehaviour {

    public static LetterboxObjs instance = null;

    void Awake()
    {
        if (instance != null)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            GameObject.DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
    }
}
