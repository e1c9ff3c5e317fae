/*
 * Keeps the Google access token, type, expiry and refresh token in a string dictionary, and
 * mirrors them to infoGG.otk when keep-login is set. It works like facebookSession with a fourth
 * refresh field. A token reply without a refresh token keeps the one already stored, and a failed
 * reply reports an empty string rather than the body.
 */
using System;

using System.Security.Cryptography;
using System.Net.Security;
using System.Collections.Generic;
using JsonFx.Json;

using System.Runtime.InteropServices;

namespace ZalreTix.google
{
    class googleSession
    {
        public bool mKeepLogin = false;

        public static string SESSION_NONE = "none";
        public static string SESSION_ACCESS = "access_token";
        public static string SESSION_HOLDING_TIME = "expires_in";
        public static string SESSION_TYPE = "token_type";
        public static string SESSION_REFRESH = "refresh_token";


        private Dictionary<string, string> session = new Dictionary<string, string>();

        public delegate void SessionResult(string result, BelreNiaSDK_Result resultMessage);
        /// <summary>
        /// 요청 처리 통지 이벤트
        /// </summary>
        public event SessionResult SessionEvent;

        /// <summary>
        /// Appended directly to GetCurrentDirectory(), hence the leading backslash.
        /// </summary>
        string sessionFile = @"\infoGG.otk";


        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();


        public void clearSession()
        {
            mKeepLogin = false;

            session.Clear();

            SetOAuthInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public void resetSession(string access, string type, string expires , string refresh)
        {
            // Clearing first avoids the exception that Dictionary.Add throws on duplicate keys.
            session.Clear();

            session.Add(SESSION_ACCESS, access);
            session.Add(SESSION_TYPE, type);
            session.Add(SESSION_HOLDING_TIME, expires);
            session.Add(SESSION_REFRESH, refresh);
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
            if (keyValue != null && keyValue.Length == 4)
            {
                this.resetSession(keyValue[0], keyValue[1], keyValue[2] , keyValue[3]);
                this.mKeepLogin = true;
                return;
            }

            resetSession(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public void SetOAuthInfo(string access, string type , string expires, string refresh )
        {
            string saveFile = System.IO.Directory.GetCurrentDirectory() + sessionFile;

            // All four empty is the clear signal from clearSession, and it deletes the file.
            if (access == string.Empty && type == string.Empty && expires == string.Empty && refresh == string.Empty)
            {
                BelreNiaSDK.DeleteOTK(saveFile);
                return;
            }


            // A session that is not kept is removed from disk instead of saved.
            if (KeepKLogin == false)
            {
                BelreNiaSDK.DeleteOTK(saveFile);
                return;
            }

            string[] keyValue = { access, type, expires , refresh };
            BelreNiaSDK.SaveOTK(saveFile, keyValue);
        }

        public bool SessionRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= SessionRequestDoWork;
            BelreNiaSDK.LogBox("session " + result.Success);

            if (result.Success == false)
            {
                BelreNiaSDK.LogBox("SessionRequestDoWork : sessionToken error");

                if (SessionEvent != null)
                {
                    // Unlike the Facebook session, failure passes an empty string rather than the
                    // response body.
                    SessionEvent(string.Empty, result);
                }

                clearSession();
                return false;
            }

            GGAccessToken sessionResult = JsonReader.Deserialize<GGAccessToken>(req);
            long ticks = DateTime.Now.AddSeconds(Convert.ToInt64(sessionResult.expires_in)).Ticks;

            // A reply may carry no refresh_token; the stored one is read here, before resetSession
            // clears the dictionary, so it is not lost.
            if (sessionResult.refresh_token == null)
            {
                sessionResult.refresh_token = this.get(SESSION_REFRESH);
            }

            this.resetSession(sessionResult.access_token, sessionResult.token_type, ticks.ToString(), sessionResult.refresh_token);
            SetOAuthInfo(sessionResult.access_token, sessionResult.token_type, ticks.ToString(), sessionResult.refresh_token);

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
            if(expires == string.Empty)
            {
                return false;
            }

            //세션 만료 여부 체크
            long expiresTicks = Convert.ToInt64(expires);
            // The expiry is stored as local ticks, so it is compared with local now.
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
