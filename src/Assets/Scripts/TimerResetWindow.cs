/*
 * Counts down TOTAL_TIME seconds of unscaled time without a key press, mouse move or click. It
 * then pauses whichever of GameManager or DungeonManager exists, mutes audio, points the input
 * camera at this window's off-screen spot and shows resetObjs. Yes restores the camera and audio
 * and sends that manager to the title screen. No restores the saved state, the chat window, the
 * camera and the timer. The camera position to restore is saved in Start.
 */
using UnityEngine;

/// <summary>
/// After a period without input, pauses the game and asks whether to go back to the title screen.
/// </summary>
public class TimerResetWindow : MonoBehaviour
{
	public const float TOTAL_TIME = 30f;

	protected float _currentTimer;

	public GameObject resetObjs;

	protected Vector3 _lastMousePosition;
	protected Vector3 _inputCameraPos;

	private GameManager.GameState _lastGameManagerState;
	private DungeonManager.GameState _lastDungeonManagerState;

	/// <summary>
	/// This is the off-screen spot where the window sits; Start moves the window there and
	/// activation points the input camera at it.
	/// </summary>
	protected float ourX = -1000f;
	protected float ourY = -1000f;

	public void activateTimerResetWindow()
	{
		if (GameManager.instance != null)
		{
			_lastGameManagerState = GameManager.instance.currentState;
			GameManager.instance.currentState = GameManager.GameState.TimerPause;
			GameManager.instance.chatWindow.enabled = false;
		}
		else if (DungeonManager.instance != null)
		{
			_lastDungeonManagerState = DungeonManager.instance.currentState;
			DungeonManager.instance.currentState = DungeonManager.GameState.TimerPause;
			DungeonManager.instance.chatWindow.enabled = false;
		}

		InputCamera.main.transform.position = new Vector3(ourX, ourY, InputCamera.main.transform.position.z);
		AudioListener.volume = 0f;
		resetObjs.SetActive(true);
	}

	private void Start()
	{
		_currentTimer = TOTAL_TIME;
		_lastMousePosition = Input.mousePosition;
		_inputCameraPos = InputCamera.main.transform.position;
		transform.position = new Vector3(ourX, ourY, 0f);
	}

	private void Update()
	{
		if (GameManager.instance == null && DungeonManager.instance == null)
		{
			return;
		}

		// While the prompt is open the countdown stops, so it cannot trigger again.
		if (resetObjs.activeInHierarchy)
		{
			return;
		}

		if (Input.anyKey || Input.mousePosition != _lastMousePosition || Input.GetMouseButton(0))
		{
			_currentTimer = TOTAL_TIME;
		}
		else
		{
			// Unscaled time keeps the countdown running even when timeScale is zero.
			_currentTimer -= Time.unscaledDeltaTime;
		}

		_lastMousePosition = Input.mousePosition;

		if (_currentTimer <= 0f)
		{
			activateTimerResetWindow();
		}
	}

	public void resetYesPressed()
	{
		resetObjs.SetActive(false);
		AudioListener.volume = 1f;
		InputCamera.main.transform.position = _inputCameraPos;

		if (GameManager.instance != null)
		{
			GameManager.instance.goToTitle();
		}
		else if (DungeonManager.instance != null)
		{
			DungeonManager.instance.goToTitle();
		}
	}

	public void resetNoPressed()
	{
		AudioListener.volume = 1f;
		resetObjs.SetActive(false);

		if (GameManager.instance != null)
		{
			GameManager.instance.currentState = _lastGameManagerState;
			GameManager.instance.chatWindow.enabled = true;
		}
		else if (DungeonManager.instance != null)
		{
			DungeonManager.instance.currentState = _lastDungeonManagerState;
			DungeonManager.instance.chatWindow.enabled = true;
		}

		InputCamera.main.transform.position = _inputCameraPos;
		_currentTimer = TOTAL_TIME;
	}
}
