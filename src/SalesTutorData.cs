/// <summary>
/// One sales-tutor entry deserialized from XML. Its title, description and button text are looked
/// up in the FeatureTrial table under tutorID plus _TITLE, _DESC or _BTN_TEXT.
/// </summary>
public class SalesTutorData {
	public string tutorID;
	public string tutorTitle;
	public string tutorDesc;
	public string buttonDesc;
	public string categoryIndex;
	public string itemIndex;
	public string displayIconPath;

	public string localizedTitle {
		get {
			return Language.Get(tutorID + "_TITLE", "FeatureTrial");
		}
	}

	public string localizedDesc {
		get {
			return Language.Get(tutorID + "_DESC", "FeatureTrial");
		}
	}

	public string localizedBtnText {
		get {
			return Language.Get(tutorID + "_BTN_TEXT", "FeatureTrial");
		}
	}
}
