/*
 * Activates the first numOfStar stars and hides the rest; for example, 2 of 5 shows stars 0 and 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarBarController : MonoBehaviour
{
	public List<GameObject> go_Star;
	
	public void updateStar(int numOfStar)
	{
		for(int i=0; i<go_Star.Count ; ++i)
		{
			go_Star[i].SetActiveRecursively(i<numOfStar ? true : false);
		}
	}
	
}
