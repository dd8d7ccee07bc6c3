/*
 * Holds the path grid as rows of PathRow, each with a cells array, indexed [row][column].
 * CreateCells builds it: rows run along -z from this transform and cells run along +x. Cells in
 * cellsSpecific are used in place of generated ones where they fall on grid positions.
 * SetCollidingCell maps a world position to a column and row measured from cell [0][0]. The range
 * and availability queries guard indices with CellIsOnRange, which reads the column count from row
 * 0.
 */
using UnityEngine;

public class PathManager : BasicObject 
{
	public PathRow rowBase;

	public float cellSize = 2f;
	public int rowsQuantity = 47;
	public int columnsQuantity = 41;

	public PathRow[] cellRows;

	public CellsToGenerate cellsToGenerate;
	[System.Serializable]
	public class CellsToGenerate
	{
		public PathCell basic;
		public PathCell borderLeft;
		public PathCell borderRight;
		public PathCell borderUp;
		public PathCell borderDown;
		public PathCell frameCenter;
		public PathCell frameCenterDetection;
	}

	public PathCell[] cellsSpecific;

	void Start() 
	{	
		StartBase();
	}

	void Update() 
	{
		if (!UpdateBase())
			return;
	}

	public void AddSpecificCell(PathCell newSpecificCell)
	{
		// Copies the current array aside, reallocates it one longer, copies back and appends the
		// new cell last, preserving the order of registration.
		PathCell[] newSpecificCells = new PathCell[this.cellsSpecific.Length];
		for (int i = 0; i < newSpecificCells.Length; ++i)
			newSpecificCells[i] = this.cellsSpecific[i];

		this.cellsSpecific = new PathCell[newSpecificCells.Length + 1];
		for (int i = 0; i < newSpecificCells.Length; ++i)
			this.cellsSpecific[i] = newSpecificCells[i];
		
		this.cellsSpecific[this.cellsSpecific.Length - 1] = newSpecificCell;
	}

	public void CreateCells()
	{
		if (this.rowBase == null)
			return;
		if (this.cellsToGenerate == null)
			return;

		this.cellRows = new PathRow[this.rowsQuantity];

		Vector3 newRowPosition = V3.Set(this.transform.position);
		// Shifts left by half the row width. For odd counts, the extra half cell puts the middle
		// cell on this transform's x. Example: with 41 columns of size 2, x starts at -41 + 1 =
		// -40, so column 20 sits at 0.
		newRowPosition = V3.AddX(newRowPosition, -(this.columnsQuantity * this.cellSize / 2));
		// if collumns quantity is not pair
		if (this.columnsQuantity % 2 != 0)
			newRowPosition = V3.AddX(newRowPosition, this.cellSize / 2);

		//for each row
		for (int i = 0; i < this.cellRows.Length; ++i)
		{
			this.cellRows[i] = Object.Instantiate(this.rowBase, newRowPosition, this.transform.rotation) as PathRow;
			this.cellRows[i].name = "Row";
			// if i is less than ten, add 0
			if (i < 10)
			this.cellRows[i].name += 0;
			this.cellRows[i].name += i;

			this.cellRows[i].transform.parent = this.transform;
			// Passes the row index and total row count so PathRow can pick the up and down border
			// prefabs for the first and last rows.
			this.cellRows[i].CreateCells(this.cellsToGenerate, this.columnsQuantity, this.cellSize, this.cellsSpecific, i, this.cellRows.Length);

			newRowPosition = V3.AddZ(newRowPosition, -this.cellSize);
		}
	}

	public int GetColumnsLength()
	{
		// Every row built by CreateCells has columnsQuantity cells, so row 0 stands for all rows.
		if (this.cellRows.Length <= 0)
			return 0;

		if (this.cellRows[0] == null)
			return 0;
		
		return this.cellRows[0].cells.Length;
	}

	public int GetRowsLength()
	{
		return this.cellRows.Length;
	}

	public bool CellIsOnRange(int column, int row)
	{
		if (column < 0)
			return false;

		if (column >= this.GetColumnsLength())
			return false;

		if (row < 0)
			return false;
		
		if (row >= this.cellRows.Length)
			return false;

		return true;
	}

	/// <summary>
	/// Rounds the offset from cell [0][0] into grid steps, with z inverted because rows advance
	/// along -z. Example: cell [0][0] at x -40, z 0, size 2, and the object at x -33.2, z -9.1. The
	/// offsets are 6.8 and -9.1, giving column round(3.4) = 3 and row round(4.55) = 5. The results
	/// are not clamped, so callers check CellIsOnRange.
	/// </summary>
	public void SetCollidingCell(Vector3 objectPosition, ref int column, ref int row, bool showDebug)
	{
		int rowMax = this.cellRows.Length;
		if (rowMax <= 0)
			return;

		if (this.cellRows[0] == null)
			return;

		int columnMax = this.GetColumnsLength();
		if (columnMax <= 0)
			return;

		PathCell referenceCell = this.cellRows[0].cells[0];

		if (referenceCell == null)
			return;

		Vector3 basePosition = V3.Set(referenceCell.transform.position);
		Vector3 auxPosition = V3.AddXYZ(objectPosition, -basePosition.x, -basePosition.y, -basePosition.z);

		column = Mathf.RoundToInt(auxPosition.x / this.cellSize);
		row = Mathf.RoundToInt(-auxPosition.z / this.cellSize);

		// Debug
		if (showDebug)
		{
			// Clamps only the copy used for debugging, so an off-grid position lights the nearest
			// edge cell while the ref outputs keep the raw values.
			int debugRow = row;
			if (debugRow < 0)
				debugRow = 0;
			else if (debugRow >= rowMax)
				debugRow = rowMax - 1;

			int debugColumn = column;
			if (debugColumn < 0)
				debugColumn = 0;
			else if (debugColumn >= columnMax)
				debugColumn = columnMax - 1;
			
			this.TurnOnCellDebug(debugColumn, debugRow, true);
		}

		this.TurnOnCellDebug(column, row, false);
	}

	public void TurnOnCellDebug(int column, int row, bool showDebug)
	{
		if (!showDebug)
			return;

		// Clamps to the grid so an out-of-range request lights the nearest edge cell instead of
		// indexing outside the arrays.
		if (row < 0)
			row = 0;
		else
		{
			int rowMax = this.cellRows.Length;
			if (row >= rowMax)
				row = rowMax - 1;
		}

		if (column < 0)
			column = 0;
		else
		{
			int columnMax = this.GetColumnsLength();
			if (column >= columnMax)
				column = columnMax - 1;
		}

		if (this.cellRows[row].cells[column] == null)
			return;
		// Show debug cell
		this.cellRows[row].cells[column].TurnDebug(true);
	}

	public Vector3 GetCellPosition(int column, int row)
	{
		if (!this.CellIsOnRange(column, row))
			return Vector3.zero;

		return this.cellRows[row].cells[column].transform.position;
	}

	public PathCell GetCell(int column, int row)
	{
		if (!this.CellIsOnRange(column, row))
			return null;
		
		return this.cellRows[row].cells[column];
	}

	public PathCell GetCellIfAvailable(int column, int row)
	{
		PathCell cell = this.GetCell(column, row);
		if (cell == null)
			return null;

		if (cell.cellType == PathCell.PathCellType.Unavailable)
			return null;

		return cell;
	}

	public bool CellIsAvailable(int column, int row)
	{
		if (!this.CellIsOnRange(column, row))
			return false;
		
		return this.cellRows[row].cells[column].cellType == PathCell.PathCellType.Available;
	}
}
