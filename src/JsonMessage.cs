/*
 * Plain data shapes that JsonFx fills by matching field names to reply keys. JSONauthResult feeds
 * Session's token handling, and JSONPGManPurchase feeds IABPurchase.IABResult.
 */
using System;
using System.Collections.Generic;

namespace ZalreTix
{
    [Serializable]
    public class JSONauthResult
    {
        public string access_token;
        /// <summary>
        /// Seconds, as text. Session converts it with Convert.ToInt64 into an expiry in ticks.
        /// </summary>
        public string expires_in;
        public string refresh_token;
    }

    [Serializable]
    public class JSONuserInfoResult
    {    

        public string id;
        public string userSeq;
        public string name;
        public string profileImage;
        public string cash;
        public string cashBack;
        public string testerFlag;       
        public string returnCode;
    }

    [Serializable]
    public class JSONPGManPurchase
    {
        /// <summary>
        /// IABResult treats 0 as success and then stores point as the user's cash.
        /// </summary>
        public int returnCode;
        public string orderID;
        public string paymentToken;
        public int point;
    }

    [Serializable]
    public class JSONAppList
    {
        public int appSeq;
        public string appName;
        public string iconImage;
        public string point;
        public string price;
        public int version;
        public string packagename;
        public string url;
    }

    [Serializable]
    public class JSONAppListArray
    {
        /// <summary>
        /// Starts as an empty list, so a newly built instance has a non-null list.
        /// </summary>
        public List<JSONAppList> applist = new List<JSONAppList>();
    }
}
