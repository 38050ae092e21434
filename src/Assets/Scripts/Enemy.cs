/*
 * Runs one enemy in a rock-paper-scissors card battle. Start loads its stats from the enemies
 * database by enemyID, scales them by level, takes over the shared UI elements owned by
 * GameManager and deals up to three reward cards. Each turn chooseAttack or chooseSpecificAttack
 * picks a move, animates it into the duel slot and has GameManager resolve the attacks.
 * receiveDamage applies the hit, and attackRetreat puts the sprite and icon back. Update refreshes
 * the chance, power and health displays, or plays the falling death animation once die has been
 * called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class Enemy : MonoBehaviour {

	/// <summary>
	/// Filled from the semicolon-separated reward lists in Start, and overwritten by the second and
	/// third lists when they exist.
	/// </summary>
	public string[] possibleRewardCards;

	/// <summary>
	/// Pool for a random flavour line, used when an enemy has no database description and the info
	/// window is enabled.
	/// </summary>
	public static string[] flavorDescriptions = 
	{
		"Never helps out around the house.",
		"Bumps into people and then tells them it's their fault.",
		"Doesn't wait for people to leave the subway car before getting in.",
		"Orders delivery in the middle of a blizzard.",
		"Cuts in line whenever they can.",
		"Yells at their teammates when they lose in online videogames.",
		"Doesn't have legs, but if they did, would spread them wide when on the bus.",
		"Takes both armrests at the movie theatre.",
		"Always puts its belongings on a nearby chair, even if people have to stand.",
		"Complains to friends all the time, changes the subject when friends complain.",
		"Has never made anything, mocks amateur work.",
		"Starts beeping their horn before the light has even turned green.",
		"Believes life is a game. Doesn't believe this game is a game.",
		"Yells at their mom.",
		"Will ask to see your manager.",
		"Tries to tip 5%.",
		"Steals from tip jars.",
		"Cheats at bar trivia.",
		"Will never ask if you're in line. Assumes you aren't.",
		"Doesn't help out with group projects. Takes credit.",
		"Thinks that movie you like is extremely overrated.",
		"Repeats your ideas back to you as if they came up with them.",
		"Explains your jokes to you."
	};

	/// <summary>
	/// Loaded from the "RewardChance" attribute in Start; nothing in this class reads it.
	/// </summary>
	public float chanceOfSpawningReward = 1.0f;
	public string enemyID = "basic";
	public int maxHp = 10;
	/// <summary>
	/// Only the hp setter clamps at zero; Start assigns this field directly.
	/// </summary>
	protected int _hp = 10;
	protected int _level = 1;
	protected int _baseRewardMoney = 50;
	/// <summary>
	/// Largest random jitter, in world units, added on each axis every frame of the death fall.
	/// </summary>
	protected float _maxRumbleOffset = 0.5f;
	public float dieFallSpeed = 10.0f;
	public float dieYLocation = -23.0f;

	public int startRockChances = 5;
	public int startPaperChances = 5;
	public int startScissorsChances = 5;

	/// <summary>
	/// Real weights that chooseAttack draws from; they can be changed without updating the matching
	/// _known values.
	/// </summary>
	protected int _rockChances = 5;
	/// <summary>
	/// Value shown to the player; only the changeRockChances style methods and resetDistribution
	/// move it. updateDistributionText shows its difference from the start value while the real
	/// distribution is hidden.
	/// </summary>
	protected int _knownRockChances = 5;
	protected int _paperChances = 5;
	protected int _knownPaperChances = 5;
	protected int _scissorsChances = 5;
	protected int _knownScissorsChances = 5;

	public int startRockPower = 1;
	public int startPaperPower = 1;
	public int startScissorsPower = 1;
	protected int _rockPower = 1;
	protected int _paperPower = 1;
	protected int _scissorsPower = 1;

	public int hp
	{
		get
		{
			return _hp;
		}

		// Clamps at zero but has no upper bound, so negative damage can raise hp past maxHp.
		set
		{
			_hp = value;
			if (_hp < 0)
			{
				_hp = 0;
			}
		}
	}

	protected bool _blocking;

	public bool stunned;

	public bool blockOnDraw;

	public bool hitOnMiss;

	protected SpriteRenderer _spriteRender;

	protected string _description;

	protected bool _dying;

	protected bool _doneDying;

	/// <summary>
	/// X position saved when dying starts; the fall jitters around it.
	/// </summary>
	protected float _dieStartX;

	/// <summary>
	/// Current height of the fall, lowered each frame until it reaches dieYLocation.
	/// </summary>
	protected float _dieFallY;

	/// <summary>
	/// When false the chance texts show only gains such as "?+2"; when true they show real counts
	/// such as "5/12".
	/// </summary>
	protected bool _showRealDistribution;

	/// <summary>
	/// Parent the chosen icon returns to in attackRetreat.
	/// </summary>
	protected Transform _attackHomeObj;
	protected Transform _attackIcon;
	/// <summary>
	/// Sprite positions saved just before the sprite moves to the duel slot, used by attackRetreat
	/// (local) and attackFakeRetreat (world).
	/// </summary>
	protected Vector2 _spriteLocalPos;
	protected Vector2 _spriteGlobalPos;

	public SpriteRenderer rockIcon;
	public SpriteRenderer paperIcon;
	public SpriteRenderer scissorsIcon;
	public tk2dTextMesh rockPowerText;
	public tk2dTextMesh paperPowerText;
	public tk2dTextMesh scissorsPowerText;
	public tk2dTextMesh rockDistText;
	public tk2dTextMesh paperDistText;
	public tk2dTextMesh scissorsDistText;
	public tk2dTextMesh healthText;

	public StatusEffectsBar statusEffects;

	/// <summary>
	/// Reset to None by attackRetreat; blockOnDraw compares incoming damage against it.
	/// </summary>
	protected GameManager.AttackType _attackChoice = GameManager.AttackType.None;

	/// <summary>
	/// Predicts the damage receiveDamage would apply, using the same two block checks but with no
	/// UI or hp changes.
	/// </summary>
	public virtual int projectedDamage(int damageAmount, GameManager.AttackType damageType)
	{
		if (_blocking)
		{
			return 0;
		}

		if (damageType == _attackChoice && blockOnDraw)
		{
			return 0;
		}

		return damageAmount;
	}

	/// <summary>
	/// Blocking takes precedence over blockOnDraw, which decides which status effect shakes. A hit
	/// of the same type as the enemy's own choice is stopped when blockOnDraw is set.
	/// </summary>
	public virtual void receiveDamage(int damageAmount, GameManager.AttackType damageType)
	{
		if (_blocking)
		{
			GameManager.instance.enemyDamageText.setText("Blocked!");
			statusEffects.blockingEffect.shake();
		}
		else if (damageType == _attackChoice && blockOnDraw)
		{
			GameManager.instance.enemyDamageText.setText("Blocked!");
			statusEffects.blockOnDrawEffect.shake();
		}
		else
		{
			// A positive hit shows as "-5". Zero and negative amounts are printed as they are, for
			// example "0" or "-3".
			if (damageAmount > 0)
			{
				GameManager.instance.enemyDamageText.setText(string.Format("-{0}", damageAmount));
			}
			else
			{
				GameManager.instance.enemyDamageText.setText(damageAmount.ToString());
			}
			// The running total counts whatever was subtracted, negative amounts included.
			GameManager.instance.damageDealt += damageAmount;
			hp -= damageAmount;
		}
		// Plays for blocked and unblocked hits alike.
		GameManager.instance.enemyDamageText.doFlipInAndOut(false);
	}

	public bool blocking
	{
		get
		{
			return _blocking;
		}

		set
		{
			_blocking = value;
		}
	}

	/// <summary>
	/// Adds 2 HP per level above 1 to the database base. For example, base 10 at level 4 gives 10 +
	/// 3*2 = 16.
	/// </summary>
	public virtual int maxHpForLevel(int level)
	{
		int baseHp = int.Parse(EnemiesDatabase.getAttribute(enemyID, "HP"));
		int levelsDifference = (level - 1);
		return (baseHp + (levelsDifference * 2));
	}

	/// <summary>
	/// Level 1 or below leaves the stats unchanged. Each scaling value is multiplied by the number
	/// of levels above 1 and floored. For example, level 3 with HPScaling 1.5 gives floor(2*1.5) =
	/// 3 extra maxHp. It changes the start powers rather than the live ones, so it has to run
	/// before resetDistribution copies them.
	/// </summary>
	public virtual void changeStatsBasedOnLevel(int level)
	{
		if (level <= 1)
		{
			return;
		}

		int levelsDifference = (level - 1);

		// InvariantCulture makes "1.5" parse the same way whatever the machine's locale is.
		float hpScaling = float.Parse(EnemiesDatabase.getAttribute(enemyID, "HPScaling"), CultureInfo.InvariantCulture);
		maxHp += Mathf.FloorToInt(levelsDifference * hpScaling);

		float rockScaling = float.Parse(EnemiesDatabase.getAttribute(enemyID, "RScaling"), CultureInfo.InvariantCulture);
		startRockPower += Mathf.FloorToInt(levelsDifference * rockScaling);

		float paperScaling = float.Parse(EnemiesDatabase.getAttribute(enemyID, "PScaling"), CultureInfo.InvariantCulture);
		startPaperPower += Mathf.FloorToInt(levelsDifference * paperScaling);

		float scissorsScaling = float.Parse(EnemiesDatabase.getAttribute(enemyID, "SScaling"), CultureInfo.InvariantCulture);
		startScissorsPower += Mathf.FloorToInt(levelsDifference * scissorsScaling);

		// Adds 10 reward money per level above 1, so level 3 adds 20.
		_baseRewardMoney += (10 * levelsDifference);
	}

	public SpriteRenderer enemySprite
	{
		get
		{
			return _spriteRender;
		}
	}

	/// <summary>
	/// Loads the description on first read. If the info window is disabled, an empty database
	/// description is kept as it is, without a flavour line.
	/// </summary>
	public string description
	{
		get
		{
			if (_description == null)
			{
				_description = EnemiesDatabase.getAttribute(enemyID, "Description");
				if (!DungeonManager.instance.noInfoWindow)
				{
					if (_description == string.Empty || _description == null)
					{
						_description = "[h](Basic monster)[/h] " + GlobalFuncs.getRandom<string>(flavorDescriptions);
					}
				}
			}

			return _description;
		}
	}

	public int baseRewardMoney
	{
		get
		{
			return _baseRewardMoney;
		}
	}

	/// <summary>
	/// Changes the real and the displayed weight together. Setting rockChances directly changes
	/// only the real one, so the hidden display does not show it.
	/// </summary>
	public void changeRockChances(int amount)
	{
		rockChances += amount;
		_knownRockChances += amount;
	}

	/// <summary>
	/// Clamped at zero; no upper bound.
	/// </summary>
	public int rockChances
	{
		get
		{
			return _rockChances;
		}

		set
		{
			_rockChances = value;
			if (_rockChances < 0)
			{
				_rockChances = 0;
			}
		}
	}

	public void changePaperChances(int amount)
	{
		paperChances += amount;
		_knownPaperChances += amount;
	}

	public int paperChances
	{
		get
		{
			return _paperChances;
		}

		set
		{
			_paperChances = value;
			if (_paperChances < 0)
			{
				_paperChances = 0;
			}
		}
	}

	public void changeScissorsChances(int amount)
	{
		scissorsChances += amount;
		_knownScissorsChances += amount;
	}

	public int scissorsChances
	{
		get
		{
			return _scissorsChances;
		}

		set
		{
			_scissorsChances = value;
			if (_scissorsChances < 0)
			{
				_scissorsChances = 0;
			}
		}
	}

	public bool showRealDistribution
	{
		get
		{
			return _showRealDistribution;
		}

		set
		{
			_showRealDistribution = value;
		}
	}

	/// <summary>
	/// Clamped to the range 0 to 99; resetDistribution writes the backing field directly.
	/// </summary>
	public int rockPower
	{
		get
		{
			return _rockPower;
		}

		set
		{
			_rockPower = value;
			if (_rockPower < 0)
			{
				_rockPower = 0;
			}
			if (_rockPower > 99)
			{
				_rockPower = 99;
			}
		}
	}

	public int paperPower
	{
		get
		{
			return _paperPower;
		}

		set
		{
			_paperPower = value;
			if (_paperPower < 0)
			{
				_paperPower = 0;
			}
			if (_paperPower > 99)
			{
				_paperPower = 99;
			}
		}
	}

	public int scissorsPower
	{
		get
		{
			return _scissorsPower;
		}

		set
		{
			_scissorsPower = value;
			if (_scissorsPower < 0)
			{
				_scissorsPower = 0;
			}
			if (_scissorsPower > 99)
			{
				_scissorsPower = 99;
			}
		}
	}

	/// <summary>
	/// The weight total that the probabilities and the "x/total" texts divide by.
	/// </summary>
	public int totalChances
	{
		get
		{
			return (rockChances + paperChances + scissorsChances);
		}
	}

	/// <summary>
	/// Fraction of the total weight held by rock, for example 5/15 ≈ 0.333.
	/// </summary>
	public float rockProbability
	{
		get
		{
			return (float)rockChances / (float)totalChances;
		}
	}

	public float paperProbability
	{
		get
		{
			return (float)paperChances / (float)totalChances;
		}
	}

	public float scissorsProbability
	{
		get
		{
			return (float)scissorsChances / (float)totalChances;
		}
	}

	public GameManager.AttackType attackChoice
	{
		get
		{
			return _attackChoice;
		}
	}

	/// <summary>
	/// The order matters. Database stats load first, then the level is scaled, then hp is set from
	/// the scaled maxHp, then init runs before resetDistribution copies the start values into the
	/// live ones, and rewards are dealt last.
	/// </summary>
	void Start()
	{
		// Same fallback as the description getter, applied early so the layout check further down
		// sees the final text.
		if (_description == null || _description == string.Empty)
		{
			_description = EnemiesDatabase.getAttribute(enemyID, "Description");

			if (!DungeonManager.instance.noInfoWindow)
			{
				if (_description == string.Empty || _description == null)
				{
					_description = "[h](Basic monster)[/h] " + GlobalFuncs.getRandom<string>(flavorDescriptions);
				}
			}
		}
		_baseRewardMoney = int.Parse(EnemiesDatabase.getAttribute(enemyID, "BaseRewardMoney"));
		maxHp = int.Parse(EnemiesDatabase.getAttribute(enemyID, "HP"));

		startRockChances = int.Parse(EnemiesDatabase.getAttribute(enemyID, "StartRock"));
		startPaperChances = int.Parse(EnemiesDatabase.getAttribute(enemyID, "StartPaper"));
		startScissorsChances = int.Parse(EnemiesDatabase.getAttribute(enemyID, "StartScissors"));

		startRockPower = int.Parse(EnemiesDatabase.getAttribute(enemyID, "RockPower"));
		startPaperPower = int.Parse(EnemiesDatabase.getAttribute(enemyID, "PaperPower"));
		startScissorsPower = int.Parse(EnemiesDatabase.getAttribute(enemyID, "ScissorsPower"));

		// Takes the first SpriteRenderer in the hierarchy, this object included, and gives it the
		// sprite loaded from Resources under BattleEnemies/Sprites.
		_spriteRender = GetComponentInChildren<SpriteRenderer>();
		string spriteName = string.Format("BattleEnemies/Sprites/{0}", EnemiesDatabase.getAttribute(enemyID, "Sprite"));
		_spriteRender.sprite = Resources.Load<Sprite>(spriteName);

		chanceOfSpawningReward = float.Parse(EnemiesDatabase.getAttribute(enemyID, "RewardChance"), CultureInfo.InvariantCulture);

		string rewardCardList = EnemiesDatabase.getAttribute(enemyID, "FirstRewards");
		bool hasReward = true;
		// A missing or empty first-reward list means no first reward card is spawned.
		if (rewardCardList != null && rewardCardList != string.Empty)
		{
			possibleRewardCards = rewardCardList.Split(';');
		}
		else
		{
			hasReward = false;
		}


		// Registers this enemy with GameManager and reparents the shared status bar and power text
		// containers under it, so they move with the enemy, including during the death fall.
		GameManager.instance.currentEnemy = this;
		statusEffects = GameManager.instance.enemyStatusEffectsBar;
		statusEffects.transform.parent = transform;
		// Leaves room above the status bar unless the description is exactly the empty string.
		if (_description != string.Empty)
		{
			statusEffects.transform.position += Vector3.up * 2.0f;
		}

		rockIcon = GameManager.instance.enemyRockIcon;
		rockPowerText = GameManager.instance.enemyRockPowerText;
		rockPowerText.transform.parent.parent = transform;
		rockDistText = GameManager.instance.enemyRockDistText;

		paperIcon = GameManager.instance.enemyPaperIcon;
		paperPowerText = GameManager.instance.enemyPaperPowerText;
		paperPowerText.transform.parent.parent = transform;
		paperDistText = GameManager.instance.enemyPaperDistText;

		scissorsIcon = GameManager.instance.enemyScissorsIcon;
		scissorsPowerText = GameManager.instance.enemyScissorsPowerText;
		scissorsPowerText.transform.parent.parent = transform;
		scissorsDistText = GameManager.instance.enemyScissorsDistText;

		healthText.transform.parent = transform;

		// The database level is used unless the dungeon encounter asks to override it.
		_level = int.Parse(EnemiesDatabase.getAttribute(enemyID, "Level"));
		if (DungeonManager.instance.enemyWereFighting != null && DungeonManager.instance.enemyWereFighting.overrideDatabaseLevel)
		{
			_level = DungeonManager.instance.enemyWereFighting.actualLevel;
		}

		changeStatsBasedOnLevel(_level);

		// Carries hp over from the dungeon encounter when it asks for that; otherwise the enemy
		// starts at full, level-scaled maxHp.
		if (DungeonManager.instance.enemyWereFighting != null)
		{
			if (DungeonManager.instance.enemyWereFighting.overrideBattleEnemyHp)
			{
				_hp = DungeonManager.instance.enemyWereFighting.hp;
			}
			else
			{
				_hp = maxHp;
			}
		}
		else
		{
			_hp = maxHp;
		}

		// Subclass hook that runs before resetDistribution. Changes it makes to the start values
		// carry through, but changes to the live chances or powers are overwritten.
		init();
		resetDistribution();

		// Stays empty when there is no first reward, so the later exclusion filters remove
		// nothing.
		string chosenCard = string.Empty;
		if (hasReward)
		{
			chosenCard = GlobalFuncs.getRandom<string>(possibleRewardCards);

			GameObject cardObj = GameManager.instance.spawnCard(chosenCard);
			cardObj.GetComponent<Card>().showFront();
			cardObj.GetComponent<Card>().isRewardCard = true;
			cardObj.transform.parent = GameManager.instance.firstRewardSlot.transform;
			cardObj.transform.localPosition = Vector3.zero;
			GameManager.instance.firstRewardSlot.childToMove = cardObj.transform;
			GameManager.instance.firstRewardSlot.targetObject = cardObj;
		}

		bool hasSecondReward = false;
		rewardCardList = EnemiesDatabase.getAttribute(enemyID, "SecondRewards");
		if (rewardCardList != null && rewardCardList != string.Empty)
		{
			possibleRewardCards = rewardCardList.Split(';');
			hasSecondReward = true;
		}

		var chosenCard2 = string.Empty;
		if (hasSecondReward)
		{
			// Builds the second pool without the first pick, so both slots never offer the same
			// card name.
			var newCardList = new List<string>(possibleRewardCards.Length);
			foreach (var card in possibleRewardCards)
			{
				if (card == chosenCard)
					continue;
				newCardList.Add(card);
			}
			chosenCard2 = GlobalFuncs.getRandom<string>(newCardList);
			
			GameObject cardObj = GameManager.instance.spawnCard(chosenCard2);
			cardObj.GetComponent<Card>().showFront();
			cardObj.GetComponent<Card>().isRewardCard = true;
			cardObj.transform.parent = GameManager.instance.secondRewardSlot.transform;
			cardObj.transform.localPosition = Vector3.zero;
			GameManager.instance.secondRewardSlot.childToMove = cardObj.transform;
			GameManager.instance.secondRewardSlot.targetObject = cardObj;
		}
		else
		{
			GameManager.instance.secondRewardSlot.gameObject.SetActive(false);
		}

		// A slot with no list is hidden instead of filled.
		bool hasThirdReward = false;
		rewardCardList = EnemiesDatabase.getAttribute(enemyID, "ThirdRewards");
		if (rewardCardList != null && rewardCardList != string.Empty)
		{
			possibleRewardCards = rewardCardList.Split(';');
			hasThirdReward = true;
		}

		if (hasThirdReward)
		{
			// Leaves out both earlier picks; chosenCard2 is empty when the second slot was hidden.
			var newCardList = new List<string>(possibleRewardCards.Length);
			foreach (var card in possibleRewardCards)
			{
				if (card == chosenCard || card == chosenCard2)
					continue;
				newCardList.Add(card);
			}
			string chosenCard3 = GlobalFuncs.getRandom<string>(newCardList);

			GameObject cardObj = GameManager.instance.spawnCard(chosenCard3);
			cardObj.GetComponent<Card>().showFront();
			cardObj.GetComponent<Card>().isRewardCard = true;
			cardObj.transform.parent = GameManager.instance.thirdRewardSlot.transform;
			cardObj.transform.localPosition = Vector3.zero;
			GameManager.instance.thirdRewardSlot.childToMove = cardObj.transform;
			GameManager.instance.thirdRewardSlot.targetObject = cardObj;
		}
		else
		{
			GameManager.instance.thirdRewardSlot.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Empty hook for subclasses.
	/// </summary>
	public virtual void init()
	{

	}

	public virtual void onInfoWindowClosedFirstTime()
	{

	}

	public virtual void performPostDuelMove(GameManager.DuelResult lastDuelResult)
	{

	}

	public virtual void performSubMove()
	{

	}

	/// <summary>
	/// Starts the fall that Update animates and plays the attached AudioSource, which Update stops
	/// when the fall ends.
	/// </summary>
	public void die()
	{
		_dying = true;
		_dieStartX = transform.position.x;
		_dieFallY = transform.position.y;
		GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// While dying, the distribution texts are frozen, but health text and status effects still
	/// refresh every frame.
	/// </summary>
	public virtual void Update()
	{
		if (_dying)
		{
			if (!_doneDying)
			{
				// The jitter is drawn fresh each frame around the steady fall path, so the offsets
				// never add up.
				float randomOffsetX = Random.Range(-_maxRumbleOffset, _maxRumbleOffset);
				float randomOffsetY = Random.Range(-_maxRumbleOffset, _maxRumbleOffset);
				_dieFallY -= dieFallSpeed * Time.deltaTime;
				transform.position = new Vector3(_dieStartX + randomOffsetX, _dieFallY + randomOffsetY, transform.position.z);

				// With the default speed of 10 and an end height of -23, a fall from y = 0 takes
				// about 2.3 seconds. The level events are notified once, because _doneDying stops
				// further frames.
				if (_dieFallY <= dieYLocation)
				{
					GetComponent<AudioSource>().Stop();
					_doneDying = true;
					foreach (LevelEvents eve in DungeonManager.instance.currentLevelEvents)
					{
						eve.onEnemyFinishedDying();
					}
				}
			}
		}
		else
		{
			updateDistributionText();
		}
		
		updateHealthText();
	}

	/// <summary>
	/// Matches each status effect icon to its flag every frame, then prints "HP: current/max".
	/// </summary>
	public virtual void updateHealthText()
	{
		if (_blocking)
		{
			statusEffects.blockingEffect.activateEffect();
		}
		else
		{
			statusEffects.blockingEffect.deactivateEffect();
		}

		if (blockOnDraw)
		{
			statusEffects.blockOnDrawEffect.activateEffect();
		}
		else
		{
			statusEffects.blockOnDrawEffect.deactivateEffect();
		}

		if (hitOnMiss)
		{
			statusEffects.hitOnMissEffect.activateEffect();
		}
		else
		{
			statusEffects.hitOnMissEffect.deactivateEffect();
		}

		if (stunned)
		{
			statusEffects.stunnedEffect.activateEffect();
		}
		else
		{
			statusEffects.stunnedEffect.deactivateEffect();
		}

		healthText.text = string.Format("HP: {0}/{1}", _hp, maxHp);
	}

	/// <summary>
	/// Copies the start chances into both the real and the displayed weights, so all gains read
	/// zero, copies the start powers and hides the real distribution again.
	/// </summary>
	public virtual void resetDistribution()
	{
		_rockChances = startRockChances;
		_knownRockChances = _rockChances;
		_paperChances = startPaperChances;
		_knownPaperChances = _paperChances;
		_scissorsChances = startScissorsChances;
		_knownScissorsChances = _scissorsChances;

		_rockPower = startRockPower;
		_paperPower = startPaperPower;
		_scissorsPower = startScissorsPower;

		_showRealDistribution = false;
	}

	/// <summary>
	/// Colours each value against the other two. The strictly highest gets enemyColor, the strictly
	/// lowest gets playerColor, and ties get neutralColor. For example, powers rock 3, paper 3 and
	/// scissors 1 give rock and paper neutral and scissors playerColor.
	/// </summary>
	public virtual void updateDistributionText()
	{
		int rockPercentage = Mathf.FloorToInt(rockProbability * 100.0f);
		int paperPercentage = Mathf.FloorToInt(paperProbability * 100.0f);
		int scissorsPercentage = Mathf.FloorToInt(scissorsProbability * 100.0f);

		// Gains are worked out from the displayed weights, so only changes made through the change
		// methods appear.
		int rockGain = (_knownRockChances - startRockChances);
		int paperGain = (_knownPaperChances - startPaperChances);
		int scissorsGain = (_knownScissorsChances - startScissorsChances);
		
		// A power at or above the player's current HP is also shown in the enemy colour, even when
		// it is not the highest.
		if ((_rockPower > _paperPower && _rockPower > _scissorsPower) || _rockPower >= GameManager.instance.playerHp)
		{
			rockPowerText.color = GameManager.instance.enemyColor;
		}
		else if (_rockPower < _paperPower && _rockPower < _scissorsPower)
		{
			rockPowerText.color = GameManager.instance.playerColor;
		}
		else
		{
			rockPowerText.color = GameManager.instance.neutralColor;
		}

		rockPowerText.text = string.Format("R ({0}}}):", _rockPower);

		if ((_paperPower > _rockPower && _paperPower > _scissorsPower) || _paperPower >= GameManager.instance.playerHp)
		{
			paperPowerText.color = GameManager.instance.enemyColor;
		}
		else if (_paperPower < _rockPower && _paperPower < _scissorsPower)
		{
			paperPowerText.color = GameManager.instance.playerColor;
		}
		else
		{
			paperPowerText.color = GameManager.instance.neutralColor;
		}
		paperPowerText.text = string.Format("P ({0}}}):", _paperPower);

		if ((_scissorsPower > _paperPower && _scissorsPower > _rockPower) || _scissorsPower >= GameManager.instance.playerHp)
		{
			scissorsPowerText.color = GameManager.instance.enemyColor;
		}
		else if (_scissorsPower < _paperPower && _scissorsPower < _rockPower)
		{
			scissorsPowerText.color = GameManager.instance.playerColor;
		}
		else
		{
			scissorsPowerText.color = GameManager.instance.neutralColor;
		}
		scissorsPowerText.text = string.Format("S ({0}}}):", _scissorsPower);

		// Hidden mode shows only the displayed gain. Start 5 and displayed 7 shows "?+2",
		// displayed 4 shows "?-1", and no change shows "?".
		if (!_showRealDistribution)
		{
			string rockChancesStr = "?";
			if (rockGain > 0)
			{
				rockChancesStr = "?+" + rockGain;
			}
			else if (rockGain < 0)
			{
				rockChancesStr = "?" + rockGain.ToString();
			}

			if (rockGain > paperGain && rockGain > scissorsGain)
			{
				rockDistText.color = GameManager.instance.enemyColor;
			}
			else if (rockGain < paperGain && rockGain < scissorsGain)
			{
				rockDistText.color = GameManager.instance.playerColor;
			}
			else
			{
				rockDistText.color = GameManager.instance.neutralColor;
			}
			rockDistText.text = rockChancesStr;

			string paperChancesStr = "?";
			if (paperGain > 0)
			{
				paperChancesStr = "?+" + paperGain;
			}
			else if (paperGain < 0)
			{
				paperChancesStr = "?" + paperGain.ToString();
			}

			if (paperGain > rockGain && paperGain > scissorsGain)
			{
				paperDistText.color = GameManager.instance.enemyColor;
			}
			else if (paperGain < rockGain && paperGain < scissorsGain)
			{
				paperDistText.color = GameManager.instance.playerColor;
			}
			else
			{
				paperDistText.color = GameManager.instance.neutralColor;
			}
			paperDistText.text = paperChancesStr;

			string scissorsChancesStr = "?";
			if (scissorsGain > 0)
			{
				scissorsChancesStr = "?+" + scissorsGain;
			}
			else if (scissorsGain < 0)
			{
				scissorsChancesStr = "?" + scissorsGain.ToString();
			}

			if (scissorsGain > rockGain && scissorsGain > paperGain)
			{
				scissorsDistText.color = GameManager.instance.enemyColor;
			}
			else if (scissorsGain < rockGain && scissorsGain < paperGain)
			{
				scissorsDistText.color = GameManager.instance.playerColor;
			}
			else
			{
				scissorsDistText.color = GameManager.instance.neutralColor;
			}
			scissorsDistText.text = scissorsChancesStr;
		}
		else
		{
			// Real mode shows each weight over the total, for example "5/12", coloured by the real
			// weights.
			string rockChancesStr = string.Format("{0}/{1}", rockChances, totalChances);

			if (rockChances > paperChances && rockChances > scissorsChances)
			{
				rockDistText.color = GameManager.instance.enemyColor;
			}
			else if (rockChances < paperChances && rockChances < scissorsChances)
			{
				rockDistText.color = GameManager.instance.playerColor;
			}
			else
			{
				rockDistText.color = GameManager.instance.neutralColor;
			}
			rockDistText.text = rockChancesStr;

			string paperChancesStr = string.Format("{0}/{1}", paperChances, totalChances);

			if (paperChances > rockChances && paperChances > scissorsChances)
			{
				paperDistText.color = GameManager.instance.enemyColor;
			}
			else if (paperChances < rockChances && paperChances < scissorsChances)
			{
				paperDistText.color = GameManager.instance.playerColor;
			}
			else
			{
				paperDistText.color = GameManager.instance.neutralColor;
			}
			paperDistText.text = paperChancesStr;

			string scissorsChancesStr = string.Format("{0}/{1}", scissorsChances, totalChances);

			if (scissorsChances > rockChances && scissorsChances > paperChances)
			{
				scissorsDistText.color = GameManager.instance.enemyColor;
			}
			else if (scissorsChances < rockChances && scissorsChances < paperChances)
			{
				scissorsDistText.color = GameManager.instance.playerColor;
			}
			else
			{
				scissorsDistText.color = GameManager.instance.neutralColor;
			}
			scissorsDistText.text = scissorsChancesStr;
		}
		
	}

	/// <summary>
	/// Moves are drawn with weights. Stunned, or with no weight at all, the enemy skips its move
	/// and resolution starts at once. Otherwise the chosen icon and the sprite move into the duel
	/// slot, and the sprite tween's oncomplete calls beginResolveAttacks on GameManager.
	/// </summary>
	public virtual void chooseAttack()
	{
		// If both conditions hold, stunned still shakes its effect.
		if (stunned || totalChances <= 0)
		{
			if (stunned)
			{
				statusEffects.stunnedEffect.shake();
			}

			_attackChoice = GameManager.AttackType.None;

			_spriteLocalPos = _spriteRender.transform.localPosition;
			_spriteGlobalPos = _spriteRender.transform.position;

			GameManager.instance.beginResolveAttacks();

			// A null icon tells attackRetreat to skip moving the icon back.
			_attackIcon = null;
		}
		else
		{
			// Random.Range on ints excludes the maximum. With rock 5, paper 3 and scissors 2, a
			// draw of 0–4 is rock, 5–7 is paper and 8–9 is scissors.
			int randomResult = Random.Range(0, rockChances + paperChances + scissorsChances);
			int attackPower = 1;
			if (randomResult < rockChances)
			{
				_attackChoice = GameManager.AttackType.Rock;
				_attackIcon = rockIcon.transform;
				_attackHomeObj = rockIcon.transform.parent;
				attackPower = _rockPower;
			}
			else if (randomResult < (rockChances + paperChances))
			{
				_attackChoice = GameManager.AttackType.Paper;
				_attackIcon = paperIcon.transform;
				_attackHomeObj = paperIcon.transform.parent;
				attackPower = _paperPower;
			}
			else
			{
				_attackChoice = GameManager.AttackType.Scissors;
				_attackIcon = scissorsIcon.transform;
				_attackHomeObj = scissorsIcon.transform.parent;
				attackPower = _scissorsPower;
			}
			
			_spriteLocalPos = _spriteRender.transform.localPosition;
			_spriteGlobalPos = _spriteRender.transform.position;

			GameManager.instance.playAttackChosenSound();

			// The icon is parented under the sprite so it travels with it, and attackRetreat uses
			// that parenting to check whether a retreat is still pending.
			_attackIcon.transform.parent = _spriteRender.transform;
			iTween.MoveTo(_attackIcon.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 2, "time", 0.25f));

			// Resolution waits for this tween: a 0.1 second delay plus 0.25 seconds of movement.
			_spriteRender.transform.parent = GameManager.instance.enemyDuelSlot;
			iTween.MoveTo(_spriteRender.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f, "delay", 0.1f, "easetype", iTween.EaseType.easeInOutSine,
				"oncompletetarget", GameManager.instance.gameObject, "oncomplete", "beginResolveAttacks"));
		}
	}

	/// <summary>
	/// Same animation and resolution hand-off as chooseAttack, but with the move given by the
	/// caller instead of drawn at random.
	/// </summary>
	public void chooseSpecificAttack(GameManager.AttackType preChosenAttack)
	{
		_attackChoice = preChosenAttack;
		if (preChosenAttack == GameManager.AttackType.Rock)
		{
			_attackIcon = rockIcon.transform;
			_attackHomeObj = rockIcon.transform.parent;
		}
		else if (preChosenAttack == GameManager.AttackType.Paper)
		{
			_attackIcon = paperIcon.transform;
			_attackHomeObj = paperIcon.transform.parent;
		}
		else if (preChosenAttack == GameManager.AttackType.Scissors)
		{
			_attackIcon = scissorsIcon.transform;
			_attackHomeObj = scissorsIcon.transform.parent;
		}

		_spriteLocalPos = _spriteRender.transform.localPosition;
		_spriteGlobalPos = _spriteRender.transform.position;

		GameManager.instance.playAttackChosenSound();

		_attackIcon.transform.parent = _spriteRender.transform;
		iTween.MoveTo(_attackIcon.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 2, "time", 0.25f));

		_spriteRender.transform.parent = GameManager.instance.enemyDuelSlot;
		iTween.MoveTo(_spriteRender.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f, "delay", 0.1f, "easetype", iTween.EaseType.easeInOutSine,
			"oncompletetarget", GameManager.instance.gameObject, "oncomplete", "beginResolveAttacks"));
	}

	/// <summary>
	/// Ties go round in a cycle, so at most one tied move counts. For example, with rock 2, paper 5
	/// and scissors 2, rock returns true (2 &lt; 5 and 2 &lt;= 2) but scissors returns false (2
	/// &lt; 2 fails). None returns false.
	/// </summary>
	public bool attackChoiceIsLeastLikely()
	{
		if (_attackChoice == GameManager.AttackType.Rock)
		{
			return (rockChances < paperChances && rockChances <= scissorsChances);
		}
		else if (_attackChoice == GameManager.AttackType.Paper)
		{
			return (paperChances < scissorsChances && paperChances <= rockChances);
		}
		else if (_attackChoice == GameManager.AttackType.Scissors)
		{
			return (scissorsChances < rockChances && scissorsChances <= paperChances);
		}

		return false;
	}

	public void attackRetreat()
	{
		// Returns early if the icon is no longer under the sprite, so a second call does nothing.
		if (_attackIcon != null && _attackIcon.transform.parent != _spriteRender.transform)
		{
			return;
		}

		if (_attackIcon != null)
		{
			_attackIcon.transform.parent = _attackHomeObj;
			iTween.MoveTo(_attackIcon.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}
		// The sprite goes back under the enemy, at the local position saved before the attack.
		_spriteRender.transform.parent = transform;
		iTween.MoveTo(_spriteRender.gameObject, iTween.Hash("islocal", true, "x", _spriteLocalPos.x, "y", _spriteLocalPos.y, "time", 0.25f));
		
		// Clearing the choice means a later blockOnDraw check matches nothing until a new move is
		// picked.
		_attackChoice = GameManager.AttackType.None;
	}
	
	/// <summary>
	/// Moves the sprite back in world coordinates only. It keeps the duel-slot parenting, the icon
	/// placement and the attack choice.
	/// </summary>
	public void attackFakeRetreat()
	{
		iTween.MoveTo(_spriteRender.gameObject, iTween.Hash("x", _spriteGlobalPos.x, "y", _spriteGlobalPos.y, "time", 0.25f));
	}
}
