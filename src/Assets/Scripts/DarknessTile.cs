/*
 * One cell of a darkness grid, drawn by eight edge and corner sprites around it. clearDarkness
 * hides the cell, removes it from the shared grid and has each surrounding dark cell rebuild its
 * sprites. Edges that face cleared cells switch to dither art. Cells next to any cleared cell also
 * flicker by mirroring their sprites in Update.
 */
using UnityEngine;

public class DarknessTile : MonoBehaviour
{
	public SpriteRenderer topSprite;
	public SpriteRenderer topRightSprite;
	public SpriteRenderer rightSprite;
	public SpriteRenderer bottomRightSprite;
	public SpriteRenderer bottomSprite;
	public SpriteRenderer bottomLeftSprite;
	public SpriteRenderer leftSprite;
	public SpriteRenderer topLeftSprite;
	
	public Sprite topEdgeDither;
	public Sprite topEdgeSolid;
	public Sprite sideEdgeDither;
	public Sprite sideEdgeSolid;
	public Sprite cornerDither;
	public Sprite cornerSolid;
	public int gridX;
	public int gridY;
	
	public bool dark = true;
	
	/// <summary>
	/// True when no neighbour is cleared, and such cells skip the flicker; it starts true, so a
	/// cell does not flicker until updateSprites finds a cleared neighbour.
	/// </summary>
	protected bool _pureDark = true;
	
	public float flipFreq = 20f;

	void Update()
	{
		if (!dark || _pureDark)
		{
			return;
		}

		// Gives 1 in the first half of each 1/flipFreq period and 0 in the second. At flipFreq 20
		// and time 0.01, floor(0.2)=0 and floor(0.4)=0 give 1. At time 0.03, floor(0.6)=0 and
		// floor(1.2)=1 give 0.
		float signSlope = 2 * Mathf.Floor(flipFreq * Time.time) - Mathf.Floor(2 * flipFreq * Time.time) + 1;
		topSprite.flipX = signSlope > 0;
		topRightSprite.flipX = signSlope > 0;
		rightSprite.flipX = signSlope > 0;
		bottomRightSprite.flipX = signSlope > 0;
		bottomSprite.flipX = signSlope > 0;
		bottomLeftSprite.flipX = signSlope > 0;
		leftSprite.flipX = signSlope > 0;
		topLeftSprite.flipX = signSlope > 0;
	}
	
	public void clearDarkness(DarknessTile[,] grid)
	{
		if (!dark)
		{
			return;
		}
		
		dark = false;

		gameObject.SetActive(false);
		// The grid entry is cleared before the neighbours refresh, because updateSprites treats a
		// null in-grid entry as light.
		grid[gridX, gridY] = null;
		
		for (int x = gridX - 1; x <= gridX + 1; x++)
		{
			for (int y = gridY - 1; y <= gridY + 1; y++)
			{
				if (x == gridX && y == gridY)
				{
					continue;
				}
				
				if (!DungeonManager.instance.inGrid(new Vector2(x, y)))
				{
					continue;
				}
				
				if (grid[x, y] == null)
				{
					continue;
				}
				
				grid[x, y].updateSprites(grid);
			}
		}
		
		Destroy(gameObject);
	}
	
	public void updateSprites(DarknessTile[,] grid)
	{
		if (!dark)
		{
			return;
		}
		
		_pureDark = true;
		
		bool topHasLightness = false;
		bool rightHasLightness = false;
		bool bottomHasLightness = false;
		bool leftHasLightness = false;
		
		// An edge dithers only toward an in-grid neighbour that is null; positions outside the
		// grid count as dark.
		if (DungeonManager.instance.inGrid(new Vector2(gridX, gridY + 1)) && grid[gridX, gridY + 1] == null)
		{
			topSprite.sprite = topEdgeDither;
			_pureDark = false;
			topHasLightness = true;
		}
		else
		{
			topSprite.sprite = topEdgeSolid;
		}
		
		if (DungeonManager.instance.inGrid(new Vector2(gridX + 1, gridY)) && grid[gridX + 1, gridY] == null)
		{
			rightSprite.sprite = sideEdgeDither;
			_pureDark = false;
			rightHasLightness = true;
		}
		else
		{
			rightSprite.sprite = sideEdgeSolid;
		}
		
		if (DungeonManager.instance.inGrid(new Vector2(gridX, gridY - 1)) && grid[gridX, gridY - 1] == null)
		{
			bottomSprite.sprite = topEdgeDither;
			_pureDark = false;
			bottomHasLightness = true;
		}
		else
		{
			bottomSprite.sprite = topEdgeSolid;
		}
		
		if (DungeonManager.instance.inGrid(new Vector2(gridX - 1, gridY)) && grid[gridX - 1, gridY] == null)
		{
			leftSprite.sprite = sideEdgeDither;
			_pureDark = false;
			leftHasLightness = true;
		}
		else
		{
			leftSprite.sprite = sideEdgeSolid;
		}
		
		// A corner dithers when either of its two adjoining edges does or when its diagonal
		// neighbour is cleared.
		if (topHasLightness || rightHasLightness || (DungeonManager.instance.inGrid(new Vector2(gridX + 1, gridY + 1)) && grid[gridX + 1, gridY + 1] == null))
		{
			topRightSprite.sprite = cornerDither;
			_pureDark = false;
		}
		else
		{
			topRightSprite.sprite = cornerSolid;
		}
		
		if (bottomHasLightness || rightHasLightness || (DungeonManager.instance.inGrid(new Vector2(gridX + 1, gridY - 1)) && grid[gridX + 1, gridY - 1] == null))
		{
			bottomRightSprite.sprite = cornerDither;
			_pureDark = false;
		}
		else
		{
			bottomRightSprite.sprite = cornerSolid;
		}
		
		if (bottomHasLightness || leftHasLightness || (DungeonManager.instance.inGrid(new Vector2(gridX - 1, gridY - 1)) && grid[gridX - 1, gridY - 1] == null))
		{
			bottomLeftSprite.sprite = cornerDither;
			_pureDark = false;
		}
		else
		{
			bottomLeftSprite.sprite = cornerSolid;
		}
		
		if (topHasLightness || leftHasLightness || (DungeonManager.instance.inGrid(new Vector2(gridX - 1, gridY + 1)) && grid[gridX - 1, gridY + 1] == null))
		{
			topLeftSprite.sprite = cornerDither;
			_pureDark = false;
		}
		else
		{
			topLeftSprite.sprite = cornerSolid;
		}
	}
}
