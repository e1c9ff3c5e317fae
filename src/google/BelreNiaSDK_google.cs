/*
 * Runs a Google OAuth 2.0 login for the SDK. RequestOauth builds the consent URL. Login either
 * reuses the token that GGSession loads or opens the SDK browser with AppLogin as the method that
 * receives the browser's result. AppLogin posts a code or refresh grant to Google's token endpoint
 * and hands the reply to GGSession.SessionRequestDoWork through the SDK's shared HTTP client;
 * SessionResult then relays whatever GGSession's SessionEvent delivers to LoginEvent. Logout and
 * GetUserInfo reuse the same client, and each handler defined here detaches itself on its first
 * call, so each subscription serves one response.
 */
using JsonFx.Json;
using sample_visual_c_sharp_aes256_alrino_net;
using System;
using System.Collections.Generic;

namespace ZalreTix.google
{
    public class BelreNiaSDK_google
    {
        /// <summary>
        /// Both events use this shape: a token or response text, which the failure paths here leave
        /// empty, plus a result object carrying the code and message.
        /// </summary>
        public delegate void googleResult(string result, BelreNiaSDK_Result resultMessage);
        public event googleResult LoginEvent;
        public event googleResult UserInfoEvent;

        /// <summary>
        /// Key passed to AES256Cipher on every read and write of Secretkey; the stored secret can
        /// only be read back with the same key.
        /// </summary>
        private string keycode = "YOUR-32-BYTE-AES-KEY-PLACEHOLDER"; //32 byte 입력
        /// <summary>
        /// Keeps the client secret only in encrypted form. The setter stores AES_encrypt output in
        /// _Secretkey, and each read runs AES_decrypt again, so the grant bodies built in AppLogin
        /// get the plain value.
        /// </summary>
        private string Secretkey
        {
            get
            {
                AES256Cipher cipher = new AES256Cipher();
                return cipher.AES_decrypt(this._Secretkey, keycode);
            }
            set
            {
                AES256Cipher cipher = new AES256Cipher();
                this._Secretkey = cipher.AES_encrypt(value, keycode);
            }
        }
        /// <summary>
        /// Stays empty when the parameterless constructor is used, because nothing else in this
        /// class assigns these fields.
        /// </summary>
        private string google_Client_Id = "";
        private string _Secretkey = "";
        private string Redirect_uri = "";

        /// <summary>
        /// Filled by AddScope, then read and cleared by RequestOauth.
        /// </summary>
        private List<string> scopes = new List<string>();

        /// <summary>
        /// The one token store shared by Login, AppLogin, Logout and GetUserInfo.
        /// </summary>
        private googleSession GGSession = new googleSession();
  
        public BelreNiaSDK_google()
        {
        }

        public BelreNiaSDK_google(string google_Client_Id, string Secretkey, string Redirect_uri)
        {
            this.google_Client_Id = google_Client_Id;
            // Assigned through the property, so only the encrypted form is kept in _Secretkey.
            this.Secretkey = Secretkey;
            this.Redirect_uri = Redirect_uri;
        }

        public string getAccesskey()
        {
            return GGSession.get(googleSession.SESSION_ACCESS);
        }

        public bool IsKeeplogin()
        {
            return GGSession.KeepKLogin;
        }
        public void AddScope(string scope)
        {
            scopes.Add(scope);
        }

        public void ClearScope()
        {
            scopes.Clear();
        }


        public string RequestOauth()
        {
            // With no scopes added, this falls back to two default scopes, which also guarantees
            // at least one entry before the trailing-character removal below.
            if (scopes.Count == 0)
            {
                scopes.Add("https://www.googleapis.com/auth/plus.me");
                scopes.Add("https://www.googleapis.com/auth/userinfo.email");
            }

            string strscopes = "";
            foreach (string scope in scopes)
            {
                // Every scope is followed by '+'. Example: ["a","b"] becomes "a+b+", and the
                // Remove below trims it to "a+b".
                strscopes = strscopes + scope + "+"; 
            }
            strscopes = strscopes.Remove(strscopes.Length - 1, 1);

            string request = "https://accounts.google.com/o/oauth2/auth?" + "&response_type=code&approval_prompt=force&access_type=offline" + "&client_id=" + google_Client_Id + "&redirect_uri=" + Redirect_uri + "&scope=" + strscopes;

            // Clearing after use means the next call falls back to the defaults unless AddScope is
            // called again first.
            scopes.Clear();

            return request;

        }


        public BelreNiaSDK.eSessionOpenType Login()
        {
            // Saved tokens are reloaded before each decision, so a login kept from an earlier run
            // can skip the browser.
            GGSession.GetOAuthInfo();
           
            if (GGSession.get(googleSession.SESSION_ACCESS) != String.Empty)
            {
                // When CheckExpires is true, the stored access token is reported straight to
                // LoginEvent as a success and no request is sent.
                if(GGSession.CheckExpires())
                {
                    BelreNiaSDK.LogBox("Access token in ");
                    if(LoginEvent != null)
                    {
                        BelreNiaSDK_Result result = new BelreNiaSDK_Result(true, 0, string.Empty);
                        LoginEvent(GGSession.get(googleSession.SESSION_ACCESS), result);
                    }
                }
                else
                {
                    // With bRefresh left at true, AppLogin ignores the token passed as authCode
                    // and posts a refresh_token grant; its outcome arrives later through
                    // LoginEvent.
                    AppLogin(GGSession.get(googleSession.SESSION_ACCESS), GGSession.KeepKLogin);
                }
               
                // Returned in both branches, before any refresh request has finished.
                return BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED;
            }

            // With no stored access token, the consent page opens in the SDK browser and AppLogin
            // is handed over to receive its result.
            BelreNiaSDK.OpenBrowser(RequestOauth(), AppLogin, BelreNiaSDK_CEF.eOauthType.google);

            return BelreNiaSDK.eSessionOpenType.OPEN_BROWSER;

        }


        public bool AppLogin(string authCode, bool bkeepLogin, bool bRefresh = true)
        {
            string data = string.Empty;
            // In refresh mode authCode is never read; the body uses the stored refresh token and
            // the decrypted client secret.
            if (bRefresh)
            {
                // SessionResult is attached before the request starts so it is already listening
                // when the session reports back.
                GGSession.SessionEvent += new googleSession.SessionResult(SessionResult);
                data = String.Format("client_id={0}&client_secret={1}&refresh_token={2}&grant_type=refresh_token",
                                                     google_Client_Id, Secretkey, GGSession.get(googleSession.SESSION_REFRESH));

            }
            else
            {
                try
                {
                    // Outside refresh mode, authCode must be a JSON array of exactly two strings,
                    // such as ["code", value] or ["error", reason]; null or any other length is
                    // reported as an invalid token.
                    string[] result = JsonReader.Deserialize<string[]>(authCode);

                    if (result == null || result.Length != 2)
                    {
                        BelreNiaSDK.LogBox("AppLogin fail : " + authCode);
                        if (LoginEvent != null)
                        {
                            BelreNiaSDK_Result resultm = new BelreNiaSDK_Result();
                            resultm.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN;
                            resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN);
                                
                            LoginEvent(string.Empty, resultm);
                        }
                        // Each failure return turns keep-login off and sends no request.
                        GGSession.mKeepLogin = false;
                        return false;
                    }

                    if (result[0].Equals("error"))
                    {
                        string strerror = result[1];
                        if (LoginEvent != null)
                        {
                            BelreNiaSDK_Result resultm = new BelreNiaSDK_Result();
                            // A user cancel is matched by its literal name before any attempt to
                            // parse the reason as a number.
                            if (strerror.Equals("LOGIN_USER_CANCEL"))
                            {
                                resultm.Code = (int)StateCode.eStateCdoe.LOGIN_USER_CANCEL;
                                resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.LOGIN_USER_CANCEL);
                            }
                            else
                            {
                                // A number not matched below is reported as itself, a reason that is
                                // not a number as unknown; both keep the reason in the message.
                                try
                                {
                                    int errorid = Convert.ToInt32(strerror);
                                    // The cast accepts any int, so a number with no named member
                                    // still reaches the default branch and becomes the Code
                                    // unchanged.
                                    StateCode.eStateCdoe errorcode = (StateCode.eStateCdoe)errorid;

                                    switch (errorcode)
                                    {
                                        case StateCode.eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY:
                                            resultm.Code = errorid;
                                            resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY) + " " + strerror;
                                            break;
                                        case StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED:

                                            resultm.Code = errorid;
                                            resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED) + " " + strerror;

                                            break;
                                        default:
                                            resultm.Code = errorid;
                                            resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, errorcode) + " " + strerror;
                                            break;
                                    }
                                }
                                catch (Exception)
                                {
                                    resultm.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                                    resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN) + " " + strerror;
                                }
                            }
                            LoginEvent(string.Empty, resultm);
                        }
                        GGSession.mKeepLogin = false;
                        return false;
                    }

                    if (result[0].Equals("code"))
                    {
                        // authorization code
                        string GGAuthCode = result[1];

                        GGSession.SessionEvent += new googleSession.SessionResult(SessionResult);

                        // The redirect_uri here is the same field sent in the consent URL, as the
                        // OAuth 2.0 code grant requires the two to match.
                        data = String.Format("client_id={0}&redirect_uri={1}&client_secret={2}&code={3}&grant_type=authorization_code",
                                                        google_Client_Id, Redirect_uri, Secretkey, GGAuthCode);
                    }
                   
                }
                catch (Exception ee)
                {
                    // Any exception inside the try, from parsing through the error mapping, is
                    // reported as unknown together with its message.
                    BelreNiaSDK.LogBox("AuthCode Error : json null");
                    if (LoginEvent != null)
                    {
                        BelreNiaSDK_Result resultm = new BelreNiaSDK_Result();
                        resultm.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                        resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN) + " " + ee.Message;
                        LoginEvent(string.Empty, resultm);
                    }

                    GGSession.mKeepLogin = false;
                    return false;
                }
            }
            // Keep-login is taken from the caller only once a request is certain to go out.
            GGSession.mKeepLogin = bkeepLogin;
            string url = "https://accounts.google.com/o/oauth2/token";
            BelreNiaSDK.LogBox("AppLogin access authcode: " + url);

            // The session's handler, not this class, receives the token reply; this class only
            // hears the outcome through SessionResult.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(GGSession.SessionRequestDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, null, data, false);

            // True only means the request was started; the login result comes through LoginEvent.
            return true;
        }

        private void SessionResult(string result, BelreNiaSDK_Result resultMessage)
        {
            // Detaches first so a later SessionEvent cannot fire LoginEvent again through this
            // subscription.
            GGSession.SessionEvent -= SessionResult;
            if(LoginEvent != null)
            {
                LoginEvent(result, resultMessage);
            }

        }



        public void Logout()
        {
            string url = "https://accounts.google.com/o/oauth2/revoke";
            // The current access token is sent as request data to the revoke endpoint; an empty
            // token is still sent.
            string data = string.Format("token={0}",GGSession.get(googleSession.SESSION_ACCESS));
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(LogoutResult);
            BelreNiaSDK.BelreNiaSDKHttp.Start("GET", url, null, data, false);
        }

        private bool LogoutResult(string Code, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= LogoutResult;
            // An empty reply is logged using the result's own message; otherwise the reply text is
            // logged with the code.
            if (string.IsNullOrEmpty(Code) == true)
            {
                BelreNiaSDK.LogBox(result.Code + " " + result.returnMessage);
            }
            else
            {
                BelreNiaSDK.LogBox(result.Code + " " + Code);
            }

            // The Google session and the SDK-wide session are cleared whatever the revoke call
            // returned.
            GGSession.clearSession();
            BelreNiaSDK.BelreNiaSesssion.Logout();
            return true;
        }

        public void GetUserInfo()
        {
            string url = "https://www.googleapis.com/userinfo/v2/me";
            // The access token goes in the request data of a GET to the userinfo v2 endpoint.
            string data = string.Format("access_token={0}",GGSession.get(googleSession.SESSION_ACCESS));
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(UserInfoRequestDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("GET", url, null, data, false);
        }

                                                     
        public bool UserInfoRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= UserInfoRequestDoWork;
            BelreNiaSDK.LogBox("User Info" + req);
            // The raw reply text goes to listeners unparsed, even when it is empty.
            if(UserInfoEvent != null)
            {
                UserInfoEvent(req, result);
            }

            return true;
        }
    }

    /// <summary>
    /// Field names mirror the OAuth 2.0 token reply keys so JSON can fill them by name; expires_in
    /// is kept as a string.
    /// </summary>
    [Serializable]
    public class GGAccessToken
    {
        public string access_token;
        public string token_type;
        public string expires_in;
        public string refresh_token;
    }

    /// <summary>
    /// Field names follow the keys of the userinfo v2 reply so JSON can fill them by name.
    /// </summary>
    [Serializable]
    public class GGUserInfo
    { 
        public bool result;
	    public string id;
	    public string email;
	    public bool verified_email;
	    public string name;
	    public string given_name;
	    public string family_name;
	    public string link;
	    public string picture;
	    public string locale;
    }
}
