/*
 * Holds the last offline item generation time and the last neighbour visit time.
 */
using UnityEngine;

public class PickableData {

	public System.DateTime lastTimeGenPickableItem;
	
	public System.DateTime lastTimeVisitNeighbour;
	
	
}
