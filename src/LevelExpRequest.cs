using System.Xml.Serialization;

/// <summary>
/// Level exp request.
/// </summary>
public class LevelExpRequest {
	
	/// <summary>
	/// XmlSerializer requires this parameterless constructor.
	/// </summary>
	public LevelExpRequest() {
		
	}
	
	public int level;
	
	public int expNeed;
	
	public GiftInfo giftInfo;
}
