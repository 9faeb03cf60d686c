// Stands in for the Prime31 Facebook plug-in's Android binding (Prime31.FacebookAndroid). There is no
// real session, so the access token is empty.
namespace Prime31
{
	public static class FacebookAndroid
	{
		public static string getAccessToken()
		{
			return string.Empty;
		}
	}
}
