using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using intherang.mvc.communication;
using Xunit;
using ZalreTix;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalreTix.Tests
{
    /// <summary>
    /// What the tests share: the game's start-up, waiting for the SDK's callbacks (which come on
    /// its HTTP threads) while pumping this thread's windows, and the stand-in server's control call.
    /// </summary>
    static class Sdk
    {
        public const string AppId = "test-app";

        public static string StoreFile
        {
            get { return Directory.GetCurrentDirectory() + "\\infoBelreNia.otk"; }
        }

        /// <summary>
        /// Starts the SDK as a game does, reading both paths from the registry again.
        /// </summary>
        public static void Init()
        {
            BelreNiaSDK.browserPath = string.Empty;
            BelreNiaSDK.DataPath = string.Empty;
            Assert.Equal(0, BelreNiaSDK.Initiailzation(AppId).Code);
        }

        public static void WaitFor(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Closes the browser bar that a test left open, as the bar's own close would.
        /// </summary>
        public static void CloseBar()
        {
            BelreNiaSDK.CloseBrowser();
            foreach (Connection bar in Application.OpenForms.OfType<Connection>().ToList())
                bar.Close();
        }

        public static void ClearStarted()
        {
            File.WriteAllText(Environment.GetEnvironmentVariable("STANDIN_LOG"), string.Empty);
        }

        /// <summary>
        /// Waits for the line a stand-in program writes when the SDK starts it.
        /// </summary>
        public static string StartedLine(string text)
        {
            string line = null;
            WaitFor(() => (line = File.ReadAllLines(Environment.GetEnvironmentVariable("STANDIN_LOG"))
                .LastOrDefault(l => l.Contains(text))) != null);
            return line;
        }

        /// <summary>
        /// Sets the store account's cash, testerFlag or promotion on the stand-in server.
        /// </summary>
        public static void Control(string form)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString("http://www.pritanor.example/standin/control", form);
            }
        }

        /// <summary>
        /// Signs the store session out locally, without a server call.
        /// </summary>
        public static void SignOut()
        {
            BelreNiaSDK.BelreNiaSesssion.resetSession(string.Empty, string.Empty, string.Empty);
            BelreNiaSDK.BelreNiaSesssion.KeepKLogin = false;
            BelreNiaSDK.DeleteOTK(StoreFile);
        }

        /// <summary>
        /// The store's code grant, as the bar makes it with the browser's answer; returns the token.
        /// </summary>
        public static string SignIn(bool keepLogin = false)
        {
            Init();
            SignOut();
            string token = null;
            Session.SessionResult handler = (t, r) => token = t;
            BelreNiaSDK.BelreNiaSesssion.bindSessionResult(handler);
            BelreNiaSDK.BelreNiaSesssion.AppLogin("[\"code\",\"code-1\"]", keepLogin, false);
            WaitFor(() => token != null);
            BelreNiaSDK.BelreNiaSesssion.releaseSessionResult(handler);
            Assert.NotEqual(string.Empty, token);
            return token;
        }

        /// <summary>
        /// What the browser posts to the bar's window, handed to its WndProc in this process.
        /// </summary>
        public static void Post(Connection bar, string answer)
        {
            MessageSender.Win32API.COPYDATASTRUCT cds = new MessageSender.Win32API.COPYDATASTRUCT();
            cds.cbData = (uint)answer.Length + 1;
            cds.lpData = answer;
            IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            try
            {
                Marshal.StructureToPtr(cds, data, false);
                object[] message = { Message.Create(bar.Handle, MessageSender.Win32API.WM_COPYDATA, IntPtr.Zero, data) };
                typeof(Connection).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, message);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }
    }
}
