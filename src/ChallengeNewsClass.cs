/// <summary>
/// One news item: the kind of change and the level that was reached.
/// </summary>
public class ChallengeNewsClass
{
	public ChallengeNewsType challengeNewsType;

	public int toLevel;
}
