/// <summary>
/// The pairing given for each entry is a level requirement and the premium cost of a
/// product-creator slot.
/// </summary>
public class UnlockSlotReq { //Level, cost
	public int level;
	public int UnlockProductCreator;
}
