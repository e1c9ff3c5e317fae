/*
 * Gives a text name to a numeric result code within one of four call categories: login, user info,
 * point use and user type. Many numbers are shared between categories, so the same int stands for
 * a different failure depending on which call produced it. getStateCodeString picks a switch by
 * eType and then a case by the code's value. A value the chosen switch does not list, or an eType
 * outside the four, yields "ERROR_CODE_UNKNOWN_ERROR". Because members with the same value are
 * equal, a case label written with one member also matches every other member that shares its
 * number.
 */
using System;


namespace ZalreTix
{
    public static class StateCode
    {
        
        /// <summary>
        /// Members that share a value are the same value at runtime, so Enum.ToString cannot tell
        /// which name was meant; getStateCodeString supplies the name from the category instead.
        /// For example, ERROR_CODE_LOGIN_CONNECTED, ERROR_CODE_USER_INFO_DB_ERROR,
        /// ERROR_CODE_PURCHASE_INIT_ERROR and ERROR_CODE_USERTYPE_INITIZATION are all -1.
        /// </summary>
        public enum eStateCdoe : int
        {
            /// <summary>
            /// BelreNiaSDK_Result starts Code at this value and Clear resets it here, so a result
            /// whose code was never set reads as -999.
            /// </summary>
            ERROR_CODE_NETWORK_DISCONNECT = -999,
            //Login state
            LOGIN_USER_LOGOUT = 10,
            /// <summary>
            /// 10, 11 and 12 are the only positive values; every other member is negative.
            /// </summary>
            LOGIN_USER_CANCEL = 11,
            LOGIN_IAB_CASH_CHARAGE = 12,
            /// <summary>
            /// Equals eErrType.ERR_NOT_FOUND_BROWSER, -9; the login switch names it
            /// "ERROR_BROWSER_NOT_FOUND", without CODE.
            /// </summary>
            ERROR_CODE_BROWSER_NOT_FOUND = -9,
            /// <summary>
            /// -10 is also ERROR_CODE_USER_INFO_ERROR.
            /// </summary>
            ERROR_CODE_LOGIN_ERROR = -10,
            /// <summary>
            /// -11 and -12 are also ERROR_CODE_USERTYPE_PCBANG_TOKEN_ERROR and
            /// ERROR_CODE_USERTYPE_PCBANG_IP_ERROR, the names the userType switch gives them.
            /// </summary>
            ERROR_CODE_LOGIN_INVALID_TOKEN = -11,
            ERROR_CODE_LOGIN_EXPIRED_TOKEN = -12,
            /// <summary>
            /// -14 is also ERROR_CODE_IAB_PURCHASE_ERROR; the login switch calls it
            /// ERROR_CODE_BROWSER_OPEN_ALREADY, while the usePoint switch calls it
            /// ERROR_CODE_IAB_PURCHASE_ERROR.
            /// </summary>
            ERROR_CODE_BROWSER_OPEN_ALREADY = -14,

            ERROR_CODE_LOGIN_CONNECTED = -1,   // SDK 내부 처리
            /// <summary>
            /// -2 is also ERROR_CODE_PURCHASE_PAYMENTTOKEN_ERROR.
            /// </summary>
            ERROR_CODE_LOGIN_CONNECTED_UNKNOWN = -2,   // api 연결 불가 SDK 내부처리
            ERROR_CODE_LOGIN_SERVER_ERRROR = -100,  //api 연결 불가 - SDK 에서 처리
            /// <summary>
            /// -1502 and -1501 are named only in the login switch.
            /// </summary>
            ERROR_CODE_LOGIN_NO_API_KEY = -1502,  // Api Key 가 없는경우 SDK에서 처리
            ERROR_CODE_LOGIN_WORNG_API_KEY = -1501,
            ERROR_CODE_LOGIN_RESPONE_TYPE = -103,  // response tag가 없는 경우
            ERROR_CODE_LOGIN_USER_RIGHTS_CANCELED = -203,
            /// <summary>
            /// -501, -503 and -504 are reused by the purchase app group below, and -504 also by
            /// ERROR_CODE_USER_INFO_TOKEN_ERROR.
            /// </summary>
            ERROR_CODE_LOGIN_DB_ERRIR = -501,  // userinfo db관련 에러
            ERROR_CODE_LOGIN_USR_INFO_NULL = -503,  // userinfo가 없는 경우
            ERROR_CODE_LOGIN_API_ERROR = -504,  // API에러
            ERROR_CODE_LOGIN_SESSION_ERROR = -13,  // 잘못된 토큰
            ERROR_CODE_LOGIN_FOREIGN_USER = -16,
            ERROR_CODE_LOGIN_REMAIN_3_YEARS = -17,
            /// <summary>
            /// -16 to -18 are named only in the login switch.
            /// </summary>
            ERROR_CODE_LOGIN_OUT_RESIDENCE = -18,

             /// AuthValid
            ERROR_CODE_AUTH_BUILD = -90,  /// SDK 초기화 에러

            // IAB
            ERROR_CODE_IAB_PURCHASE_ERROR = -14,  // iab purchase fail
            /// <summary>
            /// -15 is listed only in the usePoint switch, so under login it yields the unknown
            /// text.
            /// </summary>
            ERROR_CODE_IAB_PURCHASE_CANCEL = -15,  // iab purchase user cancel
            ERROR_CODE_IAB_NO_AUTH = -91,  // iab purchase validation error
            ERROR_CODE_IAB_PURCHASE_ID_WORNG = -92,  // iab purchase idused error
            ERROR_CODE_IAB_PURCHASE_PAYLOAD_WORNG = -93,
            ERROR_CODE_IAB_INITIALIZTION = -94,
            /// <summary>
            /// -95 and -96 appear in no switch, so every category returns the unknown text for
            /// them.
            /// </summary>
            ERROR_CODE_PURCHAES_WRONG_ORDERID = -95,
            ERROR_CODE_PURCHAES_WRONG_POINT = -96,

            ////  Userinfo state
            ERROR_CODE_USER_INFO_ERROR = -10,
            ERROR_CODE_USER_INFO_DB_ERROR = -1,
            /// <summary>
            /// -99 is also ERROR_CODE_PURCHASE_API_ERROR.
            /// </summary>
            ERROR_CODE_USER_INFO_API_ERROR = -99,
            ERROR_CODE_USER_INFO_TOKEN_ERROR = -504,
            ERROR_CODE_USER_TYPE_ERROR = -20,
            ERROR_CODE_CASH_INFO_ERROR = -97,


            /////  cash purchase state

            ERROR_CODE_PURCHASE_INIT_ERROR = -1,
            ERROR_CODE_PURCHASE_PAYMENTTOKEN_ERROR = -2,
            ERROR_CODE_PURCHASE_PAYMENT_PERIOD_ERROR = -3,
            /// <summary>
            /// -4 appears in no switch and always maps to the unknown text.
            /// </summary>
            ERROR_CODE_PURCHASE_DIALOG_OPEN_ALREADY = -4,
            ERROR_CODE_PURCHASE_API_ERROR = -99,

            // purachse app state
            ERROR_CODE_PURCHASE_APP_NONE = -501,
            ERROR_CODE_PURCHAES_TOKEN_ERROR = -502,
            /// <summary>
            /// In the usePoint switch, -501, -503 and -504 all return
            /// "ERROR_CODE_PURCHASE_APP_NONE".
            /// </summary>
            ERROR_CODE_PURCHASE_APP_NONE2 = -503,
            ERROR_CODE_PURCHASE_APP_NOT_REGISTED = -504,

            // purachse validate
            ERROR_CODE_PURCHASE_TYPE_ERROR = -599,
            ERROR_CODE_PURCHASE_USER_INFO_NONE = -601,
            ERROR_CODE_PURCHASE_CASH_NEGATIVE = -602,
            ERROR_CODE_PURCHASE_NO_DEVELOPER = -603,

            // point
            ERROR_CODE_PURCHASE_CASH_NOT_ENOUGHT = -701,
            /// <summary>
            /// -701 to -703 and -801 are named only under usePoint.
            /// </summary>
            ERROR_CODE_PURCHASE_MAILIGE_NOT_ENOUGHT = -702,

            /// cashTrade
            ERROR_CODE_PURCHASE_CASH_CHARAGE_DB_ERROR = -703,

            //already 
            ERROR_CODE_PURCHASE_BUY_ALREADY = -801,


            /////  User type 
            ERROR_CODE_USERTYPE_INITIZATION = -1,
            ERROR_CODE_USERTYPE_PCBANG_TOKEN_ERROR = -11,
            ERROR_CODE_USERTYPE_PCBANG_IP_ERROR = -12,
            /// <summary>
            /// -505 is shared with no other member and is named only in the userType switch.
            /// </summary>
            ERROR_CODE_USERTYPE_PCBANG_EXPIRE = -505,
        }

        /// <summary>
        /// The result depends on both arguments, not on the code alone. For example, (login, -14)
        /// gives "ERROR_CODE_BROWSER_OPEN_ALREADY", (usePoint, -14) gives
        /// "ERROR_CODE_IAB_PURCHASE_ERROR", and (userInfo, -999) gives "ERROR_CODE_UNKNOWN_ERROR"
        /// because that switch has no -999 case. A cast int that matches no member also ends in the
        /// unknown text.
        /// </summary>
        public static String getStateCodeString(eType CodeType, eStateCdoe nCode)
        {
            // The category tests are separate ifs, but at most one can match; when its switch
            // finds no case, control falls out past the remaining tests to the final return.
            if (CodeType == eType.login)
            {
                switch (nCode)
                {
                    // Only the login category names -999; the other categories return the unknown
                    // text for it.
                    case eStateCdoe.ERROR_CODE_NETWORK_DISCONNECT:
                        {
                            return "ERROR_CODE_NETWORK_DISCONNECT";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_SERVER_ERRROR:
                        {
                            return "ERROR_CODE_LOGIN_SERVER_ERRROR";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_NO_API_KEY:
                        {
                            return "ERROR_CODE_LOGIN_NO_API_KEY";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_WORNG_API_KEY:
                        {
                            return "ERROR_CODE_LOGIN_WORNG_API_KEY";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_RESPONE_TYPE:
                        {
                            return "ERROR_CODE_LOGIN_RESPONE_TYPE";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_USER_RIGHTS_CANCELED:
                        {
                            // The returned text is not the member name: it has two underscores
                            // after LOGIN.
                            return "ERROR_CODE_LOGIN__USER_RIGHTS_CANCELED";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_DB_ERRIR:
                        {
                            return "ERROR_CODE_LOGIN_DB_ERRIR";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_USR_INFO_NULL:
                        {
                            return "ERROR_CODE_LOGIN_USR_INFO_NULL";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_API_ERROR:
                        {
                            return "ERROR_CODE_LOGIN_API_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_AUTH_BUILD:
                        {
                            return "ERROR_CODE_AUTH_BUILD";
                        }
                    // The three positive login states are named only here.
                    case eStateCdoe.LOGIN_USER_LOGOUT:
                        {
                            return "LOGIN_USER_LOGOUT";
                        }
                    case eStateCdoe.LOGIN_USER_CANCEL:
                        {
                            return "LOGIN_USER_CANCEL";
                        }
                    case eStateCdoe.LOGIN_IAB_CASH_CHARAGE:
                        {
                            return "LOGIN_IAB_CASH_CHARAGE";
                        }
                    case eStateCdoe.ERROR_CODE_BROWSER_NOT_FOUND:
                        {
                            return "ERROR_BROWSER_NOT_FOUND";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_ERROR:
                        {
                            return "ERROR_CODE_LOGIN_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN:
                        {
                            return "ERROR_CODE_LOGIN_INVALID_TOKEN";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_EXPIRED_TOKEN:
                        {
                            return "ERROR_CODE_LOGIN_EXPIRED_TOKEN";
                        }
                    case eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY:
                        {
                            return "ERROR_CODE_BROWSER_OPEN_ALREADY";
                        }
                    // Under login, -1 and -2 keep their login names; the other categories rename
                    // -1.
                    case eStateCdoe.ERROR_CODE_LOGIN_CONNECTED:
                        {
                            return "ERROR_CODE_LOGIN_CONNECTED";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN:
                        {
                            return "ERROR_CODE_LOGIN_CONNECTED_UNKNOWN";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_SESSION_ERROR:
                        {
                            return "ERROR_CODE_LOGIN_SESSION_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_FOREIGN_USER:
                        {
                            return "ERROR_CODE_LOGIN_FOREIGN_USER";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_REMAIN_3_YEARS:
                        {
                            return "ERROR_CODE_LOGIN_REMAIN_3_YEARS";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_OUT_RESIDENCE:
                        {
                            return "ERROR_CODE_LOGIN_OUT_RESIDENCE";
                        }
                }
            }
            // The userInfo switch covers only six values; -1 and -504 are written with login
            // member names but return user info names.
            if (CodeType == eType.userInfo)
            {
                switch (nCode)
                {
                    case eStateCdoe.ERROR_CODE_USER_INFO_ERROR:
                        {
                            return "ERROR_CODE_USER_INFO_ERROR";
                        }
                    // This label catches -1, which is also ERROR_CODE_USER_INFO_DB_ERROR, the name
                    // returned.
                    case eStateCdoe.ERROR_CODE_LOGIN_CONNECTED:
                        {
                            return "ERROR_CODE_USER_INFO_DB_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_USER_INFO_API_ERROR:
                        {
                            return "ERROR_CODE_USER_INFO_API_ERROR";
                        }
                    // -504 here stands for ERROR_CODE_USER_INFO_TOKEN_ERROR.
                    case eStateCdoe.ERROR_CODE_LOGIN_API_ERROR:
                        {
                            return "ERROR_CODE_USER_INFO_TOKEN_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_CASH_INFO_ERROR:
                        {
                            return "ERROR_CODE_CASH_INFO_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_USER_TYPE_ERROR:
                        {
                            return "ERROR_CODE_USER_TYPE_ERROR";
                        }
                }
            }
            // The usePoint switch is the largest, covering the purchase, IAB and purchase app
            // groups.
            if (CodeType == eType.usePoint)
            {
                // C# rejects two case labels with the same constant in one switch, so each number
                // gets exactly one name per category.
                switch (nCode)
                {
                    case eStateCdoe.ERROR_CODE_PURCHASE_PAYMENTTOKEN_ERROR:
                        {
                            return "ERROR_CODE_PURCHASE_PAYMENTTOKEN_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_PAYMENT_PERIOD_ERROR:
                        {
                            return "ERROR_CODE_PURCHASE_PAYMENT_PERIOD_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_API_ERROR:
                        {
                            return "ERROR_CODE_PURCHASE_API_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_APP_NONE:
                        {
                            return "ERROR_CODE_PURCHASE_APP_NONE";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHAES_TOKEN_ERROR:
                        {
                            // The text spells PURCHASE although the member is spelled PURCHAES.
                            return "ERROR_CODE_PURCHASE_TOKEN_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_USER_INFO_NONE:
                        {
                            return "ERROR_CODE_PURCHASE_USER_INFO_NONE";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_CASH_NEGATIVE:
                        {
                            return "ERROR_CODE_PURCHASE_CASH_NEGATIVE";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_NO_DEVELOPER:
                        {
                            return "ERROR_CODE_PURCHASE_NO_DEVELOPER";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_CASH_NOT_ENOUGHT:
                        {
                            // This text and the next drop the trailing T of the member names.
                            return "ERROR_CODE_PURCHASE_CASH_NOT_ENOUGH";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_MAILIGE_NOT_ENOUGHT:
                        {
                            return "ERROR_CODE_PURCHASE_MAILIGE_NOT_ENOUGH";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_CASH_CHARAGE_DB_ERROR:
                        {
                            return "ERROR_CODE_PURCHASE_CASH_CHARAGE_DB_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_BUY_ALREADY:
                        {
                            return "ERROR_CODE_PURCHASE_BUY_ALREADY";
                        }
                    case eStateCdoe.ERROR_CODE_PURCHASE_TYPE_ERROR:
                        {
                            return "ERROR_CODE_PURCHASE_TYPE_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_IAB_INITIALIZTION:
                        {
                            // The text ends at INITIAL, shorter than the member name.
                            return "ERROR_CODE_IAB_INITIAL";
                        }
                    case eStateCdoe.ERROR_CODE_IAB_PURCHASE_PAYLOAD_WORNG:
                        {
                            return "ERROR_CODE_IAB_PURCHASE_PAYLOAD_WORNG";
                        }
                    case eStateCdoe.ERROR_CODE_IAB_PURCHASE_ID_WORNG:
                        {
                            return "ERROR_CODE_IAB_PURCHASE_ID_WORNG";
                        }
                    case eStateCdoe.ERROR_CODE_IAB_NO_AUTH:
                        {
                            return "ERROR_CODE_IAB_NO_AUTH";
                        }
                    // -14 here means ERROR_CODE_IAB_PURCHASE_ERROR, the name returned.
                    case eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY:
                        {

                            return "ERROR_CODE_IAB_PURCHASE_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_IAB_PURCHASE_CANCEL:
                        {
                            return "ERROR_CODE_IAB_PURCHASE_CANCEL";
                        }
                    // -1 returns "ERROR_CODE_PURCHASE_DB_ERROR", a name no member carries; the
                    // purchase group's own -1 member is ERROR_CODE_PURCHASE_INIT_ERROR.
                    case eStateCdoe.ERROR_CODE_LOGIN_CONNECTED:
                        {
                            return "ERROR_CODE_PURCHASE_DB_ERROR";
                        }
                    // This case (-504, ERROR_CODE_PURCHASE_APP_NOT_REGISTED) and the next (-503,
                    // ERROR_CODE_PURCHASE_APP_NONE2) return the same text as -501.
                    case eStateCdoe.ERROR_CODE_LOGIN_API_ERROR:
                        {
                            return "ERROR_CODE_PURCHASE_APP_NONE";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_USR_INFO_NULL:
                        {
                            return "ERROR_CODE_PURCHASE_APP_NONE";
                        }
                }
            }
            if (CodeType == eType.userType)
            {
                switch (nCode)
                {
                    case eStateCdoe.ERROR_CODE_USERTYPE_PCBANG_EXPIRE:
                        {
                            return "ERROR_CODE_USERTYPE_PCBANG_EXPIRE";
                        }
                    // The userType cases use login member names for shared numbers: -11 is
                    // ERROR_CODE_USERTYPE_PCBANG_TOKEN_ERROR, -12 is PCBANG_IP_ERROR and -1 is
                    // USERTYPE_INITIZATION.
                    case eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN:
                        {
                            return "ERROR_CODE_USERTYPE_PCBANG_TOKEN_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_EXPIRED_TOKEN:
                        {
                            return "ERROR_CODE_USERTYPE_PCBANG_IP_ERROR";
                        }
                    case eStateCdoe.ERROR_CODE_LOGIN_CONNECTED:
                        {
                            return "ERROR_CODE_USERTYPE_INITIZATION";
                        }

                }
            }
            // Reached for any pair that no switch handles, for example (userType, -999) or (login,
            // -15).
            return "ERROR_CODE_UNKNOWN_ERROR";
        }

        /// <summary>
        /// 0 to 3 select one switch in getStateCodeString; any other value cast to eType skips all
        /// four and returns the unknown text.
        /// </summary>
        public enum eType : int
        {
            login = 0,
            userInfo = 1,
            usePoint = 2,
            userType = 3,
        }
    }
}
