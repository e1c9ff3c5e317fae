/*
 * Runs a Facebook OAuth login and the calls that use its token. Login first reloads any saved
 * token through facebookSession and, if it has not expired, reports it through LoginEvent.
 * Otherwise it opens a browser on the authorize URL built by RequestOauth, with AppLogin as the
 * callback. AppLogin parses the browser's two-element JSON reply, turns error replies into a
 * failed LoginEvent, and for a code asks the session to fetch an access token; the session's
 * SessionEvent then reaches LoginEvent through SessionResult. Logout and GetUserInfo use the same
 * pattern on the shared BelreNiaSDKHttp.RequestHandler: a handler is added before Start and
 * removes itself when the reply arrives.
 */
using System;


using System.Collections.Generic;
using JsonFx.Json;
using sample_visual_c_sharp_aes256_alrino_net;

namespace ZalreTix.facebook
{
    public class BelreNiaSDK_facebook
    {
        /// <summary>
        /// Its UTF-8 bytes become the AES key in AES256Cipher, so it needs to encode to 32 bytes to
        /// match the 256-bit key size set there.
        /// </summary>
        string keycode = "KEYCODE_PLACEHOLDER_32_BYTES_000";

        string Facebook_Client_Id = "";
        /// <summary>
        /// The setter stores only the Base64 ciphertext in _Secretkey, and the getter decrypts it
        /// again on every read, so the plain secret is rebuilt each time AppLogin formats its token
        /// request.
        /// </summary>
        private string Secretkey
        {
            get
            {
                AES256Cipher cipher = new AES256Cipher();
                return cipher.AES_decrypt(_Secretkey, keycode);
            }
            set
            {
                AES256Cipher cipher = new AES256Cipher();
                _Secretkey = cipher.AES_encrypt(value, keycode);
            }
        }

        string _Secretkey = "";


        string Redirect_uri = "";



        /// <summary>
        /// Filled by AddScope and read by RequestOauth, which empties the list after each use.
        /// </summary>
        List<string> scopes = new List<string>();

        /// <summary>
        /// Token state shared by Login, AppLogin, Logout and GetUserInfo; every Graph call reads
        /// the access token from here.
        /// </summary>
        facebookSession FBSession = new facebookSession();
        /// <summary>
        /// result carries the access token or the raw response body, or an empty string on failure;
        /// resultMessage carries the code and text.
        /// </summary>
        public delegate void facebookResult(string result, BelreNiaSDK_Result resultMessage);

        // Events

        public event facebookResult LoginEvent;
        public event facebookResult UserInfoEvent;
        /// <summary>
        /// Leaves the client id, secret and redirect URI empty.
        /// </summary>
        public BelreNiaSDK_facebook()
        {
        }

        public BelreNiaSDK_facebook(string Facebook_Client_Id, string Secretkey, string Redirect_uri)
        {
            this.Facebook_Client_Id = Facebook_Client_Id;
            // Assigning through the property encrypts the value before it is stored.
            this.Secretkey = Secretkey;
            this.Redirect_uri = Redirect_uri;
        }

        public string getAccesskey()
        {
            // Gives an empty string when no token is loaded, because facebookSession.get returns
            // empty for missing keys.
            return FBSession.get(facebookSession.SESSION_ACCESS);
        }

        public bool IsKeeplogin()
        {
            // True after a saved token file was loaded, or after AppLogin received a code with
            // keep-login requested.
            return FBSession.KeepKLogin;
        }

        /// <summary>
        /// 받으려는 정보의 권한을 추가
        /// default : "public_profile", "email"
        /// </summary>
        public void AddScope(string scope)
        {
            // Duplicates are not filtered; each call appends one more entry to the scope
            // parameter.
            scopes.Add(scope);
        }

        /// <summary>
        /// 권한을 초기화 한다.
        /// </summary>
        public void ClearScope()
        {
            scopes.Clear();
        }

        /// <summary>
        /// FaceBookSDK.RequestOauth()를 호출하여 URI를 브라우저에 넘겨주면 됩니다. 
        /// </summary>
        public string RequestOauth()
        {
            // The defaults apply only when no scope was added since the last call.
            if (scopes.Count == 0)
            {
                scopes.Add("public_profile");
                scopes.Add("email");
            }

            string scope = "";
            foreach (string tmp in scopes)
            {
                scope += (tmp + ",");
            }

            // Drops the trailing comma; the list cannot be empty here, so the string has at least
            // one character. For example, ["public_profile","email"] becomes
            // "public_profile,email," and then "public_profile,email".
            scope = scope.Remove(scope.Length - 1, 1);
           string uri = "https://graph.facebook.com/oauth/authorize" +
                                    "?client_id=" + Facebook_Client_Id +
                                    "&redirect_uri=" + Redirect_uri +
                                    "&scope=" + scope;

            // Because the list is cleared, custom scopes have to be added again before the next
            // call, or the defaults are used.
            scopes.Clear();
            return uri;
        }

        /// <summary>
        /// SESSION_CONNECTED means a saved, unexpired token was reported at once; OPEN_BROWSER
        /// means the result arrives later through AppLogin and LoginEvent.
        /// </summary>
        public BelreNiaSDK.eSessionOpenType Login()
        {
            // Replaces the in-memory session with the saved file's values, or with empty entries
            // when no valid file exists.
            this.FBSession.GetOAuthInfo();


            if (FBSession.get(facebookSession.SESSION_ACCESS) != string.Empty)
            {
                BelreNiaSDK.LogBox("Access token in ");
                // An expired token falls through to the browser login below rather than being
                // reported.
                if (FBSession.CheckExpires() == true)
                {
                    BelreNiaSDK_Result result = new BelreNiaSDK_Result(true);
                    // A code of 0 marks success for LoginEvent listeners.
                    result.Code = 0;
                    result.returnMessage = String.Empty;
                    if (LoginEvent != null)
                    {
                        LoginEvent(FBSession.get(facebookSession.SESSION_ACCESS), result);
                    }
                    return BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED;
                }
            }


            // The browser reports its outcome by calling AppLogin with the JSON array described
            // above.
            BelreNiaSDK.OpenBrowser(RequestOauth(), AppLogin, BelreNiaSDK_CEF.eOauthType.facebook);

            return BelreNiaSDK.eSessionOpenType.OPEN_BROWSER;
        }

        /// <summary>
        /// 발급된 auth code를 가지고 access token을 발급받기 위해 호출하는 메서드
        /// </summary>
        /// <param name="authCode">
        /// JSON 배열 포맷
        /// ["code", authcode] 또는 ["error", 에러code]
        /// </param>
        public bool AppLogin(string authCode, bool bKeepLogin,  bool bRefresh = true)
        {

            // Every failure path ends the same way: LoginEvent gets an empty token, mKeepLogin is
            // cleared, and the method returns false.
            try
            {
                // Malformed JSON throws and is handled by the catch at the end, which reports
                // ERROR_CODE_LOGIN_CONNECTED_UNKNOWN together with the exception message.
                string[] authCodeResult = JsonReader.Deserialize<string[]>(authCode);
                // Only a two-element array fits the ["code", value] or ["error", value] format;
                // anything else counts as an invalid token.
                if (authCodeResult == null || authCodeResult.Length != 2)
                {

                    BelreNiaSDK.LogBox("AppLogin fail");

                    if (LoginEvent != null)
                    {
                        BelreNiaSDK_Result resultFail = new BelreNiaSDK_Result();
                        resultFail.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN;
                        resultFail.returnMessage = StateCode.getStateCodeString(
                              StateCode.eType.login,
                              StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN);

                        LoginEvent(string.Empty, resultFail);
                    }
                    // With mKeepLogin false, a later SetOAuthInfo deletes the token file instead
                    // of saving to it.
                    FBSession.mKeepLogin = false;
                    return false;
                }

                // Auth Code 도착상태 체크
                if (authCodeResult[0].Equals("error"))
                {

                    string strLoginResult = authCodeResult[1];

                    if (LoginEvent != null)
                    {
                        BelreNiaSDK_Result resultFail = new BelreNiaSDK_Result();
                        // Only the exact text LOGIN_USER_CANCEL is treated as a user cancel; any
                        // other value goes through the numeric parsing below.
                        if (strLoginResult.Equals("LOGIN_USER_CANCEL"))
                        {
                            resultFail.Code = (int)StateCode.eStateCdoe.LOGIN_USER_CANCEL;
                            resultFail.returnMessage = StateCode.getStateCodeString(
                                StateCode.eType.login,
                                StateCode.eStateCdoe.LOGIN_USER_CANCEL);
                        }
                        else
                        {
                            // An unlisted code is reported by its number, a non-numeric one as
                            // unknown; both keep the browser's reason in the message.
                            try
                            {
                                int ErrCode = Convert.ToInt32(strLoginResult);
                                // The cast accepts any integer, even one with no named enum
                                // member; such values go to the default branch, so "42" gives Code
                                // 42 and a message ending in " 42".
                                StateCode.eStateCdoe CodeIndex = (StateCode.eStateCdoe)ErrCode;

                                switch (CodeIndex)
                                {
                                    case StateCode.eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY:
                                        resultFail.Code = ErrCode;
                                        resultFail.returnMessage = StateCode.getStateCodeString(
                                            StateCode.eType.login,
                                            StateCode.eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY)
                                            + " " + strLoginResult;
                                        break;
                                    case StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED:
                                        resultFail.Code = ErrCode;
                                        resultFail.returnMessage = StateCode.getStateCodeString(
                                            StateCode.eType.login,
                                            StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED)
                                            + " " + strLoginResult;
                                        break;
                                    default:
                                        resultFail.Code = ErrCode;
                                        resultFail.returnMessage = StateCode.getStateCodeString(
                                            StateCode.eType.login, CodeIndex) + " " + strLoginResult;
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                resultFail.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                                resultFail.returnMessage = StateCode.getStateCodeString(
                                    StateCode.eType.login,
                                    StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN) + " " + strLoginResult;
                            }
                        }

                        LoginEvent(string.Empty, resultFail);
                    }

                    FBSession.mKeepLogin = false;
                    return false;
                }


                // FaceBook Login 성공 
                // : authCodeResult[1]에 발급된 auth code가 저장된다
                if (authCodeResult[0].Equals("code"))
                {
                    string authCodeValue = authCodeResult[1];
                    // Set before the request so that, when the token arrives, SetOAuthInfo in the
                    // session either saves the token file or deletes it depending on this flag.
                    FBSession.mKeepLogin = bKeepLogin;
                    // SessionResult removes itself on its first call, so each code reply adds
                    // exactly one forwarding subscription.
                    FBSession.SessionEvent += this.SessionResult;
                    //request
                    //req INFO - > REQ, PARAM

                    string PARAM = string.Format("client_id={0}&redirect_uri={1}&client_secret={2}&code={3}",
                                     Facebook_Client_Id, Redirect_uri, Secretkey, authCodeValue);

                    string REQ = "https://graph.facebook.com/v2.4/oauth/access_token";
                
                    // The handler must be added before Start so the token reply reaches the
                    // session; SessionRequestDoWork removes itself when that reply arrives.
                    BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += FBSession.SessionRequestDoWork;
                    BelreNiaSDK.BelreNiaSDKHttp.Start("GET", REQ, null, PARAM, false);
                }
            }
            catch (Exception e)
            {
                // Catches failures from deserializing the reply, from comparing a null first
                // element, and from starting the token request.
                BelreNiaSDK.LogBox("AuthCode Error : json null");

                if (LoginEvent != null)
                {
                    BelreNiaSDK_Result resultFail = new BelreNiaSDK_Result();
                    resultFail.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                    resultFail.returnMessage = StateCode.getStateCodeString(
                           StateCode.eType.login,
                          StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN)
                        + " " + e.Message;

                    LoginEvent(string.Empty, resultFail);
                }

                FBSession.mKeepLogin = false;
                return false;
            }

            // True only means a token request was started, or that the first element was neither
            // "error" nor "code"; in that second case no LoginEvent is raised.
            return true;
        }

        /// <summary>
        /// Forwards the session's single token result to LoginEvent, removing itself first so that
        /// a later login does not forward twice.
        /// </summary>
        void SessionResult(string result, BelreNiaSDK_Result resultMessage)
        {
            FBSession.SessionEvent -= SessionResult;
            if (LoginEvent != null)
            {
                LoginEvent(result, resultMessage);
            }
        }

        /// <summary>
        /// Sends a DELETE on the user's permissions with the current token; local state is cleared
        /// only when the reply reaches LogoutResult.
        /// </summary>
        public void Logout()
        {
            string URI = "https://graph.facebook.com/me/permissions";
            string parm = string.Format("access_token={0}", FBSession.get(facebookSession.SESSION_ACCESS));

            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += LogoutResult;
            BelreNiaSDK.BelreNiaSDKHttp.Start("DELETE", URI, null, parm, false);
        }

        bool LogoutResult(string Code, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= LogoutResult;
            // An empty body means the request gave no content, so the result's own message is
            // logged instead.
            if (string.IsNullOrEmpty(Code))
            {
                BelreNiaSDK.LogBox(result.Code + " " + result.returnMessage);
            }
            else
            {
                BelreNiaSDK.LogBox(result.Code + " " + Code);
            }
            // Runs whatever the reply was; clearSession also deletes the saved token file because
            // it passes all-empty values to SetOAuthInfo.
            FBSession.clearSession();
            BelreNiaSDK.BelreNiaSesssion.Logout();

            return true;
        }

        /// <summary>
        /// 유저 정보( id, name, picture, email) 를 받기 위한 메서드
        /// </summary>
        public void GetUserInfo(string[] fields = null)
        {
            string extraField ="";

            // Without requested fields, the default id, name, picture and email are requested.
            if (fields == null || fields.Length == 0)
            {
                extraField = "id,name,picture,email";
            }
            else
            {
                foreach (string tmp in fields)
                {
                    extraField += (tmp + ",");
                }

                // Removes the trailing comma, for example "id,name," becomes "id,name"; fields is
                // known to be non-empty here, so the string has at least one character.
                extraField = extraField.Remove(extraField.Length - 1, 1);
            }

            string REQ = "https://graph.facebook.com/v2.4/me";
            string PARAM = string.Format("access_token={0}&fields={1}", FBSession.get(facebookSession.SESSION_ACCESS), extraField);
            
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += UserInfoRequestDoWork;
            BelreNiaSDK.BelreNiaSDKHttp.Start("GET", REQ, null, PARAM, false);
        }

        /// <summary>
        /// 요청에 대한 응답 처리를 위한 이벤트 핸들러
        /// </summary>
        public bool UserInfoRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            // Removed first so that later replies on the shared handler are not sent here again.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= UserInfoRequestDoWork;
            BelreNiaSDK.LogBox("User Info" +  req);

            if (UserInfoEvent != null)
            {
                // The raw response body is passed on unparsed; FBUserInfo describes its shape.
                UserInfoEvent(req, result);
            }

            return true;
        }
    }
}
