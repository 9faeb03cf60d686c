/// <summary>
/// Logs an analytics event when the player presses the login button in the prompt dialog.
/// </summary>
public class ClickinLoginFBBtn : GUI3D
{
	private void FingerBegin(FingerTouch fingerTouch)
	{
		this.ClickButton();
	}

	private void ClickButton()
	{
		FlurryController.LogEvent("Clicked facebook Login Btn in Ask For Login Facbook Dialog");
	}
}
