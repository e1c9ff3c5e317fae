using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZalreTix;
using ZalreTix.facebook;
using ZalreTix.google;
using ZalreTix.kakao;

namespace Example
{
    /// <summary>
    /// A small console game that runs one job of the SDK a run, the way a game calls it:
    /// Example.exe COMMAND [ARGS]. Run it inside stubs/run (see README.md).
    /// </summary>
    class Program
    {
        static bool done;

        static void Main(string[] args)
        {
            var commands = new Dictionary<string, Action<string[]>>
            {
                { "init", a => { } },
                { "login", a => Login() },
                { "code", a => Code(a[1]) },
                { "userinfo", a => UserInfo() },
                { "promotion", a => Promotion() },
                { "purchase", a => Purchase(a[1], int.Parse(a[2]), a.Length > 3 && a[3] == "test") },
                { "gamelist", a => GameList() },
                { "weblogout", a => WebLogout() },
                { "logout", a => Logout() },
                { "launcher", a => Launcher(BelreNiaSDK.Openlauncher()) },
                { "apppage", a => Launcher(BelreNiaSDK.getAppDetailPageUrl()) },
                { "facebook", a => Provider(a) },
                { "google", a => Provider(a) },
                { "kakao", a => Provider(a) },
            };
            if (args.Length == 0 || !commands.ContainsKey(args[0]))
            {
                Console.WriteLine("Example.exe init | login | code CODE | userinfo | promotion | purchase ORDER POINT [test]");
                Console.WriteLine("            gamelist | weblogout | logout | launcher | apppage");
                Console.WriteLine("            facebook|google|kakao login|code CODE|userinfo|logout, kakao unlink");
                return;
            }

            BelreNiaSDK_Result init = BelreNiaSDK.Initiailzation("demo-app");
            Console.WriteLine("init: " + init.Code + " " + init.returnMessage);
            Console.WriteLine("browserPath: " + BelreNiaSDK.browserPath);
            Console.WriteLine("DataPath: " + BelreNiaSDK.DataPath);

            commands[args[0]](args);

            BelreNiaSDK.ShutDown();
            Console.WriteLine("log:");
            foreach (string line in BelreNiaSDK_LOG.PopLog() ?? new string[0])
                Console.WriteLine("  " + line);
            Environment.Exit(0);
        }

        /// <summary>
        /// Waits for a callback, running this thread's windows meanwhile.
        /// </summary>
        static void Wait(int seconds, Func<bool> until = null)
        {
            until = until ?? (() => done);
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            if (!until())
                Console.WriteLine("no answer within " + seconds + " s");
            done = false;
        }

        static void Print(string what, string text, BelreNiaSDK_Result result)
        {
            Console.WriteLine(what + ": " + text + " (success " + result.Success + ", code " + result.Code + " " + result.returnMessage + ")");
            done = true;
        }

        static void Login()
        {
            BelreNiaSDK.BelreNiaSesssion.bindSessionResult((token, r) => Print("session event", token, r));
            Console.WriteLine("Login: " + BelreNiaSDK.BelreNiaSesssion.Login());
            Wait(60);
        }

        static void Code(string code)
        {
            BelreNiaSDK.BelreNiaSesssion.bindSessionResult((token, r) => Print("session event", token, r));
            BelreNiaSDK.BelreNiaSesssion.AppLogin("[\"code\",\"" + code + "\"]", true, false);
            Wait(20);
        }

        static void UserInfo()
        {
            Login();
            BelreNiaSDK.BelreNiaUserInfo.bindUserInfoResult((json, r) => Print("user info", json, r));
            BelreNiaSDK.BelreNiaUserInfo.getUserInfo();
            Wait(20);
            UserInfoToken user = BelreNiaSDK.BelreNiaUserInfo.mUserInfo;
            Console.WriteLine("id " + user.id + ", name " + user.name + ", cash " + user.cash + ", Developer " + user.Developer);
        }

        static void Promotion()
        {
            BelreNiaSDK.getPromotionType((type, r) => Print("user type", type + " " + (BelreNiaSDK.eUserType)type, r));
            Wait(20);
        }

        /// <summary>
        /// The dialog is answered with its own buttons after a moment: buy when it is enabled,
        /// else the dialog's close.
        /// </summary>
        static void Purchase(string order, int point, bool test)
        {
            IABPurchase iab = BelreNiaSDK.getIAB_instance();
            iab.RequestHandler += (json, r) => { Print("purchase", json, r); return true; };
            iab.SetTest(test);
            Console.WriteLine("launchPurchaseFlow: " + iab.launchPurchaseFlow(order, point));
            DateTime end = DateTime.Now.AddSeconds(60);
            PurchaseForm form = null;
            while (!done && form == null && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
                form = Application.OpenForms.OfType<PurchaseForm>().FirstOrDefault(f => f.Visible);
            }
            if (form != null)
            {
                Thread.Sleep(2000);
                form.Invoke((Action)(() =>
                {
                    Button buy = (Button)form.Controls.Find("btOK", true)[0];
                    Console.WriteLine("dialog: " + (buy.Enabled ? "buy" : "buy is disabled, close"));
                    if (buy.Enabled)
                        buy.PerformClick();
                    else
                        form.Close();
                }));
            }
            Wait(60);
        }

        static void GameList()
        {
            MyGameList games = new MyGameList();
            games.Start("0");
            foreach (JSONAppList app in games.mApplist.applist)
                Console.WriteLine("app " + app.appSeq + ": " + app.appName);
        }

        static void WebLogout()
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += (req, r) => { Print("web sign-out", req, r); return true; };
            BelreNiaSDK.BelreNiaSesssion.ReleaseWeb();
            Wait(20);
        }

        static void Logout()
        {
            BelreNiaSDK.BelreNiaSesssion.Logout();
            Wait(20, () => BelreNiaSDK.BelreNiaSesssion.getAccesskey() == string.Empty);
            Console.WriteLine("signed out: " + (BelreNiaSDK.BelreNiaSesssion.getAccesskey() == string.Empty));
        }

        static void Launcher(bool started)
        {
            Console.WriteLine("started: " + started);
            Thread.Sleep(3000);
        }

        static void Provider(string[] a)
        {
            BelreNiaSDK_facebook fb = null;
            BelreNiaSDK_google gg = null;
            BelreNiaSDK_kakao kk = null;
            Func<BelreNiaSDK.eSessionOpenType> login;
            Func<string, bool, bool, bool> appLogin;
            Func<string> access;
            Action userInfo, logout;
            if (a[0] == "facebook")
            {
                fb = new BelreNiaSDK_facebook("demo-facebook-client", "demo-secret", "http://localhost/demo");
                fb.LoginEvent += (t, r) => Print("LoginEvent", t, r);
                fb.UserInfoEvent += (t, r) => Print("UserInfoEvent", t, r);
                login = fb.Login; appLogin = fb.AppLogin; access = fb.getAccesskey; userInfo = () => fb.GetUserInfo(); logout = fb.Logout;
            }
            else if (a[0] == "google")
            {
                gg = new BelreNiaSDK_google("demo-google-client", "demo-secret", "http://localhost/demo");
                gg.LoginEvent += (t, r) => Print("LoginEvent", t, r);
                gg.UserInfoEvent += (t, r) => Print("UserInfoEvent", t, r);
                login = gg.Login; appLogin = gg.AppLogin; access = gg.getAccesskey; userInfo = gg.GetUserInfo; logout = gg.Logout;
            }
            else
            {
                kk = new BelreNiaSDK_kakao("demo-kakao-client", "demo-secret", "http://localhost/demo");
                kk.LoginEvent += (t, r) => Print("LoginEvent", t, r);
                kk.UserInfoEvent += (t, r) => Print("UserInfoEvent", t, r);
                login = kk.Login; appLogin = kk.AppLogin; access = kk.getAccesskey; userInfo = kk.GetUserInfo; logout = kk.Logout;
            }

            string job = a.Length > 1 ? a[1] : "login";
            if (job == "code")
            {
                appLogin("[\"code\",\"" + a[2] + "\"]", true, false);
                Wait(20);
                return;
            }
            Console.WriteLine("Login: " + login());
            Wait(job == "login" ? 60 : 20);
            if (job == "userinfo")
            {
                userInfo();
                Wait(20);
            }
            else if (job == "logout" || (job == "unlink" && kk != null))
            {
                if (job == "logout")
                    logout();
                else
                    kk.Unlink();
                Wait(20, () => access() == string.Empty);
                Console.WriteLine("signed out: " + (access() == string.Empty));
            }
        }
    }
}
