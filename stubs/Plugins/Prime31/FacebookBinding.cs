// Stands in for the Prime31 Facebook plug-in's iOS binding (Prime31.FacebookBinding). There is no real
// session, so the access token is empty.
namespace Prime31
{
	public static class FacebookBinding
	{
		public static string getAccessToken()
		{
			return string.Empty;
		}
	}
}
