/*
 * Runs a Kakao OAuth login for the SDK. Login reuses the token kakaoSession loads from disk while
 * CheckExpires says it is still valid, asks for a refresh once it has lapsed, and otherwise opens
 * the account login page that continues to the authorize URL, with AppLogin receiving the
 * browser's result. AppLogin posts a code or refresh grant. kakaoSession.SessionRequestDoWork then
 * parses the reply, stores and persists the tokens, and raises SessionEvent, which SessionResult
 * turns into LoginEvent carrying the fresh access token. Logout, Unlink and GetUserInfo each
 * attach a one-shot handler to the SDK's shared HTTP client and pass the access token as a Bearer
 * value.
 */
using JsonFx.Json;
using sample_visual_c_sharp_aes256_alrino_net;
using System;
using System.Collections.Generic;


namespace ZalreTix.kakao
{


    public class BelreNiaSDK_kakao
    {
        public delegate void KakaoResult(string result, BelreNiaSDK_Result resultMessage);
        public event KakaoResult LoginEvent;
        public event KakaoResult UserInfoEvent;

        private string keycode = "YOUR-32-BYTE-AES-KEY-PLACEHOLDER"; //32 byte 입력
        /// <summary>
        /// Stores the secret only as AES_encrypt output made with keycode; each read decrypts it
        /// again with the same key.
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
        /// Left null by the parameterless constructor; string concatenation in RequestOauth then
        /// inserts nothing for them.
        /// </summary>
        private string kakao_Client_Id;
        private string _Secretkey;
        private string Redirect_uri;

        /// <summary>
        /// Never cleared by RequestOauth or GetUserInfo, so the same property list goes out with
        /// every GetUserInfo until ClearScope is called.
        /// </summary>
        private List<string> scopes = new List<string>();

        private kakaoSession KKSession = new kakaoSession();
  
        public BelreNiaSDK_kakao()
        {
    
        }

        public BelreNiaSDK_kakao(string Client_Id, string Secretkey, string Redirect_uri)
        {
            this.kakao_Client_Id = Client_Id;
            this.Secretkey = Secretkey;
            this.Redirect_uri = Redirect_uri;
        }

        public string getAccesskey()
        {
            return KKSession.get(kakaoSession.SESSION_ACCESS);
        }

        public bool IsKeeplogin()
        {
            return KKSession.KeepKLogin;
        }
        public void AddScope(string scope)
        {
            scopes.Add(scope);
        }

        public void ClearScope()
        {
            scopes.Clear();
        }


        /// <summary>
        /// Wraps the authorize URL, escaped, as the continue parameter of the account login page.
        /// Scopes are not sent here: they stay for GetUserInfo's property filter.
        /// </summary>
        public string RequestOauth()
        {
            // EscapeDataString below turns characters such as ':', '/', '?', '&' and '=' into
            // percent escapes ('&' becomes %26), so the whole authorize URL survives as one
            // continue value instead of splitting into the login page's own parameters.
            string request = "https://kauth.kakao.com/oauth/authorize?" + "&response_type=code" + "&client_id=" + kakao_Client_Id + "&redirect_uri=" + Redirect_uri;
            string accountsRequest = "https://accounts.kakao.com/weblogin/main_captcha?continue=" + System.Uri.EscapeDataString(request);

            return accountsRequest;
        }






        public BelreNiaSDK.eSessionOpenType Login()
        {
            KKSession.GetOAuthInfo();

            // GetOAuthInfo resets every entry to an empty string when the saved file is missing or
            // malformed, so an empty access token means no reusable session.
            if (KKSession.get(kakaoSession.SESSION_ACCESS) != String.Empty)
            {
                // CheckExpires is true only while the stored expiry, in ticks, is still later than
                // now.
                if(KKSession.CheckExpires())
                {
                    BelreNiaSDK.LogBox("Access token in ");
                    if (LoginEvent != null)
                    {
                        BelreNiaSDK_Result result = new BelreNiaSDK_Result(true, 0, string.Empty);
                        LoginEvent(KKSession.get(kakaoSession.SESSION_ACCESS), result);
                    }
                }
                else
                {
                    // For a lapsed token, the refresh path ignores authCode and posts the stored
                    // refresh token; SESSION_CONNECTED is returned before that request finishes.
                    AppLogin(KKSession.get(kakaoSession.SESSION_ACCESS), KKSession.KeepKLogin);
                }
                return BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED;
            }

            BelreNiaSDK.OpenBrowser(RequestOauth(), AppLogin, BelreNiaSDK_CEF.eOauthType.kakao);
            return BelreNiaSDK.eSessionOpenType.OPEN_BROWSER;
        }


        public bool AppLogin(string authCode, bool bkeepLogin, bool bRefresh = true)
        {
            string data = String.Empty;
            // The refresh grant body carries only the client id and the refresh token.
            if (bRefresh )
            {
                KKSession.SessionEvent += new kakaoSession.SessionResult(SessionResult);
                data = String.Format("client_id={0}&refresh_token={1}&grant_type=refresh_token", kakao_Client_Id,  KKSession.get(kakaoSession.SESSION_REFRESH));

            }
            else
            {
                try
                {
                    // Outside refresh mode, authCode must be a two-string JSON array whose first
                    // entry is "code" or "error".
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
                        KKSession.mKeepLogin = false;
                        return false;
                    }

                    if (result[0].Equals("error"))
                    {
                        string strerror = result[1];
                        if (LoginEvent != null)
                        {
                            BelreNiaSDK_Result resultm = new BelreNiaSDK_Result();
                            if (strerror.Equals("LOGIN_USER_CANCEL"))
                            {
                                resultm.Code = (int)StateCode.eStateCdoe.LOGIN_USER_CANCEL;
                                resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.LOGIN_USER_CANCEL);
                            }
                            else
                            {
                                try
                                {
                                    // A reason such as "abc" makes ToInt32 throw and lands on the
                                    // unknown code below; any numeric reason becomes the Code,
                                    // even one with no named member.
                                    int errorid = Convert.ToInt32(strerror);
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
                        KKSession.mKeepLogin = false;
                        return false;
                    }

                    if (result[0].Equals("code"))
                    {
                        // authorization code
                        string KKAuthCode = result[1];

                        KKSession.SessionEvent += new kakaoSession.SessionResult(SessionResult);


                        // The body for the authorization_code grant; redirect_uri is the same
                        // field sent to the authorize URL.
                        data = String.Format("client_id={0}&redirect_uri={1}&code={2}&grant_type=authorization_code",
                                                       kakao_Client_Id, Redirect_uri, KKAuthCode);
                    }
                   
                }
                catch (Exception ee)
                {
                    // Any exception from parsing or mapping ends here and is reported as unknown
                    // together with the exception message.
                    BelreNiaSDK.LogBox("AuthCode Error : json null");
                    if (LoginEvent != null)
                    {
                        BelreNiaSDK_Result resultm = new BelreNiaSDK_Result();
                        resultm.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                        resultm.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN) + " " + ee.Message;
                        LoginEvent(string.Empty, resultm);
                    }

                    KKSession.mKeepLogin = false;
                    return false;
                }


            }

            // Set before the request so that SetOAuthInfo, which runs when the reply arrives,
            // knows whether to save the tokens to disk or delete the file.
            KKSession.mKeepLogin = bkeepLogin;
            string url = "https://kauth.kakao.com/oauth/token";
            BelreNiaSDK.LogBox("AppLogin access authcode: " + url);
            // kakaoSession.SessionRequestDoWork takes the token reply and detaches itself from the
            // shared client.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(KKSession.SessionRequestDoWork);

            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, null, data, false);
            return true;

        }

        private void SessionResult(bool result, BelreNiaSDK_Result resultMessage)
        {
            KKSession.SessionEvent -= SessionResult;
            if(LoginEvent != null)
            {
                // On success this reads the token from the session, which SessionRequestDoWork has
                // already reset before raising the event; on failure it passes an empty string.
                LoginEvent(result ? KKSession.get(kakaoSession.SESSION_ACCESS) : string.Empty, resultMessage);
            }
            
        }



        public void Logout()
        {
            string url = "https://kapi.kakao.com/v1/user/logout";
            // The Bearer value goes in Start's third argument, where the token requests pass null,
            // and no body is sent.
            string data = string.Format("Bearer {0}", KKSession.get(kakaoSession.SESSION_ACCESS));
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(LogoutResult);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, data, null, false);
        }

        private bool LogoutResult(string Code, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= LogoutResult;
            if (string.IsNullOrEmpty(Code) == true)
            {
                BelreNiaSDK.LogBox(result.Code + " " + result.returnMessage);
            }
            else
            {
                BelreNiaSDK.LogBox(result.Code + " " + Code);
            }

            // clearSession turns keep-login off and deletes the saved file, then the SDK-wide
            // session is ended, whatever the server answered.
            KKSession.clearSession();
            BelreNiaSDK.BelreNiaSesssion.Logout();
            return true;
        }

        public void Unlink()
        {
            string url = "https://kapi.kakao.com/v1/user/unlink";
            string data = string.Format("Bearer {0}", KKSession.get(kakaoSession.SESSION_ACCESS));
            // Shares LogoutResult, so unlinking also clears the local and SDK-wide sessions.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(LogoutResult);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, data, null, false);
        }


        public void GetUserInfo()
        {
            // The handler is attached before the request is built and detaches itself on its first
            // reply.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(UserInfoRequestDoWork);
            
            string url = "https://kapi.kakao.com/v1/user/me";

            string data = string.Format("Bearer {0}", KKSession.get(kakaoSession.SESSION_ACCESS));
            string propertyKeys = null;
            if(scopes.Count > 0)
            {
                // Builds a JSON array by hand. Example: scopes ["nickname","profile_image"] give
                // ["nickname","profile_image", and the Remove then drops the trailing comma before
                // "]" is added.
                string liststring = "[";
                foreach (string scope in scopes)
                {
                    
                    liststring = liststring + "\"" + scope + "\","; 
                }
                // This runs only when Count > 0, so at least one quote-and-comma pair is always
                // there to trim.
                liststring = liststring.Remove(liststring.Length - 1, 1);
                liststring += "]";

                propertyKeys = "propertyKeys=" + liststring;
            }

            // With no scopes the body is null and no property list is sent.
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, data, propertyKeys, false);
        }

        public bool UserInfoRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= UserInfoRequestDoWork;

            BelreNiaSDK.LogBox("User Info" + req);
            // An empty reply is only written to the console; UserInfoEvent still receives it along
            // with the result.
            if(string.IsNullOrEmpty(req))
            {
                Console.WriteLine("카카오 유저정보 에러");
            }
            if(UserInfoEvent != null)
            {
                UserInfoEvent(req, result);
            }

            return true;
        }

    }

    /// <summary>
    /// Filled by JsonReader in kakaoSession.SessionRequestDoWork, so field names must match the
    /// token reply keys. refresh_token is null-checked there because a refresh reply can leave it
    /// out.
    /// </summary>
    [Serializable]
    public class KKAccessToken
    {
        public string access_token;
        public string token_type;
        public string refresh_token;
        public string expires_in;
        public string scope;
    }

    /// <summary>
    /// Field names follow the user/me reply keys; id is read as an int, and properties as a nested
    /// object.
    /// </summary>
    [Serializable]
    public class KKUserInfo
    {
        public bool result;
        public int id;
        public KKProperties properties;
    }

    /// <summary>
    /// Holds the keys of the nested properties object in the user/me reply.
    /// </summary>
    [Serializable]
    public class KKProperties
    {
        public string nickname;
        public string profile_image;
        public string thumbnail_image;
        public string custom_field1;
        public string custom_field2;
        public string custom_field3;
        public string custom_field4;
        public string custom_field5;
    }
} 
