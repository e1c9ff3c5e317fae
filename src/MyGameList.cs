using JsonFx.Json;

namespace ZalreTix
{
    /// <summary>
    /// Holds an app list parsed with JsonFx into JSONAppListArray.
    /// </summary>
    public class MyGameList
    {
        public JSONAppListArray mApplist;

        /// <summary>
        /// Asks the store for the player's games on the caller's thread, so mApplist is set when
        /// this returns.
        /// </summary>
        public void Start(string point)
        {
            string token = "bearer " + BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_ACCESS);
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(AppListRequestDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("GET", StoreUrl.MyAppList, token, null, true);
        }

        private bool AppListRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= new SDKHttp.RequestDoWork(AppListRequestDoWork);
            return AppList(req);
        }

        private bool AppList(string list)
        {
            mApplist = JsonReader.Deserialize<JSONAppListArray>(list);

            return true;
        }
    }
}
