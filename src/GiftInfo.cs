/// <summary>
/// Plain data holder pairing a gift type with its amount.
/// </summary>
public class GiftInfo
{
	public GiftType giftType;
	public int valueOfGift;
}
