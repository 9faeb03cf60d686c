/// <summary>
/// Player facebook data.
/// </summary>
public class PlayerFacebookData
{
		/// <summary>
		/// Whether the player is logged in to Facebook.
		/// </summary>
		public bool isLoggined;
}
