/*
 * Runs the boardroom cutscene on top of StageDirector, reacting to named XML events and chat
 * triggers. Most events act at once and then call startNextEvent. startHealingFlash and
 * banishMonster instead start coroutines that raise a busy flag, and currentEventDone reports
 * those two events finished only once the flag clears. Chat triggers restore shadow tiles one at a
 * time in array order, and they can remove the boss effect that the healing flash created.
 * spawnDavid must run before banishMonster, because the banish coroutine reads _davidTile.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class BoardRoomStageDirector : StageDirector
{
    /// <summary>
    /// True while doHealingFlash runs; currentEventDone keeps a startHealingFlash event open until
    /// it is false.
    /// </summary>
    protected bool _waitingForFlash = false;
    /// <summary>
    /// True while doBanishMonster runs; currentEventDone keeps a banishMonster event open until it
    /// is false.
    /// </summary>
    protected bool _banishingMonster = false;
    public Renderer healingFlash;
    /// <summary>
    /// Created by doHealingFlash and destroyed by either the stopHealingFlash chat trigger or the
    /// stopHealingFlash event.
    /// </summary>
    protected GameObject _bossMagicEffect;

    public GameObject zapPrefab;
    /// <summary>
    /// Paired by index with shadowRestoredSprites; both arrays need an entry for every
    /// restoreNextShadow trigger.
    /// </summary>
    public Vector2[] shadowPositions;
    public Sprite[] shadowRestoredSprites;
    /// <summary>
    /// Advances by one per restoreNextShadow trigger and is never reset here, so the third trigger
    /// uses index 2.
    /// </summary>
    protected int _nextShadowIndex = 0;
    public GameObject davidActorPrefab;
    public Vector2 davidSpawnPos = new Vector2(9f, 5f);
    /// <summary>
    /// Set by the spawnDavid event and read by doBanishMonster.
    /// </summary>
    protected ActiveDungeonTile _davidTile;

    public override void onChatTrigger(string triggerName)
    {
        if (triggerName == "restoreNextShadow")
        {
            // A trigger past the end of either array throws IndexOutOfRangeException.
            Vector2 shadowPos = shadowPositions[_nextShadowIndex];
            Sprite shadowRestoredSprite = shadowRestoredSprites[_nextShadowIndex];

            DungeonTile shadowTile = DungeonManager.instance.creatureAtPoint(shadowPos);
            // The Animator is turned off first so that a running animation cannot overwrite the
            // restored sprite assigned next.
            shadowTile.GetComponentInChildren<Animator>().enabled = false;
            shadowTile.GetComponentInChildren<SpriteRenderer>().sprite = shadowRestoredSprite;
            
            // Subtracting Vector3.forward puts the zap one unit lower in z than the tile, in front
            // of it for a camera looking along +z.
            Instantiate(zapPrefab, shadowTile.transform.position - Vector3.forward, Quaternion.identity);

            _nextShadowIndex++;
        }
        else if (triggerName == "stopHealingFlash")
        {
            Destroy(_bossMagicEffect);
        }
    }

    protected override void startEvent(XmlElement eventToStart)
    {
        if (eventToStart.Name == "startHealingFlash")
        {
            // This branch does not call startNextEvent; the event ends when doHealingFlash clears
            // _waitingForFlash.
            StartCoroutine(doHealingFlash());
        }
        else if (eventToStart.Name == "stopHealingFlash")
        {
            Destroy(_bossMagicEffect);
            startNextEvent();
        }
        else if (eventToStart.Name == "activateMonsterEffect")
        {
            ActiveDungeonTile monsterTile = DungeonManager.instance.findTileWithID("monster_exec_actor") as ActiveDungeonTile;
            GameObject magicEffect = DungeonManager.instance.spawnPersistentMagicEffect(monsterTile.spriteRender, DungeonManager.instance.enemyColor);
            // Parenting the effect to the monster makes it move with the monster and be destroyed
            // along with it in doBanishMonster.
            magicEffect.transform.parent = monsterTile.transform;
            startNextEvent();
        }
        else if (eventToStart.Name == "spawnDavid")
        {
            _davidTile = DungeonTile.spawnTile(davidActorPrefab, davidSpawnPos, DungeonManager.instance.transform) as ActiveDungeonTile;
            Instantiate(zapPrefab, _davidTile.transform.position - Vector3.forward, Quaternion.identity);
            DungeonManager.instance.playZapSound();
            startNextEvent();
        }
        else if (eventToStart.Name == "banishMonster")
        {
            StartCoroutine(doBanishMonster());
        }
        else
        {
            base.startEvent(eventToStart);
        }
    }

    protected override bool currentEventDone()
    {
        // With no current event there is nothing to finish, so the result is false.
        if (_currentEvent == null)
        {
            return false;
        }
        else if (_currentEvent.Name == "startHealingFlash")
        {
            return _waitingForFlash == false;
        }
        else if (_currentEvent.Name == "banishMonster")
        {
            return _banishingMonster == false;
        }
        else
        {
            return base.currentEventDone();
        }
    }

    protected IEnumerator doBanishMonster()
    {
        _banishingMonster = true;
        // David's effect uses enemyColor, not playerColor.
        GameObject davidMagic = DungeonManager.instance.spawnPersistentMagicEffect(_davidTile.spriteRender, DungeonManager.instance.enemyColor);
        yield return new WaitForSeconds(0.5f);
        ActiveDungeonTile monsterTile = DungeonManager.instance.findTileWithID("monster_exec_actor") as ActiveDungeonTile;
        Instantiate(zapPrefab, monsterTile.transform.position - Vector3.forward, Quaternion.identity);
        DungeonManager.instance.playExplosionSound();
        // The monster is taken off the creature grid so its cell no longer reports a creature.
        // Destroying its object then also removes the effect parented to it by
        // activateMonsterEffect.
        DungeonManager.instance.removeCreatureFromGrid(monsterTile.gridPos);
        Destroy(monsterTile.gameObject);
        yield return new WaitForSeconds(0.5f);
        Destroy(davidMagic);
        // The flag clears about one second after the banish starts.
        _banishingMonster = false;
    }

    protected IEnumerator doHealingFlash()
    {
        _waitingForFlash = true;
        ActiveDungeonTile bossTile = DungeonManager.instance.findTileWithID("boss_actor") as ActiveDungeonTile;
        _bossMagicEffect = DungeonManager.instance.spawnPersistentMagicEffect(bossTile.spriteRender, DungeonManager.instance.playerColor);
        // Timeline: about 2 s of glow, about 1 s fading in at 1 alpha per second, a 2 s hold,
        // about 1 s fading out, then a 1 s pause before the event counts as done.
        yield return new WaitForSeconds(2f);
        // Needs at least one clip in the inherited audioClips array.
        GlobalAudio.instance.playOneShot(audioClips[0]); 
        float flashInSpeed = 1f;
        Color startColor = DungeonManager.instance.neutralColor;
        // Alpha starts at zero so the flash begins fully transparent.
        startColor.a = 0f;
        healingFlash.material.color = startColor;
        float alpha = 0;
        while (alpha < 1f)
        {
            // Yielding 0 waits one frame, so alpha grows by deltaTime each frame.
            yield return 0;
            alpha += flashInSpeed * Time.deltaTime;
            // Clamps the overshoot: for example, 0.98 plus a 0.05 step gives 1.03, which becomes
            // 1.
            if (alpha > 1f)
            {
                alpha = 1f;
            }
            healingFlash.material.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
        }
        yield return new WaitForSeconds(2f);
        while (alpha > 0)
        {
            yield return 0;
            alpha -= flashInSpeed * Time.deltaTime;
            if (alpha < 0f)
            {
                alpha = 0f;
            }
            healingFlash.material.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
        }
        // Sets the flash back to fully transparent neutralColor.
        healingFlash.material.color = startColor;
        yield return new WaitForSeconds(1f);
        _waitingForFlash = false;
    }
}
