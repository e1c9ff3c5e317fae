/*
 * Keeps the access token, refresh token and expiry in an in-memory dictionary. They are restored
 * from a file in the working directory at construction and written back after each token reply
 * when keep-login is on. Login reuses a valid token, refreshes an expired one through AppLogin, or
 * opens a browser whose result comes back into AppLogin. AppLogin posts to the token endpoint, and
 * SessionRequestDoWork handles that reply. Results reach callers through SessionEvent, which they
 * attach with bindSessionResult and detach with releaseSessionResult. Logout revokes the token,
 * and ReleaseOauthDoWork then wipes memory and the saved file.
 */
using System;
using System.Collections.Generic;

using JsonFx.Json;

using System.Windows.Forms;

using System.IO;

using System.Web;



namespace ZalreTix
{
    public class Session
    {
        public static string SESSION_NONE = "none";
        public static string SESSION_ACCESS = "access_token";
        public static string SESSION_HOLDING_TIME_START = "startTime";
        /// <summary>
        /// The value stored under this key is the expiry as DateTime ticks, computed in
        /// SessionRequestDoWork and compared against DateTime.Now.Ticks.
        /// </summary>
        public static string SESSION_HOLDING_TIME = "expires_in";
        public static string SESSION_REFRESH = "refresh_token";

        /// <summary>
        /// Decides whether SetOAuthInfo writes the token file or deletes it. It is set by the file
        /// load and by AppLogin's bKeep, and turned off on login failures and on revoke.
        /// </summary>
        private bool mKeepLogin = false;
        /// <summary>
        /// Expiry in ticks of the last token reply; it is 0 after a failure or a revoke.
        /// </summary>
        private long mExpires = 0;

        public delegate void SessionResult(string result, BelreNiaSDK_Result resultMesage);
        public event SessionResult SessionEvent;

        /// <summary>
        /// Holds at most the three token entries. get returns string.Empty for a missing key, which
        /// is how the rest of the code tests for no session.
        /// </summary>
        private Dictionary<string, string> session = new Dictionary<string, string>();

        /// <summary>
        /// Restores a saved session at once, so a new Session can report connected without a login.
        /// </summary>
        public Session()
        {
            GetOAuthInfo();
        }

        public string getAccesskey()
        {
            return get(Session.SESSION_ACCESS);
        }

        public bool IsKeeplogin()
        {
            return KeepKLogin;
        }       

        /// <summary>
        /// Clears first, so Add cannot throw on a duplicate key.
        /// </summary>
        public void resetSession(string access, string refresh, string expires)
        {
            session.Clear();
            session.Add(SESSION_ACCESS, access);
            session.Add(SESSION_REFRESH, refresh);
            session.Add(SESSION_HOLDING_TIME, expires);
        }

        /// <summary>
        /// A null handler is ignored. Callers bind before starting a request and release in their
        /// callback, so each handler fires once.
        /// </summary>
        public void bindSessionResult(SessionResult resultDoWork)
        {
            if (resultDoWork != null)
                SessionEvent += resultDoWork;
        }

        public void releaseSessionResult(SessionResult resultDoWork)
        {
            // Checks the event rather than the argument; removing a handler that was never added
            // leaves it unchanged.
            if (SessionEvent != null)
                SessionEvent -= resultDoWork;
        }

         /// <summary>
         /// Appended to the process's current directory, so the file's location follows the working
         /// directory at each call.
         /// </summary>
         private string sessionFile = "\\infoBelreNia.otk";
 
        /// <summary>
        /// Only a file that yields exactly three entries restores the session and turns keep-login
        /// on. The entries are read in the order access, refresh, expiry ticks. Anything else
        /// leaves empty entries, so IsSessionConnected is false.
        /// </summary>
        public void GetOAuthInfo()
        {      
            
            string filePath = Directory.GetCurrentDirectory() + sessionFile;
            string[] arrtemp = BelreNiaSDK.OpenOTK(filePath);                         
            if (arrtemp != null && arrtemp.Length == 3)
            {          
                //login session reset             
                resetSession(arrtemp[0], arrtemp[1], arrtemp[2]);
                mKeepLogin = true;                
            }
            else
            {
                resetSession(string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// All-empty values, as passed on revoke, delete the file. So does keep-login being off, so
        /// a session without keep-login is never saved. Otherwise the three values are saved in the
        /// order GetOAuthInfo reads them.
        /// </summary>
        public void SetOAuthInfo(string access, string refresh, string expires)
        {
            string filePath = Directory.GetCurrentDirectory() + sessionFile;
            if (access == string.Empty && expires == string.Empty && refresh == string.Empty)
            {
                BelreNiaSDK.DeleteOTK(filePath);
                return;
            }

            if (!KeepKLogin)
            {
                BelreNiaSDK.DeleteOTK(filePath);
                return;
            }

            //write
            string[] data = new string[3];
            data[0] = access;
            data[1] = refresh;
            data[2] = expires;

            BelreNiaSDK.SaveOTK(filePath, data);
            
        }

        
        /// <summary>
        /// Handles the token endpoint's reply for both the code exchange and the refresh. It
        /// detaches itself, then clears the old tokens and expiry before parsing, so a failed reply
        /// leaves no session. A null reply object or an empty access token raises the login-session
        /// error with an empty string.
        /// </summary>
        public bool SessionRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= new SDKHttp.RequestDoWork(SessionRequestDoWork);
            mExpires = 0;
            session.Clear();
            BelreNiaSDK.LogBox("session rquest done");
            JSONauthResult authResult = JsonReader.Deserialize<JSONauthResult>(req);
            
            //session fail
            if (authResult == null)
            {
                //login fail
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_SESSION_ERROR;
                result.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_SESSION_ERROR);
                if (SessionEvent != null)
                    SessionEvent(string.Empty, result);
                return false;
            }

            //login fail
            if (string.IsNullOrEmpty(authResult.access_token))
            {
                //login fail
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_SESSION_ERROR;
                result.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_SESSION_ERROR);
                if (SessionEvent != null)
                    SessionEvent(string.Empty, result);
                return false;
            }

            // expires_in is seconds from now; for example "3600" gives an expiry one hour after
            // the reply, stored as ticks. A non-numeric value throws here, and this method does
            // not catch it.
            DateTime dt = DateTime.Now.AddSeconds(Convert.ToInt64(authResult.expires_in));
            mExpires = dt.Ticks;

            session.Add(SESSION_ACCESS, authResult.access_token);
            session.Add(SESSION_REFRESH, authResult.refresh_token);
            session.Add(SESSION_HOLDING_TIME, mExpires.ToString());                      

            //OAuth Save
            SetOAuthInfo(authResult.access_token, authResult.refresh_token, mExpires.ToString()); 

            if (SessionEvent != null)
                SessionEvent(authResult.access_token, result);

            return true;
        }


        #region Sso       

        /// <summary>
        /// Builds the authorize URL that Login opens in the browser. response_type=code asks for an
        /// authorization code, which AppLogin then exchanges.
        /// </summary>
        public string RequestOauth()
        {            
            string oauthurl = StoreUrl.oauthUrl + "authorize?client_id=" + BelreNiaSDK.BelreNiaAPPId + "&redirect_uri=none&response_type=code&lang=ko";            
            return oauthurl;
        }

        /// <summary>
        /// Does nothing without an access token. Otherwise it posts a revoke with that token and
        /// lets ReleaseOauthDoWork clear local state when the reply comes.
        /// </summary>
        public void ReleaseOauth()
        {                         
            string access = BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_ACCESS);
            if (string.IsNullOrEmpty(access))
                return;

            string token = "bearer " + access;
            string url = StoreUrl.oauthUrl + "revoke";
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(ReleaseOauthDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, token, null, false);
        }

        /// <summary>
        /// Whatever the reply, local state is wiped: keep-login is turned off, the expiry is set to
        /// 0, the tokens are cleared and the saved file is deleted through SetOAuthInfo's all-empty
        /// case. Always returns true.
        /// </summary>
        public bool ReleaseOauthDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= new SDKHttp.RequestDoWork(ReleaseOauthDoWork);
            if (string.IsNullOrEmpty(req))
                BelreNiaSDK.LogBox(result.Code + " " + result.returnMessage);
            else
                BelreNiaSDK.LogBox(result.Code + " " + req); 

            KeepKLogin = false;
            mExpires = 0;
            session.Clear();
            SetOAuthInfo(string.Empty, string.Empty, string.Empty);
            return true;
        }

        /// <summary>
        /// This class attaches no handler for the logout reply.
        /// </summary>
        public void ReleaseWeb()
        {  
            string access = get(SESSION_ACCESS);
            if (string.IsNullOrEmpty(access))
                return;

            string baseurl = StoreUrl.WebLink;
            string token = "bearer " + access;
            string url = baseurl + "/account/logout.aspx";
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, token, null, false);
        }

        /// <summary>
        /// An empty app ID shows a message and returns SESSION_DISCONNECTED. A stored token returns
        /// SESSION_CONNECTED. If that token is still valid, SessionEvent is raised at once; if it
        /// has expired, a refresh starts, so CONNECTED can come before an async refresh that later
        /// fails. With no token, the browser opens with AppLogin as its callback and the method
        /// returns OPEN_BROWSER.
        /// </summary>
        public BelreNiaSDK.eSessionOpenType Login()
        {
            if (BelreNiaSDK.BelreNiaAPPId == string.Empty)
            {                
                MessageBox.Show(BelreNiaSDK_Help.BELRENIA_ERROR_SDK_INIT);
                return BelreNiaSDK.eSessionOpenType.SESSION_DISCONNECTED;
            }

            string access = get(SESSION_ACCESS);
            if (access != string.Empty)
            {
                //check expires
                string holdtime = get(SESSION_HOLDING_TIME);
                // long.Parse throws on a non-numeric expiry, and Login does not catch it;
                // IsSessionConnected catches the same case.
                long lHoldtime = long.Parse(holdtime);
                if (lHoldtime < DateTime.Now.Ticks)
                {
                    BelreNiaSDK.LogBox("Refresh Token...............");
                    AppLogin(null, KeepKLogin, true);
                }
                else
                {
                    BelreNiaSDK.LogBox("run session event...............");
                    if (SessionEvent != null)
                    {
                        BelreNiaSDK_Result result = new BelreNiaSDK_Result(true, 0, string.Empty);
                        SessionEvent(access, result);
                    }
                }
                return BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED;
            }

            BelreNiaSDK.LogBox("Open browser...............");
            BelreNiaSDK.OpenBrowser(RequestOauth(), new BelreNiaSDK_CEF.delResultCode(AppLogin), BelreNiaSDK_CEF.eOauthType.pgmangames);

            return BelreNiaSDK.eSessionOpenType.OPEN_BROWSER;
        }

        /// <summary>
        /// With bRefresh false, authCode is a JSON array of two strings from the browser, such as
        /// ["code","abc"] or ["error","LOGIN_USER_CANCEL"]. A bad shape or an error entry raises
        /// SessionEvent, turns keep-login off and returns false. With bRefresh true, it sends a
        /// refresh_token grant built from the stored tokens. True means the request was sent, and
        /// the outcome arrives in SessionRequestDoWork.
        /// </summary>
        public bool AppLogin(string authCode, bool bKeep, bool bRefresh = true)
        {            
            string url = StoreUrl.oauthUrl + "token";            
            string bearer = null;
            string post = null;
            if (bRefresh == false)
            {
                try
                {

                    string[] arrAuthCode = JsonReader.Deserialize<string[]>(authCode);
                    if (arrAuthCode == null || arrAuthCode.Length != 2)
                    {
                        BelreNiaSDK.LogBox("AppLogin fail : " + authCode);
                        if (SessionEvent != null)
                        {
                            BelreNiaSDK_Result resultMesage = new BelreNiaSDK_Result();
                            resultMesage.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN;
                            resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN);
                            SessionEvent(string.Empty, resultMesage);
                        }
                        mKeepLogin = false;
                        return false;
                    }

                    if (arrAuthCode[0].Equals("error"))
                    {
                        string errorCode = arrAuthCode[1];
                        if (SessionEvent != null)
                        {
                            BelreNiaSDK_Result resultMesage = new BelreNiaSDK_Result();
                            // The cancel reason and two numeric codes get a specific code; any other
                            // number is reported as itself, any other reason as unknown.
                            if (errorCode.Equals("LOGIN_USER_CANCEL"))
                            {
                                resultMesage.Code = (int)StateCode.eStateCdoe.LOGIN_USER_CANCEL;
                                resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.LOGIN_USER_CANCEL);
                            }
                            else
                            {
                                try
                                {
                                    int iCode = Convert.ToInt32(errorCode);
                                    if (iCode == (int)StateCode.eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY)
                                    {
                                        resultMesage.Code = iCode;
                                        resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_BROWSER_OPEN_ALREADY) + " " + errorCode;
                                    }
                                    else if (iCode == (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED)
                                    {
                                        resultMesage.Code = iCode;
                                        resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED) + " " + errorCode;
                                    }
                                    else
                                    {
                                        resultMesage.Code = iCode;
                                        resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, (StateCode.eStateCdoe)iCode) + " " + errorCode;
                                    }
                                }
                                catch (Exception)
                                {
                                    resultMesage.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                                    resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN) + " " + errorCode;
                                }
                               
                            }                            

                            SessionEvent(string.Empty, resultMesage);
                        }
                        mKeepLogin = false;
                        return false;
                    }
                    
                    // The second value is either one of the three listed strings, which map to
                    // their login codes and are rejected, or the authorization code itself, which
                    // goes into the authorization_code grant.
                    if (arrAuthCode[0].Equals("code"))
                    {
                        string errorCode = arrAuthCode[1];
                        bool bError = false;
                        int nErrorcode = 0;
                        switch (errorCode)
                        {                            
                            case "-501":
                                nErrorcode = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_FOREIGN_USER;
                                bError = true;
                                break;
                            case "-1501":
                                nErrorcode = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_REMAIN_3_YEARS;
                                bError = true;
                                break;
                            case "-1502":
                                nErrorcode = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_OUT_RESIDENCE;
                                bError = true;
                                break;
                            default:
                                break;
                        }                        

                        if (bError)
                        {
                            BelreNiaSDK_Result resultMesage = new BelreNiaSDK_Result();
                            resultMesage.Success = false;
                            resultMesage.Code = nErrorcode;
                            resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, (StateCode.eStateCdoe)nErrorcode);
                            if (SessionEvent != null)
                                SessionEvent(string.Empty, resultMesage);
                            mKeepLogin = false;
                            return false;
                        }

                        post = string.Format("client_id={0}&grant_type=authorization_code&redirect_uri=none&code={1}",
                                BelreNiaSDK.BelreNiaAPPId, errorCode);
                    }

                }
                catch (Exception ex)
                {
                    BelreNiaSDK.LogBox("AuthCode Error : " + "json null");
                    if (SessionEvent != null)
                    {
                        BelreNiaSDK_Result resultMesage = new BelreNiaSDK_Result();
                        resultMesage.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN;
                        resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN) + " " + ex.Message;
                        SessionEvent(string.Empty, resultMesage);
                    }
                    mKeepLogin = false;
                    return false;

                }
            }
            else
            {
                //check refresh  token
                string refresh_token = get(SESSION_REFRESH);
                if (refresh_token == string.Empty)
                {
                    MessageBox.Show("Refresh fail");
                    BelreNiaSDK.LogBox("Refresh fail...");
                    if (SessionEvent != null)
                    {
                        BelreNiaSDK_Result resultMesage = new BelreNiaSDK_Result();
                        resultMesage.Code = (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_EXPIRED_TOKEN;
                        resultMesage.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, StateCode.eStateCdoe.ERROR_CODE_LOGIN_EXPIRED_TOKEN);
                        SessionEvent(string.Empty, resultMesage);
                    }
                    mKeepLogin = false;
                    return false;
                }
                 
                // The refresh request carries the current access token as bearer; the code
                // exchange sends none.
                bearer = "bearer " + get(SESSION_ACCESS);

                post = string.Format("client_id={0}&grant_type=refresh_token&refresh_token={1}",
                                BelreNiaSDK.BelreNiaAPPId, refresh_token);
            }
            // Set before sending, because SessionRequestDoWork saves through SetOAuthInfo, which
            // checks this flag.
            mKeepLogin = bKeep;
            BelreNiaSDK.LogBox("Keep login " + bKeep); 
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(SessionRequestDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, bearer, post, false);

            return true;            
        }

        /// <summary>
        /// Returns true at once. The revoke reply and the local wipe come later in
        /// ReleaseOauthDoWork, and nothing happens when there is no access token.
        /// </summary>
        public bool Logout()
        {
            ReleaseOauth();  
            return true; 
        }
        #endregion Sso

        /// <summary>
        /// A missing key or an empty dictionary gives string.Empty.
        /// </summary>
        public string get(string coulum)
        {
            if (session.Count > 0)
            {
                if (session.ContainsKey(coulum))
                    return session[coulum];
            }
            return string.Empty;
        }

        /// <summary>
        /// Connected means an app ID, a non-empty access token, and an expiry in ticks still ahead
        /// of DateTime.Now. An empty or non-numeric expiry makes long.Parse throw, which is logged
        /// and counted as not connected.
        /// </summary>
        public bool IsSessionConnected()
        {
            if (BelreNiaSDK.BelreNiaAPPId == string.Empty)
                return false;

            string access = get(SESSION_ACCESS);
            if (access == string.Empty)
                return false;

            //check expires
            string holdtime = get(SESSION_HOLDING_TIME);
            if (access == string.Empty)
                return false;

            long lHoldtime;
            try
            {
                lHoldtime = long.Parse(holdtime);

                //expires time
                if (lHoldtime < DateTime.Now.Ticks)
                    return false;
            }
            catch (Exception ex)
            {
                BelreNiaSDK.LogBox(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read by SetOAuthInfo to choose between saving and deleting the token file.
        /// </summary>
        public bool KeepKLogin
        {
            get { return mKeepLogin; }
            set { mKeepLogin = value; }
        }
    }
}
