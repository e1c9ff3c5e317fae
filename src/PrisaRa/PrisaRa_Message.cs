/*
 * Serializable JSON shapes for another service, kept in the PrisaRa namespace with lower-case
 * keys. Here the user-info and purchase shapes report a bool result plus a resultmsg text.
 */
using System;

namespace PrisaRa
{
    #region ActivityResult
    [Serializable]
    public class JSONActivityResult
    {
        public int request;
        public int result;
        public string data;
    }
    #endregion ActivityResult

    #region UserInfo
    [Serializable]
    public class JSONUserInfoResult
    {
        public bool result;
        public string resultmsg;
        
        public string account;
        public string name;

        public string imageUrl;
        public string point;

        /// <summary>
        /// No field of the outer class uses imageUri or fullname, so deserializing
        /// JSONUserInfoResult does not fill them.
        /// </summary>
        public class imageUri
        {
            public string url;
        }

        public class fullname
        {
            public string familyName;
            public string givenName;
        }
    }
    #endregion UserInfo

    #region Purchase

    /// <summary>
    /// Lower-case names mirror this service's keys and differ from the ZalreTix class of the same
    /// name.
    /// </summary>
    [Serializable]
    public class JSONPGManPurchase
    {
        public bool result;
        public string resultmsg;
        public int returncode;
        public string orderid;
        public string paymenttoken;
        public int point;
    }
    #endregion Purchase
}
