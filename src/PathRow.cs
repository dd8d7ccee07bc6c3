/*
 * Fills one row of the path grid. It first gathers the specific cells whose z equals this row's z
 * exactly. For each column position it reuses a gathered cell with the same exact x, or else
 * instantiates a prefab chosen by position. Each cell is then renamed, parented to the row and
 * stored. Because the float comparisons are exact, specific cells must sit on grid positions to be
 * picked up.
 */
using UnityEngine;

public class PathRow : BasicObject 
{
	public PathCell[] cells;

	void Start() 
	{	
		StartBase();
	}

	void Update() 
	{
		if (!UpdateBase())
			return;
	}

	public void CreateCells(PathManager.CellsToGenerate cellsToGenerate, int quantity, float size, PathCell[] specificCells, int currentRow, int rowsQuantity)
	{
		this.cells = new PathCell[quantity];

		Vector3 newCellPosition = V3.Set(this.transform.position);


		// Make a Specific Cell Array with the specific cells in this row
		PathCell[] specificCellsAux = new PathCell[0];
		PathCell[] specificCellsInThisRow = new PathCell[0];
		for (int i = 0; i < specificCells.Length; ++i)
		{
			if (specificCells[i] == null)
				continue;

			Vector3 specificPosition = specificCells[i].transform.position;
			if (specificPosition.z != newCellPosition.z)
				continue;

			// Grows the row's list by one for each match, through an auxiliary copy, keeping the
			// input order.
			specificCellsAux = new PathCell[specificCellsAux.Length + 1];
			for (int j = 0; j < specificCellsInThisRow.Length; ++j)
				specificCellsAux[j] = specificCellsInThisRow[j];
			specificCellsAux[specificCellsAux.Length - 1] = specificCells[i];

			// Copy back to the row array
			specificCellsInThisRow = new PathCell[specificCellsAux.Length];
			for (int j = 0; j < specificCellsInThisRow.Length; ++j)
				specificCellsInThisRow[j] = specificCellsAux[j];
		}


		// for each cell
		for (int i = 0; i < this.cells.Length; ++i)
		{
			// Evaluate Specific
			PathCell cell = null;
			for (int j = 0; j < specificCellsInThisRow.Length; ++j)
			{
				// The first specific cell in the list at this x wins, and later duplicates at the
				// same spot are ignored.
				if (specificCellsInThisRow[j].transform.position.x == newCellPosition.x)
				{
					cell = specificCellsInThisRow[j];
					break;
				}
			}


			// If there is no Specific cell
			if (cell == null)
			{
				PathCell cellGenerated = null;

				// if is in the first collumn
				if (i <= 0 && cellsToGenerate.borderLeft != null)
					cellGenerated = cellsToGenerate.borderLeft;
				// if is in the last collumn
				else if (i >= this.cells.Length - 1 && cellsToGenerate.borderRight != null)
					cellGenerated = cellsToGenerate.borderRight;

				// if is in the first row
				else if (currentRow <= 0 && cellsToGenerate.borderUp != null)
					cellGenerated = cellsToGenerate.borderUp;
				// if is in the last row
				else if (currentRow >= rowsQuantity - 1 && cellsToGenerate.borderDown != null)
					cellGenerated = cellsToGenerate.borderDown;

				// if there is no walls
				else
				{
					cellGenerated = cellsToGenerate.basic;
					if (cellsToGenerate.frameCenter != null && cellsToGenerate.frameCenterDetection != null)
					{
						for (int j = 0; j < specificCells.Length; ++j)
						{
							if (specificCells[j] == null)
								continue;
							
							if (specificCells[j].cellStyle != cellsToGenerate.frameCenterDetection.cellStyle)
								continue;
							
							Vector3 specificPosition = specificCells[j].transform.position;
							// The match covers the eight positions around this one: the row above,
							// the same row or the row below, at one column left or right, or
							// directly above or below. The position itself is excluded. The search
							// runs over all specific cells, not just this row's. Example: with
							// size 2 and a frame-style cell at x 4, z -2, a basic cell at x 2, z 0
							// becomes frameCenter.
							if (specificPosition.z == newCellPosition.z - size || specificPosition.z == newCellPosition.z || specificPosition.z == newCellPosition.z + size)
								if (specificPosition.x == newCellPosition.x - size || specificPosition.x == newCellPosition.x + size || (specificPosition.z != newCellPosition.z && specificPosition.x == newCellPosition.x))
							{
								cellGenerated = cellsToGenerate.frameCenter;
								break;
							}
						}
					}
				}

				cell = Object.Instantiate(cellGenerated, newCellPosition, this.transform.rotation) as PathCell;
			}


			// Specific cells are renamed and reparented too, so a cell placed in the scene moves
			// under this row with a name such as Row05Cell03.
			cell.name = this.name + "Cell";
			// if i is less than ten, add 0
			if (i < 10)
				cell.name += 0;
			cell.name += i;
			cell.transform.parent = this.transform;

			this.cells[i] = cell;

			// Advances one cell width along x; the specific-cell matching compares against this
			// running position.
			newCellPosition = V3.AddX(newCellPosition, size);
		}
	}
}
