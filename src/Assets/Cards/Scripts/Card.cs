/*
 * Represents one card on the table. Start fills its front sprite, text, description and fortune
 * amounts from CardsDatabase, and the Animator states named in the flip and burn methods change
 * which side shows. When a fortune card is revealed, it shifts the current enemy's rock, paper and
 * scissors chances and shows each change as fly text. Cards are parented to a CardSlot through
 * moveToSlot and removeFromSlot, or tweened into the deck when granted as a reward. showFront,
 * showBack or printAndFlip may run before Start, because Start reads _facingFront and
 * _overrideInitAnim to pick the first idle animation.
 */
using UnityEngine;
using System.Globalization;

public class Card : MonoBehaviour { 
	public delegate void BasicEvent();
	public Sprite rockSprite;
	public Sprite paperSprite;
	public Sprite scissorSprite;

	public bool isFortuneCard;
	public bool isSpellCard;
	/// <summary>
	/// Set by printAndFlip so that Start does not replace the Print animation with an idle state.
	/// </summary>
	protected bool _overrideInitAnim;

	/// <summary>
	/// Fortune effect amounts read in Start. Start leaves at most one of the three non-zero.
	/// </summary>
	protected int _amountToAffectRock;
	protected int _amountToAffectPaper;
	protected int _amountToAffectScissors;
	protected bool _isRewardCard;
	protected bool _facingFront;

	public SpriteRenderer cardFrontSprite;
	public tk2dTextMesh cardText;

	protected Animator _anim;

	protected CardSlot _ourSlot;

	/// <summary>
	/// Z position that updateZ applies and that LateUpdate keeps re-applying while _updatingZ is
	/// set.
	/// </summary>
	protected float _nextZ;
	protected float _lastZ;
	protected bool _updatingZ;
	protected int _tempListIndex;
	protected bool _tempInDiscard;
	protected string _description;

	protected BasicEvent _grantAsRewardEvent;

	/// <summary>
	/// Set by flipToFrontNoEffect so that the next revealFront skips the fortune effect;
	/// revealFront clears it again.
	/// </summary>
	protected bool _dontDoEffectThisFlip;

	public bool showTooltip = true;
	public bool useDatabase = true;
	public bool isToken;
	public bool isBurner;
	public string cardID = "sword_one";
	public Vector2 tooltipOffset = new Vector2 (0, 2.8f);


	public bool isRewardCard {
		get {
			return _isRewardCard;
		}
		set {
			_isRewardCard = value;
		}
	}

	public bool facingFront {
		get {
			return _facingFront;
		}
		set {
			_facingFront = value;
		}
	}

	public float nextZ {
		get {
			return _nextZ;
		}
		set {
			_nextZ = value;
		}
	}

	public int tempListIndex {
		get {
			return _tempListIndex;
		}
		set {
			_tempListIndex = value;
		}
	}

	public bool tempInDiscard {
		get {
			return _tempInDiscard;
		}
		set {
			_tempInDiscard = value;
		}
	}

	/// <summary>
	/// Prefixes stack in order. A token shows a highlighted TEMPORARY line when it is in a slot and
	/// an inline "TEMPORARY: " prefix otherwise. A burner in a slot gets a highlighted burn line
	/// above that, so a slotted burner token reads the burn line, then the TEMPORARY line, then its
	/// text.
	/// </summary>
	public virtual string description
	{
		get {
			string toPut = _description;
			if(isToken && _ourSlot != null)
			{
				toPut = "[h]TEMPORARY[/h]\n" + toPut;
			}
			else if(isToken)
			{
				toPut = "TEMPORARY: " + toPut;
			}
			if(isBurner && _ourSlot != null)
			{
				toPut = "[h]Click to BURN[/h]\n" + toPut;
			}
			return toPut;
		}
	}

	public BasicEvent grantAsRewardEvent {
		get {
			return _grantAsRewardEvent;
		}
		set {
			_grantAsRewardEvent = value;
		}
	}

	public void setSortingLayer(string layerName)
	{
		// Passing true includes inactive children, so the hidden front sprite and text also move
		// to the new layer.
		Renderer[] child = GetComponentsInChildren<Renderer>(true);
		foreach(Renderer r in child)
		{
			r.sortingLayerID = SortingLayer.NameToID(layerName);
		}
	}

	public virtual void destroySelf()
	{
		Destroy(gameObject);
	}

	public virtual void addSelfToDiscard()
	{
		GameManager.instance.discardPile.addCard(this, 0);
		GameManager.instance.discardPile.updateZs();
	}

	public virtual void randomlyInsertIntoDeck()
	{
		// The offset is read before insertRewardCard is called, so it is the position the deck
		// reports ahead of this card's insertion.
		Vector2 dest = GameManager.instance.deck.nextCardOffset();
		float newZ = GameManager.instance.deck.insertRewardCard(this);
		flipToBack();
		
		// The z returned by the deck is set in world space before the local x/y tween starts, and
		// the card has already begun flipping face-down.
		GlobalFuncs.setGlobalZ(transform, newZ);
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "x", dest.x, "y", dest.y, "time", 0.5f));
	}

	public virtual void Update()
	{
		// The tooltip keeps the tooltip object's z and is placed tooltipOffset from the card; with
		// the default (0, 2.8) it sits 2.8 units above the card. Scenes without a GameManager use
		// DungeonManager's tooltip instead.
		if (shouldShowTooltip ()) {
			if(GameManager.instance != null)
			{
				Vector3 pos = new Vector3(transform.position.x + tooltipOffset.x, transform.position.y + tooltipOffset.y, GameManager.instance.tooltip.transform.position.z);

				GameManager.instance.expandableTooltip.activateTooltip (description, pos, ExpandableTooltip.Alignment.Above);
			}
			else
			{
				Vector3 pos = new Vector3(transform.position.x + tooltipOffset.x, transform.position.y + tooltipOffset.y, DungeonManager.instance.tooltip.transform.position.z);
				DungeonManager.instance.expandableTooltip.activateTooltip(description, pos, ExpandableTooltip.Alignment.Above);
			}
		}
	}

	public void updateZ()
	{
		transform.localPosition = new Vector3 (transform.localPosition.x,
		                                       transform.localPosition.y,
		                                       _nextZ);
		
		// Tells LateUpdate to keep pinning z to _nextZ until no iTween runs on this object.
		_updatingZ = true;
	}
	
	public virtual void Start()
	{
		// The front sprite and text take the card's layer, and so does the text's parent when it
		// is not the card itself, so a camera that culls by layer draws them with the card.
		cardFrontSprite.gameObject.layer = gameObject.layer;
		cardText.gameObject.layer =gameObject.layer;
		if(cardText.transform.parent != transform) {
			cardText.transform.parent.gameObject.layer = gameObject.layer;
		}
		_lastZ = transform.localPosition.z;
		_anim = GetComponent<Animator>();
		if(useDatabase)
		{
			string frontSpriteString = CardsDatabase.getAttribute(cardID, "Sprite");
			string path = string.Format("Cards/Sprites/{0}", frontSpriteString);
			Sprite front = Resources.Load<Sprite>(path);
			cardFrontSprite.sprite = front;

			_description = CardsDatabase.getAttribute(cardID, "Description");
			// "[n]" in the database text marks a line break.
			cardText.text = CardsDatabase.getAttribute(cardID, "Text").Replace("[n]", "\n");

			// The offset text is divided by CameraResize.PTMRatio before it is used as local y;
			// with a ratio of 100, "50" gives 0.5. InvariantCulture makes a "." decimal parse the
			// same under any system locale.
			float yOffset = float.Parse(CardsDatabase.getAttribute(cardID, "SpriteYOffset"), CultureInfo.InvariantCulture) / CameraResize.PTMRatio;
			cardFrontSprite.transform.localPosition = new Vector3(cardFrontSprite.transform.localPosition.x, yOffset, cardFrontSprite.transform.localPosition.z);

			// Special fortune cards skip this block. SpecialValue names the chance to change and
			// SpecialValue2 is the amount; int.Parse throws if that amount is not an integer. A
			// name other than rock, paper or scissors leaves all three amounts as they were.
			if(isFortuneCard && !CardsDatabase.cardIsSpecial(cardID))
			{
				string toAffect = CardsDatabase.getAttribute(cardID, "SpecialValue");
				int amountToAffect = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue2"));
				if(toAffect == "rock")
				{
					_amountToAffectRock = amountToAffect;
					_amountToAffectPaper = 0;
					_amountToAffectScissors = 0;
				}
				else if(toAffect == "paper")
				{
					_amountToAffectRock = 0;
					_amountToAffectPaper = amountToAffect;
					_amountToAffectScissors = 0;
				}
				else if(toAffect == "scissors")
				{
					_amountToAffectRock = 0;
					_amountToAffectPaper = 0;
					_amountToAffectScissors = amountToAffect;
				}
			}
		}

		// If printAndFlip has run, or there is no Animator, no idle state is played and the card
		// is recorded as facing front.
		if(!_overrideInitAnim && _anim != null)
		{
			if(_facingFront)
			{
				_anim.Play ("FrontIdle");
			}
			else
			{
				_anim.Play("BackIdle");
			}
		}
		else
		{
			_facingFront = true;
		}
	}

	/// <summary>
	/// Shows the back, then plays Print. The override flag stops Start from switching to an idle
	/// state if Start has not run yet. This method needs an Animator on the object.
	/// </summary>
	public void printAndFlip()
	{
		showBack();
		_anim = GetComponent<Animator>();
		_anim.Play("Print");
		_overrideInitAnim = true;
	}
	
	/// <summary>
	/// Sets the face-up state at once, with no flip animation. The Animator is fetched here because
	/// this may run before Start has cached it.
	/// </summary>
	public void showFront()
	{
		_facingFront = true;
		cardFrontSprite.gameObject.SetActive(true);
		cardText.gameObject.SetActive(true);

		_anim = GetComponent<Animator>();
		if(_anim != null)
		{
			_anim.Play("FrontIdle");
		}
	}

	public void showBack()
	{
		_facingFront = false;
		cardFrontSprite.gameObject.SetActive(false);
		cardText.gameObject.SetActive(false);

		_anim = GetComponent<Animator>();
		if(_anim != null)
		{
			_anim.Play("BackIdle");
		}
	}
	
	/// <summary>
	/// Runs after Update, so z is re-applied after any position changes made earlier in the frame.
	/// Pinning stops on the first frame with no iTween on the object.
	/// </summary>
	public virtual void LateUpdate ()
	{
		if(_updatingZ)
		{
			transform.localPosition = new Vector3 (transform.localPosition.x,
			                                      transform.localPosition.y,
			                                      _nextZ);

			if(iTween.Count(gameObject) == 0)
			{
				_updatingZ = false;
			}
		}
	}

	/// <summary>
	/// Starts the animation only when the side differs. _facingFront is left as is here;
	/// revealFront and hideFront set it. Uses the Animator cached by Start or by a show method.
	/// </summary>
	public void flipToFront ()
	{
		if(!_facingFront)
		{
			_anim.Play ("BackToFrontFlip");
		}
	}
	
	public void flipToBack ()
	{
		if(_facingFront)
		{
			_anim.Play ("FrontToBackFlip");
		}
	}

	public void burn ()
	{
		_anim.Play ("Burn");
	}

	public void flipToBackAndBurn()
	{
		_anim.Play("FlipToBackAndBurn");
	}
	
	public void flipCard ()
	{
		if(_facingFront)
		{
			flipToBack();
		}
		else
		{
			flipToFront();
		}
	}

	public void flipToFrontNoEffect()
	{
		if(!_facingFront)
		{
			_dontDoEffectThisFlip = true;
			_anim.Play ("BackToFrontFlip");
		}
	}

	/// <summary>
	/// The fortune effect runs only when a GameManager exists and the no-effect flag is clear. The
	/// flag is cleared afterwards, so each flipToFrontNoEffect call skips exactly one reveal.
	/// </summary>
	public void revealFront ()
	{
		_facingFront = true;
		cardFrontSprite.gameObject.SetActive(true);
		cardText.gameObject.SetActive(true);
		if(isFortuneCard && !_dontDoEffectThisFlip && GameManager.instance != null)
		{
			performEffect();
		}

		if(_dontDoEffectThisFlip)
		{
			_dontDoEffectThisFlip = false;
		}
	}

	/// <summary>
	/// Does nothing without a current enemy. All three change calls run even with a zero amount.
	/// Fly text is spawned only for non-zero amounts, with a plus sign for gains, so 3 shows "+3"
	/// and -2 shows "-2".
	/// </summary>
	public virtual void performEffect()
	{
		if(GameManager.instance.currentEnemy == null)
		{
			return;
		}
		float oldRockProbability = GameManager.instance.currentEnemy.rockProbability;
		float oldPaperProbability = GameManager.instance.currentEnemy.paperProbability;
		float oldScissorsProbability = GameManager.instance.currentEnemy.scissorsProbability;

		GameManager.instance.currentEnemy.changeRockChances(_amountToAffectRock);
		GameManager.instance.currentEnemy.changePaperChances(_amountToAffectPaper);
		GameManager.instance.currentEnemy.changeScissorsChances(_amountToAffectScissors);

		if(_amountToAffectRock != 0)
		{
			string toPut = _amountToAffectRock > 0 ? string.Format ("+{0}", _amountToAffectRock) : _amountToAffectRock.ToString();
			GameManager.instance.spawnBlueFlyText(transform.position, toPut, GameManager.instance.currentEnemy.rockDistText.gameObject, new Vector2(-0.4f, 0));
		}
		if(_amountToAffectPaper != 0)
		{
			string toPut = _amountToAffectPaper > 0 ? string.Format ("+{0}", _amountToAffectPaper) : _amountToAffectPaper.ToString();
			GameManager.instance.spawnBlueFlyText(transform.position, toPut, GameManager.instance.currentEnemy.paperDistText.gameObject, new Vector2(-0.4f, 0));
		}
		if(_amountToAffectScissors != 0)
		{
			string toPut = _amountToAffectScissors > 0 ? string.Format ("+{0}", _amountToAffectScissors) : _amountToAffectScissors.ToString();
			GameManager.instance.spawnBlueFlyText(transform.position, toPut, GameManager.instance.currentEnemy.scissorsDistText.gameObject, new Vector2(-0.4f, 0));
		}
	}
	
	public virtual void performBurnEffect()
	{
	}

	public void hideFront ()
	{
		_facingFront = false;
		cardFrontSprite.gameObject.SetActive(false);
		cardText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Records this card in the slot, reparents it, stops any running tween, zeroes local z and
	/// slides the card to the slot's origin over 0.5 s. Any slot held before is not cleared here,
	/// so callers moving a card between slots call removeFromSlot first.
	/// </summary>
	public void moveToSlot(CardSlot slot)
	{
		slot.ourCard = transform;
		transform.parent = slot.transform;
		_ourSlot = slot;
		iTween.Stop(gameObject);
		GlobalFuncs.setLocalZ(transform, 0f);
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.5f));
	}

	/// <summary>
	/// Clears the slot's reference when there is one, and unparents the card either way.
	/// </summary>
	public void removeFromSlot()
	{
		if(_ourSlot != null)
		{
			_ourSlot.ourCard = null;
		}
		_ourSlot = null;
		transform.parent = null;
	}

	/// <summary>
	/// With a GameManager this proceeds only in the Won state; otherwise it returns before touching
	/// the flag or the event. It switches to Transition, tweens the card into the deck and calls
	/// doneButtonPressedNoSound after 0.5 s, the same length as the tween. Without a GameManager
	/// the deck steps are skipped. The reward event fires once and is then cleared.
	/// </summary>
	public virtual void grantAsReward()
	{
		if(GameManager.instance != null)
		{
			if(GameManager.instance.currentState != GameManager.GameState.Won)
			{
				return;
			}
			GameManager.instance.playCardClickSound();
			Vector2 dest = GameManager.instance.deck.nextCardOffset();
			
			float newZ = GameManager.instance.deck.insertRewardCard(this);
			GameManager.instance.currentState = GameManager.GameState.Transition;
			flipToBack();
			
			GlobalFuncs.setGlobalZ(transform, newZ);
			iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "x", dest.x, "y", dest.y, "time", 0.5f));
			
			GameManager.instance.Invoke ("doneButtonPressedNoSound", 0.5f);
		}
		else //DUNGEON MANAGER
		{
		}
		_isRewardCard = false;
		onAddToDeck ();
		if(_grantAsRewardEvent != null) {
			_grantAsRewardEvent();
			_grantAsRewardEvent = null;
		}
	}

	public virtual void onAddToDeck()
	{

	}

	public virtual void onRemoveFromDeck()
	{
		
	}

	/// <summary>
	/// Attack types other than rock, paper and scissors keep the current sprite. The text shows the
	/// damage followed by "d", so 3 becomes "3d".
	/// </summary>
	public void applyAttackChoice (GameManager.AttackType attackChoice, int damage)
	{
		if(attackChoice == GameManager.AttackType.Rock)
		{
			cardFrontSprite.sprite = rockSprite;
		}
		else if(attackChoice == GameManager.AttackType.Paper)
		{
			cardFrontSprite.sprite = paperSprite;
		}
		else if(attackChoice == GameManager.AttackType.Scissors)
		{
			cardFrontSprite.sprite = scissorSprite;
		}
		cardText.text = string.Format ("{0}d", damage);
	}

	/// <summary>
	/// Spell cards need canShowSpellTooltip. Other cards need canShowTooltip, or
	/// canShowRewardTooltip when they are reward cards. With no GameManager, DungeonManager's
	/// canShowTooltip decides. The card must also face up and have a parent with a BoxCollider2D.
	/// The hover test checks the mouse position, mapped through InputCamera, against the parent's
	/// collider rather than the card's.
	/// </summary>
	protected virtual bool shouldShowTooltip()
	{
		if(!showTooltip)
		{
			return false;
		}
		bool canShowTip = false;
		if(isSpellCard && GameManager.instance != null && GameManager.instance.canShowSpellTooltip)
		{
			canShowTip = true;
		}
		else if(!isSpellCard && GameManager.instance != null && 
		        (GameManager.instance.canShowTooltip
		 || _isRewardCard && GameManager.instance.canShowRewardTooltip))
		{
			canShowTip = true;
		}
		else if(GameManager.instance == null && DungeonManager.instance.canShowTooltip)
		{
			canShowTip = true;
		}

		bool overlapping = _facingFront && 
											canShowTip && 
											transform.parent != null &&
											transform.parent.GetComponent<BoxCollider2D>() != null;

		if(!overlapping)
		{
			return false;
		}
		Vector3 clickPos = InputCamera.main.ScreenToWorldPoint(Input.mousePosition);
		return(transform.parent.GetComponent<Collider2D>().OverlapPoint(clickPos));
	}
}
