/*
 * Masks the screen except for a rectangular hole, using four sprites that fill the space from each
 * hole edge out to the main camera's edges. Top and bottom strips span the hole's width. Left and
 * right strips span the full screen height, so they also cover the corners. formHole takes a
 * center and size, formHoleViaBorders takes edge coordinates, and deactivateOverlay hides all four
 * strips.
 */
using UnityEngine;

public class HoleOverlay : MonoBehaviour {
	public SpriteRenderer topSquare;
	public SpriteRenderer rightSquare;
	public SpriteRenderer bottomSquare;
	public SpriteRenderer leftSquare;

	public bool formHoleOnStart = false;
	/// <summary>
	/// Read as top, right, bottom and left edges, in that order, by formHoleViaBorders.
	/// </summary>
	public Vector4 startHoleDimensions;

	void Start() {
		if (formHoleOnStart) {
			formHoleViaBorders(startHoleDimensions.x, startHoleDimensions.y, startHoleDimensions.z, startHoleDimensions.w);
		}
	}

	public void formHole(float x, float y, float width, float height) {
		transform.localPosition = new Vector3(x,y,transform.localPosition.z);
		float halfWidth = width / 2.0f;
		float halfHeight = height / 2.0f;
		// orthographicSize is the camera's half height, and multiplying by aspect gives its half
		// width. These bounds assume the camera is centered at the origin.
		float camLeft = -Camera.main.orthographicSize * Camera.main.aspect;
		float camRight = Camera.main.orthographicSize * Camera.main.aspect;
		float camBottom = -Camera.main.orthographicSize;
		float camTop = Camera.main.orthographicSize;
		
		// Scale values are used as world lengths. For example, with orthographicSize 5 and a hole
		// at y 1 with height 2, the top strip gets 5 - (1 + 1) = 3 and the bottom strip gets (1 -
		// 1) - (-5) = 5.
		float topChildYScale = camTop - (halfHeight + y);
		float rightChildXScale = camRight - (halfWidth + x);
		float bottomChildYScale = (y + -halfHeight) - camBottom;
		float leftChildXScale = (x + -halfWidth) - camLeft;
		
		topSquare.transform.localPosition = new Vector3(0.0f,halfHeight,topSquare.transform.localPosition.z);
		// Side strips are placed at local y -y, which cancels the overlay's own y so they stay
		// vertically centered on the screen.
		rightSquare.transform.localPosition = new Vector3(halfWidth,-y,rightSquare.transform.localPosition.z);
		bottomSquare.transform.localPosition = new Vector3(0.0f,-halfHeight,bottomSquare.transform.localPosition.z);
		leftSquare.transform.localPosition = new Vector3(-halfWidth,-y,leftSquare.transform.localPosition.z);
		
		const float widthFactor = 1.0f;
		
		topSquare.transform.localScale = new Vector3(widthFactor*width,topChildYScale,1.0f);
		rightSquare.transform.localScale = new Vector3(rightChildXScale,2.0f*camTop,1.0f);
		bottomSquare.transform.localScale = new Vector3(widthFactor*width,bottomChildYScale,1.0f);
		leftSquare.transform.localScale = new Vector3(leftChildXScale,2.0f*camTop,1.0f);
		
		topSquare.enabled = true;
		rightSquare.enabled = true;
		bottomSquare.enabled = true;
		leftSquare.enabled = true;
	}

	public void formHoleViaBorders(float top, float right, float bottom, float left) {
		// The hole's center is the midpoint of its borders. For example, top 3 and bottom -1 give
		// y 1.
		float x = (right + left) / 2.0f;
		float y = (top + bottom) / 2.0f;
		float camLeft = -Camera.main.orthographicSize * Camera.main.aspect;
		float camRight = Camera.main.orthographicSize * Camera.main.aspect;
		float camBottom = -Camera.main.orthographicSize;
		float camTop = Camera.main.orthographicSize;
		
		float topChildYScale = camTop - top;
		float rightChildXScale = camRight - right;
		float bottomChildYScale = bottom - camBottom;
		float leftChildXScale = left - camLeft;

		transform.localPosition = new Vector3(x,y,transform.localPosition.z);
		// Unlike formHole, this sets the strips' world positions: they sit on the border lines,
		// and the side strips are at world y 0.
		topSquare.transform.position = new Vector3(x,top,topSquare.transform.position.z);
		rightSquare.transform.position = new Vector3(right,0.0f,rightSquare.transform.position.z);
		bottomSquare.transform.position = new Vector3(x,bottom,bottomSquare.transform.position.z);
		leftSquare.transform.position = new Vector3(left,0.0f,leftSquare.transform.position.z);

		float width = right - left;
		
		topSquare.transform.localScale = new Vector3(width,topChildYScale,1.0f);
		rightSquare.transform.localScale = new Vector3(rightChildXScale,2.0f*camTop,1.0f);
		bottomSquare.transform.localScale = new Vector3(width,bottomChildYScale,1.0f);
		leftSquare.transform.localScale = new Vector3(leftChildXScale,2.0f*camTop,1.0f);
		
		topSquare.enabled = true;
		rightSquare.enabled = true;
		bottomSquare.enabled = true;
		leftSquare.enabled = true;
	}

	public void deactivateOverlay() {
		topSquare.enabled = false;
		rightSquare.enabled = false;
		bottomSquare.enabled = false;
		leftSquare.enabled = false;
	}
}
