/*
 * Keeps the Facebook access token, token type and expiry in a string dictionary, and mirrors them
 * to infoFB.otk in the current directory when keep-login is set. GetOAuthInfo loads that file,
 * SessionRequestDoWork stores a new token from the HTTP reply and raises SessionEvent,
 * CheckExpires compares the stored expiry with now, and clearSession wipes both memory and file.
 * The expiry is stored as absolute DateTime.Now ticks, not as the seconds Facebook returns.
 */
using System;

using System.Security.Cryptography;
using System.Net.Security;
using System.Collections.Generic;
using JsonFx.Json;


namespace ZalreTix.facebook
{
    public class facebookSession
    {
        /// <summary>
        /// Decides whether SetOAuthInfo writes the token file or deletes it.
        /// </summary>
        public bool mKeepLogin = false;

        public static string SESSION_NONE = "none";
        /// <summary>
        /// These keys match the FBAccessToken field names.
        /// </summary>
        public static string SESSION_ACCESS = "access_token";
        public static string SESSION_HOLDING_TIME = "expires_in";
        public static string SESSION_TYPE = "token_type";

        private Dictionary<string, string> session = new Dictionary<string, string>();

        public delegate void SessionResult(string result, BelreNiaSDK_Result resultMessage);
        /// <summary>
        /// 요청 처리 통지 이벤트
        /// </summary>
        public event SessionResult SessionEvent;

        /// <summary>
        /// The leading backslash is there because the name is appended directly to
        /// GetCurrentDirectory().
        /// </summary>
        string sessionFile = @"\infoFB.otk";

        public facebookSession()
        {

        }


        public void clearSession()
        {
            mKeepLogin = false;
            session.Clear();
            SetOAuthInfo(string.Empty, string.Empty, string.Empty);
        }

        public void resetSession(string access, string type, string expires)
        {
            // Clearing first is needed because Dictionary.Add throws on a key that already exists.
            session.Clear();

            session.Add(SESSION_ACCESS, access);
            session.Add(SESSION_TYPE, type);
            session.Add(SESSION_HOLDING_TIME, expires);
        }


        public void bindSessionResult(SessionResult resultDoWork)
        {
            if (resultDoWork != null)
            {
                this.SessionEvent += resultDoWork;
            }
        }

        public void releaseSessionResult(SessionResult resultDoWork)
        {
            if (SessionEvent != null)
            {
                this.SessionEvent -= resultDoWork;
            }
        }


        public string get(string coulum)
        {
            // A missing key gives an empty string, which callers treat as "no token".
            if (session.Count > 0 && session.ContainsKey(coulum))
            {
                return session[coulum];
            }

            return string.Empty;
        }

        public void GetOAuthInfo()
        {
            string saveFile = System.IO.Directory.GetCurrentDirectory() + sessionFile;
            string[] keyValue = BelreNiaSDK.OpenOTK(saveFile);

            //Access token
            if (keyValue != null && keyValue.Length == 3)
            {
                this.resetSession(keyValue[0], keyValue[1], keyValue[2]);
                // Only kept sessions are ever written to the file, so a loaded file implies
                // keep-login.
                this.mKeepLogin = true;
                return;
            }

            // A missing file or a wrong element count leaves empty entries, so get returns "" and
            // CheckExpires returns false.
            resetSession(string.Empty, string.Empty, string.Empty);
        }

        public void SetOAuthInfo(string access, string type , string expires)
        {
            string saveFile = System.IO.Directory.GetCurrentDirectory() + sessionFile;

            // All-empty values are the clear signal from clearSession.
            if (access == string.Empty && type == string.Empty && expires == string.Empty)
            {
                BelreNiaSDK.DeleteOTK(saveFile);
                return;
            }


            // A session that is not kept must not stay on disk, so any earlier file is removed.
            if (KeepKLogin == false)
            {
                BelreNiaSDK.DeleteOTK(saveFile);
                return;
            }

            string[] keyValue = { access, type, expires };
            BelreNiaSDK.SaveOTK(saveFile, keyValue);
        }

        public bool SessionRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            // Removed first so later replies on the shared handler are not treated as token
            // replies.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= SessionRequestDoWork;
            BelreNiaSDK.LogBox("session " + result.Success);

            if (result.Success == false)
            {
                BelreNiaSDK.LogBox("SessionRequestDoWork : sessionToken error");

                if (SessionEvent != null)
                {
                    // On failure listeners get the raw response body, and then the session and
                    // file are cleared.
                    SessionEvent(req, result);
                }

                clearSession();
                return false;
            }

            FBAccessToken sessionResult = JsonReader.Deserialize<FBAccessToken>(req);
            // Converts the lifetime in seconds into an absolute tick count; for example, "3600"
            // stores the ticks of one hour from now.
            long ticks = DateTime.Now.AddSeconds(Convert.ToInt64(sessionResult.expires_in)).Ticks;

            // Memory is updated before the file, so get already returns the new token when
            // SessionEvent fires.
            this.resetSession(sessionResult.access_token, sessionResult.token_type, ticks.ToString());
            SetOAuthInfo(sessionResult.access_token, sessionResult.token_type, ticks.ToString());

            if (SessionEvent != null)
            {
                SessionEvent(sessionResult.access_token, result);
            }

            return true;
        }

        public bool CheckExpires()
        {
            DateTime currentTime = System.DateTime.Now;
            string expires = get(SESSION_HOLDING_TIME);
            if (expires == string.Empty)
            {
                return false;
            }

            //세션 만료 여부 체크
            long expiresTicks = Convert.ToInt64(expires);
            if (expiresTicks < currentTime.Ticks)
            {
                return false;
            }

            return true;
        }
        public bool KeepKLogin
        {
            get { return mKeepLogin; }
            set { mKeepLogin = value; }
        }
    }
}
