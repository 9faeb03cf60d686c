/// <summary>
/// Audience levels: None is 0, then OnlyMe, Friends and Everyone in steps of ten.
/// </summary>
public enum FacebookSessionDefaultAudience
{
	None = 0,
    OnlyMe = 10,
    Friends = 20,
    Everyone = 30
}
