/*
 * Holds one Kakao token set in a string dictionary keyed by the static SESSION_ names and mirrors
 * it to a file in the current directory through BelreNiaSDK.OpenOTK, SaveOTK and DeleteOTK.
 * SessionRequestDoWork is the HTTP handler for token replies: it parses the JSON, turns expires_in
 * into an absolute tick count, updates the dictionary and the file, then raises SessionEvent.
 * CheckExpires compares that tick count with the clock. mKeepLogin decides whether a new token set
 * is written to disk or the file is removed.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;



namespace ZalreTix.kakao
{

    internal class kakaoSession
    {
        #region Static Public Properties
        /// <summary>
        /// 세션의 종류를 표현하기 위한 문자열
        /// </summary>
        public static string SESSION_NONE = "none";
        /// <summary>
        /// These strings are the dictionary keys used by get and resetSession.
        /// </summary>
        public static string SESSION_ACCESS = "access_token";
        public static string SESSION_HOLDING_TIME = "expires_in";
        public static string SESSION_TYPE = "token_type";
        public static string SESSION_REFRESH = "refresh_token";
        #endregion


        public delegate void SessionResult(bool result , BelreNiaSDK_Result resultMessage);

        
        #region Static Private Properties
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern  IntPtr GetForegroundWindow();

        #endregion


        #region Private Properties

        private Dictionary<string, string> session = new Dictionary<string, string>();
        /// <summary>
        /// Appended to the current directory at every load and save, so the file's location follows
        /// the process's working directory; the leading backslash supplies the separator.
        /// </summary>
        private string sessionFile = @"\infoKK.otk";
        public bool mKeepLogin;
        public event SessionResult SessionEvent;
        #endregion


        #region Public Methods
        /// <summary>
        /// 현재 세션을 초기화 한다.
        /// </summary>
        public void clearSession()
        {
            mKeepLogin = false;
            session.Clear();
            // All-empty values make SetOAuthInfo delete the saved file.
            SetOAuthInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// 인자로 받은 String 값들로 세션을 갱신한다.
        /// </summary>
        public void resetSession(string access, string type, string expires, string refresh)
        {
            // Clearing first means the four Add calls below never meet an existing key.
            session.Clear();
            session.Add(SESSION_ACCESS, access);
            session.Add(SESSION_TYPE, type);
            session.Add(SESSION_HOLDING_TIME, expires);
            session.Add(SESSION_REFRESH, refresh);
        }




        /// <summary>
        /// 세션 객체에 이벤트를 추가한다.
        /// </summary>
        /// <param name="resultDoWork">추가할 이벤트</param>
        public void bindSessionResult(SessionResult resultDoWork)
        {
            if (resultDoWork != null)
            {
                SessionEvent += resultDoWork;
            }
        }

        /// <summary>
        /// 세션 객체의 이벤트를 제거한다.
        /// </summary>
        /// <param name="resultDoWork">제거할 이벤트</param>
        public void releaseSessionResult(SessionResult resultDoWork)
        {
            if (SessionEvent != null)
            {
                SessionEvent -= resultDoWork;
            }
        }

        /// <summary>
        /// 현재 세션에 있는 coulum 항목의 값을 반환한다.
        /// </summary>
        /// <param name="coulum">원하는 값의 항목</param>
        /// <returns>value</returns>
        public string get(string coulum)
        {
            // A missing key gives an empty string, which Login reads as no token and CheckExpires
            // reads as no expiry.
            if (session.Count > 0 && session.ContainsKey(coulum))
            {
                return session[coulum];
            }
            else
                return string.Empty;
        }


        public void GetOAuthInfo()
        {
            string path = System.IO.Directory.GetCurrentDirectory() + sessionFile;
            string[] readText = BelreNiaSDK.OpenOTK(path);
            // The file must hold exactly four entries, in the order SetOAuthInfo writes them.
            // Loading one turns keep-login on, since a file is only written while it was on. Any
            // other content resets to empty strings and leaves mKeepLogin unchanged.
            if (readText != null && readText.Length == 4)
            {
                resetSession(readText[0], readText[1], readText[2], readText[3]);
                mKeepLogin = true;
            }
            else
            {
                resetSession(string.Empty, string.Empty, string.Empty, string.Empty);
            }

        }
        public void SetOAuthInfo(string access, string type, string expires, string refresh)
        {
            string path = System.IO.Directory.GetCurrentDirectory() + sessionFile;
            // An all-empty set, as clearSession passes, always deletes the file.
            if (access == string.Empty && type == string.Empty && expires == string.Empty && refresh == string.Empty)
            {
                BelreNiaSDK.DeleteOTK(path);
            }
            else
            {
                // A non-empty token set is saved only when keep-login is on; otherwise any earlier
                // file is removed.
                if (!this.KeepKLogin)
                {
                    BelreNiaSDK.DeleteOTK(path);
                }
                else
                {
                    string[] writeText = new string[] { access, type, expires, refresh };
                    BelreNiaSDK.SaveOTK(path, writeText);
                }
            }
        }

        public bool SessionRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= SessionRequestDoWork;

            BelreNiaSDK.LogBox("session response received");

            KKAccessToken kkToken = JsonReader.Deserialize<KKAccessToken>(req);
         
            if (kkToken == null)
            {
                BelreNiaSDK.LogBox("SessionRequestDoWork : sessionToken error");
                if (SessionEvent != null)
                {
                    SessionEvent(false, result);
                }

                // clearSession also deletes the saved file and turns keep-login off.
                clearSession();
                return false;
            }

            // Example: expires_in "3600" stores the ticks for one hour from now. A missing
            // expires_in reaches Convert.ToInt64 as null, which gives 0, so the token lapses at
            // once.
            DateTime donetime = DateTime.Now.AddSeconds(Convert.ToInt64(kkToken.expires_in));
            long holdingtime = donetime.Ticks;
          
            if(kkToken.refresh_token == null)
            {
                // This keeps the stored refresh token when a refresh reply omits it, so later
                // refreshes can still work.
                kkToken.refresh_token = get(SESSION_REFRESH);
            }
            // The dictionary is updated before SessionEvent fires, so handlers that call get see
            // the new token.
            resetSession(kkToken.access_token, kkToken.token_type, holdingtime.ToString(), kkToken.refresh_token);
            
            SetOAuthInfo(kkToken.access_token, kkToken.token_type, holdingtime.ToString(), kkToken.refresh_token);

            if(SessionEvent != null)
            {
                SessionEvent(true, result);
            }
            

            return true;
        }

        public bool CheckExpires()
        {
            DateTime now = DateTime.Now;
            string strexpires = get(SESSION_HOLDING_TIME);
            if(strexpires == string.Empty)
            {
                return false;
            }
            // Compared in raw ticks against DateTime.Now, the same local clock
            // SessionRequestDoWork used to compute the expiry.
            long expires = Convert.ToInt64(strexpires);
            if (expires < now.Ticks)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Wraps the public mKeepLogin field; both are used to read and set the same flag.
        /// </summary>
        public bool KeepKLogin
        {
            set { this.mKeepLogin = value; }
            get { return mKeepLogin; }
        }

        #endregion



    }
}
