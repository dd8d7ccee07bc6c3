/*
 * Tracks which path grid cell the player stands in and answers grid queries around it. Start
 * stores the component in a static field, so Get returns null until one has started, and the last
 * one started wins. Each allowed update asks pathCurrent to turn the player's world position into
 * a column and row, kept in playerColumn and playerRow. These hold -1 until first written. The
 * query methods read those stored values or scan pathCurrent from a given cell. With no path set,
 * they return false, null or the input unchanged.
 */
using UnityEngine;

public class MapManager : BasicObject 
{
	static MapManager instance;

	public PathManager pathCurrent;

	public int playerRow = -1;
	public int playerColumn = -1;

	public bool debugPlayerLocation;

	static public MapManager Get()
	{
		return instance;
	}
	
	void Start() 
	{	
		StartBase();

		instance = this;
	}

	void Update() 
	{
		if (!UpdateBase())
			return;

		UpdatePlayerPath();
	}

	void UpdatePlayerPath()
	{
		if (pathCurrent == null)
			return;

		PlayerController player = PlayerController.Get();
		if (player == null)
			return;

		// The ref arguments receive the rounded cell even when it lies off the grid. When the grid
		// is empty, SetCollidingCell returns before writing them, so the last values stay.
		pathCurrent.SetCollidingCell(player.transform.position, ref playerColumn, ref playerRow, debugPlayerLocation);
	}

	public void SetPathCurrent(PathManager newPath)
	{
		pathCurrent = newPath;
	}

	public bool PlayerIsInCell(int column, int row)
	{
		if (column != playerColumn)
			return false;
		if (row != playerRow)
			return false;

		return true;
	}

	public bool PlayerIsInAvailableCell()
	{
		if (pathCurrent == null)
			return false;

		return pathCurrent.CellIsAvailable(playerColumn, playerRow);
	}

	public bool PlayerIsOnRange()
	{
		if (pathCurrent == null)
			return false;

		return pathCurrent.CellIsOnRange(playerColumn, playerRow);
	}

	/// <summary>
	/// Returns the player's transform only when the stored cell matches. Unless
	/// checkInsideNotAvailableCells is true, that cell must also be available.
	/// </summary>
	public Transform GetPlayerLocationIfIsInCell(int column, int row, bool checkInsideNotAvailableCells)
	{
		if (!PlayerIsInCell(column, row))
			return null;

		if (!checkInsideNotAvailableCells && !PlayerIsInAvailableCell())
			return null;

		PlayerController player = PlayerController.Get();
		if (player == null)
			return null;

		return player.transform;
	}

	/// <summary>
	/// Walks left from the cell before the start and stops at the first unavailable cell or at
	/// column 0. The start cell only has to be on the grid, not available. Example: a row marked A
	/// A U A A A, starting at column 5, checks 4 and 3, then breaks on 2 and returns 3.
	/// </summary>
	public int GetFarthestAvailableCellColumnFromLeft(int column, int row)
	{
		if (pathCurrent == null)
			return column;

		if (!pathCurrent.CellIsOnRange(column, row))
			return column;

		int farthestColumn = column;
		// for each column from left
		for (int i = column - 1; i >= 0; --i)
		{
			if (!pathCurrent.CellIsAvailable(i, row))
				break;

			farthestColumn = i;
		}
		return farthestColumn;
	}

	public int GetFarthestAvailableCellColumnFromRight(int column, int row)
	{
		if (pathCurrent == null)
			return column;

		if (!pathCurrent.CellIsOnRange(column, row))
			return column;

		// The upper bound comes from row 0's cell count, the same count CellIsOnRange uses.
		int columnMax = pathCurrent.GetColumnsLength();
		int farthestColumn = column;
		// for each column from right
		for (int i = column + 1; i < columnMax; ++i)
		{
			if (!pathCurrent.CellIsAvailable(i, row))
				break;
			
			farthestColumn = i;
		}
		return farthestColumn;
	}

	/// <summary>
	/// "Up" means lower row indices. PathManager.CreateCells places row 0 at the highest z and each
	/// later row further along -z.
	/// </summary>
	public int GetFarthestAvailableCellRowFromUp(int column, int row)
	{
		if (pathCurrent == null)
			return row;

		if (!pathCurrent.CellIsOnRange(column, row))
			return row;

		int farthestRow = row;
		// for each row from up
		for (int i = row - 1; i >= 0; --i)
		{
			if (!pathCurrent.CellIsAvailable(column, i))
				break;
			
			farthestRow = i;
		}
		return farthestRow;
	}

	public int GetFarthestAvailableCellRowFromDown(int column, int row)
	{
		if (pathCurrent == null)
			return row;

		if (!pathCurrent.CellIsOnRange(column, row))
			return row;

		// Rows beyond the last one fail CellIsAvailable anyway; rowMax just ends the loop at the
		// grid edge.
		int rowMax = pathCurrent.GetRowsLength();
		int farthestRow = row;
		// for each row from down
		for (int i = row + 1; i < rowMax; ++i)
		{
			if (!pathCurrent.CellIsAvailable(column, i))
				break;
			
			farthestRow = i;
		}
		return farthestRow;
	}
}
