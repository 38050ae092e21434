using UnityEngine;

public class TrailerText : MonoBehaviour {

    public ScrollText scrollText;
    public string message;
    public float delayTime = 0.6f;

	// Use this for initialization
	void Start () {
        // Invoke finds doScroll by name, so renaming it stops the delayed scroll.
        Invoke("doScroll", delayTime);
	}

    public void doScroll() {
        scrollText.setText(message);        
    }
	
	// Update is called once per frame
	void Update () {
	
	}

}
