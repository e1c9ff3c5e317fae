/*
 * Holds the SDK's error message texts as public static string fields, which any code in the
 * assembly can read or reassign at runtime; there are no methods, only the texts.
 */
using System;


namespace ZalreTix
{
    class BelreNiaSDK_Help
    {
        public static String BELRENIA_ERROR_SDK_APPID = @"AppID is null or empty";
        public static String BELRENIA_ERROR_SDK_INIT = @"NO initizialtion BelreNia SDK";
        public static String BELRENIA_ERROR_SDK_BrowserDir = @"launcher path does not exist.";
        public static String BELRENIA_ERROR_SDK_DataDir = @"not find launcher data path";
        public static String BELRENIA_ERROR_AUTH_TOKEN = @"Not Found Oauth Token";
        public static String BELRENIA_ERROR_USERINFO_TOKEN = @"Error user info format";
        public static String BELRENIA_ERROR_PURCHASE_USERINFO_NULL = @"user info not found. Did you login?";
        /// <summary>
        /// These last two messages are in Korean, unlike the others.
        /// </summary>
        public static String BELRENIA_ERROR_PURCHASE_ORDER_WORNG = @"주문이 없습니다";
        public static String BELRENIA_ERROR_PURCHASE_POINT_WORNG = @"가격이 잘못된값입니다";
    }
}
