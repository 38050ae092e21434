/*
 * Lays out nine sprite pieces around a rectangle so a window of any size can be built from fixed
 * corner and edge art. sizeWindow takes the inner size in world units and stretches the center
 * fill and the four edges by that size times CameraResize.PTMRatio. It places each edge and corner
 * just outside the inner rectangle, offset by half of its rendered size, and stores the outer size
 * including the borders. Start calls it once with the inspector size when sizeOnStart is set.
 */
using UnityEngine;

public class NineSliceWindow : MonoBehaviour
{
    public SpriteRenderer topLeftCorner;
    public SpriteRenderer topBorder;
    public SpriteRenderer topRightCorner;

    public SpriteRenderer rightBorder;

    public SpriteRenderer bottomRightCorner;
    public SpriteRenderer bottomBorder;
    public SpriteRenderer bottomLeftCorner;

    public SpriteRenderer leftBorder;

    public SpriteRenderer centerFill;

    public bool sizeOnStart = false;
    public float startWidth;
    public float startHeight;

    /// <summary>
    /// Outer size in world units, including the border thickness on both sides. Set only by
    /// sizeWindow.
    /// </summary>
    protected float _totalWidth;
    protected float _totalHeight;
    public float totalWidth { get { return _totalWidth; } }
    public float totalHeight { get { return _totalHeight; } }

    void Start()
    {
        if( sizeOnStart )
        {
            sizeWindow( startWidth, startHeight );
        }
    }

    public void sizeWindow( float windowWidth, float windowHeight )
    {
        // window width and height are in world units
        float totalWidth = windowWidth * CameraResize.PTMRatio;
        float totalHeight = windowHeight * CameraResize.PTMRatio;

        // size and center the fill
        centerFill.transform.localScale = new Vector3( totalWidth, totalHeight, 1.0f );
        centerFill.transform.localPosition = Vector3.zero;

        // bounds.extents is half of the rendered size. The edge is placed that far beyond the
        // fill's edge, so its inner side touches the fill. For example, with windowHeight 4 and an
        // edge 0.5 tall, topDY is 0.25, the center is at 2.25, and the edge spans 2 to 2.5.
        float topDY = topBorder.bounds.extents.y;
        topBorder.transform.localScale = new Vector3( totalWidth, 1.0f, 1.0f );
        topBorder.transform.localPosition = new Vector3( 0.0f, windowHeight / 2.0f + topDY, 0.0f );

        // The vertical edges are stretched in y only and keep their unscaled width, so rightDX is
        // the same before and after the rescale.
        float rightDX = rightBorder.bounds.extents.x;
        rightBorder.transform.localScale = new Vector3( 1.0f, totalHeight, 1.0f );
        rightBorder.transform.localPosition = new Vector3( windowWidth / 2.0f + rightDX, 0.0f, 0.0f );

        float bottomDY = bottomBorder.bounds.extents.y;
        bottomBorder.transform.localScale = new Vector3( totalWidth, 1.0f, 1.0f );
        bottomBorder.transform.localPosition = new Vector3( 0.0f, -windowHeight / 2.0f - bottomDY, 0.0f );

        float leftDX = leftBorder.bounds.extents.x;
        leftBorder.transform.localScale = new Vector3( 1.0f, totalHeight, 1.0f );
        leftBorder.transform.localPosition = new Vector3( -windowWidth / 2.0f - leftDX, 0.0f, 0.0f );

        // Corners keep their scale and are pushed out by both half-extents, so each one sits
        // diagonally outside the fill where two edges meet.
        float topRightCornerDY = topRightCorner.bounds.extents.y;
        float topRightCornerDX = topRightCorner.bounds.extents.x;
        topRightCorner.transform.localPosition = new Vector3( windowWidth / 2.0f + topRightCornerDX, windowHeight / 2.0f + topRightCornerDY, 0.0f );

        float bottomRightCornerDY = bottomRightCorner.bounds.extents.y;
        float bottomRightCornerDX = bottomRightCorner.bounds.extents.x;
        bottomRightCorner.transform.localPosition = new Vector3( windowWidth / 2.0f + bottomRightCornerDX, -windowHeight / 2.0f - bottomRightCornerDY, 0.0f );

        float bottomLeftCornerDY = bottomLeftCorner.bounds.extents.y;
        float bottomLeftCornerDX = bottomLeftCorner.bounds.extents.x;
        bottomLeftCorner.transform.localPosition = new Vector3( -windowWidth / 2.0f - bottomLeftCornerDX, -windowHeight / 2.0f - bottomLeftCornerDY, 0.0f );

        float topLeftCornerDY = topLeftCorner.bounds.extents.y;
        float topLeftCornerDX = topLeftCorner.bounds.extents.x;
        topLeftCorner.transform.localPosition = new Vector3( -windowWidth / 2.0f - topLeftCornerDX, windowHeight / 2.0f + topLeftCornerDY, 0.0f );

        // For example, windowWidth 6 with leftDX and rightDX of 0.25 each gives an outer width of
        // 7.
        _totalWidth = windowWidth + 2.0f * leftDX + 2.0f * rightDX;
        _totalHeight = windowHeight + 2.0f * topDY + 2.0f * bottomDY;
    }
}
