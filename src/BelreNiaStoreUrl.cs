/*
 * Holds the BelreNia store's service addresses as public static strings, so any code can read them
 * and reassign them at run time.
 */
namespace ZalreTix
{
	/// <summary>
	/// Service addresses for the BelreNia store; several of these are plain http.
	/// </summary>
	static class BelreNiaStoreUrl
	{
		public static string oauthUrl = "https://auth.pritanor.example/oauth2/";
		/// <summary>
		/// The user-info host names port 446 explicitly, so this address does not use the default
		/// HTTPS port.
		/// </summary>
		public static string userInfoUrl = "https://res.pritanor.example:446/user/";
		public static string cashInfoUrl = "https://mobile.pritanor.example/user/cash_info.aspx";
		public static string JumpUrl = "http://mobile.pritanor.example/jump.aspx";
		public static string MyAppList = "http://mobile.pritanor.example/info_serv/myapplist";
		public static string WebLink = "http://www.pritanor.example";
		public static string MobileUrl = "http://mobile.pritanor.example";
		public static string WindowUrl = "http://win.pritanor.example";
		public static string DevUrl = "http://dev.pritanor.example";
	}
}
