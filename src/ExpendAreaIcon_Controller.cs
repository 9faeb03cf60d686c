using UnityEngine;

/// <summary>
/// Expend area Icon controller.
/// </summary>
public class ExpendAreaIcon_Controller : MonoBehaviour 
{
	public GameObject expendAreaBtn;
	
    static GameObject[] colsBtn; //from left to right
    static GameObject[] rowsBtn; //from top to bottom
    static int cols;
    static int rows;
	
	public static ExpendAreaIcon_Controller _Instance;
	
	static int NumberIconsPerEdge = 3;

	public void Start()
	{ 
		// Keeps a single instance; any extra copy destroys its own object before touching the
		// shared static arrays.
		if(FindObjectsOfType(typeof(ExpendAreaIcon_Controller)).Length > 1) 
		{
			Debug.LogWarning("More than 1 ExpendAreaIcon_Controller");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		
		// The arrays are static and only allocated here, so deleteBtn fails until some instance
		// has started.
		colsBtn = new GameObject[NumberIconsPerEdge];
    	rowsBtn = new GameObject[NumberIconsPerEdge];
	}
	
	/// <summary>
	/// Creates the expend button
	/// </summary>
	public static void createBtn()
	{
	}
	
	/// <summary>
	/// Deletes the expand button.
	/// </summary>
	public static void deleteBtn()
	{
		// Empty slots are skipped; destroyed entries stay in the array, so a later call checks
		// them again.
		for(int i=0; i<NumberIconsPerEdge; i++)
		{
			if(colsBtn[i] != null) Destroy(colsBtn[i]);
		}
		for(int i=0; i<NumberIconsPerEdge; i++)
		{
			if(rowsBtn[i] != null) Destroy(rowsBtn[i]);
		}
	}
	
}
