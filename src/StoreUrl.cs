/*
 * Maps each store endpoint name to the address held by BelreNiaStoreUrl or BrivevexStoreUrl,
 * chosen by the private UrlType. Every getter writes its pick into the shared static Val before
 * returning it, so Val holds whichever address was read last. LanguageCode is a public field that
 * any code can change.
 */
namespace ZalreTix
{
    static class StoreUrl
    {
        /// <summary>
        /// Numbered from 1, so this enum's default value 0 matches no case in the getters.
        /// </summary>
        private enum eUrlType
        {
            BelreNia = 1,
            Brivevex
        }

        /// <summary>
        /// Fixed at BelreNia; nothing shown changes it, so the Brivevex branches below are only
        /// taken if this initializer is edited.
        /// </summary>
        private static eUrlType UrlType = eUrlType.BelreNia;

        /// <summary>
        /// Scratch value shared by all getters; since the switches have no default case, a UrlType
        /// matching no case would return whatever the previous getter stored.
        /// </summary>
        private static string Val = string.Empty;
        /// <summary>
        /// Public and writable; no member of this class reads it.
        /// </summary>
        public static string LanguageCode = "ko";

        public static string oauthUrl
        {
            get
            {
                switch (UrlType)
                {
                    case eUrlType.BelreNia: Val = BelreNiaStoreUrl.oauthUrl; break;
                    case eUrlType.Brivevex: Val = BrivevexStoreUrl.oauthUrl; break;
                }
                return Val;
            }
        }


        public static string userInfoUrl
        {
            get
            {
                switch (UrlType)
                {
                    case eUrlType.BelreNia: Val = BelreNiaStoreUrl.userInfoUrl; break;
                    case eUrlType.Brivevex: Val = BrivevexStoreUrl.userInfoUrl; break;
                }
                return Val;
            }
        }

        public static string cashInfoUrl
        {
            get
            {
                switch (UrlType)
                {
                    case eUrlType.BelreNia: Val = BelreNiaStoreUrl.cashInfoUrl;break;
                    case eUrlType.Brivevex: Val = BrivevexStoreUrl.cashInfoUrl;break;   
                }
                return Val;
            }
        }

        public static string MyAppList
        {
            get
            {
                switch (UrlType)
                {
                    case eUrlType.BelreNia: Val = BelreNiaStoreUrl.MyAppList; break;
                    case eUrlType.Brivevex: Val = BrivevexStoreUrl.MyAppList; break;
                }
                return Val;
            }
        }

        public static string WebLink
        {
            get
            {
                switch (UrlType)
                {
                    case eUrlType.BelreNia: Val = BelreNiaStoreUrl.WebLink; break;
                    case eUrlType.Brivevex: Val = BrivevexStoreUrl.WebLink; break;
                }
                return Val;
            }
        }

        public static string MobileUrl
        {
            get
            {
                switch (UrlType)
                {
                    case eUrlType.BelreNia: Val = BelreNiaStoreUrl.MobileUrl; break;
                    case eUrlType.Brivevex: Val = BrivevexStoreUrl.MobileUrl; break;
                }
                return Val;
            }
        }


        public static string WindowUrl
        {
            get
            {
                // Always BelreNia, whatever UrlType says, and it also overwrites the shared Val.
                return Val = BelreNiaStoreUrl.WindowUrl;
            }
        }

    }
}
