/*
 * Shows a dialogue box that plays scripted conversations loaded from XML text assets, or a yes/no
 * prompt, and slides it in and out with iTween. activateTextFile parses every text element into a
 * list of posts: spoken lines, event triggers, camera-follow steps and text-size markers.
 * applyNextPost then walks that list, handling non-spoken posts at once and stopping on each
 * spoken line until Update sees an advance input. Spoken lines scroll through ScrollText with a
 * periodic blip sound, and the layout switches between a portrait and a plain arrangement. Closing
 * is deferred one frame and then, in text mode, notifies the close target through SendMessage.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class ChatWindow : MonoBehaviour
{
	public const string PLAYER_NAME = "Cassie";
	public const string PLAYER_FORMAL_NAME = "Cassandra";
	public const string BOSS_NAME = "Derek";
	public const string DARK_LORD_NORMAL_NAME = "David";
	public const string DARK_LORD_NAME = "S N I C K E R";
	public const string MONSTER_BOSS_NAME = "GRINNER";
	public const string FRIEND_NAME = "Kiki";
	public const string ENEMY_ORACLE_NAME = "Michelle";

	/// <summary>
	/// A speaker whose final name is in this list gets a portrait loaded from
	/// Portraits/&lt;name&gt;-default when the post has no img attribute.
	/// </summary>
	public static string[] AUTO_PORTRAIT_NAMES = new string[]{"Cassie", "Cassandra", "Derek", "Michelle", "David", "Kiki", "Monster Boss", "GRINNER", "Scott E", "Scott"};

	public GameObject chatObjs;
	public GameObject confirmObjs;
	
	public ScrollText bodyText;
	public ScrollText nameText;
	public tk2dTextMesh placeholderText;
	public GameObject chatAdvanceObj;
	
	public tk2dTextMesh confirmPromptText;
	
	public Sprite portraitBackSprite;
	public Sprite normalBackSprite;
	
	public SpriteRenderer portraitSpriteRenderer;
	
	public Vector2 nameNormalPos = new Vector2(-10.7f, 2.8f);
	public Vector2 bodyNormalPos = new Vector2(-10.7f, 1.3f);
	public Vector2 tempNormalPos = new Vector2(10.7f, 2.8f);
	
	/// <summary>
	/// Portrait mode shifts the name, body and placeholder 2 units right and narrows the body wrap
	/// from 215 to 175, leaving room for the portrait.
	/// </summary>
	public Vector2 namePortraitPos = new Vector2(-8.7f, 2.8f);
	public Vector2 bodyPortraitPos = new Vector2(-8.7f, 1.3f);
	public Vector2 tempPortraitPos = new Vector2(12.7f, 2.8f);
	
	public int bodyNormalWordWrap = 215;
	public int bodyPortraitWordWrap = 175;
	
	
	protected AudioSource _audio;
	protected int _nextSoundChar;
	/// <summary>
	/// A blip plays each time _charsScrolled reaches the threshold _nextSoundChar, which then moves
	/// on by charsPerSound.
	/// </summary>
	protected int charsPerSound = 8;
	protected int _charsScrolled;
	
	public enum ChatMode
	{
		Text,
		Confirm,
	}

	protected ChatMode _currentMode;
	protected bool _isUp;

	// Use this for initialization
	void Start()
	{
		_audio = GetComponent<AudioSource>();
	}
	
	public void switchToPortraitMode()
	{
		portraitSpriteRenderer.gameObject.SetActive(true);
		GetComponent<SpriteRenderer>().sprite = portraitBackSprite;
		
		nameText.transform.localPosition = new Vector3(namePortraitPos.x, namePortraitPos.y, nameText.transform.localPosition.z);
		bodyText.transform.localPosition = new Vector3(bodyPortraitPos.x, bodyPortraitPos.y, bodyText.transform.localPosition.z);
		placeholderText.transform.localPosition = new Vector3(tempPortraitPos.x, tempPortraitPos.y, placeholderText.transform.localPosition.z);
		
		bodyText.textMesh.wordWrapWidth = bodyPortraitWordWrap;
	}
	
	public void switchToNormalMode()
	{
		portraitSpriteRenderer.gameObject.SetActive(false);
		GetComponent<SpriteRenderer>().sprite = normalBackSprite;
		
		nameText.transform.localPosition = new Vector3(nameNormalPos.x, nameNormalPos.y, nameText.transform.localPosition.z);
		bodyText.transform.localPosition = new Vector3(bodyNormalPos.x, bodyNormalPos.y, bodyText.transform.localPosition.z);
		placeholderText.transform.localPosition = new Vector3(tempNormalPos.x, tempNormalPos.y, placeholderText.transform.localPosition.z);
		
		bodyText.textMesh.wordWrapWidth = bodyNormalWordWrap;
	}
	
	protected void playScrollSound()
	{
		// Pitch varies only between 2.00 and 2.01, and volume is scaled by the global sfx volume.
		_audio.pitch = Random.Range(2.00f, 2.01f);
		_audio.volume = 0.1f * GlobalAudio.instance.sfxVolume;
		_audio.PlayOneShot(_audio.clip);
	}
	
	public void playManagerClickSound()
	{
		if (GameManager.instance != null)
		{
			GameManager.instance.playNormalClickSound();
		}
		else if (DungeonManager.instance != null)
		{
			DungeonManager.instance.playNormalClickSound();
		}
	}
	protected GameObject _closeTarget;
	
	/// <summary>
	/// Static values substituted for [val0], [val1] and [val2] in every post body. Being static,
	/// they persist from one chat to the next until reassigned.
	/// </summary>
	static public string val0 = string.Empty;
	static public string val1 = string.Empty;
	static public string val2 = string.Empty;
	
	public void activateTextFile(GameObject closeTarget, string filename)
	{
		chatObjs.SetActive(true);
		confirmObjs.SetActive(false);

		_closeTarget = closeTarget;
		
		_posts.Clear();
		
		// The [lvl] token in the path is replaced by the current level set name before
		// Resources.Load.
		filename = filename.Replace("[lvl]", DungeonManager.currentLevelSetName);
		
		TextAsset assetFile = Resources.Load<TextAsset>(filename);
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(assetFile.text);
		
		// The placeholder is shown only in dev mode, and only for files whose root element lacks
		// version="final".
		if (!GlobalManager.devMode || (doc.DocumentElement.HasAttribute("version") && doc.DocumentElement.GetAttribute("version") == "final"))
		{
			placeholderText.gameObject.SetActive(false);
		}
		else
		{
			placeholderText.gameObject.SetActive(true);
		}
	
		string oldName = string.Empty;
		
		// Each text element yields at most one post. oldName carries the last name seen forward,
		// so consecutive lines by one speaker need the name attribute only once.
		foreach (XmlElement cur in doc.GetElementsByTagName("text"))
		{
			// A trigger post keeps the trigger name in post.name and has no body.
			if (cur.HasAttribute("trigger"))
			{
				// Trigger detected!
				ChatPost trigger = new ChatPost();
				trigger.isTrigger = true;
				trigger.name = cur.GetAttribute("trigger");
				_posts.Add(trigger);
				continue;
			}
			else if (cur.HasAttribute("followID"))
			{
				
				// Follow detected!
				if (GameManager.instance == null)
				{
					ChatPost camFollow = new ChatPost();
					camFollow.isCameraFollow = true;
					camFollow.cameraFollowTarget = null;
					
					string followID = cur.GetAttribute("followID");
					
					// The inner break leaves only the y loop, and the outer condition then stops
					// the x loop. The first match in x-then-y order wins, and at a single cell a
					// creature is checked before the floor.
					for (int x = 0; x < DungeonManager.instance.gridWidth
							 && camFollow.cameraFollowTarget == null
							 ; x++)
					{
						for (int y = 0; y < DungeonManager.instance.gridHeight; y++)
						{
							DungeonTile creature = DungeonManager.instance.creatureAtPoint(new Vector2(x, y));
							if (creature != null && creature.tileID == followID)
							{
								camFollow.cameraFollowTarget = creature.transform;
								break;
							}

							DungeonTile floor = DungeonManager.instance.floorAtPoint(new Vector2(x, y));
							if (floor != null && floor.tileID == followID)
							{
								camFollow.cameraFollowTarget = floor.transform;
								break;
							}
						}
					}
					
					// If no tile has that ID, no post is added and the step is skipped.
					if (camFollow.cameraFollowTarget != null)
					{
						_posts.Add(camFollow);
					}
				}
				continue;
			}
			else if (cur.HasAttribute("followPos"))
			{
				// Follow detected!
				if (GameManager.instance == null)
				{
					// followPos targets only a creature at the x and y attributes; int.Parse
					// throws if either attribute is missing or not a number.
					int followX = int.Parse(cur.GetAttribute("x"));
					int followY = int.Parse(cur.GetAttribute("y"));
					
					DungeonTile creature = DungeonManager.instance.creatureAtPoint(new Vector2(followX, followY));
					if (creature != null)
					{
						ChatPost camFollow = new ChatPost();
						camFollow.isCameraFollow = true;
						camFollow.cameraFollowTarget = creature.transform;
						_posts.Add(camFollow);
					}
				}
				continue;
			}
			
			// Lies are counted at load time, once per element with a lie attribute, whether or not
			// the line is ever reached.
			if (cur.HasAttribute("lie"))
			{
				GlobalManager.instance.liesTold++;
			}
			
			if (cur.HasAttribute("name"))
			{
				oldName = cur.GetAttribute("name");
			}
			
			// The body is the first child's text, trimmed, with the [val0] to [val2] tokens
			// substituted.
			string postBody = cur.FirstChild.InnerText.Trim();
			postBody = postBody.Replace("[val0]", val0)
				.Replace("[val1]", val1)
					.Replace("[val2]", val2);
			
			ChatPost post = new ChatPost();
			
			post.name = oldName;
			if (cur.HasAttribute("img"))
			{
				post.portrait = cur.GetAttribute("img");
			}
			else
			{
				post.portrait = string.Empty;
			}
			post.body = postBody;
			_posts.Add(post);
		}
		
		// A file whose follow steps all found no target, and which has no other posts, also
		// reaches this throw.
		if (_posts.Count == 0)
		{
			throw new UnityException("Chatlog had zero text elements");
		}
		
		_currentPostIndex = 0;
		
		if (!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", -5.5f, "time", 0.25f));
		}
		
		_currentMode = ChatMode.Text;
		// _isUp is set before the first post is applied, so if the list runs out immediately,
		// closeWindow still sees the window as up and closes it.
		_isUp = true;
		applyNextPost();
		// Blocks advancing until Update has run once, so the click that opened the chat does not
		// also skip the first line.
		_cantAdvanceYet = true;
	}

	protected string _onYesFunction;
	protected string _onNoFunction;

	public void activateConfirmWindow(GameObject closeTarget, string promptText, string onYesFunction, string onNoFunction)
	{
		// Confirm mode always uses the plain layout with the chat objects hidden. Update then
		// watches confirm and cancel releases instead of advance input.
		switchToNormalMode();
		
		chatObjs.SetActive(false);
		confirmObjs.SetActive(true);

		_closeTarget = closeTarget;
		
		_onYesFunction = onYesFunction;
		_onNoFunction = onNoFunction;
		
		confirmPromptText.text = promptText;
		
		if (!_isUp)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", -5.5f, "time", 0.25f));
		}
		
		_currentMode = ChatMode.Confirm;
		_isUp = true;
	}
	
	// Array to hold all text
	protected class ChatPost
	{
		public string name;
		public string body;
		public string portrait;
		public bool isTrigger;
		
		public bool isCameraFollow;
		public Transform cameraFollowTarget;
	}
	protected List<ChatPost> _posts = new List<ChatPost>();
	
	protected float _advanceWaitCounter = 0.5f;
	public float advanceWaitTime = 0.5f;
	
	protected bool _cantAdvanceYet = false;
	
	/// <summary>
	/// Non-spoken posts act and then call applyNextPost recursively, so a run of them is consumed
	/// in one call, up to the next spoken line or the end of the list.
	/// </summary>
	protected void applyPost(ChatPost post)
	{
		if (post.isTrigger)
		{
			// The trigger name is passed to every LevelEvents in the current level.
			foreach (LevelEvents events in DungeonManager.instance.currentLevelEvents)
			{
				events.onChatTrigger(post.name);
			}
			applyNextPost();
		}
		else if (post.isCameraFollow)
		{
			if (GameManager.instance == null)
			{
				// Retargets without teleporting, so CameraFollowPlayer's LateUpdate eases the
				// camera to the new target.
				Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTargetNoTeleport(post.cameraFollowTarget);
			}
			applyNextPost();
		}
		else if (post.body == "[big_text]")
		{
			bodyText.GetComponent<tk2dTextMesh>().scale = new Vector3(4.0f, 4.0f, 1.0f);
			applyNextPost();
		}
		else if (post.body == "[small_text]")
		{
			bodyText.GetComponent<tk2dTextMesh>().scale = new Vector3(0.25f, 0.25f, 1.0f);
			applyNextPost();
		}
		else if (post.body == "[normal_text]")
		{
			bodyText.GetComponent<tk2dTextMesh>().scale = new Vector3(1.0f, 1.0f, 1.0f);
			applyNextPost();
		}
		else
		{
			_nextSoundChar = 0;
			_charsScrolled = 0;
			
			// Parse name
			string name = post.name;
			// Only the two player tokens use the player colour; every other name, including the
			// aliases mapped below, gets the enemy colour.
			if (name == "[me]")
			{
				name = PLAYER_NAME;
				nameText.setColor(DungeonManager.instance.playerColor);
			}
			else if (name == "[formal_me]")
			{
				name = PLAYER_FORMAL_NAME;
				nameText.setColor(DungeonManager.instance.playerColor);
			}
			else
			{
				nameText.setColor(DungeonManager.instance.enemyColor);
			}

			if (name == "[boss]")
			{
				name = BOSS_NAME;
			}
			else if (name == "[dl_normal]")
			{
				name = DARK_LORD_NORMAL_NAME;
			}
			else if (name == "[dl]")
			{
				name = DARK_LORD_NAME;
			}
			else if (name == "[mb]")
			{
				name = MONSTER_BOSS_NAME;
			}
			else if (name == "[eo]")
			{
				name = ENEMY_ORACLE_NAME;
			}
			else if (name == "[friend]")
			{
				name = FRIEND_NAME;
			}
			else if (name == "Scott P")
			{
				name = "Scott E";
			}
			// Determine if there is an auto-portrait
			bool hasAutoPortrait = false;
			foreach (string autoPortraitName in AUTO_PORTRAIT_NAMES)
			{
				if (name == autoPortraitName)
				{
					hasAutoPortrait = true;
					break;
				}
			}
			
			string nameMeshText = name+":";
			// The layout is recomputed when the speaker changes or the post names a portrait. A
			// repeated speaker with no img keeps the current layout.
			if (nameMeshText != nameText.text ||  post.portrait != string.Empty)
			{
				if (post.portrait != string.Empty)
				{
					string portraitPath = string.Format("Portraits/{0}", post.portrait);
					portraitSpriteRenderer.sprite = Resources.Load<Sprite>(portraitPath);
					switchToPortraitMode();
				}
				else if (hasAutoPortrait)
				{
					string portraitPath = string.Format("Portraits/{0}-default", name);
					portraitSpriteRenderer.sprite = Resources.Load<Sprite>(portraitPath);
					switchToPortraitMode();
				}
				else
				{
					switchToNormalMode();
				}
				nameText.setText(nameMeshText);
			}
			else if (_currentPostIndex == 1)
			{
				if (post.portrait != string.Empty)
				{
					string portraitPath = string.Format("Portraits/{0}", post.portrait);
					portraitSpriteRenderer.sprite = Resources.Load<Sprite>(portraitPath);
					switchToPortraitMode();
				}
				else if (hasAutoPortrait)
				{
					string portraitPath = string.Format("Portraits/{0}-default", name);
					portraitSpriteRenderer.sprite = Resources.Load<Sprite>(portraitPath);
					switchToPortraitMode();
				}
				else
				{
					switchToNormalMode();
				}
			}
			
			
			bodyText.setText(post.body);
		}
	}
	
	protected int _currentPostIndex;
	
	protected void applyNextPost()
	{
		// Running past the last post closes the window.
		if (_currentPostIndex >= _posts.Count)
		{
			// Shutdown
			closeWindow();
		}
		else
		{
			applyPost(_posts[_currentPostIndex++]);
		}		
	}
	
	
	
	public bool advancePressed
	{
		get
		{
			// Holding Z suppresses advancing; otherwise confirm, cancel, Space or the left mouse
			// button advances.
			return !_cantAdvanceYet && !Input.GetKey(KeyCode.Z) && (InputMan.GetConfirmButtonDown()
				|| InputMan.GetCancelButtonDown()
				|| Input.GetKeyDown(KeyCode.Space)
				|| Input.GetMouseButtonDown(0));
		}
	}

	public bool isUp
	{
		get { return _isUp; }
	}
	
	// Update is called once per frame
	void Update()
	{
		if (_isUp && _currentMode == ChatMode.Text)
		{
			if (chatAdvanceObj != null)
			{
				chatAdvanceObj.SetActive(!bodyText.isScrolling && _advanceWaitCounter <= 0.0f
					);
			}
			
			// The wait counter ticks down only after scrolling ends, so after a line finishes the
			// player waits advanceWaitTime before the next advance. Skipping the scroll sets the
			// counter to zero, so the next press advances at once.
			if (!bodyText.isScrolling && _advanceWaitCounter > 0.0f)
			{
				_advanceWaitCounter -= Time.deltaTime;
			}
			if (advancePressed)
			{
				if (bodyText.isScrolling)
				{
					bodyText.forceFinishScroll();
					_advanceWaitCounter = 0f;
				}
				else if (_advanceWaitCounter <= 0.0f)
				{
					applyNextPost();
					_advanceWaitCounter = advanceWaitTime;
				}
			}
			else if (bodyText.scrolledThisUpdate)
			{
				// With charsPerSound at 8, blips fire at 0, 8, 16 and so on scrolled characters,
				// at most one per frame.
				_charsScrolled += bodyText.numCharsScrolledThisUpdate;
				if (_charsScrolled >= _nextSoundChar)
				{
					playScrollSound();
					_nextSoundChar += charsPerSound;
				}
			}
			
			// Cleared at the end of every text-mode frame, which releases the block set by
			// activateTextFile.
			_cantAdvanceYet = false;
		}
		else if (_isUp && _currentMode == ChatMode.Confirm)
		{
			if (InputMan.GetConfirmButtonUp())
			{
				confirmYesPressed();
			}
			else if (InputMan.GetCancelButtonUp())
			{
				confirmNoPressed();
			}
		}
	}
	
	public void closeWindow()
	{
		// Clears _isUp immediately so further input is ignored, then defers the slide down by one
		// frame.
		if (_isUp)
		{
			_isUp = false;
			StartCoroutine(closeWindowNextFrame());
		}
	}

	protected IEnumerator closeWindowNextFrame()
	{
		yield return 0;
		InputMan.cancelConfirmUp = true;
		iTween.MoveTo(gameObject, iTween.Hash("y", -20,
			"time", 0.75f
			));
		
		// Only text mode sends chatWindowClosed; a confirm prompt has already reported through the
		// yes or no method name it was given.
		if (_currentMode == ChatMode.Text)
		{
			_closeTarget.SendMessage("chatWindowClosed");
		}
	}
	
	public void confirmYesPressed()
	{
		if (_isUp)
		{
			playManagerClickSound();
			// The callback is sent before closing, using whatever method name
			// activateConfirmWindow received.
			_closeTarget.SendMessage(_onYesFunction);
			closeWindow();
		}
	}
	
	public void confirmNoPressed()
	{
		if (_isUp)
		{
			playManagerClickSound();
			_closeTarget.SendMessage(_onNoFunction);
			closeWindow();
		}
	}
}
