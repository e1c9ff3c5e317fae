namespace ZalreTix
{
	/// <summary>
	/// Service addresses for the Brivevex store; the auth and user hosts use non-default ports.
	/// </summary>
	static class BrivevexStoreUrl
	{
		public static string oauthUrl = "https://storeauth.brivevex.example:444/oauth2/";
		public static string userInfoUrl = "https://storeres.brivevex.example:446/user/";
		public static string cashInfoUrl = "https://storem.brivevex.example/user/cash_info.aspx";
		public static string MyAppList = "http://storem.brivevex.example/info_serv/myapplist";
		public static string WebLink = "https://storem.brivevex.example/jump.aspx";
		public static string MobileUrl = "https://storem.brivevex.example/";

    }
}
