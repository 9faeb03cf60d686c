/// <summary>
/// Expansion blue print.
/// </summary>
public class ExpansionBluePrint
{
	/// <summary>
	/// Category and item indices are kept as strings, not numbers.
	/// </summary>
	public string categoryIndex;
	public string itemIndex;
	public int rows;
	public int cols;
	public int order;
}
