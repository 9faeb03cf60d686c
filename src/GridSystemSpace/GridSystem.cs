using UnityEngine;
using System.Collections.Generic;
using GridSystemSpace;

namespace GridSystemSpace {
	/// <summary>
	/// One cell; ownedGridObject is null while the cell is free.
	/// </summary>
	[System.Serializable]
	public class Grid {
		public int row, col;
		public GridObject ownedGridObject = null;
		
		public Grid(int row, int col, GridObject ownedGridObject) {
			this.row = row;
			this.col = col;
			this.ownedGridObject = ownedGridObject;
		}
	}
}

/// <summary>
/// A numRows by numCols grid spread between the four marker points; row 0 is at pt_down and the row
/// count grows toward pt_up.
/// </summary>
public class GridSystem : MonoBehaviour {
	
	public string ID;
	
	// number of grids
	public int numRows = 1, numCols = 1;
	
	// dimension of grid
	[HideInInspector]
	public float gridWidth = 1f;
	[HideInInspector]
	public float gridHeight = 1f;
	
	// area dimension of the grid system
	public Transform pt_left, pt_right, pt_up, pt_down;
	private float _areaWidth, _areaHeight;
	
	
	public enum AutoGenerateUnavailableGridsMode {
		None,
		CenterGrids
		
	}
	public AutoGenerateUnavailableGridsMode autoGenUnavailableGridsMode;
	
	// prefabs
	public Transform p_gridWall, p_grid1, p_grid2; // use two different grids in case we wanna color it in a checkerboard pattern
	private GameObject[,] _gridHolders;
	
	// auxilarities
	public Color defaultGridColor = new Color(1, 1, 1, 0.5f);
	/// <summary>
	/// Cells listed here are never available, whether or not an object owns them.
	/// </summary>
	public List<Grid> unavailableGrids = new List<Grid>(); // whether a specific grid is supported for occupation
	private Grid[,] _grids;
	/// <summary>
	/// Maps each placed non-permeable object to its top-left cell, so unregistering can find the
	/// same cells again.
	/// </summary>
	private Dictionary<GridObject, Grid> _registeredTopLeftGrids = new Dictionary<GridObject, Grid>(); // to store those grid objects, so that, when calling unregister, I can remove them
	
	public bool initAtWake;
	
	// Use this for initialization
	public void Start () {
		if(initAtWake) {
			init (null);
		}
	}
	
	public void init(int nRows, int nCols, float ptLeft, float ptRight, float ptTop, float ptBottom, Grid[,] clonedGrids) {
		// Only x or z of each marker is set; the other axes are zeroed.
		pt_left.position = new Vector3(ptLeft, 0f, 0f);
		pt_right.position = new Vector3(ptRight, 0f, 0f);
		pt_up.position = new Vector3(0f, 0f, ptTop);
		pt_down.position = new Vector3(0f, 0f, ptBottom);
		
		init (nRows, nCols, clonedGrids);
	}
	
	public void init(int nRows, int nCols, Grid [,] clonedGrids) {
		numRows = nRows;
		numCols = nCols;
		init(clonedGrids);
	}
	
	public void init(Grid[,] clonedGrids) {
		computeAreaDimension();
		populateGrids(clonedGrids);
	}
	
	public void computeAreaDimension() {
		_areaWidth = pt_right.position.x - pt_left.position.x;
		_areaHeight = pt_up.position.z - pt_down.position.z;
	}
	
	public void populateGrids(Grid[,] clonedGrids) {
		// A 10 unit width with 5 columns gives cells 2 wide, and the first cell center is 1 past
		// pt_left.
		gridWidth = _areaWidth / numCols;
		gridHeight = _areaHeight / numRows;
		
		_grids = new Grid[numRows, numCols];
		_gridHolders = new GameObject[numRows, numCols];
		
		float startZ, startX;
		
		// will be in the center of the first tile
		startX = pt_left.position.x + gridWidth * 0.5f;
		startZ = pt_down.position.z + gridHeight * 0.5f;
		
		for(int i = 0; i < numRows; i ++) {
			for(int j = 0; j < numCols; j ++) {
				// Cloned cells are reused where the given array covers the index; cells outside it
				// start empty.
				if(clonedGrids != null && clonedGrids.GetLength(0) > i && clonedGrids.GetLength(1) > j) {
					_grids[i, j] = clonedGrids[i, j];
				}
				else {
					_grids[i, j] = new Grid(i, j, null);
				}
				
				// each grid is to tell the position of the ground
				Transform p_grid;
				// Even-sum indices get p_grid1 and the rest p_grid2, giving a checkerboard.
				if(i % 2 == 0 && j % 2 == 0 || i % 2 == 1 && j % 2 == 1) {
					p_grid = p_grid1;
				}
				else {
					p_grid = p_grid2;
				}
				
				// Placed 0.02 below the system so the tile does not z-fight with objects resting
				// at that height.
				Transform grid = Instantiate(p_grid, new Vector3(startX + j * gridWidth, transform.position.y - 0.02f, startZ + i * gridHeight), Quaternion.identity) as Transform;
				grid.localScale = new Vector3(gridWidth, 1f, gridHeight); // YZ mapped to ZX planes so the height is mapped to Z axis
				grid.parent = transform;
				
				// maintain a reference to this grid holder, useful when we want to switch its material to make it translucent when selecting grid)
				_gridHolders[i, j] = grid.gameObject;
			}
		}
		
		// generate unavailable grids
		switch(autoGenUnavailableGridsMode) {
			case AutoGenerateUnavailableGridsMode.CenterGrids:
				for(int i = 0; i < numRows; i ++) {
					for(int j = 0; j < numCols; j ++) {
						// Every cell not on the outer edge is blocked; on a 4 by 4 grid that is
						// the middle four.
						if(i != 0 && i != numRows - 1 && j != 0 && j != numCols - 1) {
							Grid grid = new Grid(i, j, null);
							// Entries are appended to the list, so calling populateGrids again
							// adds duplicates.
							unavailableGrids.Add(grid);
						}
					}
				}
				break;
		}
		
		// color the unavailable grids
		for(int i = 0; i < unavailableGrids.Count; i ++) {
			setGridHolderColor(_gridHolders[unavailableGrids[i].row, unavailableGrids[i].col], false);
		}
	}
	
	//--------------------
	// GridObject register & display
	//--------------------
	/**
	 * Since, we need to keep track of the grid that each grid object is attached to,
	 * we need a method to "unregister" a grid object. It is another way of telling
	 * grid system to unset those belonging grids.s 
	 */ 
	public void unregisterGridObject(GridObject go) {
		if(_registeredTopLeftGrids.ContainsKey(go)) {
			// Relies on the object's current rotation and stored top-left cell still matching
			// those used when it was registered.
			Grid[] alreadyOccupyingGrids = areGridsAvailable(go, go.rotationState, _registeredTopLeftGrids[go].row, _registeredTopLeftGrids[go].col);
			
			if(alreadyOccupyingGrids != null) {
				unregisterGridObjectInGrids(go, alreadyOccupyingGrids);
			}
			else {
				Debug.Log("...registered grids contain conflicting data");
			}
		}
	}
	
	// will be called from setGridObjectToGrids, since we need the occupyingGrids in GridObject to decide which grids should be unregistered.
	void unregisterGridObjectInGrids(GridObject go, Grid[] targetGrids) {
		if(_registeredTopLeftGrids.ContainsKey(go)) {
			// Cells are cleared only if the object was registered, so permeable objects never
			// clear cells here.
			_registeredTopLeftGrids.Remove(go);
			for(int i = 0; i < targetGrids.Length; i ++) {
				targetGrids[i].ownedGridObject = null;
			}
		}
	}
	
	/**
	 * Invoked from the outside. The movement of grid object is here handled by the grid object themselves.
	 * They only notify the Grid system of their position, then the grids will set the position unto them.
	 * 
	 * Will return bool for whether the grid object is successfully set on the grids.
	 */ 
	public bool setGridObjectToGrids(GridObject go) {
		Grid nearestGrid = getNearestGrid(go);
		return setGridObjectToGrids(go, nearestGrid.row, nearestGrid.col);
	}
	public bool setGridObjectToGrids(GridObject go, int topLeftRow, int topLeftCol) {
		Grid[] targetGrids = areGridsAvailable(go, go.rotationState, topLeftRow, topLeftCol);
		
		if(targetGrids != null) {
			if(!go.isPermeable) {
				// The old cells are freed before the new ones are taken, so an object moving onto
				// cells overlapping its old ones keeps them.
				if(go.occupyingGrids.Length != 0) { // needs unregister
					unregisterGridObjectInGrids(go, go.occupyingGrids);
				}
				
				// assign grids to it
				_registeredTopLeftGrids[go] = _grids[topLeftRow, topLeftCol];
				for(int i = 0; i < targetGrids.Length; i ++) {
					targetGrids[i].ownedGridObject = go;
				}
			}
			
			// Set for permeable objects too, though they never own cells.
			go.occupyingGrids = targetGrids;
			return true;
		}
		
		return false;
	}
	
	/**
	 * Attach the grid object to the nearest grid
	 * 
	 * Will return the grids that will be occupied
	 */ 
	public Grid[] attachGridObjectToNearestGrid(GridObject go, float posY, bool showGridsAvailable) {
		Grid nearestGrid = getNearestGrid(go);
		// Places the object at the center of the nearest cell, then pins its height to posY.
		go.transform.position = getGridPosition(nearestGrid);
		
		go.transform.position = new Vector3(go.transform.position.x, posY, go.transform.position.z);
		
		if(showGridsAvailable) {
			// check whether it is occupied
			// prepare to change colors
			// coloring is only useful in the constructor, not effective at all in other uses.
			Grid[] targetGrids = areGridsAvailable(go, go.rotationState, nearestGrid.row, nearestGrid.col);
			
			if(targetGrids != null) {
				foreach(Grid grid in targetGrids) {
					setGridHolderColor(_gridHolders[grid.row, grid.col], true);
				}
				
				return targetGrids;
			}
			else {
				List<Grid> colorGrids = new List<Grid>();
				
				int[] adjustedRowCol = getAdjustedGridObjectGridNumbers(go, go.rotationState);
				
				for(int i = 0; i < adjustedRowCol[0]; i ++) {
					// Rows are counted downward from the top-left cell, columns to the right.
					int gridRow = nearestGrid.row - i;
					
					// Only cells inside the grid are tinted red; parts of the footprint off the
					// grid are skipped.
					if(gridRow < 0) continue;
					
					for(int j = 0; j < adjustedRowCol[1]; j ++) {
						int gridCol = nearestGrid.col + j;
						
						if(gridCol > numCols - 1) continue;
						
						colorGrids.Add(_grids[gridRow,gridCol]);
					}
				}
				
				foreach(Grid grid in colorGrids) {
					setGridHolderColor(_gridHolders[grid.row, grid.col], false);
				}
				
				return null;
			}
		}
		
		
		return null;
	}
	

	//--------------------
	// Usage
	//--------------------
	public bool checkGridObjectRotatable(GridObject go, bool turnRight) {
		return checkGridObjectRotatable(go, go.getNextRotationState(turnRight));
	}
	public bool checkGridObjectRotatable(GridObject go, int toRotationState) {
		Grid nearestGrid = getNearestGridIfValid(go, toRotationState);
		
		if(nearestGrid == null)
			return false;
		
		return areGridsAvailable(go, toRotationState, nearestGrid.row, nearestGrid.col) != null;
	}
	
	/** 
	 * Will return null if it is not available.
	 * Otherwise returns the grids the grid object will have; they are either available
	 *   or already occupied by it (or overlapped, if it is permeable)
	 */ 
	public Grid[] areGridsAvailable(GridObject go, int attemptedRotationState, int topLeftRow, int topLeftCol) {
		// Returns null for a top-left cell outside the grid.
		if(topLeftRow < 0 || topLeftCol < 0 || topLeftRow > numRows - 1 || topLeftCol > numCols - 1) {
			Debug.Log("Attempted row/col is out of boundary");
			return null;
		}
		
		// The array is sized numCol times numRow, which equals the rotated row times column count
		// since it only swaps them.
		Grid[] targetGrids = new Grid[go.numColOccupied * go.numRowOccupied];
		
		int[] adjustedRowCol = getAdjustedGridObjectGridNumbers(go, attemptedRotationState);
		
		int index = 0;
		for(int i = 0; i < adjustedRowCol[0]; i ++) { // row
			int gridRow = topLeftRow - i;
			
			if(gridRow < 0) return null; // out of bound
			
			for(int j = 0; j < adjustedRowCol[1]; j ++) { // col
				int gridCol = topLeftCol + j;
				
				if(gridCol > numCols - 1) return null; // out of bound
				
				if(!isGridAvailable(gridRow, gridCol)) { // it is occupied
					// A blocked cell with an owner other than this object rejects non-permeable
					// objects; a blocked cell without an owner, meaning listed as unavailable,
					// rejects any object.
					if(_grids[gridRow, gridCol].ownedGridObject) { // this grid has registered grid object
						if(_grids[gridRow, gridCol].ownedGridObject != go)
							if(!go.isPermeable) { // if not permeable, then cannot overlap
								return null;								
							}
					}
					else {
						return null;
					}
				}
				
				targetGrids[index] = _grids[gridRow, gridCol];
				index ++;
			}
		}
		
		return targetGrids;
	}
	
	public bool isGridAvailable(int row, int col) {
		if(row < 0 || col < 0 || row > numRows - 1 || col > numCols - 1) return false; // out of boundary
		
		for(int i = 0; i < unavailableGrids.Count; i ++) { // unvailable grids
			if(unavailableGrids[i].row == row && unavailableGrids[i].col == col) 
				return false;	
		}
		
		// Cells owned by any object, including the one being tested, count as unavailable here.
		return !_grids[row, col].ownedGridObject;
	}
	
	public List<int[]> getAllAvailableGrids() {
		List<int[]> availGrids = new List<int[]>();
		
		int[] rowCol = new int[2];
		
		for(int i = 0; i < numRows; i ++) {
			for(int j = 0; j < numCols; j ++) {
				if(isGridAvailable(i, j)) {
					rowCol = new int[2];
					rowCol[0] = i;
					rowCol[1] = j;
					
					availGrids.Add(rowCol);
				}
			}
		}
		
		return availGrids;
	}
	
	public List<Grid> getAvailableSurroundingGrids(int row, int col, bool includeCenterCell) {
		List<Grid> availGrids = new List<Grid>();
		
		for(int i = - 1; i < 2; i ++) {
			for(int j = - 1; j < 2; j ++) {
				if(!includeCenterCell && i == 0 && j == 0) {
					continue;
				}
				
				if(isGridAvailable(row + i, col + j)) {
					// Returns fresh Grid copies with no owner, not the cells held by the system.
					availGrids.Add(new Grid(row + i, col + j, null));
				}
			}
		}
		
		return availGrids;
	}
	
	
	/**
	 * Compute the GridObject's location (the top-left point) contained in the grid object and
	 * then find it's nearest grid.
	 */ 
	public Grid getNearestGrid(GridObject go) {
		return getNearestGrid(go, go.rotationState);
	}
	public Grid getNearestGrid(GridObject go, int attemptedRotationState) {
		Vector3 topLeftPoint = go.getTopLeftGridPoint(attemptedRotationState);
		
		// the x, z position of grid object on VR
		float locX = Mathf.Clamp(topLeftPoint.x - pt_left.position.x, 0, Mathf.Infinity);
		float locZ = Mathf.Clamp(topLeftPoint.z - pt_down.position.z, 0, Mathf.Infinity);
		
		int[] adjustedRowCol = getAdjustedGridObjectGridNumbers(go, attemptedRotationState);
		
		// The clamp keeps the whole footprint inside: the row is at least rows minus 1, since it
		// extends downward, and the column at most numCols minus cols.
		return _grids[Mathf.Clamp((int)(locZ / gridHeight), adjustedRowCol[0] - 1, numRows - 1), Mathf.Clamp((int)(locX / gridWidth), 0, numCols - adjustedRowCol[1])];
	}

	public Grid getNearestGrid(float posX, float poxZ) {
		float locX = Mathf.Clamp(posX - pt_left.position.x, 0, Mathf.Infinity);
		float locZ = Mathf.Clamp(poxZ - pt_down.position.z, 0, Mathf.Infinity);
		
		return _grids[Mathf.Clamp((int)(locZ / gridHeight), 0, numRows - 1), Mathf.Clamp((int)(locX / gridWidth), 0, numCols - 1)];
	}
	
	public Grid getNearestGridIfValid(GridObject go, int attemptedRotationState) {
		Vector3 topLeftPoint = go.getTopLeftGridPoint(attemptedRotationState);
		
		// the x, z position of grid object on VR
		float locX = topLeftPoint.x - pt_left.position.x;
		float locZ = topLeftPoint.z - pt_down.position.z;
		
		int[] adjustedRowCol = getAdjustedGridObjectGridNumbers(go, attemptedRotationState);
		
		// whether it is out of bound
		int row = (int)(locZ / gridHeight);
		int col = (int)(locX / gridWidth);
		
		// Only the left and top sides are checked here; the right and bottom sides are caught by
		// the range test below.
		if(locX < 0 || locZ > _areaHeight) {
			return null;
		}
		
		// For 2 rows and 3 columns on a 5 by 5 grid, the valid top-left row is 1 to 4 and the
		// column 0 to 2.
		if(row >= adjustedRowCol[0] - 1 && row <= numRows - 1 && col >= 0 && col <= numCols - adjustedRowCol[1]) {
			if(areGridsAvailable(go, attemptedRotationState, row, col) != null)
				return _grids[row, col];
			return null;
		}
		
		return null;
	}
	
	/**
	 * Get all the grids that is over this grid object
	 */ 
	public Grid[] getGridsOver(GridObject go) {
		// Unlike areGridsAvailable, this skips off-grid cells and ignores who owns the cells.
		Grid nearestGrid = getNearestGrid(go);
		
		List<Grid> overGrids = new List<Grid>();
		
		int[] adjustedRowCol = getAdjustedGridObjectGridNumbers(go, go.rotationState);
		
		for(int i = 0; i < adjustedRowCol[0]; i ++) {
			int gridRow = nearestGrid.row - i;
			
			if(gridRow < 0) continue;
			
			for(int j = 0; j < adjustedRowCol[1]; j ++) {
				int gridCol = nearestGrid.col + j;
				
				if(gridCol > numCols - 1) continue;
				
				overGrids.Add(_grids[gridRow,gridCol]);
			}
		}
		
		Grid [] gridArray = new Grid[overGrids.Count];
		
		for(int i = 0; i < overGrids.Count; i ++) {
			gridArray[i] = overGrids[i];
		}
		
		return gridArray;
	}
	
	/// <summary>
	/// Returns {rows, cols} for the given state; states 1 and 3 swap the counts. Values outside 0
	/// to 3 give {0, 0}.
	/// </summary>
	int[] getAdjustedGridObjectGridNumbers(GridObject go, int attemptedRotationState) {
		int rowNum = 0, colNum = 0;
		switch(attemptedRotationState) {
			case 0:
			case 2:
				rowNum = go.numRowOccupied;
				colNum = go.numColOccupied;
				break;
			case 1:
			case 3:
				rowNum = go.numColOccupied;
				colNum = go.numRowOccupied;
				break;
		}
		
		return new int[]{rowNum, colNum};
	}
	
	public Vector3 getNearesGridPosition(GridObject go) {
		return getGridPosition(getNearestGrid(go));
	}
	
	/**
	 * Passin row + col, get the position based on the first tile's position and the dimension of grid
	 */ 
	public Vector3 getGridPosition(Grid grid) {
		// Column 2 with a width of 1.5 and pt_left at 0 gives x = 3.75, the center of that cell.
		return new Vector3((0.5f + grid.col) * gridWidth + pt_left.position.x, transform.position.y, (0.5f + grid.row) * gridHeight + pt_down.position.z);
	}
	
	// to show all the grids (useful in the construction)
	public void showGridHolders(bool show) {
		if(_gridHolders != null) {
			for(int i = 0; i < numRows; i ++) {
				for(int j = 0; j < numCols; j ++) {
					_gridHolders[i, j].active = show;
				}
			}
		}
	}
	
	public void resetAllGridHoldersColor(bool resetUnavailableGrids) {
		for(int i = 0; i < numRows; i ++) {
			for(int j = 0; j < numCols; j ++) {
				// With zero alpha the holders are switched off rather than drawn invisibly.
				if(defaultGridColor.a == 0) { // if no alpha, just diactivate to increase rendering performance
					_gridHolders[i, j].active = false;
				}
				else {
					_gridHolders[i, j].renderer.material.SetColor ("_TintColor", defaultGridColor);
				}
			}
		}
		
		if(!resetUnavailableGrids) {
			for(int i = 0; i < unavailableGrids.Count; i ++) {
				setGridHolderColor(_gridHolders[unavailableGrids[i].row, unavailableGrids[i].col], false);
			}
		}
	}
	public void resetAllGridHoldersColor() {
		resetAllGridHoldersColor(false);
	}
	
	void setGridHolderColor(GameObject go, bool showGridAvailable) {
		// Turns the holder back on, since a zero default alpha can leave it inactive.
		go.active = true;
		
		Material m = go.renderer.material;
		
		if(showGridAvailable) {
			// Green for available and red for blocked, both at 0.3 alpha, through the shader's
			// _TintColor property.
			m.SetColor ("_TintColor", new Color(0f, 1f, 0f, 0.3f));
		}
		else {
			m.SetColor ("_TintColor", new Color(1f, 0f, 0f, 0.3f));
		}
	}
	
	
	void OnDrawGizmos() {
		Gizmos.color = Color.cyan;
        Gizmos.DrawLine(new Vector3(pt_left.position.x, 0f, pt_up.position.z), new Vector3(pt_right.position.x, 0f, pt_up.position.z));
        Gizmos.DrawLine(new Vector3(pt_left.position.x, 0f, pt_down.position.z), new Vector3(pt_right.position.x, 0f, pt_down.position.z));
        Gizmos.DrawLine(new Vector3(pt_left.position.x, 0f, pt_down.position.z), new Vector3(pt_left.position.x, 0f, pt_up.position.z));
        Gizmos.DrawLine(new Vector3(pt_right.position.x, 0f, pt_down.position.z), new Vector3(pt_right.position.x, 0f, pt_up.position.z));
        
        
        // draw grid
        float gridW = (pt_right.position.x - pt_left.position.x) / (float)numCols;
        float gridH = (pt_up.position.z - pt_down.position.z) / (float)numRows;
        
        Gizmos.color = Color.white;

        for (int i = 1; i < numRows; i ++) // horizontal lines
        {
            Gizmos.DrawLine(new Vector3(pt_left.position.x, 0.0f, pt_down.position.z + (i * gridH)), new Vector3(pt_right.position.x, 0.0f, pt_down.position.z + (i * gridH)));
        }
        
        for (int i = 1; i < numCols; i ++) // vertical lines
        {
            Gizmos.DrawLine(new Vector3(pt_left.position.x + (i * gridW), 0.0f, pt_down.position.z), new Vector3(pt_left.position.x + (i * gridW), 0.0f, pt_up.position.z));
        }
        
        
        // draw a sphere on the left-up to indicate orientation
        Gizmos.color = Color.red;
        // The sphere marks the top-left corner, where pt_left meets pt_up.
        Gizmos.DrawSphere(new Vector3(pt_left.position.x, 0, pt_up.position.z), 0.5f);
	}
	
	public Grid[,] getGrids() {
		// The live array is returned, so changes through it act on the system's cells.
		return _grids;
	}
}
