/// <summary>
/// A tutorial step whose localized message key is TUTORIAL_ plus the step number.
/// </summary>
public class TutorData {

	public int tutorStep;
	public string tutorName;
	public string tutorMsg;
	
	
	public string localizedMsg
	{
		get
		{
			return Language.Get("TUTORIAL_" + tutorStep, "Tutorial");
		}
	}
	

}
