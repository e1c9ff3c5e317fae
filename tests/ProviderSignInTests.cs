/*
 * Drives Facebook, Google and Kakao sign-in through one record, so each theory runs the same steps
 * for every provider. Make builds the provider's SDK object, wires its LoginEvent and
 * UserInfoEvent into a Provider, and deletes that provider's token file so no earlier token
 * changes what Login does. The tests call Login, AppLogin with a browser-style answer, GetUserInfo
 * and Logout, and use Sdk.WaitFor where results arrive on the SDK's HTTP threads. Dispose closes
 * any open bar and deletes all three token files.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalreTix;
using ZalreTix.facebook;
using ZalreTix.google;
using ZalreTix.kakao;

namespace ZalreTix.Tests
{
    /// <summary>
    /// Facebook, Google and Kakao sign-in, through the stand-in server and the browser stand-in.
    /// </summary>
    public class ProviderSignInTests : IDisposable
    {
        /// <summary>
        /// One provider's calls as a game makes them, and what its events brought.
        /// </summary>
        class Provider
        {
            /// <summary>
            /// File is the token file name, Authorize is the text the browser command line must
            /// start with, and UserName is the name the user-info JSON must contain.
            /// </summary>
            public string File, Type, Authorize, UserName;
            public Func<BelreNiaSDK.eSessionOpenType> Login;
            public Func<string, bool, bool, bool> AppLogin;
            public Func<string> Access;
            public Action GetUserInfo, Logout;
            public string Token, UserJson;
            public BelreNiaSDK_Result Result;

            /// <summary>
            /// Joins the working directory and the file name with a backslash, so token files sit
            /// in the current directory.
            /// </summary>
            public string Path
            {
                get { return Directory.GetCurrentDirectory() + "\\" + File; }
            }

            /// <summary>
            /// Stores Result before Token, because the tests wait on Token becoming non-null and
            /// then read Result.
            /// </summary>
            public void LoginResult(string token, BelreNiaSDK_Result result)
            {
                Result = result;
                Token = token;
            }
        }

        /// <summary>
        /// Kept as a field because only Kakao has Unlink, and Provider has no delegate for it.
        /// </summary>
        BelreNiaSDK_kakao kakao;

        Provider Make(string name)
        {
            Provider p = new Provider();
            if (name == "facebook")
            {
                BelreNiaSDK_facebook fb = new BelreNiaSDK_facebook("fb-client", "fb-secret", "http://localhost/fb");
                fb.LoginEvent += p.LoginResult;
                fb.UserInfoEvent += (json, r) => p.UserJson = json;
                p.Login = fb.Login; p.AppLogin = fb.AppLogin; p.Access = fb.getAccesskey;
                p.GetUserInfo = () => fb.GetUserInfo(); p.Logout = fb.Logout;
                p.File = "infoFB.otk"; p.Authorize = "https://graph.facebook.com/oauth/authorize?client_id=fb-client"; p.UserName = "Facebook Player";
            }
            else if (name == "google")
            {
                BelreNiaSDK_google gg = new BelreNiaSDK_google("gg-client", "gg-secret", "http://localhost/gg");
                gg.LoginEvent += p.LoginResult;
                gg.UserInfoEvent += (json, r) => p.UserJson = json;
                p.Login = gg.Login; p.AppLogin = gg.AppLogin; p.Access = gg.getAccesskey;
                p.GetUserInfo = gg.GetUserInfo; p.Logout = gg.Logout;
                p.File = "infoGG.otk"; p.Authorize = "https://accounts.google.com/o/oauth2/auth?&response_type=code"; p.UserName = "Google Player";
            }
            else
            {
                kakao = new BelreNiaSDK_kakao("kk-client", "kk-secret", "http://localhost/kk");
                kakao.LoginEvent += p.LoginResult;
                kakao.UserInfoEvent += (json, r) => p.UserJson = json;
                p.Login = kakao.Login; p.AppLogin = kakao.AppLogin; p.Access = kakao.getAccesskey;
                p.GetUserInfo = kakao.GetUserInfo; p.Logout = kakao.Logout;
                p.File = "infoKK.otk"; p.Authorize = "https://accounts.kakao.com/weblogin/main_captcha?continue=https%3A%2F%2Fkauth.kakao.com"; p.UserName = "Kakao Player";
            }
            p.Type = name;
            BelreNiaSDK.DeleteOTK(p.Path);
            return p;
        }

        public ProviderSignInTests()
        {
            Sdk.Init();
        }

        public void Dispose()
        {
            // Closing the bar matters because later tests call Single() on the open Connection
            // forms, and a leftover bar would make that throw.
            Sdk.CloseBar();
            foreach (string file in new[] { "infoFB.otk", "infoGG.otk", "infoKK.otk" })
                BelreNiaSDK.DeleteOTK(Directory.GetCurrentDirectory() + "\\" + file);
        }

        [Theory]
        [InlineData("facebook")]
        [InlineData("google")]
        [InlineData("kakao")]
        public void SignIn_UserInfo_SignOut(string name)
        {
            Provider p = Make(name);
            // ClearStarted runs after the store sign-in, so the log holds only what Login starts.
            Sdk.SignIn();
            Sdk.ClearStarted();

            Assert.Equal(BelreNiaSDK.eSessionOpenType.OPEN_BROWSER, p.Login());
            string started = Sdk.StartedLine("<type>" + name + "</type>");
            Assert.StartsWith("cefBelreNiaSDK.exe <arg>" + p.Authorize, started);
            // The bar's OauthType enum name must equal the provider string, for example google.
            Assert.Equal(name, Application.OpenForms.OfType<Connection>().Single().OauthType.ToString());

            Assert.True(p.AppLogin("[\"code\",\"code-1\"]", true, false));
            Sdk.WaitFor(() => p.Token != null);
            Assert.NotEqual(string.Empty, p.Token);
            Assert.Equal(p.Token, p.Access());
            Assert.Equal(p.Token, BelreNiaSDK.OpenOTK(p.Path)[0]);

            p.GetUserInfo();
            Sdk.WaitFor(() => p.UserJson != null);
            Assert.Contains("\"" + p.UserName + "\"", p.UserJson);

            p.Logout();
            // The wait treats the SDK session's access key turning empty as the sign that logout
            // has finished.
            Sdk.WaitFor(() => BelreNiaSDK.BelreNiaSesssion.getAccesskey() == string.Empty);
            Assert.False(File.Exists(p.Path));
            Assert.Equal(string.Empty, p.Access());
        }

        [Fact]
        public void Kakao_UnlinkClearsLikeLogout()
        {
            Provider p = Make("kakao");
            p.AppLogin("[\"code\",\"code-1\"]", true, false);
            Sdk.WaitFor(() => p.Token != null);
            // Sdk.SignIn's sign-out deletes only the store file, so the Kakao token file written
            // just before it must still exist.
            Sdk.SignIn();
            Assert.True(File.Exists(p.Path));

            kakao.Unlink();
            Sdk.WaitFor(() => BelreNiaSDK.BelreNiaSesssion.getAccesskey() == string.Empty);
            Assert.False(File.Exists(p.Path));
            Assert.Equal(string.Empty, kakao.getAccesskey());
        }

        [Theory]
        [InlineData("facebook")]
        [InlineData("google")]
        [InlineData("kakao")]
        public void StoredLiveToken_FiresLoginEventAtOnce(string name)
        {
            Provider p = Make(name);
            // The expiry is stored as DateTime ticks one hour ahead. Facebook files have three
            // lines, while Google and Kakao add a refresh token as a fourth line.
            string expires = DateTime.Now.AddHours(1).Ticks.ToString();
            BelreNiaSDK.SaveOTK(p.Path, name == "facebook"
                ? new[] { "live-access", "bearer", expires }
                : new[] { "live-access", "bearer", expires, "live-refresh" });

            // A live stored token is reported synchronously: Token is set without any wait, and no
            // bar opens.
            Assert.Equal(BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED, p.Login());
            Assert.Equal("live-access", p.Token);
            Assert.True(p.Result.Success);
            Assert.Empty(Application.OpenForms.OfType<Connection>());
        }

        [Theory]
        [InlineData("google")]
        [InlineData("kakao")]
        public void StoredExpiredToken_MakesTheRefreshGrant(string name)
        {
            Provider p = Make(name);
            BelreNiaSDK.SaveOTK(p.Path, new[] { "old-access", "bearer", DateTime.Now.AddHours(-1).Ticks.ToString(), "old-refresh" });

            Assert.Equal(BelreNiaSDK.eSessionOpenType.SESSION_CONNECTED, p.Login());
            // The wait is needed because an expired token is renewed by a refresh grant over HTTP
            // before the event fires.
            Sdk.WaitFor(() => p.Token != null);

            Assert.NotEqual(string.Empty, p.Token);
            Assert.NotEqual("old-access", p.Token);
            string[] saved = BelreNiaSDK.OpenOTK(p.Path);
            Assert.Equal(p.Token, saved[0]);
            if (name == "google")
                Assert.Equal("old-refresh", saved[3]);
        }

        [Fact]
        public void Facebook_StoredExpiredToken_OpensTheBrowser()
        {
            Provider p = Make("facebook");
            // With no refresh token line, an expired Facebook token cannot be renewed, so Login
            // falls back to the browser.
            BelreNiaSDK.SaveOTK(p.Path, new[] { "old-access", "bearer", DateTime.Now.AddHours(-1).Ticks.ToString() });

            Assert.Equal(BelreNiaSDK.eSessionOpenType.OPEN_BROWSER, p.Login());
            // Token stays null because no login event fires on this path.
            Assert.Null(p.Token);
            Assert.Equal(BelreNiaSDK_CEF.eOauthType.facebook, Application.OpenForms.OfType<Connection>().Single().OauthType);
        }

        [Theory]
        [InlineData("facebook")]
        [InlineData("google")]
        [InlineData("kakao")]
        public void RefusedGrant_ReportsFailure(string name)
        {
            Provider p = Make(name);

            // An empty code is refused by the server.
            p.AppLogin("[\"code\",\"\"]", true, false);
            Sdk.WaitFor(() => p.Token != null);

            // Kakao reports the refusal only as an empty token. The others report a failed result
            // with code 400.
            if (name == "kakao")
                Assert.Equal(string.Empty, p.Token);
            else
            {
                Assert.False(p.Result.Success);
                Assert.Equal(400, p.Result.Code);
            }
            Assert.Equal(string.Empty, p.Access());
            Assert.False(File.Exists(p.Path));
        }

        [Theory]
        [InlineData("facebook")]
        [InlineData("google")]
        public void BrowserError_GivesItsCodeOrUnknown(string name)
        {
            Provider p = Make(name);

            // Error answers fail synchronously. The value -9 becomes browser-not-found with the
            // message "ERROR_BROWSER_NOT_FOUND -9", and any other value becomes the unknown code
            // with that value appended.
            Assert.False(p.AppLogin("[\"error\",\"-9\"]", true, false));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_BROWSER_NOT_FOUND, p.Result.Code);
            Assert.Equal("ERROR_BROWSER_NOT_FOUND -9", p.Result.returnMessage);

            Assert.False(p.AppLogin("[\"error\",\"access_denied\"]", true, false));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED_UNKNOWN, p.Result.Code);
            Assert.Equal("ERROR_CODE_LOGIN_CONNECTED_UNKNOWN access_denied", p.Result.returnMessage);
        }

        [Fact]
        public void Scopes_JoinPerProviderFallBackToDefaultsAndEmptyAfterUse()
        {
            BelreNiaSDK_facebook fb = new BelreNiaSDK_facebook("fb-client", "fb-secret", "http://localhost/fb");
            // Facebook joins added scopes with commas and Google joins them with plus signs.
            // RequestOauth empties the list, so the second call falls back to the provider's
            // defaults.
            fb.AddScope("user_friends");
            fb.AddScope("email");
            Assert.EndsWith("&scope=user_friends,email", fb.RequestOauth());
            Assert.EndsWith("&scope=public_profile,email", fb.RequestOauth());

            BelreNiaSDK_google gg = new BelreNiaSDK_google("gg-client", "gg-secret", "http://localhost/gg");
            gg.AddScope("profile");
            gg.AddScope("email");
            Assert.EndsWith("&scope=profile+email", gg.RequestOauth());
            Assert.EndsWith("&scope=https://www.googleapis.com/auth/plus.me+https://www.googleapis.com/auth/userinfo.email", gg.RequestOauth());

            BelreNiaSDK_kakao kk = new BelreNiaSDK_kakao("kk-client", "kk-secret", "http://localhost/kk");
            // Kakao ignores scopes here and sends its whole authorize URL, escaped, as the
            // continue parameter of the login page.
            Assert.Equal("https://accounts.kakao.com/weblogin/main_captcha?continue="
                + Uri.EscapeDataString("https://kauth.kakao.com/oauth/authorize?&response_type=code&client_id=kk-client&redirect_uri=http://localhost/kk"),
                kk.RequestOauth());
        }

        [Fact]
        public void SecondProvider_ReusesTheOpenBar_SameProviderIsDropped()
        {
            Provider fb = Make("facebook");
            Provider gg = Make("google");

            fb.Login();
            Connection bar = Application.OpenForms.OfType<Connection>().Single();
            Assert.Equal("페이스북 인증중입니다", bar.Controls.Find("lbInfoText", true)[0].Text);

            // A second provider reuses the open bar, changing its type, label and address instead
            // of opening a new one.
            gg.Login();
            Assert.Same(bar, Application.OpenForms.OfType<Connection>().Single());
            Assert.Equal(BelreNiaSDK_CEF.eOauthType.google, bar.OauthType);
            Assert.Equal("구글 인증중입니다", bar.Controls.Find("lbInfoText", true)[0].Text);
            Assert.Equal("https://accounts.google.com", bar.Address.Substring(0, 27));

            string address = bar.Address;
            // Logging in again with the provider already shown leaves the bar and its address
            // unchanged.
            gg.Login();
            Assert.Same(bar, Application.OpenForms.OfType<Connection>().Single());
            Assert.Equal(address, bar.Address);
        }
    }
}
