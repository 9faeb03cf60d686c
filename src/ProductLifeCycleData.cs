/*
 * Plain record of a saved product cycle: item ids, cycle index, both deadlines and grid cell.
 */
using System;

public class ProductLifeCycleData
{
	public string categoryIndex;
	public string itemIndex;
	public int cycleIndex;
	public DateTime completePreparationDateTime;
	public DateTime voidDateTime;
	public int row;
	public int col;
}
