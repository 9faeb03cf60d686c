/// <summary>
/// Per-category flags keyed by level, recording whether the first-reach news for that level has
/// been shown.
/// </summary>
public class ChallengeNewsRewardData
{
	public SerializableDictionary<int, bool> productNews;

	public SerializableDictionary<int, bool> staffNews;

	public SerializableDictionary<int, bool> envNews;

	public SerializableDictionary<int, bool> michelinNews;
}
