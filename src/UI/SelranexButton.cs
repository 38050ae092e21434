/*
 * A sprite button driven by mouse button 0. A press that starts over its collider shows the down
 * sprite, rescales, and can offset its text or a child. Releasing while still over the button
 * restores the up state and sends messageName to targetObject, while dragging off releases without
 * a click. Start fills in missing pieces from the renderer, and Update runs the press and release
 * state machine each frame, with _buttonPressed as the shared state. buttonDown, buttonUp and
 * buttonClicked are virtual, so subclasses can change the response.
 */
using UnityEngine;

public class SelranexButton : MonoBehaviour
{
	public Sprite buttonDownSprite;
	public Sprite buttonUpSprite;
	
	public GameObject targetObject;
	public string messageName;
	
	protected SpriteRenderer _spriteRender;
	public SpriteRenderer spriteRender
	{
		get { return _spriteRender; }
        set { _spriteRender = value; }
	}
	
	protected bool _buttonPressed;
	public bool buttonPressed
	{
		get { return _buttonPressed; }
	}
	
	protected Vector3 _oldScale;
	
	public float targetScale = 1.0f;
	
	public bool moveText = false;
	public Vector2 moveTextAmount = new Vector2(0.0f, 0.0f);
	protected Vector3 _textNormalPos;
	protected Vector3 _textDownPos;
	
	public tk2dTextMesh _textToMove;
	
	
	public bool moveChild = false;
	public Transform childToMove;
	public Vector2 moveChildAmount = new Vector2(0.0f, 0.0f);
	protected Vector3 _childNormalPos;
	protected Vector3 _childDownPos;
	
	public bool smoothMoveChild = false;
	public Transform smoothMoveChildToMove;
	public Vector2 smoothMoothChildAmount = new Vector2(0.0f, 0.0f);
	protected Vector3 _smoothChildNormalPos;
	protected Vector3 _smoothChildDownPos;
	protected float _smoothMoveSpeed = 20.0f;

	// Use this for initialization
	void Start()
	{
		_oldScale = transform.localScale;
		
		if (_spriteRender == null) _spriteRender = GetComponent<SpriteRenderer>();
		
		// Adds a box collider sized to the current sprite's bounds only when none exists, since
		// mouseOver hit-tests against the Collider2D.
		if (GetComponent<Collider2D>() == null && _spriteRender != null)
		{
			BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
			collider.size = _spriteRender.sprite.bounds.size;
		}
		
		// Missing sprites default to the starting sprite, so the sprite swaps in buttonDown and
		// buttonUp then leave the look unchanged.
		if (buttonUpSprite == null && _spriteRender != null) buttonUpSprite = _spriteRender.sprite;
		if (buttonDownSprite == null && _spriteRender != null) buttonDownSprite = _spriteRender.sprite;
		
		if (moveText)
		{
			// Takes the first text mesh among the children, replacing any value set in the
			// inspector. Its down position is its start position plus moveTextAmount.
			_textToMove = GetComponentInChildren<tk2dTextMesh>();
			_textNormalPos = _textToMove.transform.localPosition;
			_textDownPos = _textNormalPos + (Vector3)moveTextAmount;
		}
		if (smoothMoveChild)
		{
			_smoothChildNormalPos = smoothMoveChildToMove.localPosition;
			_smoothChildDownPos = _smoothChildNormalPos + (Vector3)smoothMoothChildAmount;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!_buttonPressed)
		{
			if (smoothMoveChild)
			{	
				// Eases the child back toward rest with factor frame time times 20, then snaps it
				// once it is within 0.01 so it settles exactly.
				smoothMoveChildToMove.localPosition =
					Vector3.Lerp(
						smoothMoveChildToMove.localPosition,
						_smoothChildNormalPos,
						Time.deltaTime * _smoothMoveSpeed);
				if (Vector3.Distance(smoothMoveChildToMove.localPosition, _smoothChildNormalPos) <= 0.01f)
				{
					smoothMoveChildToMove.localPosition = _smoothChildNormalPos;
				}
			}
			if (mouseDown() && mouseOver())
			{
				buttonDown();
			}
		}
		else
		{
			if (smoothMoveChild)
			{
				smoothMoveChildToMove.localPosition =
					Vector3.Lerp(
						smoothMoveChildToMove.localPosition,
						_smoothChildDownPos,
						Time.deltaTime * _smoothMoveSpeed);
				if (Vector3.Distance(smoothMoveChildToMove.localPosition, _smoothChildDownPos) <= 0.01f)
				{
					smoothMoveChildToMove.localPosition = _smoothChildDownPos;
				}
			}
			// Leaving the collider while held releases without a click. Only a release over the
			// button fires buttonClicked, and it runs after the visual reset.
			if (!mouseOver())
			{
				buttonUp();
			}
			else if (mouseUp())
			{
				buttonUp();
				buttonClicked();
			}
		}
	}
	
	public virtual void buttonDown()
	{
		_buttonPressed = true;
		
		if (moveText) _textToMove.transform.localPosition = _textDownPos;
		if (moveChild)
		{
			// The rest position is captured at each press rather than in Start, so buttonUp
			// returns the child to wherever it was just before that press.
			_childNormalPos = childToMove.localPosition;
			_childDownPos = childToMove.localPosition + (Vector3)moveChildAmount;
			
			childToMove.localPosition = _childDownPos;
		}
		if (_spriteRender != null) _spriteRender.sprite = buttonDownSprite;
		// The press scale is absolute (Vector3.one times targetScale), not relative to the
		// starting scale stored in _oldScale.
		transform.localScale = Vector3.one * targetScale;
	}
	
	public virtual void buttonUp()
	{
		_buttonPressed = false;
		
		if (moveText) _textToMove.transform.localPosition = _textNormalPos;
		if (moveChild)
		{
			childToMove.localPosition = _childNormalPos;
		}
		if (_spriteRender != null) _spriteRender.sprite = buttonUpSprite;
		transform.localScale = _oldScale;
	}
	
	public virtual void buttonClicked()
	{
		if (targetObject != null) targetObject.SendMessage(messageName);
	}
	
	void OnDisable()
	{
		// Restores the up visuals if the button is disabled mid-press, so it does not come back
		// shown as pressed.
		if (_buttonPressed) buttonUp();
	}
	
	protected bool mouseUp()
	{
		return Input.GetMouseButtonUp(0);
	}
	
	protected bool mouseDown()
	{
		return Input.GetMouseButtonDown(0);
	}
	
	protected bool mouseOver()
	{
		Vector2 mousePos = InputCamera.main.ScreenToWorldPoint(Input.mousePosition);
		return GetComponent<Collider2D>().OverlapPoint(mousePos);
	}
}
