/*
 * Summons a companion avatar when played. The game enters the Text state, and a coroutine spawns
 * the avatar with a zap and opens an intro or repeat chat. Closing that chat returns to the
 * player's turn, unless the required cards are slotted against the named enemy. In that case a
 * second chat opens, and closing it plays a magic sequence before control returns. The avatar is
 * zapped away when the card leaves its slot.
 */
using UnityEngine;
using System.Collections;

public class SummonCard : Card
{
	public Vector3 summonPos = new Vector3(1.7f, -0.7f, 0);
	public GameObject zapPrefab;
	public GameObject summonAvatarPrefab;
	protected GameObject _summonAvatarObj;
	public string summonIntroFile;
	public string summonRepeatFile;
	public string[] cardsNeededForSpecialEvent;
	protected bool _inSlotLastFrame;
	public string enemyForSpecialEvent = "networking_boss";
	public string summonSpecialFile;

	public override void performEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Text;
		StartCoroutine(summonSequence());
	}
	
	protected IEnumerator summonSequence()
	{
		yield return new WaitForSeconds(0.05f);

		_summonAvatarObj = (GameObject)Instantiate(summonAvatarPrefab);
		_summonAvatarObj.transform.position = summonPos;
		Instantiate(zapPrefab, _summonAvatarObj.transform.position - Vector3.forward * 0.1f, Quaternion.identity);
		DungeonManager.instance.playZapSound();
		yield return new WaitForSeconds(0.2f);
		// The trigger is checked before it is marked seen, so the first summon for a card ID shows
		// the intro file and every later one shows the repeat file.
		string summonedSequenceTrigger = string.Format("{0}-summoned", cardID);
		string summonChatFile = summonIntroFile;
		if (GlobalManager.instance.haveWeSeenSequenceTrigger(summonedSequenceTrigger))
		{
			summonChatFile = summonRepeatFile;
		}
		// The chat window's close event drives the next step, so the handler is added here before
		// the chat opens.
		GameManager.instance.chatWindowCloseEvent += finishSummonSequence;

		GlobalManager.instance.justSawSequenceTrigger(summonedSequenceTrigger);
		GameManager.instance.activateChatWindow(summonChatFile);
	}
	
	protected IEnumerator specialEventSequence()
	{
		GameObject[] summonAvatars = GameObject.FindGameObjectsWithTag("SummonAvatar");
		foreach (GameObject summonAvatar in summonAvatars)
		{
			GameObject magicEffectObj = GameManager.instance.spawnPersistentMagicEffect(summonAvatar.GetComponent<SpriteRenderer>());
			// Parenting under this card's avatar means that destroying the avatar in Update also
			// removes these effects.
			magicEffectObj.transform.parent = _summonAvatarObj.transform;
			yield return new WaitForSeconds(0.2f);
		}

		GameObject enemyMagicEffectObj = GameManager.instance.spawnPersistentMagicEffect(GameManager.instance.currentEnemy.enemySprite);
		enemyMagicEffectObj.transform.parent = _summonAvatarObj.transform;
		enemyMagicEffectObj.GetComponent<MagicTrail>().colorOfTrail = GameManager.instance.enemyColor;

		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
	
	public void finishSummonSequence()
	{
		bool haveCardsNeededForSpecialEvent = true;
		// A null or empty list turns the special event off; otherwise every listed card ID must be
		// found in some filled card slot.
		if (cardsNeededForSpecialEvent == null || cardsNeededForSpecialEvent.Length == 0)
		{
			haveCardsNeededForSpecialEvent = false;
		}
		else
		{
			foreach (string cardIDString in cardsNeededForSpecialEvent)
			{
				bool isInventoryNeeded = false;
				foreach (CardSlot cardSlot in GameManager.instance.cardSlots)
				{
					if (cardSlot.hasCard && cardSlot.ourCard.GetComponent<Card>().cardID == cardIDString)
					{
						isInventoryNeeded = true;
						break;
					}
				}
				
				if (!isInventoryNeeded)
				{
					haveCardsNeededForSpecialEvent = false;
					break;
				}
			}
		}
		
		if (haveCardsNeededForSpecialEvent && GameManager.instance.currentEnemy.enemyID == enemyForSpecialEvent)
		{
			Invoke("startSpecialEvent", 0.2f);
			return;
		}
		
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
	
	public void startSpecialEvent()
	{
		GameManager.instance.chatWindowCloseEvent += finishSpecialEvent;
		
		GameManager.instance.activateChatWindow(summonSpecialFile);
	}
	
	public void finishSpecialEvent()
	{
		StartCoroutine(specialEventSequence());
	}

	public override void Update()
	{
		base.Update();
		
		// Catches the single frame in which the card has left its slot after being in one on the
		// previous frame.
		bool isInSlot = _ourSlot != null;
		if (!isInSlot && _inSlotLastFrame)
		{
			Instantiate(zapPrefab, _summonAvatarObj.transform.position - Vector3.forward * 0.1f, Quaternion.identity);
			Destroy(_summonAvatarObj.gameObject);
		}
		
		_inSlotLastFrame = isInSlot;
	}
}
