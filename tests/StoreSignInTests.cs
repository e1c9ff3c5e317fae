/*
 * Exercises the store account's sign-in: code grants, stored token files, account-state answers,
 * the browser bar, the HTTP helper and logout. The constructor reinitialises and signs out, then
 * binds one handler that records every session event's token and result. Tests wait for token to
 * turn non-null because grants finish on HTTP threads. Dispose releases the handler, closes any
 * bar and reinitialises, so the next test starts with no bar and no store file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalreTix;

namespace ZalreTix.Tests
{
    /// <summary>
    /// Store sign-in, sign-out and the browser bar, through the stand-in server and the browser
    /// stand-in.
    /// </summary>
    public class StoreSignInTests : IDisposable
    {
        string token;
        BelreNiaSDK_Result result;
        /// <summary>
        /// Kept in a field so the same delegate that was bound can be released in Dispose.
        /// </summary>
        readonly Session.SessionResult handler;

        public StoreSignInTests()
        {
            Sdk.Init();
            Sdk.SignOut();
            handler = (t, r) => { token = t; result = r; };
            BelreNiaSDK.BelreNiaSesssion.bindSessionResult(handler);
        }

        public void Dispose()
        {
            BelreNiaSDK.BelreNiaSesssion.releaseSessionResult(handler);
            Sdk.CloseBar();
            Sdk.Init();
        }

        [Fact]
        public void CodeGrant_SignsInAndKeepLoginSavesTheTokens()
        {
            // Keep-login saves three lines: the access token, the refresh token and the expiry in
            // ticks, which must lie in the future.
            Assert.True(BelreNiaSDK.BelreNiaSesssion.AppLogin("[\"code\",\"code-1\"]", true, false));
            Sdk.WaitFor(() => token != null);

            Assert.NotEqual(string.Empty, token);
            Assert.True(BelreNiaSDK.BelreNiaSesssion.IsSessionConnected());
            Assert.Equal(token, BelreNiaSDK.BelreNiaSesssion.getAccesskey());
            string[] saved = BelreNiaSDK.OpenOTK(Sdk.StoreFile);
            Assert.Equal(3, saved.Length);
            Assert.Equal(token, saved[0]);
            Assert.Equal(BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_REFRESH), saved[1]);
            Assert.True(long.Parse(saved[2]) > DateTime.Now.Ticks);

            token = null;
            // A grant without keep-login removes the file the first grant saved.
            BelreNiaSDK.BelreNiaSesssion.AppLogin("[\"code\",\"code-2\"]", false, false);
            Sdk.WaitFor(() => token != null);
            Assert.NotEqual(string.Empty, token);
            Assert.False(File.Exists(Sdk.StoreFile));
        }

        [Fact]
        public void StoredLiveToken_FiresTheEventAtOnce()
        {
            BelreNiaSDK.SaveOTK(Sdk.StoreFile, new[] { "live-access", "live-refresh", DateTime.Now.AddHours(1).Ticks.ToString() });
            // A new Session reads the store file on Login. A live token fires the bound handler
            // before Login returns.
            Session stored = new Session();
            stored.bindSessionResult(handler);

            Assert.Equal(BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED, stored.Login());
            Assert.Equal("live-access", token);
            Assert.True(result.Success);
        }

        [Fact]
        public void StoredExpiredToken_MakesTheRefreshGrant()
        {
            BelreNiaSDK.SaveOTK(Sdk.StoreFile, new[] { "old-access", "old-refresh", DateTime.Now.AddHours(-1).Ticks.ToString() });
            Session stored = new Session();
            stored.bindSessionResult(handler);

            Assert.Equal(BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED, stored.Login());
            Sdk.WaitFor(() => token != null);
            Assert.NotEqual(string.Empty, token);
            Assert.NotEqual("old-access", token);
            Assert.Equal(token, BelreNiaSDK.OpenOTK(Sdk.StoreFile)[0]);
        }

        [Fact]
        public void RefusedGrant_ReportsSessionError()
        {
            // An empty code is refused, giving an empty token and the session-error code.
            BelreNiaSDK.BelreNiaSesssion.AppLogin("[\"code\",\"\"]", true, false);
            Sdk.WaitFor(() => token != null);

            Assert.Equal(string.Empty, token);
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_SESSION_ERROR, result.Code);
            Assert.False(BelreNiaSDK.BelreNiaSesssion.IsSessionConnected());
        }

        [Theory]
        [InlineData("[\"code\",\"-501\"]", StateCode.eStateCdoe.ERROR_CODE_LOGIN_FOREIGN_USER)]
        [InlineData("[\"code\",\"-1501\"]", StateCode.eStateCdoe.ERROR_CODE_LOGIN_REMAIN_3_YEARS)]
        [InlineData("[\"code\",\"-1502\"]", StateCode.eStateCdoe.ERROR_CODE_LOGIN_OUT_RESIDENCE)]
        [InlineData("[\"error\",\"LOGIN_USER_CANCEL\"]", StateCode.eStateCdoe.LOGIN_USER_CANCEL)]
        public void AccountStateAnswers_GiveTheirLoginCodes(string answer, StateCode.eStateCdoe code)
        {
            // These answers fail synchronously. Server codes -501, -1501 and -1502 and the cancel
            // error each map to a login code, and the message is that code's login-group name.
            Assert.False(BelreNiaSDK.BelreNiaSesssion.AppLogin(answer, true, false));

            Assert.Equal(string.Empty, token);
            Assert.Equal((int)code, result.Code);
            Assert.Equal(StateCode.getStateCodeString(StateCode.eType.login, code), result.returnMessage);
        }

        static Connection OpenBar()
        {
            // With no stored token, Login opens the browser bar.
            Assert.Equal(BelreNiaSDK.eSessionOpenType.OPEN_BROWSER, BelreNiaSDK.BelreNiaSesssion.Login());
            return Application.OpenForms.OfType<Connection>().Single();
        }

        [Fact]
        public void BrowserBar_StartsTheBrowserAndItsXCancels()
        {
            Sdk.ClearStarted();
            Connection bar = OpenBar();

            Assert.Equal("샘플게임즈 인증중입니다", bar.Controls.Find("lbInfoText", true)[0].Text);
            Assert.Equal(BelreNiaSDK_CEF.eOauthType.pgmangames, bar.OauthType);
            // The started line is picked out by its client_id, which carries the test app id.
            string started = Sdk.StartedLine("client_id=" + Sdk.AppId);
            Assert.StartsWith("cefBelreNiaSDK.exe <arg>https://auth.pritanor.example/oauth2/authorize?client_id=test-app&", started);
            Assert.Contains("</arg><type>pgmangames</type><parent>", started);

            ((Button)bar.Controls.Find("ConnectClose", true)[0]).PerformClick();

            // The close button reports a user cancel and disposes the bar.
            Assert.Equal((int)StateCode.eStateCdoe.LOGIN_USER_CANCEL, result.Code);
            Assert.True(bar.IsDisposed);
            Assert.Empty(Application.OpenForms.OfType<Connection>());
        }

        [Fact]
        public void BrowserMissing_ReportsFailureAndOpensNoBar()
        {
            BelreNiaSDK.browserPath = Path.Combine(Path.GetTempPath(), "missing", "cefBelreNiaSDK.exe");

            // The missing browser is reported before Login returns, so no wait is needed.
            BelreNiaSDK.BelreNiaSesssion.Login();

            Assert.Equal(string.Empty, token);
            Assert.False(result.Success);
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_BROWSER_NOT_FOUND, result.Code);
            Assert.Empty(Application.OpenForms.OfType<Connection>());
        }

        [Fact]
        public void BrowserAnswer_SignsInWithKeepLogin()
        {
            Connection bar = OpenBar();

            // The answer is framed by "//:<" and ">://" with fields split by "&|&". Here the
            // second field is 1, and the session ends with keep-login on and the token saved.
            Sdk.Post(bar, "//:<code-from-browser&|&1>://");
            Sdk.WaitFor(() => token != null);

            Assert.NotEqual(string.Empty, token);
            Assert.True(BelreNiaSDK.BelreNiaSesssion.IsKeeplogin());
            Assert.Equal(token, BelreNiaSDK.OpenOTK(Sdk.StoreFile)[0]);
            Assert.True(bar.IsDisposed);
        }

        [Theory]
        [InlineData("exit", (int)StateCode.eStateCdoe.LOGIN_USER_CANCEL)]
        [InlineData("//:<errorCode:-3001&|&1>://", (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN)]
        [InlineData("not an answer", (int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_INVALID_TOKEN)]
        public void BrowserAnswer_OtherAnswersFailAndCloseTheBar(string answer, int code)
        {
            Connection bar = OpenBar();

            // Each of these answers is handled before Post returns: "exit" is a cancel, a framed
            // errorCode gives the unknown code, and unframed text gives invalid-token.
            Sdk.Post(bar, answer);

            Assert.Equal(string.Empty, token);
            Assert.False(result.Success);
            Assert.Equal(code, result.Code);
            Assert.True(bar.IsDisposed);
            Assert.False(BelreNiaSDK.BelreNiaSesssion.IsSessionConnected());
        }

        [Theory]
        [InlineData("POST", "https://auth.pritanor.example:9/oauth2/token")]
        [InlineData("PUT", "https://auth.pritanor.example/oauth2/token")]
        public void Request_ThatCannotBeSent_ReachesTheHandlerAsAFailure(string method, string url)
        {
            SDKHttp http = new SDKHttp();
            BelreNiaSDK_Result failure = null;
            http.RequestHandler += (req, r) => { failure = r; return true; };

            // Both requests fail before Start returns, reaching the handler as a
            // network-disconnect failure.
            http.Start(method, url, null, "grant_type=authorization_code&code=code-1", true);

            Assert.False(failure.Success);
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_NETWORK_DISCONNECT, failure.Code);
        }

        [Fact]
        public void Request_AnswersNobodyWaitsFor_GiveTheirConnectionBack()
        {
            SDKHttp http = new SDKHttp();
            string answer = null;
            // The first two requests run with no handler attached. The third must still get its
            // answer, showing that the unanswered ones did not keep their connections.
            http.Start("GET", "https://res.pritanor.example:446/user/", null, null, true);
            http.Start("GET", "https://res.pritanor.example:446/user/", null, null, true);
            http.RequestHandler += (req, r) => { answer = req; return true; };

            http.Start("GET", "https://res.pritanor.example:446/user/", null, null);

            Sdk.WaitFor(() => answer != null);
            Assert.Equal("{\"returnCode\":\"-504\"}", answer);
        }

        [Fact]
        public void Logout_RevokesAndClearsSessionAndFile()
        {
            // Signing in with keep-login makes the store file exist before logout.
            Sdk.SignIn(true);
            Assert.True(File.Exists(Sdk.StoreFile));

            BelreNiaSDK.BelreNiaSesssion.Logout();
            // The wait is needed because logout revokes the token over HTTP before the session key
            // is cleared.
            Sdk.WaitFor(() => BelreNiaSDK.BelreNiaSesssion.getAccesskey() == string.Empty);

            Assert.False(File.Exists(Sdk.StoreFile));
            Assert.False(BelreNiaSDK.BelreNiaSesssion.IsKeeplogin());
        }
    }
}
