/*
 * Runs a turn-based grid in which registered pieces act only once every one of them reports ready,
 * and then the whole set advances together. Each turn rebuilds _currentGrid from the pieces' world
 * positions and empties _claimedGrid. Each piece then picks a nextPoint, and these are claimed in
 * list order before moves start and postTurn is called. Both grids are width by height by
 * GRID_DEPTH, so up to three pieces can share a cell, each in the first free depth slot. Removal
 * requests are queued and applied at the start of the next running frame, so they don't alter the
 * piece list while it is being iterated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GridManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so instance is null until this component's Start has run.
    /// </summary>
    protected static GridManager _instance;

    protected const int GRID_DEPTH = 3;
    protected const float CELL_SIZE = 1f;
    protected const float MOVE_SPEED = 5f;

    /// <summary>
    /// _currentGrid records where pieces stand when a turn begins; _claimedGrid records the cells
    /// pieces intend to enter during that turn.
    /// </summary>
    protected GridPiece [,,]_currentGrid;
    protected GridPiece [,,]_claimedGrid;

    /// <summary>
    /// Must be set through gridWidth and gridHeight before Start, because Start sizes both grids
    /// from them; changing them later does not resize the arrays.
    /// </summary>
    protected int _gridWidth;
    protected int _gridHeight;

    public enum GameState
    {
        PAUSE_STATE,
        RUN_STATE,
    }

    protected GameState _currentState = GameState.RUN_STATE;

    public GameState currentState
    {
        get { return _currentState; }
    }

    protected List<GridPiece> _gridPieces = new List<GridPiece>();
    /// <summary>
    /// Filled by removeFromGame and drained at the top of the next running Update.
    /// </summary>
    protected List<GridPiece> _piecesToRemove = new List<GridPiece>();
    
    public bool isPaused
    {
        get { return _currentState == GameState.PAUSE_STATE; }
    }
    
    public static GridManager instance
    {
        get { return _instance; }
    }

    public int gridWidth
    {
        get { return _gridWidth; }
        set { _gridWidth = value; }
    }

    public int gridHeight
    {
        get { return _gridHeight; }
        set {_gridHeight = value; }
    }

    public void addPiece(GridPiece piece)
    {
        _gridPieces.Add(piece);
    }

    void Start()
    {
        _instance = this;
        _currentGrid = new GridPiece[_gridWidth, _gridHeight, GRID_DEPTH];
        _claimedGrid = new GridPiece[_gridWidth, _gridHeight, GRID_DEPTH];
    }

    void Update()
    {
        switch(_currentState)
        {
        // While paused nothing runs, including queued removals, which wait until the state is
        // running again.
        case GameState.PAUSE_STATE:
            break;

        case GameState.RUN_STATE:

            foreach( GridPiece piece in _piecesToRemove)
            {
                // The null check skips entries whose object has already been destroyed.
                if( piece != null)
                {
                    _gridPieces.Remove(piece);
                    Destroy(piece.gameObject);
                }
            }

            _piecesToRemove.Clear();

            // If any single piece is not ready, the whole turn waits, and the check runs again
            // next frame.
            bool allReady = true;
            foreach(GridPiece gp in _gridPieces)
            {
                if(!gp.isTurnReady())
                {
                    allReady = false;
                }
            }

            if(allReady)
            {
                // The current grid is rebuilt from scratch each turn, so it reflects positions
                // after the previous turn's movement.
                constructCurrentGrid();
                constructClaimedGrid();

                foreach(GridPiece gp in _gridPieces)
                {
                    // turnPerformed is cleared for every piece before any piece acts, so
                    // performPieceTurn runs each piece at most once this turn.
                    gp.turnPerformed = false;
                    gp.preTurn();
                }

                // NOTE: We are dealing with the case where there are multiple pieces that will attempt
                // to claim the same point.  Usually this is a bad design, but we can have cases where
                // a piece offensive attack would be "overwritten" by the player doing something stupid,
                // such as bumping or teleporting into an enemy.

                // In this case, we should always claim a spot for the player first.  We can actually
                // abuse this to make sure the Player gets to go first on offense.
                for( int i = 0; i < _gridPieces.Count; ++i)
                {
                    // Indexing with Count re-read on each pass means a piece added during this
                    // loop is also processed, where a foreach would throw on the modified list.
                    GridPiece localPiece = _gridPieces[i];
                    performPieceTurn(localPiece);
                }

                // Movement is a separate pass after all claims, so every piece has chosen its
                // nextPoint before any move begins.
                foreach(GridPiece gp in _gridPieces)
                {
                    performTurnMovement(gp);
                }

                foreach(GridPiece gp in _gridPieces)
                {
                    gp.postTurn();
                }
            }

            break;
        }
    }

    public void performPieceTurn(GridPiece piece)
    {
        // The flag turns a second call in the same turn into a no-op, so calling this for a piece
        // out of list order won't make it act twice.
        if(!piece.turnPerformed)
        {
            piece.turnPerformed = true;
            piece.performTurn();

            // Is it inside of the bounds of the grid?
            if(inGrid(piece.nextPoint))
            {
                // A target outside the grid is simply not claimed; the piece can still be sent
                // there by performTurnMovement.
                bool addedToClaimedGrid = false;

                // Fractional coordinates are truncated, e.g. nextPoint (2.5, 1.0) claims cell (2,
                // 1).
                int x = (int) piece.nextPoint.x;
                int y = (int) piece.nextPoint.y;

                // Earlier pieces in the list take lower depth slots; a fourth claim on one cell
                // finds no free slot.
                for(int i = 0; i < GRID_DEPTH; ++i)
                {
                    if(_claimedGrid[x, y, i] == null)
                    {
                        addedToClaimedGrid = true;
                        _claimedGrid[x, y, i] = piece;
                        break;
                    }
                }

                // PROBLEM
                if(!addedToClaimedGrid)
                {
                    throw new UnityException("Claimed Grid Grid Depth Exceeded!");
                }
            }
        }
    }

    public void performTurnMovement(GridPiece piece)
    {
        // A piece whose nextPoint equals its gridPos gets no move call this turn.
        if(piece.nextPoint != piece.gridPos)
        {
            float moveSpeed = MOVE_SPEED;
            // The target is the cell center, e.g. nextPoint (3, 1) becomes world (3.5, 1.5).
            Vector2 actualPos = toActualCoord(piece.nextPoint);

            piece.moveToPoint(actualPos, moveSpeed);
        }
    }

    public void constructCurrentGrid()
    {
        // Clear it first
        for(int i = 0; i < _gridWidth; ++i)
        {
            for(int j = 0; j < _gridHeight; ++j)
            {
                for(int k = 0; k < GRID_DEPTH; ++k)
                {
                    _currentGrid[i,j,k] = null;
                }
            }
        }

        // Populate it based on our positions
        foreach(GridPiece gp in _gridPieces)
        {
            // The cell comes from world x and y here, not gridPos; e.g. x 2.7, y 0.3 floors to
            // cell (2, 0).
            Vector2 gridCoord = toGridCoord(gp.x, gp.y);

            // Is it inside of the bounds of the grid?
            if(inGrid(gridCoord))
            {
                bool addedToGrid = false;

                int x = (int) gridCoord.x;
                int y = (int) gridCoord.y;

                for(int depth = 0; depth < GRID_DEPTH; ++depth)
                {
                    if(_currentGrid[x, y, depth] == null)
                    {
                        addedToGrid = true;
                        _currentGrid[x, y, depth] = gp;
                        break;
                    }
                }

                // PROBLEM
                if(!addedToGrid)
                {
                    throw new UnityException("Current Grid Grid Depth Exceeded!");
                }
            }
        }
    }

    /// <summary>
    /// Only empties the claimed grid; performPieceTurn refills it as each piece acts.
    /// </summary>
    public void constructClaimedGrid()
    {
        // Clear it first
        for(int i = 0; i < _gridWidth; ++i)
        {
            for(int j = 0; j < _gridHeight; ++j)
            {
                for(int k = 0; k < GRID_DEPTH; ++k)
                {
                    _claimedGrid[i,j,k] = null;
                }
            }
        }
    }

    public void removeFromCurrentGrid(GridPiece piece)
    {
        // Looks the piece up by gridPos, not by world position, and clears only the first matching
        // slot, leaving a null gap that later inserts fill first.
        int x = (int) piece.gridPos.x;
        int y = (int) piece.gridPos.y;
        for(int depth = 0; depth < GRID_DEPTH; ++depth)
        {
            if(_currentGrid[x,y,depth] == piece)
            {
                _currentGrid[x,y,depth] = null;
                return;
            }
        }
    }

    /// <summary>
    /// Iterator method: its body runs only when enumerated, so it reports the grid as it is at that
    /// moment. Empty slots are skipped, and an out-of-bounds point yields an empty sequence.
    /// </summary>
    public IEnumerable<GridPiece> currentGridInhabitants(Vector2 point)
    {
        if(inGrid(point))
        {
            int x = (int) point.x;
            int y = (int) point.y;
            for(int depth = 0; depth < GRID_DEPTH; ++depth)
            {
                if(_currentGrid[x,y,depth] != null)
                {
                    yield return _currentGrid[x,y,depth];
                }
            }
        }
        else
            yield break;
    }
    
    /// <summary>
    /// Mirrors currentGridInhabitants over the claimed grid, so it lists the pieces that intend to
    /// enter the cell this turn.
    /// </summary>
    public IEnumerable<GridPiece> claimedGridInhabitants(Vector2 point)
    {
        if(inGrid(point))
        {
            int x = (int) point.x;
            int y = (int) point.y;
            for(int depth = 0; depth < GRID_DEPTH; ++depth)
            {
                if(_claimedGrid[x,y,depth] != null)
                {
                    yield return _claimedGrid[x,y,depth];
                }
            }
        }
        else
            yield break;
    }

    /// <summary>
    /// Bounds test on raw floats, e.g. (2.5, 0) passes for width 3 while (-0.5, 0) fails.
    /// </summary>
    public bool inGrid(Vector2 point)
    {
        return (
            point.x >= 0 && point.x < _gridWidth &&
            point.y >= 0 && point.y < _gridHeight
        );
    }

    /// <summary>
    /// Floor rather than a cast, so negative positions map to negative cells: x -0.3 becomes -1,
    /// which inGrid then rejects.
    /// </summary>
    public Vector2 toGridCoord(float x, float y)
    {
        return new Vector2( Mathf.Floor(x / CELL_SIZE), Mathf.Floor(y / CELL_SIZE));
    }


    /// <summary>
    /// Adds half a cell so the result is the cell's center; with CELL_SIZE 1 that offset is 0.5.
    /// </summary>
    public Vector2 toActualCoord(Vector2 point)
    {
        return  new Vector2 ( 
            point.x * CELL_SIZE + 0.5f, 
            point.y * CELL_SIZE + 0.5f
        );
    }

    /// <summary>
    /// Only queues the piece; it stays in the list and grid until the next running Update destroys
    /// it.
    /// </summary>
    public void removeFromGame(GridPiece item)
    {
        _piecesToRemove.Add(item);
    }
}
