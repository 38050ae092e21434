/*
 * Spawns numCards title cards as children and keeps them cycling. A card past the right edge or
 * below the bottom (camera half-extents plus marginSize) is moved back to the top or left edge and
 * rerandomized. Both placement methods try up to maxTriesToFindPos random spots. They accept the
 * first spot that is at least minCardDistance in x and y from every other child.
 */
using UnityEngine;

/// <summary>
/// Spawns title cards, spreads them out, and wraps them back around once they leave the screen.
/// </summary>
public class TitleCardEffect : MonoBehaviour
{
	public GameObject titleCardPrefab;

	protected const float minCardDistance = 5f;

	public int numCards = 10;
	public float marginSize = 4.5f;

	protected int maxTriesToFindPos = 100;

	private void Start()
	{
		for (int i = 0; i < numCards; i++)
		{
			GameObject card = Instantiate<GameObject>(titleCardPrefab);
			card.transform.parent = transform;
			// Cards created earlier in this loop are already children, so each new card is spaced
			// away from them.
			card.transform.localPosition = findCardStartPos(card.transform, i);
		}
	}

	private void Update()
	{
		float rightEdge = Camera.main.aspect * Camera.main.orthographicSize + marginSize;
		float bottomEdge = -(Camera.main.orthographicSize + marginSize);

		foreach (Transform card in transform)
		{
			if (card == transform)
			{
				continue;
			}

			if (card.localPosition.x > rightEdge || card.localPosition.y < bottomEdge)
			{
				card.localPosition = findCardWrapPos(card);
				card.GetComponent<TitleCard>().randomizeCard();
			}
		}
	}

	protected Vector3 findCardStartPos(Transform currentCard, int cardIndex)
	{
		float halfWidth = Camera.main.aspect * Camera.main.orthographicSize + marginSize;
		float halfHeight = Camera.main.orthographicSize + marginSize;

		for (int tries = 0; tries < maxTriesToFindPos; tries++)
		{
			// z = index*3 gives each card its own depth; for example, index 4 sits at z 12.
			Vector3 candidatePos = new Vector3(Random.Range(-halfWidth, halfWidth), Random.Range(-halfHeight, halfHeight), cardIndex * 3);
			bool tooClose = false;

			foreach (Transform otherCard in transform)
			{
				if (otherCard == transform || otherCard == currentCard)
				{
					continue;
				}

				if (Vector2.Distance((Vector2)candidatePos, (Vector2)otherCard.localPosition) < minCardDistance)
				{
					tooClose = true;
					break;
				}
			}

			if (!tooClose)
			{
				return candidatePos;
			}
		}

		// If no free spot is found, the card goes to the centre.
		return Vector3.zero;
	}

	protected Vector3 findCardWrapPos(Transform currentCard)
	{
		float rightEdge = Camera.main.aspect * Camera.main.orthographicSize + marginSize;
		float leftEdge = -Camera.main.aspect * Camera.main.orthographicSize - marginSize;
		float topEdge = Camera.main.orthographicSize + marginSize;
		float bottomEdge = -Camera.main.orthographicSize;

		for (int tries = 0; tries < maxTriesToFindPos; tries++)
		{
			Vector3 candidatePos = Vector3.zero;

			// Half the time the card enters along the top edge; otherwise it enters down the left
			// edge, between the top and the bottom edge without margin.
			if (Random.value <= 0.5f)
			{
				candidatePos = new Vector3(Random.Range(leftEdge, rightEdge), topEdge, currentCard.transform.localPosition.z);
			}
			else
			{
				candidatePos = new Vector3(leftEdge, Random.Range(bottomEdge, topEdge), currentCard.transform.localPosition.z);
			}

			bool tooClose = false;

			foreach (Transform otherCard in transform)
			{
				if (otherCard == transform || otherCard == currentCard)
				{
					continue;
				}

				if (Vector2.Distance((Vector2)candidatePos, (Vector2)otherCard.localPosition) < minCardDistance)
				{
					tooClose = true;
					break;
				}
			}

			if (!tooClose)
			{
				return candidatePos;
			}
		}

		// The fallback is the top-right corner outside the view, with z reset to 0.
		return new Vector3(Camera.main.aspect * Camera.main.orthographicSize + marginSize, Camera.main.orthographicSize + marginSize, 0f);
	}
}
