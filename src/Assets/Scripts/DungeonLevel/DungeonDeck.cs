/*
 * Keeps the on-screen deck and discard piles as lists of Card objects under two parent transforms.
 * updateDeck rebuilds both from the card-ID lists held by DungeonManager. The add and insert
 * methods place single cards with a short tween, while the NoTween methods change only the lists.
 * Every pile uses the same layout: list index 0 sits at (0.2,-0.2), index 1 at (0,0) and the rest
 * at (-0.2,0.2). Depth is (count-1-i)*0.2, so earlier cards get larger z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonDeck : MonoBehaviour
{
    public GameObject cardPrefab;
    public Transform deckParent;
    public Transform discardParent;

    /// <summary>
    /// Both lists stay null until the first updateDeck, so the add methods need that call first.
    /// </summary>
    protected List<Card> _deckList;
    protected List<Card> _discardList;

    protected Vector3 _startDeckPos;
    protected Vector3 _startDiscardPos;

    public List<Card> deckList
    {
        get{ return _deckList; }
    }
    public List<Card> discardList
    {
        get{ return _discardList; }
    }

    void Awake()
    {
        // Saved once so repositionDeckAndDiscard can put the piles back after they have been
        // reparented or moved.
        _startDeckPos = deckParent.localPosition;
        _startDiscardPos = discardParent.localPosition;
    }

    public void repositionDeckAndDiscard()
    {
        deckParent.parent = transform;
        discardParent.parent = transform;
        deckParent.localPosition = _startDeckPos;
        discardParent.localPosition = _startDiscardPos;
    }

    public void clearExistingCards()
    {
        if(_deckList != null)
        {
            _deckList.Clear();
        }
        if(_discardList != null)
        {
            _discardList.Clear();
        }

        // Children tagged DontDestroyChild are kept; every other child object of both piles is
        // destroyed, after the lists have already been cleared.
        foreach(Transform child in deckParent)
        {
            if(child.gameObject.tag != "DontDestroyChild")
            {
                Destroy(child.gameObject);
            }
        }
        foreach(Transform child in discardParent)
        {
            if(child.gameObject.tag != "DontDestroyChild")
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void addDeckCard(Card card)
    {
        float xOff = -0.2f;
        float yOff = 0.2f;
        // The offset depends on the index the card is about to take: the first card goes to
        // (0.2,-0.2), the second to (0,0), later ones to (-0.2,0.2).
        if(_deckList.Count == 0)
        {
            xOff = 0.2f;
            yOff = -0.2f;
        }
        else if(_deckList.Count == 1)
        {
            xOff = 0f;
            yOff = 0f;
        }
        card.transform.parent = deckParent;
        _deckList.Add(card);
        iTween.Stop(card.gameObject);
        // Only x and y are tweened over 0.5 seconds; z is set at once in the loop below.
        iTween.MoveTo(card.gameObject, iTween.Hash("islocal", true, "x", xOff, "y", yOff, "time", 0.5f));
        for(int i = 0; i < _deckList.Count; ++i)
        {
            Vector3 oldPos = _deckList[i].transform.localPosition;
            // With 3 cards this sets z to 0.4, 0.2 and 0 for indexes 0, 1 and 2.
            _deckList[i].transform.localPosition = new Vector3(oldPos.x, oldPos.y, (_deckList.Count - 1 - i) * 0.2f);
        }
    }

    public void insertDeckCard(Card card)
    {
        card.transform.parent = deckParent;
        // The int Range excludes its upper bound, so the index runs from 0 to Count inclusive, and
        // Count means the end of the list.
        int index = UnityEngine.Random.Range(0, _deckList.Count + 1);
        
        float xOff = -0.2f;
        float yOff = 0.2f;
        if (index == 0)
        {
            xOff = 0.2f;
            yOff = -0.2f;
        }
        else if (index == 1)
        {
            xOff = 0f;
            yOff = 0f;
        }

        // Only the inserted card's x and y are tweened; the other cards get only their z reset by
        // the loop below.
        _deckList.Insert(index, card);
        iTween.Stop(card.gameObject);
        iTween.MoveTo(card.gameObject, iTween.Hash("islocal", true, "x", xOff, "y", yOff, "time", 0.5f));
        for (int i = 0; i < _deckList.Count; ++i)
        {
            Vector3 oldPos = _deckList[i].transform.localPosition;
            _deckList[i].transform.localPosition = new Vector3(oldPos.x, oldPos.y, (_deckList.Count - 1 - i) * 0.2f);
        }
    }

    public void addDeckCardNoTween(Card card)
    {
        // Changes only the list; the card's parent and position are left as they are.
        _deckList.Add(card);
    }

    public void insertDeckCardNoTween(Card card)
    {
        int index = UnityEngine.Random.Range(0, _deckList.Count + 1);
        _deckList.Insert(index, card);
    }

    public void shuffleDiscardIntoBackOfDeck()
    {
        // Result: the shuffled discard comes first, followed by the old deck in its order. Deck
        // [A,B] with discard shuffled to [D,C] becomes deck [D,C,A,B] and an empty discard.
        GlobalFuncs.shuffle(_discardList);
        foreach(Card card in _deckList)
        {
            _discardList.Add(card);
        }

        _deckList.Clear();
        foreach(Card card in _discardList)
        {
            _deckList.Add(card);
        }

        _discardList.Clear();
    }

    public void addDiscardCard(Card card)
    {
        float xOff = -0.2f;
        float yOff = 0.2f;
        if (_discardList.Count == 0)
        {
            xOff = 0.2f;
            yOff = -0.2f;
        }
        else if (_discardList.Count == 1)
        {
            xOff = 0f;
            yOff = 0f;
        }
        card.transform.parent = discardParent;
        iTween.Stop(card.gameObject);
        iTween.MoveTo(card.gameObject, iTween.Hash("islocal", true, "x", xOff, "y", yOff, "time", 0.5f));
        _discardList.Add(card);
        for (int i = 0; i < _discardList.Count; ++i)
        {
            Vector3 oldPos = _discardList[i].transform.localPosition;
            _discardList[i].transform.localPosition = new Vector3(oldPos.x, oldPos.y, (_discardList.Count - 1 - i) * 0.2f);
        }
    }

    public void addDiscardCardNoTween(Card card)
    {
        _discardList.Add(card);
    }

    public void updateDeck()
    {
        // Clearing first removes the previous card objects; the null checks inside let this run
        // before the lists exist.
        clearExistingCards();
        if(_deckList == null)
        {
            _deckList = new List<Card>(DungeonManager.instance.currentDeck.Count);
        }
        if(_discardList == null)
        {
            _discardList = new List<Card>(DungeonManager.instance.currentDiscard.Count);
        }

        int count = DungeonManager.instance.currentDeck.Count;
        for(int i = 0; i < count; ++i)
        {
            // Deck cards keep whichever face the prefab shows; only discard cards are turned face
            // up below.
            GameObject cardObj = spawnCard(DungeonManager.instance.currentDeck[i]);
            cardObj.transform.parent = deckParent;
            if(i == 0)
            {
                cardObj.transform.localPosition = new Vector3(0.2f, -0.2f, ((count - i - 1) * 0.2f));
            }
            else if(i == 1)
            {
                cardObj.transform.localPosition = new Vector3(0f, 0f, ((count - i - 1) * 0.2f));
            }
            else
            {
                cardObj.transform.localPosition = new Vector3(-0.2f, 0.2f, ((count - i - 1) * 0.2f));
            }
            _deckList.Add(cardObj.GetComponent<Card>());
        }
        count = DungeonManager.instance.currentDiscard.Count;
        for(int i = 0; i < count; ++i)
        {
            GameObject cardObj = spawnCard(DungeonManager.instance.currentDiscard[i]);
            cardObj.transform.parent = discardParent;
            if(i == 0)
            {
                cardObj.transform.localPosition = new Vector3(0.2f, -0.2f, ((count - i - 1) * 0.2f));
            }
            else if(i == 1)
            {
                cardObj.transform.localPosition = new Vector3(0f, 0f, ((count - i - 1) * 0.2f));
            }
            else
            {
                cardObj.transform.localPosition = new Vector3(-0.2f, 0.2f, ((count - i - 1) * 0.2f));
            }
            Card cardScript = cardObj.GetComponent<Card>();
            cardScript.showFront();
            _discardList.Add(cardScript);
        }
    }

    public void updateTempDeckVisuals()
    {
        // Cards whose parent is no longer deckParent stay in the list but are skipped, and the
        // rest are renumbered in list order into tempListIndex.
        int deckCounter = 0;
        foreach(Card card in _deckList)
        {
            if(card.transform.parent != deckParent)
            {
                continue;
            }
            card.tempListIndex = deckCounter;
            deckCounter += 1;
        }
        // Here count is one more than the number of cards placed, so 3 cards get z 0.6, 0.4 and
        // 0.2.
        int count = deckCounter + 1;
        foreach (Card card in _deckList)
        {
            if(card.transform.parent != deckParent)
            {
                continue;
            }
            int i = card.tempListIndex;
            if (i == 0)
            {
                card.transform.localPosition = new Vector3(0.2f, -0.2f, ((count - i - 1) * 0.2f));
            }
            else if (i == 1)
            {
                card.transform.localPosition = new Vector3(0f, 0f, ((count - i - 1) * 0.2f));
            }
            else
            {
                card.transform.localPosition = new Vector3(-0.2f, 0.2f, ((count - i - 1) * 0.2f));
            }
        }

        int discardCounter = 0;
        foreach (Card card in _discardList)
        {
            if (card.transform.parent != discardParent)
            {
                continue;
            }
            card.tempListIndex = discardCounter;
            discardCounter += 1;
        }
        // Same renumbering and layout for the discard pile, with the same extra one in count.
        count = discardCounter + 1;
        foreach (Card card in _discardList)
        {
            if (card.transform.parent != discardParent)
            {
                continue;
            }
            int i = card.tempListIndex;
            if (i == 0)
            {
                card.transform.localPosition = new Vector3(0.2f, -0.2f, ((count - i - 1) * 0.2f));
            }
            else if (i == 1)
            {
                card.transform.localPosition = new Vector3(0f, 0f, ((count - i - 1) * 0.2f));
            }
            else
            {
                card.transform.localPosition = new Vector3(-0.2f, 0.2f, ((count - i - 1) * 0.2f));
            }
        }
    }

    public GameObject spawnCard(string cardID)
    {
        // Special cards build from their own prefab, loaded by the PrefabName attribute from
        // Resources under Cards/Prefabs; all others use the shared cardPrefab field.
        if(CardsDatabase.cardIsSpecial(cardID))
        {
            string prefabName = string.Format("Cards/Prefabs/{0}", CardsDatabase.getAttribute(cardID, "PrefabName"));
            GameObject cardPrefab = Resources.Load<GameObject>(prefabName);
            GameObject cardObj = Instantiate(cardPrefab);
            // New cards take this deck's layer, so they render on the same layer as the piles.
            cardObj.layer = gameObject.layer;
            Card card = cardObj.GetComponent<Card>();
            card.cardID = cardID;
            return cardObj;
        }
        
        GameObject newCardObj = Instantiate(cardPrefab);
        newCardObj.layer = gameObject.layer;
        Card newCard = newCardObj.GetComponent<Card>();
        newCard.cardID = cardID;
        return newCardObj;
    }
}
