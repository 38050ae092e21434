/*
 * A boss that fights with spells that cost mana instead of plain attacks, with its HP and MP shown
 * on a separate stats object. The three slots become bolt (rock power, dealt as direct damage to
 * the player), shield (paper power, added to a thunder shield charge) and charge (scissors power,
 * restored as MP). resetDistribution gives all chances to one spell, chosen from MP and from the
 * shield charge compared with the player's highest power. chooseAttack lifts that spell's icon,
 * and the tween callback castChosenSpell runs the matching coroutine. Each coroutine either hands
 * the turn to the player (when cast at start) or calls beginResolveAttacks. Incoming damage is
 * absorbed by the shield charge first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EscortBossEnemy : Enemy
{
    public GameObject boltPrefab;
    public GameObject shieldPrefab;
    public GameObject statsPrefab;

    public Sprite boltSprite;
    public Sprite shieldSprite;
    public Sprite chargeSprite;

    public string[] extraChatFiles;
    /// <summary>
    /// This is the next entry of extraChatFiles to play, and it advances once per post-duel move
    /// until every file has been played.
    /// </summary>
    protected int _extraChatIndex;

    protected ScottStats _stats;
    protected ThunderShield _thunderShield;
    protected ObjShake _spriteShake;

    public AudioClip lightningSound;
    protected Vector3 _statsSpawnPos = new Vector3(12.9f, 7.2f, -1f);

    /// <summary>
    /// MP starts full. Charge caps it at _maxMp, and a spell subtracts its cost only when MP covers
    /// that cost.
    /// </summary>
    protected int _mp = 200;
    protected int _maxMp = 200;

    protected int _shieldMpCost = 10;
    protected int _boltMpCost = 20;

    protected Vector3 _boltSpawnPos = new Vector3(-0.7f, 4.2f, 0f);
    protected Vector3 _thunderShieldLocalPos = new Vector3(-0.2f, 0.45f, 0f);

    public ScottStats stats { get { return _stats; } }

    public int mp
    {
        get { return _mp;  }
        set { _mp = value;  }
    }

    /// <summary>
    /// The prediction subtracts the current shield charge from the base result, with a floor of 0.
    /// For example, base 7 against charge 5 projects 2, and against charge 9 projects 0.
    /// </summary>
    public override int projectedDamage(int damageAmount, GameManager.AttackType damageType)
    {
        int realDamageAmount = base.projectedDamage(damageAmount, damageType);

        if (_thunderShield != null)
        {
            realDamageAmount -= _thunderShield.currentCharge;

            if (realDamageAmount < 0)
                realDamageAmount = 0;
        }

        return realDamageAmount;
    }

    /// <summary>
    /// The shield charge is lowered by the full hit, and only the excess over the old charge
    /// reaches the base. For example, charge 5 hit for 7 sets the charge to 5-7 and passes 2;
    /// charge 9 hit for 7 leaves charge 2 and passes 0.
    /// </summary>
    public override void receiveDamage(int damageAmount, GameManager.AttackType damageType)
    {
        if (_thunderShield != null)
        {
            int origCharge = _thunderShield.currentCharge;
            _thunderShield.currentCharge -= damageAmount;
            damageAmount -= origCharge;

            if (damageAmount < 0)
                damageAmount = 0;
        }

        base.receiveDamage(damageAmount, damageType);
    }

    public override void init()
    {
        base.init();

        // This shake is played when a cast fails.
        _spriteShake = _spriteRender.gameObject.AddComponent<ObjShake>();

        rockIcon.sprite = boltSprite;
        paperIcon.sprite = shieldSprite;
        scissorsIcon.sprite = chargeSprite;

        // The stats object is parented to the enemy and moved, with its children, onto the Default
        // layer. updateHealthText writes HP and MP to it.
        GameObject statsObj = (GameObject)Instantiate(statsPrefab, _statsSpawnPos, Quaternion.identity);
        statsObj.transform.parent = transform;
        statsObj.layer = LayerMask.NameToLayer("Default");

        foreach (Transform trans in statsObj.transform)
        {
            trans.gameObject.layer = LayerMask.NameToLayer("Default");
        }

        _stats = statsObj.GetComponent<ScottStats>();
        _stats.updateAutomatically = false;

        // The powers are fixed: bolt deals 8 damage, shield adds 5 charge and charge restores 60
        // MP. hp is set to 2 directly, without changing maxHp.
        startRockPower = 8;
        _rockPower = 8;

        startPaperPower = 5;
        _paperPower = 5;

        startScissorsPower = 60;
        _scissorsPower = 60;

        _hp = 2;
    }

    public override void resetDistribution()
    {
        // This is the highest of the player's three powers, which is compared with the shield
        // charge below.
        int maxPlayerSpellPower = GameManager.instance.playerRockPower;

        if (GameManager.instance.playerPaperPower > maxPlayerSpellPower)
            maxPlayerSpellPower = GameManager.instance.playerPaperPower;

        if (GameManager.instance.playerScissorsPower > maxPlayerSpellPower)
            maxPlayerSpellPower = GameManager.instance.playerScissorsPower;

        // The checks run in order. MP below the shield cost means charge. Otherwise, no shield, or
        // a player power above the charge, means shield. Otherwise bolt is chosen if MP covers it,
        // and charge if not. For example, MP 15, charge 5 and player max 3 give charge, because
        // bolt costs 20.
        if (_mp < _shieldMpCost)
        {
            startScissorsChances = 3;
            _scissorsChances = 3;

            startRockChances = 0;
            _rockChances = 0;

            startPaperChances = 0;
            _paperChances = 0;
        }
        else if (_thunderShield == null ||
            maxPlayerSpellPower > _thunderShield.currentCharge)
        {
            startRockChances = 0;
            _rockChances = 0;

            startPaperChances = 3;
            _paperChances = 3;

            startScissorsChances = 0;
            _scissorsChances = 0;
        }
        else
        {
            if (_mp >= _boltMpCost)
            {
                startRockChances = 3;
                _rockChances = 3;

                startPaperChances = 0;
                _paperChances = 0;

                startScissorsChances = 0;
                _scissorsChances = 0;
            }
            else
            {
                startScissorsChances = 3;
                _scissorsChances = 3;

                startRockChances = 0;
                _rockChances = 0;

                startPaperChances = 0;
                _paperChances = 0;
            }
        }

        _knownRockChances = _rockChances;
        _knownPaperChances = _paperChances;
        _knownScissorsChances = _scissorsChances;

        // Each reset returns the live powers to the fixed start values.
        _rockPower = startRockPower;
        _paperPower = startPaperPower;
        _scissorsPower = startScissorsPower;
        _showRealDistribution = false;
    }

    public override void updateDistributionText()
    {
        base.updateDistributionText();

        // The labels are rewritten after the base text, with the bolt line in the enemy colour and
        // the shield and MP lines in the player colour.
        rockPowerText.text = string.Format("{0}}}:", _rockPower);
        rockPowerText.color = GameManager.instance.enemyColor;

        paperPowerText.text = string.Format("+{0}:", _paperPower);
        paperPowerText.color = GameManager.instance.playerColor;

        scissorsPowerText.text = string.Format("{0}MP:", _scissorsPower);
        scissorsPowerText.color = GameManager.instance.playerColor;
    }

    public override void updateHealthText()
    {
        // Both lines go to the stats object, and the base version is not called.
        _stats.healthText.text = string.Format("HP:{0}/{1}", _hp, maxHp);
        _stats.manaText.text = string.Format("MP:{0}/{1}", _mp, _maxMp);
    }

    public override void onInfoWindowClosedFirstTime()
    {
        // The fight opens with a shield cast at start, which ends in resetDistribution and the
        // player's turn.
        castThunderShield(true);
    }

    public override void chooseAttack()
    {
        // When the boss is stunned or has no chances left, no spell is picked, _attackIcon is
        // cleared and attacks resolve at once.
        if (stunned || totalChances <= 0)
        {
            if (stunned)
                statusEffects.stunnedEffect.shake();

            _attackChoice = GameManager.AttackType.None;
            _spriteLocalPos = _spriteRender.transform.localPosition;
            _spriteGlobalPos = _spriteRender.transform.position;
            GameManager.instance.beginResolveAttacks();
            _attackIcon = null;
            return;
        }

        // This is a weighted pick. A value below rockChances gives bolt, a value below rock plus
        // paper gives shield, and anything else gives charge. For example, chances of 0, 3 and 0
        // from resetDistribution always give shield.
        int randomAttack = Random.Range(0, rockChances + paperChances + scissorsChances);
        int attackPower = 1;

        if (randomAttack < rockChances)
        {
            _attackChoice = GameManager.AttackType.Rock;
            _attackIcon = (rockIcon.transform);
            _attackHomeObj = rockIcon.transform.parent;
            attackPower = _rockPower;
        }
        else if (randomAttack < rockChances + paperChances)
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

        // The icon is reparented to the sprite and tweened to local (0,4) above it, and
        // castChosenSpell fires when the tween completes.
        _attackIcon.transform.parent = _spriteRender.transform;

        iTween.MoveTo(_attackIcon.gameObject,
            iTween.Hash("islocal", true, "x", 0, "y", 4, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "castChosenSpell"));
    }

    public void castChosenSpell()
    {
        GameManager.instance.stunAttackMessage = "Now you attack!";

        if (_attackChoice == GameManager.AttackType.Rock)
            castBolt();
        else if (_attackChoice == GameManager.AttackType.Paper)
            castThunderShield();
        else if (_attackChoice == GameManager.AttackType.Scissors)
            castCharge();
    }

    protected void castCharge(bool castingAtStart = false)
    {
        StartCoroutine(doChargeSequence(castingAtStart));
    }
    
    protected IEnumerator doChargeSequence(bool castingAtStart)
    {
        GameManager.instance.currentState = GameManager.GameState.PerformingAttack;

        // MP rises by the scissors power, up to the cap; for example, 170 + 60 = 230 is clamped to
        // 200.
        _mp += _scissorsPower;

        if (_mp > _maxMp)
            _mp = _maxMp;

        GameManager.instance.spawnBlueFlyText(transform.position, string.Format("+{0}", _scissorsPower), _stats.manaText.gameObject, new Vector2(2f, -0.4f));
        GameManager.instance.spawnMagicEffect(_spriteRender, 0.5f, GameManager.instance.playerColor, true);

        GameManager.instance.flavorText.setText("Scott P charges up!");

        yield return new WaitForSeconds(0.5f);

        // A lifted icon is returned to its slot and cleared, so no later cast moves it again.
        if (_attackIcon != null)
        {
            _attackIcon.transform.parent = _attackHomeObj;
            iTween.MoveTo(_attackIcon.gameObject,
                iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
            _attackIcon = null;
        }

        // A start cast hands the turn to the player. A chosen cast clears the choice and continues
        // the duel through beginResolveAttacks.
        if (castingAtStart)
        {
            GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
            GameManager.instance.flavorText.setText("Choose your action!");
        }
        else
        {
            _attackChoice = GameManager.AttackType.None;
            GameManager.instance.beginResolveAttacks();
        }
    }

    protected void castBolt(bool castingAtStart = false)
    {
        StartCoroutine(doBoltSequence(castingAtStart));
    }

    protected IEnumerator doBoltSequence(bool castingAtStart)
    {
        GameManager.instance.currentState = GameManager.GameState.PerformingAttack;

        // The cost text appears only when MP covers the cost; the MP itself is deducted after the
        // pause.
        if (_mp >= _boltMpCost)
            GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _boltMpCost), _stats.manaText.gameObject, new Vector2(2f, -0.4f));

        GameManager.instance.spawnMagicEffect(_spriteRender, 0.5f, GameManager.instance.playerColor, true);

        GameManager.instance.flavorText.setText("Scott P calls lightning!");

        yield return new WaitForSeconds(0.5f);

        // There are three outcomes. Without enough MP, nothing is spent and the sprite shakes.
        // With enough MP but no bolt power, the cost is spent and the sprite shakes. Otherwise the
        // cost is spent and the player takes rock-power damage outside the duel.
        if (_mp < _boltMpCost)
        {
            GameManager.instance.flavorText.setText("But he doesn't have enough mana!");
            yield return new WaitForSeconds(0.5f);

            _spriteShake.shake();
            yield return new WaitForSeconds(1f);
        }
        else if (_rockPower <= 0)
        {
            _mp -= _boltMpCost;

            GameManager.instance.flavorText.setText("But it has no power!");
            yield return new WaitForSeconds(0.5f);

            _spriteShake.shake();
            yield return new WaitForSeconds(1f);
        }
        else
        {
            _mp -= _boltMpCost;

            // The bolt is placed at a fixed offset shifted by the player's x, so it appears over
            // the player.
            GameObject boltObj = (GameObject)Instantiate(boltPrefab,
                _boltSpawnPos + (Vector3.right * GameManager.instance.playerTile.transform.position.x),
                Quaternion.identity);

            int boltDamage = _rockPower;
            GameManager.instance.receiveDamageOutsideDuel(boltDamage);

            GlobalAudio.instance.playOneShot(lightningSound);
            Camera.main.GetComponent<ScreenShake>().bigShake();

            GameManager.instance.flash(0.2f, GameManager.instance.neutralColor);

            yield return new WaitForSeconds(0.3f);
            Destroy(boltObj);
        }

        if (_attackIcon != null)
        {
            _attackIcon.transform.parent = _attackHomeObj;
            iTween.MoveTo(_attackIcon.gameObject,
                    iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
            _attackIcon = null;
        }

        // If the bolt left the player at 0 HP or less, the player tile is reparented to playerObjs
        // and neither the turn nor attack resolution continues from here.
        if (GameManager.instance.playerHp <= 0)
        {
            GameManager.instance.playerTile.transform.parent = GameManager.instance.playerObjs.transform;

        }
        else if (castingAtStart)
        {
            GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
            GameManager.instance.flavorText.setText("Choose your action!");
        }
        else
        {
            _attackChoice = GameManager.AttackType.None;
            GameManager.instance.beginResolveAttacks();
        }
    }

    protected void castThunderShield(bool castingAtStart = false)
    {
        StartCoroutine(doShieldSequence(castingAtStart));
    }

    protected IEnumerator doShieldSequence(bool castingAtStart)
    {
        GameManager.instance.currentState = GameManager.GameState.PerformingAttack;

        if (_mp >= _shieldMpCost)
            GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _shieldMpCost), _stats.manaText.gameObject, new Vector2(2f, -0.4f));

        GameManager.instance.spawnMagicEffect(_spriteRender, 0.5f, GameManager.instance.playerColor, true);

        if (_thunderShield == null)
            GameManager.instance.flavorText.setText("Scott P creates a shield!");
        else
            GameManager.instance.flavorText.setText("Scott P strengthens the shield!");

        yield return new WaitForSeconds(0.5f);

        // These are the same three outcomes as the bolt: no MP spent, cost spent with no power, or
        // cost spent and shield charge gained.
        if (_mp < _shieldMpCost)
        {
            GameManager.instance.flavorText.setText("But he doesn't have enough mana!");
            yield return new WaitForSeconds(0.5f);

            _spriteShake.shake();
            yield return new WaitForSeconds(1f);
        }
        else if (_paperPower <= 0)
        {
            _mp -= _shieldMpCost;

            GameManager.instance.flavorText.setText("But the shield gains no power!");
            yield return new WaitForSeconds(0.5f);

            _spriteShake.shake();
            yield return new WaitForSeconds(1f);
        }
        else
        {
            _mp -= _shieldMpCost;

            GameManager.instance.flash(0.2f, GameManager.instance.neutralColor);

            yield return new WaitForSeconds(0.1f);
            // The first successful cast creates the shield under the sprite with a charge equal to
            // paper power. Later casts add to it; for example, charge 5 plus power 5 gives 10.
            if (_thunderShield == null &&_paperPower > 0)
            {
                GameObject shieldObj = (GameObject)Instantiate(shieldPrefab);
                shieldObj.transform.parent = _spriteRender.transform;
                shieldObj.transform.localPosition = _thunderShieldLocalPos;

                _thunderShield = shieldObj.GetComponent<ThunderShield>();
                _thunderShield.currentCharge = _paperPower;
            }
            else
                _thunderShield.currentCharge += _paperPower;

            yield return new WaitForSeconds(0.6f);
        }

        if (_attackIcon != null)
        {
            _attackIcon.transform.parent = _attackHomeObj;
            iTween.MoveTo(_attackIcon.gameObject,
                iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
            _attackIcon = null;
        }

        if (castingAtStart)
        {
            // resetDistribution runs again so that the first pick takes the new shield into
            // account.
            resetDistribution();
            GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
            GameManager.instance.flavorText.setText("Choose your action!");
        }
        else
        {
            _attackChoice = GameManager.AttackType.None;
            GameManager.instance.beginResolveAttacks();
        }
    }

    public override void performPostDuelMove(GameManager.DuelResult lastDuelResult)
    {
        // extraChatFiles plays in order, one file per duel, and startPlayerTurn runs when each
        // chat closes. After the last file, this method does nothing.
        if (_extraChatIndex < extraChatFiles.Length)
        {
            GameManager.instance.chatWindowCloseEvent += startPlayerTurn;
            GameManager.instance.activateChatWindow(extraChatFiles[_extraChatIndex++]);
        }
    }

    protected void startPlayerTurn()
    {
        GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
    }
}
