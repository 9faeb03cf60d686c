using UnityEngine;
using GridSystemSpace;

/// <summary>
/// Something placed on the GridSystem, spanning numColOccupied by numRowOccupied cells and rotated
/// in 90 degree steps around localPivotPoint.
/// </summary>
public class GridObject : MonoBehaviour {
	// Category keys of grid objects added by code (StaffManager)
	public enum Type { Staff }
	
	public bool isPermeable; // grids cannot be share by permeable grid objects
	
	// Editor-assigned values
	public int numColOccupied;
	public int numRowOccupied;
	public Vector3 localPivotPoint;
	public Vector3 localTopLeftGridPoint;
	public int rotationState;
	
	public Grid[] occupyingGrids = new Grid[0]; // used to remind of what grids it is occupying
	
	private GridSystem _gridSystem;
	private Collider _collider;
	
	// start up
	public void init(GridSystem gs) {
		// init must run before any other method here, since they read the collider and grid system
		// set now.
		_collider = GetComponentInChildren<Collider>();
		_gridSystem = gs;
		
		// Order matters: the row and column count depends on rotationState, and the essential
		// points depend on both.
		computeRotationState();
		computeRowColNumber();
		computeEssentialPoints();
	}
	
	/**
	 * Working out the rotation state of this grid object.
	 * The number can be 0, 1, 2, 3.
	 */ 
	public void computeRotationState() {
		// round it as y is sometimes 1.200846E-06 instead of 0
		rotationState = (int)Mathf.Round(transform.eulerAngles.y / 90f) % 4;
	}
	
	/**
	 * The width and height  of this grid object is recorded in grid number.
	 * 
	 * Since the grid object may not be a perfect row/col of the grid system as it may involve decimals, 
	 * I will round the number to its ceil.
	 * 
	 * eg. if the number is 1.2, 1 unit of this grid object will occupy 2 grid units.
	 */ 
	public void computeRowColNumber() {
		float w, h;

		// At states 1 and 3 the world x and z extents of the bounds are swapped, so they are read
		// the other way round to keep columns in the object's own frame.
		if(rotationState == 0 || rotationState == 2) {
			w = _collider.bounds.size.x / _gridSystem.gridWidth;
			h = _collider.bounds.size.z / _gridSystem.gridHeight;
		}
		else {
			w = _collider.bounds.size.z / _gridSystem.gridWidth;
			h = _collider.bounds.size.x / _gridSystem.gridHeight;
		}
		
		// Within 0.01 of a whole number counts as whole, so 2.004 gives 2 cells while 2.2 gives 3.
		if(!MathUtils.Equals(w, Mathf.Round(w), 0.01f)) {
			numColOccupied = (int)Mathf.Ceil(w);
		}
		else {
			// Rounded to the nearest whole number, so a w of 1.995 gives 2.
			numColOccupied = (int)Mathf.Round(w);
		}
		
		if(!MathUtils.Equals(h, Mathf.Round(h), 0.01f)) {
			numRowOccupied = (int)Mathf.Ceil(h);
		}
		else {
			numRowOccupied = (int)Mathf.Round(h);
		}
	}
	
	public void computeEssentialPoints() {
		Vector3 originalEulerAngles = transform.eulerAngles;
		
		// The bounds are axis-aligned in world space, so the object is briefly set to zero
		// rotation to measure them in its own frame, then restored.
		transform.eulerAngles = Vector3.zero;

		// in this case, the pivot point will be the center of this object
		if(numColOccupied == numRowOccupied) {
			// On a square footprint the center is used, so a rotation does not shift which cells
			// it covers.
			localPivotPoint = transform.InverseTransformPoint(_collider.bounds.center);
		}
		else {
			// in this case, the pivot point hold certain offset based on its occupied number of col/row
			localPivotPoint = transform.InverseTransformPoint(
				_collider.bounds.center.x - _gridSystem.gridWidth * (numColOccupied * 0.5f - 0.5f), // not the real center, but the Vector3 of grid on its left
				_collider.bounds.center.y,
				_collider.bounds.center.z + _gridSystem.gridHeight * (numRowOccupied * 0.5f - 0.5f) // not the real center, but the Vector3 of grid on its top
				);
		}
		
		transform.eulerAngles = originalEulerAngles;
		
		setLocalTopLeftGridPoint();
	}
	
	public void rotateAroundPivot(bool turnRight) {
		rotateToState(getNextRotationState(turnRight));
	}
	
	public int getNextRotationState(bool turnRight) {
		if(turnRight) {
			if(rotationState == 3) 
				return 0;
			else
				return rotationState + 1;
		}
		else {
			if(rotationState == 0) 
				return 3;
			else
				return rotationState - 1;
		}
	}
	
	/// <summary>
	/// The rotation is only applied if the grid system finds free cells for the new state;
	/// otherwise nothing changes.
	/// </summary>
	public void rotateToState(int state) {
		if(_gridSystem.checkGridObjectRotatable(this, state)) {
			// Turning from state 3 to 0 gives -270 degrees, the same end pose as +90.
			transform.RotateAround(transform.TransformPoint(localPivotPoint), Vector3.up, (state - rotationState) * 90f);
			
			rotationState = state;
			
			// Called after rotationState is updated, so the grids are claimed for the new
			// footprint.
			_gridSystem.setGridObjectToGrids(this); // update grids owned
			
			setLocalTopLeftGridPoint();
		}
	}
	
	public Vector3 getTopLeftGridPoint() {
		return transform.TransformPoint(localTopLeftGridPoint);
	}
	
	public Vector3 getTopLeftGridPoint(int attemptedRotationState) {
		return transform.TransformPoint(getLocalTopLeftGridPoint(attemptedRotationState));
	}
	
	/// <summary>
	/// Returns, in local space, the center of the top-left cell the footprint would start at if
	/// turned to attemptedRotationState, measured from the current world bounds.
	/// </summary>
	public Vector3 getLocalTopLeftGridPoint(int attemptedRotationState) {
		int rowNum = 0, colNum = 0;
		
		switch(rotationState) {
			case 0:
			case 2:
				rowNum = numRowOccupied;
				colNum = numColOccupied;
				break;
			case 1:
			case 3:
				rowNum = numColOccupied;
				colNum = numRowOccupied;
				break;
		}
		
		// For a 3 by 1 object, x is shifted left by one cell width from the bounds center, to the
		// center of the leftmost cell.
		float x = _collider.bounds.center.x - _gridSystem.gridWidth * (colNum * 0.5f - 0.5f);
		float z = _collider.bounds.center.z + _gridSystem.gridHeight * (rowNum * 0.5f - 0.5f);
		
		// Square footprints keep the same top-left cell in every state, so no correction is
		// needed.
		if(numColOccupied != numRowOccupied) {
			switch(rotationState) {
				case 0:
					switch(attemptedRotationState) {
						case 0:
							x = _collider.bounds.center.x - _gridSystem.gridWidth * (colNum * 0.5f - 0.5f);
							z = _collider.bounds.center.z + _gridSystem.gridHeight * (rowNum * 0.5f - 0.5f);
							break;
						case 1:
							x -= (rowNum - 1) * _gridSystem.gridWidth;
							break;
						case 2:
							z += (rowNum - 1) * _gridSystem.gridHeight;
							x -= (colNum - 1) * _gridSystem.gridWidth;
							break;
						case 3:
							z += (colNum - 1) * _gridSystem.gridHeight;
							break;
					}
					break;
				case 1:
					switch(attemptedRotationState) {
						case 0:
							x += (colNum - 1) * _gridSystem.gridWidth;
							break;
						case 1:
							x = _collider.bounds.center.x - _gridSystem.gridWidth * (colNum * 0.5f - 0.5f);
							z = _collider.bounds.center.z + _gridSystem.gridHeight * (rowNum * 0.5f - 0.5f);
							break;
						case 2:
							z += (colNum - 1) * _gridSystem.gridHeight;
							x += (colNum - rowNum) * _gridSystem.gridWidth;
							break;
						case 3:
							x += (colNum - 1) * _gridSystem.gridWidth;
							z += (rowNum - 1) * _gridSystem.gridHeight;
							break;
					}
					break;
				case 2:
					switch(attemptedRotationState) {
						case 0:
							z -= (rowNum - 1) * _gridSystem.gridHeight;
							x += (colNum - 1) * _gridSystem.gridWidth;
							break;
						case 1:
							z -= (rowNum - 1) * _gridSystem.gridHeight;
							x -= (rowNum - colNum) * _gridSystem.gridWidth;
							break;
						case 2:
							x = _collider.bounds.center.x - _gridSystem.gridWidth * (colNum * 0.5f - 0.5f);
							z = _collider.bounds.center.z + _gridSystem.gridHeight * (rowNum * 0.5f - 0.5f);
							break;
						case 3:
							x += (colNum - 1) * _gridSystem.gridWidth;
							z -= (rowNum - colNum) * _gridSystem.gridHeight;
							break;
					}
					break;
				case 3:
					switch(attemptedRotationState) {
						case 0:
							z -= (rowNum - 1) * _gridSystem.gridHeight;
							break;
						case 1:
							z -= (rowNum - 1) * _gridSystem.gridHeight;
							x -= (colNum - 1) * _gridSystem.gridWidth;
							break;
						case 2:
							x -= (rowNum - 1) * _gridSystem.gridWidth;
							z += (colNum - rowNum) * _gridSystem.gridHeight;
							break;
						case 3:
							x = _collider.bounds.center.x - _gridSystem.gridWidth * (colNum * 0.5f - 0.5f);
							z = _collider.bounds.center.z + _gridSystem.gridHeight * (rowNum * 0.5f - 0.5f);
							break;
					}
					break;
			}
		}
		
		return transform.InverseTransformPoint(x, _collider.bounds.center.y, z);
	}
	
	void setLocalTopLeftGridPoint() {
		localTopLeftGridPoint = getLocalTopLeftGridPoint(rotationState);
	}
	
	/// <summary>
	/// Holds the system passed to init; it is null until then.
	/// </summary>
	public GridSystem gridSystem {
		get{
			return _gridSystem;
		}
	}
	
	/// <summary>
	/// Gets the collider again without recomputing anything, for use without a full init.
	/// </summary>
	public void fetechCollider() {
		_collider = GetComponentInChildren<Collider>() as Collider;
	}
	
	void OnDrawGizmos() {
		// pivot point
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.TransformPoint(localPivotPoint), 0.3f);
		
		// top-left grid point
		Gizmos.color = Color.gray;
		Gizmos.DrawWireSphere(getTopLeftGridPoint(), 0.15f);
	}
}
