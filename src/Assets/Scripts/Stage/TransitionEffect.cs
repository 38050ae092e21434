/*
 * Plays scene transitions by sliding a shuffled 17x7 grid of card objects or by panning the input
 * or main camera. Start builds the grid once. transitionIn picks a mode, stores it in
 * _currentMode, and has iTween send onFinishMessage to the caller when the entry finishes.
 * transitionOut reads that stored mode to play the matching exit, so it relies on an earlier
 * transitionIn. burnTransitionOut is another exit that burns the cards where they are. Awake
 * registers the newest instance as the static singleton.
 */
using UnityEngine;
using System.Collections;

public class TransitionEffect : MonoBehaviour {

	/// <summary>
	/// Card modes slide the grid. CameraPan modes tween InputCamera to absolute positions, and
	/// MainCameraPan modes shift Camera.main by relative amounts.
	/// </summary>
	public enum TransitionMode {Vertical, Horizontal, Diagonal, Explode, Random, 
		CameraPanUp, CameraPanRight, CameraPanDown, CameraPanLeft,
		MainCameraPanUp, MainCameraPanRight, MainCameraPanDown, MainCameraPanLeft}
	
	protected static TransitionEffect _instance = null;
	public  static TransitionEffect instance { get { return _instance; } }
	
	public GameObject cardPrefab;
	protected GameObject[] cards;
    public AudioClip burnSound;

	void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Written by transitionIn and read by transitionOut and mainCameraPanWaitForFollow to choose
	/// the matching exit.
	/// </summary>
	protected TransitionMode _currentMode;
	// Use this for initialization
	void Start () {
		//make a 17x7 grid of cards, 17 being columns
		float xOffset = 2;
		// Grid spacing in world units: columns sit 2 apart and rows 3 apart.
		float yOffset = 3;
		int gridWidth = 17; //x
		int gridHeight = 7; //y

		// 119 cards in a flat array. The x*gridHeight+y index only matters while filling, since
		// the array is shuffled right after.
		cards = new GameObject[gridHeight*gridWidth];

		for (int x = 0; x < gridWidth; x++) {
			for (int y = 0; y < gridHeight; y++) {
				float xPos = 0;
				float yPos = 0;

                // Even and odd indices alternate around the centre. x = 0,1,2,3,4 gives
                // 0,-2,2,-4,4, so 17 columns span -16..16. Rows give 0,-3,3,-6,6, so 7 rows span
                // -9..9.
                if (isEven(x)) {
					xPos = x/2*xOffset;
				} else {
					xPos = - ((x+1)/2)*xOffset;
				}

				if (isEven(y)) {
					yPos = y/2*yOffset;
				} else {
					yPos = - ((y+1)/2)*yOffset;
				}

				GameObject obj = (GameObject)GameObject.Instantiate(cardPrefab, new Vector3(xPos, yPos,0), Quaternion.identity);
                obj.transform.parent = transform;
				cards[x*gridHeight+y] = obj;
				// Stored so transitionIn can snap each card back to its home spot after an exit
				// has moved it.
				obj.GetComponent<TransitionCard>().startLocalPos = new Vector2(xPos, yPos);
			}
		}

		// Shuffling makes stacking and later stagger order random instead of following the grid.
		GlobalFuncs.shuffle(cards);

		//need to fix the render order
		for (int i = 0; i < cards.Length; i++) {
			// Each card gets its own depth from its shuffled index, e.g. index 118 sits at z
			// -1.18.
			GlobalFuncs.setLocalZ(cards[i].transform, -i*0.01f);
		}

		// Parks the container at the same offset the Vertical mode uses.
		transform.localPosition = new Vector3(0,22,transform.localPosition.z);
	}

	private static bool isEven(int value) {
		return value % 2 == 0;
	}

	/// <summary>
	/// onFinishMessage is a method name that iTween's oncomplete sends to caller when the entry
	/// ends. Pan modes return early, without touching the cards or playing the sound.
	/// </summary>
	public void transitionIn(GameObject caller, string onFinishMessage, TransitionMode mode = TransitionMode.Random) {
		//randomize type of transition at this point
		if (mode == TransitionMode.Random) {
			// Random resolves only to the three card modes. The pan branches below test mode
			// directly, so they run only when a pan is asked for explicitly.
			_currentMode = GlobalFuncs.getRandom(new TransitionMode[]{TransitionMode.Vertical, TransitionMode.Horizontal, TransitionMode.Diagonal});
		} else {
			_currentMode = mode;
		}

		if (mode == TransitionMode.CameraPanUp) {
			//UI camera
			GameObject cam = InputCamera.main.gameObject;
			// InputCamera pans go to absolute positions over 0.5 s: up to y 20, right to x 35,
			// down to y -20, left to x -35.
			iTween.MoveTo(cam, iTween.Hash("y", 20,
			                               "time", 0.5f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage));
			return;
		} else if (mode == TransitionMode.CameraPanRight) {
			GameObject cam = InputCamera.main.gameObject;
			iTween.MoveTo(cam, iTween.Hash("x", 35,
			                               "time", 0.5f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage));
			return;
		} else if (mode == TransitionMode.CameraPanDown) {
			GameObject cam = InputCamera.main.gameObject;
			iTween.MoveTo(cam, iTween.Hash("y", -20,
			                               "time", 0.5f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage));
			return;
		} else if (mode == TransitionMode.CameraPanLeft) {
			GameObject cam = InputCamera.main.gameObject;
			iTween.MoveTo(cam, iTween.Hash("x", -35,
			                               "time", 0.5f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage));
			return;
		} else if (mode == TransitionMode.MainCameraPanUp) {
			// The follow script is switched off so it cannot override the tween. MoveBy shifts
			// from the camera's current spot, 20 or 35 units, in 0.25 s with expo easing.
			if (Camera.main.GetComponent<CameraFollowPlayer>() != null) {
				Camera.main.GetComponent<CameraFollowPlayer>().enabled = false;
			}
			GameObject cam = Camera.main.gameObject;
			iTween.MoveBy(cam, iTween.Hash("y", 20,
			                               "time", 0.25f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage,
			                               "easetype", iTween.EaseType.easeInOutExpo));
			return;
		} else if (mode == TransitionMode.MainCameraPanRight) {
			if (Camera.main.GetComponent<CameraFollowPlayer>() != null) {
				Camera.main.GetComponent<CameraFollowPlayer>().enabled = false;
			}
			GameObject cam = Camera.main.gameObject;
			iTween.MoveBy(cam, iTween.Hash("x", 35,
			                               "time", 0.25f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage,
			                               "easetype", iTween.EaseType.easeInOutExpo));
			return;
		} else if (mode == TransitionMode.MainCameraPanDown) {
			if (Camera.main.GetComponent<CameraFollowPlayer>() != null) {
				Camera.main.GetComponent<CameraFollowPlayer>().enabled = false;
			}
			GameObject cam = Camera.main.gameObject;
			iTween.MoveBy(cam, iTween.Hash("y", -20,
			                               "time", 0.25f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage,
			                               "easetype", iTween.EaseType.easeInOutExpo));
			return;
		} else if (mode == TransitionMode.MainCameraPanLeft) {
			if (Camera.main.GetComponent<CameraFollowPlayer>() != null) {
				Camera.main.GetComponent<CameraFollowPlayer>().enabled = false;
			}
			GameObject cam = Camera.main.gameObject;
			iTween.MoveBy(cam, iTween.Hash("x", -35,
			                               "time", 0.25f, 
			                               "oncompletetarget", caller, 
			                               "oncomplete", onFinishMessage,
			                               "easetype", iTween.EaseType.easeInOutExpo));
			return;
		}



        AudioSource audio = GetComponent<AudioSource>();
        // Pitch varies between 0.8 and 1.2 on each transition, and volume follows the global
        // effects setting.
        audio.pitch = Random.Range(0.8f, 1.2f);
        audio.volume = GlobalAudio.instance.sfxVolume;
        GetComponent<AudioSource>().Play();

		//set the screen offset
		if (_currentMode == TransitionMode.Vertical) {
			transform.localPosition = new Vector3(0,22,transform.localPosition.z);
		} else if (_currentMode == TransitionMode.Horizontal) {
			transform.localPosition =  new Vector3(-37,0,transform.localPosition.z);
		} else if (_currentMode == TransitionMode.Diagonal) {
			transform.localPosition =  new Vector3(-37,22,transform.localPosition.z);
		}

		// A fresh shuffle gives a new arrival order each time.
		GlobalFuncs.shuffle(cards);

		//jump to offset
		for (int i = 0; i < cards.Length; i++) {
			// Each card is reset to its home local position and restacked by its new index before
			// tweening.
			Vector2 startPos = cards[i].GetComponent<TransitionCard>().startLocalPos;
			cards[i].transform.localPosition =  startPos;
			GlobalFuncs.setLocalZ(cards[i].transform, -i*0.01f);

			//default anim flip  up.
			cards[i].GetComponent<Animator>().Play("Idle");

			//itween to offset - this should be all
			if (i < cards.Length - 1) {
				// Here MoveTo targets world coordinates, so each card slides from its offset spot
				// toward its home x,y. The delay grows 0.0025 s per index: card 118 starts at
				// 0.295 s and ends at 0.495 s, the latest of all. That is why only the last card
				// carries the completion callback.
				iTween.MoveTo(cards[i], iTween.Hash("x", startPos.x, "y", startPos.y, "time", 0.2f, "delay", 0.0025f*i));
			} else {
				iTween.MoveTo(cards[i], iTween.Hash("x", startPos.x, "y", startPos.y, "time", 0.2f, "delay", 0.0025f*i,
				                                    "oncompletetarget", caller, 
				                                    "oncomplete", onFinishMessage,
				                                    "easetype", iTween.EaseType.linear));
			}
		}
	}

	/// <summary>
	/// Plays the exit for the mode stored by the last transitionIn. InputCamera pans jump to the
	/// opposite side and slide back to 0 in 0.5 s. For example, after panning up to y 20 the camera
	/// restarts at y -20 and rises to 0, continuing the upward motion.
	/// </summary>
	public void transitionOut() {	
		if (_currentMode == TransitionMode.CameraPanUp) {
			InputCamera.main.transform.position = new Vector3(InputCamera.main.transform.position.x, -20, InputCamera.main.transform.position.z);
			iTween.MoveTo(InputCamera.main.gameObject, iTween.Hash("y", 0, "time", 0.5f));
			return;
		} else if (_currentMode == TransitionMode.CameraPanRight) { 
			InputCamera.main.transform.position = new Vector3(-35, InputCamera.main.transform.position.y, InputCamera.main.transform.position.z);
			iTween.MoveTo(InputCamera.main.gameObject, iTween.Hash("x", 0, "time", 0.5f));
			return;
		} else if (_currentMode == TransitionMode.CameraPanDown) { 
			InputCamera.main.transform.position = new Vector3(InputCamera.main.transform.position.x, 20, InputCamera.main.transform.position.z);
			iTween.MoveTo(InputCamera.main.gameObject, iTween.Hash("y", 0, "time", 0.5f));
			return;
		} else if (_currentMode == TransitionMode.CameraPanLeft) { 
			InputCamera.main.transform.position = new Vector3(35, InputCamera.main.transform.position.y, InputCamera.main.transform.position.z);
			iTween.MoveTo(InputCamera.main.gameObject, iTween.Hash("x", 0, "time", 0.5f));
			return;
		} else if (_currentMode == TransitionMode.MainCameraPanUp) {
			// Main camera pans also restart on the far side before tweening that axis to 0: up
			// from y -20, right from x -35, down from y 30, left from x 45. If a follow script is
			// present, the coroutine places the camera relative to the player instead.
			Transform cam = Camera.main.transform;
			cam.position = new Vector3(cam.position.x, -20, cam.position.z);
			if (cam.GetComponent<CameraFollowPlayer>() != null) {
				//need to wait until player set
				StartCoroutine(mainCameraPanWaitForFollow());
				return;
			}
			iTween.MoveTo(cam.gameObject, iTween.Hash("y", 0, "time", 0.5f));
		} else if (_currentMode == TransitionMode.MainCameraPanRight) { 
			Transform cam = Camera.main.transform;
			cam.position = new Vector3(-35, cam.position.y, cam.position.z);
			if (cam.GetComponent<CameraFollowPlayer>() != null) {
				//need to wait until player set
				StartCoroutine(mainCameraPanWaitForFollow());
				return;
			}
			iTween.MoveTo(cam.gameObject, iTween.Hash("x", 0, "time", 0.5f));
		} else if (_currentMode == TransitionMode.MainCameraPanDown) { 
			Transform cam = Camera.main.transform;
			cam.position = new Vector3(cam.position.x, 30, cam.position.z);
			if (cam.GetComponent<CameraFollowPlayer>() != null) {
				//need to wait until player set
				StartCoroutine(mainCameraPanWaitForFollow());
				return;
			}
			iTween.MoveTo(cam.gameObject, iTween.Hash("y", 0, "time", 0.5f));
		} else if (_currentMode == TransitionMode.MainCameraPanLeft) { 
			Transform cam = Camera.main.transform;
			cam.position = new Vector3(45, cam.position.y, cam.position.z);
			if (cam.GetComponent<CameraFollowPlayer>() != null) {
				//need to wait until player set
				StartCoroutine(mainCameraPanWaitForFollow());
				return;
			}
			iTween.MoveTo(cam.gameObject, iTween.Hash("x", 0, "time", 0.5f));
		}

		// Card exits carry the grid on in the direction it came: Vertical 22 down, Horizontal 37
		// right, Diagonal both. They use the same per-index stagger and send no callback. Pan
		// modes match none of these branches.
		for (int i = 0; i < cards.Length; i++) {
			Vector2 pos = (Vector2)cards[i].transform.position;

			if (_currentMode == TransitionMode.Vertical) {
				iTween.MoveTo(cards[i], iTween.Hash("y", pos.y - 22, "time", 0.2f, "delay", 0.0025f*i, "easetype", iTween.EaseType.linear));
			} else if (_currentMode == TransitionMode.Horizontal) {
				iTween.MoveTo(cards[i], iTween.Hash("x", pos.x + 37, "time", 0.2f, "delay", 0.0025f*i, "easetype", iTween.EaseType.linear));
			} else if (_currentMode == TransitionMode.Diagonal) {
				iTween.MoveTo(cards[i], iTween.Hash("x", pos.x + 37, "y", pos.y - 22, "time", 0.2f, "delay", 0.0025f*i, "easetype", iTween.EaseType.linear));
			}
		}
	}

	/// <summary>
	/// Keeps following off and waits a frame, then polls every frame, calling maybeInitPlayer,
	/// until the follow script has a target. With no target it keeps polling. It then uses
	/// transitionOut's offsets measured from the target, e.g. Up puts the camera 20 below the
	/// player, and turns following back on. No tween runs on this path.
	/// </summary>
	protected IEnumerator mainCameraPanWaitForFollow() {
		Transform mainCam = Camera.main.transform;
		CameraFollowPlayer camFollow = mainCam.GetComponent<CameraFollowPlayer>();
		camFollow.enabled = false;
		yield return 0;

		while (camFollow.target == null) {
			yield return 0;
			camFollow.maybeInitPlayer();
		}

		if (_currentMode == TransitionMode.MainCameraPanUp) {
			mainCam.transform.position = new Vector3(camFollow.target.position.x, camFollow.target.position.y-20, mainCam.transform.position.z);
		} else if (_currentMode == TransitionMode.MainCameraPanRight) {
			mainCam.transform.position = new Vector3(camFollow.target.position.x-35, camFollow.target.position.y, mainCam.transform.position.z);
		} else if (_currentMode == TransitionMode.MainCameraPanDown) {
			mainCam.transform.position = new Vector3(camFollow.target.position.x, camFollow.target.position.y+30, mainCam.transform.position.z);
		} else if (_currentMode == TransitionMode.MainCameraPanLeft) {
			mainCam.transform.position = new Vector3(camFollow.target.position.x+45, camFollow.target.position.y, mainCam.transform.position.z);
		}

		camFollow.enabled = true;
	}

	public void burnTransitionOut() {
        // Plays the burn sound once through the global audio source. Each card then burns after
        // its own random 0–0.4 s delay, so they go out of step. Cards are not moved and no
        // callback is sent.
        GlobalAudio.instance.audio.PlayOneShot(burnSound);
        for (int i = 0; i < cards.Length; i++) { 
			cards[i].GetComponent<TransitionCard>().Invoke("burn", Random.Range(0,0.4f));
		}
	}

}
