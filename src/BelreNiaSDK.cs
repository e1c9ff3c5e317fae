/*
 * Static entry point a game uses to reach the launcher and store. Initiailzation stores the app id
 * and reads the browser executable path and data path from the current user's registry, and later
 * calls depend on those three values. OpenBrowser and CloseBrowser manage one shared Connection
 * form, and the OTK methods read and write line-by-line AES256-encrypted files with a fixed key.
 * Launcher calls either send a page address to a running launcher window by WM_COPYDATA or start a
 * launcher or updater process elevated. Network work goes through the one shared SDKHttp instance,
 * whose RequestHandler event delivers each response to whichever handlers are subscribed at the
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using intherang.mvc.communication;
using sample_visual_c_sharp_aes256_alrino_net;
using Microsoft.Win32;

namespace ZalreTix
{
    public static class BelreNiaSDK
    {
        public const int SDK_VERSION = 7;
        public const int SDK_VERSION_MINIAN = 6;

        /// <summary>
        /// Set by Initiailzation or BelreNiaAPPId; while it is empty, getPromotionType and
        /// getAppDetailPageUrl do nothing beyond reporting failure.
        /// </summary>
        private static string appId = string.Empty;
        /// <summary>
        /// Full path of cefBelreNiaSDK.exe; OpenBrowser and ReStartLauncherProcess check that it
        /// exists, and ReStartLauncherProcess also takes the launcher's folder from it.
        /// </summary>
        private static string _browserPath = string.Empty;
        /// <summary>
        /// Directory whose parent folder holds UpdateChecker.exe; StartLauncherProcess requires it
        /// to exist.
        /// </summary>
        private static string _dataPath = string.Empty;
        private static Session session = new Session();
        private static UserInfo userInfo = new UserInfo();
        private static SDKHttp sdkHttp = new SDKHttp();
        /// <summary>
        /// The one browser form in use; OpenBrowser reuses it rather than creating a second, and
        /// CloseBrowser sets it back to null.
        /// </summary>
        private static Connection BrowserConnect = null;
        /// <summary>
        /// Created lazily by getIAB_instance and dropped by IAB_Release, so this field holds at
        /// most one purchase object at a time.
        /// </summary>
        private static IABPurchase IAB = null;

        /// <summary>
        /// Key passed to AES256Cipher for every OTK line; SaveOTK and OpenOTK must use the same key
        /// for a file to read back.
        /// </summary>
        private const string keycode = "REPLACE_WITH_32_CHARACTER_KEY___";

        private static string regMessage = "BELRENIA_SDK_OPEN_LAUNCHER";
        private static uint message = 0;

        #region ini file win32 API
        //Win32 API to save to ini file
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(String section, String key, String val, String filePath);

        [DllImport("kernel32")]
        //Win32 API for getting value from ini file
        public static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, int size, String filePath);

        [DllImport("kernel32")]
        //Win32 API to save to ini file
        public static extern int WritePrivateProfileInt(String section, String key, int val, String filePath);

        [DllImport("kernel32")]
        public static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        #endregion

        #region find Game window

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern Int32 GetWindowText(IntPtr hWnd, StringBuilder strText, Int32 maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern Int32 GetWindowTextLength(IntPtr hWnd);
        

        /// <summary>
        /// Callback shape for EnumWindows: return true to keep enumerating, false to stop.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.Dll")]
        private static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);

        public class struct_handle_data
        {
            public Process process;
            public IntPtr best_handle;
            public string szTitle;
        };

        /// <summary>
        /// Fills lpdwProcessId with the owning process id; FindWindowsWithText compares that id,
        /// not the returned thread id.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Used by OpenBrowser with index -8, GWL_HWNDPARENT in the Win32 API, to make the host's
        /// main window the owner of the browser form.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);

        #endregion

        public enum eSessionOpenType
        {
            OPEN_BROWSER = 0,
            SESSION_CONNECTED = 1,
            SESSION_DISCONNECTED = 2
        }

        public enum eUserType
        {
            USER_PERSORNAL = 0,
            USER_PCBANG = 1,
            USER_VIP = 2
        }

        public static Session BelreNiaSesssion
        {
            get
            {
                return session;
            }
        }

        public static UserInfo BelreNiaUserInfo
        {
            get
            {
                return userInfo;
            }
        }

        public static SDKHttp BelreNiaSDKHttp
        {
            get
            {
                return sdkHttp;
            }
        }

        public static string BelreNiaAPPId
        {
            get
            {
                return appId;
            }
            set
            {
                appId = value;
            }
        }

        public static string browserPath
        {
            get { return _browserPath; }
            set { _browserPath = value; }
        }

        public static string DataPath
        {
            get { return _dataPath; }
            set { _dataPath = value; }
        }

        /// <summary>
        /// Every message goes to both the console and BelreNiaSDK_LOG.
        /// </summary>
        public static void LogBox(string msg)
        {
           Console.WriteLine(msg);
           BelreNiaSDK_LOG.PushLog( msg);
        }



        /// <summary>
        /// Checks whether the current process token is in the built-in Administrators role;
        /// FindOpenlauncher uses this to choose between messaging the running launcher and starting
        /// it again elevated.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            if (identity != null)
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            return false;
        }

        /// <summary>
        /// Stores AppId, then fills browserPath and DataPath from the registry only if they are
        /// still empty, so values the caller set beforehand are kept. Returns the first failure:
        /// Code -1 for an empty AppId, or the failing lookup's result, and if the browser lookup
        /// fails the data path is not looked up at all. On success Code is 0.
        /// </summary>
        public static BelreNiaSDK_Result Initiailzation(string AppId)    
        {
            BelreNiaSDK_Result result = new BelreNiaSDK_Result();
            result.Code = 0;
            if (string.IsNullOrEmpty(AppId))
            {
                result.Code = -1;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_SDK_APPID;
                return result;
            }

            BelreNiaAPPId = AppId;
            if (browserPath == string.Empty)
            {
                result = FindBrowserPath();
                if (result.Code < 0)
                return result;
            }


            if (DataPath == string.Empty)
            {
                result = FindDataPath();
                if (result.Code < 0)
                return result;
            }
            return result;
        }


        /// <summary>
        /// Releases the purchase object first, then clears and closes the browser form if one was
        /// opened.
        /// </summary>
        public static void ShutDown()
        {
            IAB_Release();
            if (BrowserConnect != null)
            {
                BrowserConnect.Clear();
                BrowserConnect.Close();
               
            }
        }
        /// <summary>
        /// Reads the launcher value under HKEY_CURRENT_USER\software\BelreNiaGames.
        /// Registry.GetValue yields null when the key is missing and the empty default when only
        /// the value is missing; both give Code -1 and leave browserPath unchanged.
        /// </summary>
        private static BelreNiaSDK_Result FindBrowserPath()
        {
            BelreNiaSDK_Result result = new BelreNiaSDK_Result();
            string browserdir =   (string) Registry.GetValue("HKEY_CURRENT_USER\\software\\BelreNiaGames", "launcher", string.Empty);
            if (string.IsNullOrEmpty(browserdir))
            {
                result.Code = -1;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_SDK_BrowserDir;
                return result;
            }
            // For example, a launcher value of C:\Games\Launcher gives
            // C:\Games\Launcher\cefBelreNiaSDK.exe.
            browserPath = browserdir + "\\" + "cefBelreNiaSDK.exe";
            result.Code = 0;
            return result;
        }

        /// <summary>
        /// Same lookup for the datapath value, written straight into DataPath; on failure DataPath
        /// is reset to empty, so a later Initiailzation tries the lookup again.
        /// </summary>
        private static BelreNiaSDK_Result FindDataPath()
        {
            BelreNiaSDK_Result result = new BelreNiaSDK_Result();
            DataPath = (string)Registry.GetValue("HKEY_CURRENT_USER\\software\\BelreNiaGames", "datapath", string.Empty);
            if (string.IsNullOrEmpty(DataPath))
            {
                DataPath = string.Empty;
                Console.WriteLine("not find launcher data path");
             
                result.Code = -1;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_SDK_DataDir;
                return result;
            }
            result.Code = 0;
            return result;
        }

        /// <summary>
        /// Shows the browser form for address, or redirects the existing one. When the executable
        /// is missing, method gets a two-element JSON array of "error" and the numeric
        /// ERR_NOT_FOUND_BROWSER code, with both flags false. When a form already exists with the
        /// same OauthType the call returns without using the new method or address; a different
        /// type goes through ReOpen.
        /// </summary>
        public static void OpenBrowser(string address,BelreNiaSDK_CEF.delResultCode method,BelreNiaSDK_CEF.eOauthType type)
        {
            if (!File.Exists(browserPath))
            {
                LogBox("Not Found Borwser");
                method("[\"error\",\"" + (int)BelreNiaSDK_CEF.eErrType.ERR_NOT_FOUND_BROWSER + "\"]", false, false);
                return;
            }

            if (BrowserConnect == null)
            {
                Connection connect = new Connection();
                
                connect.BindResult(method);
                connect.Address = address;
                connect.OauthType = type;

                // An owned window stays above its owner in z-order, so making this handle the
                // owner keeps the form in front of the host window.
                Process CurrentProcess = Process.GetCurrentProcess();
                IntPtr MainWindow = CurrentProcess.MainWindowHandle;

                // Parent foreground window get focus.
                SetWindowLong(new HandleRef(connect, connect.Handle), -8, MainWindow.ToInt32());

                connect.Show();
                BrowserConnect = connect;
            }
            else
            {
                if (type == BrowserConnect.OauthType)
                {
                    Console.WriteLine("opened " + BrowserConnect.OauthType + " type already ");
                    return;
                }
                BrowserConnect.ReOpen(method, address, type);
            }
        }

        /// <summary>
        /// Acts only while the form is visible; it then clears the form and drops the reference, so
        /// the next OpenBrowser builds a new one.
        /// </summary>
        public static void CloseBrowser()
        {
            if (BrowserConnect != null && BrowserConnect.Visible)
            {
                BrowserConnect.Clear();
                BrowserConnect = null;
            }

        }

        /// <summary>
        /// Decrypts each ASCII line of filePath with keycode and returns the lines in file order. A
        /// missing file gives an empty array; an error while reading is logged, and the lines
        /// decrypted before it are still returned.
        /// </summary>
        public static string[] OpenOTK(string filePath)
        {
            List<string> tmplist = new List<string>();
            if (File.Exists(filePath))
            {
                StreamReader r_OTk = null;
                try
                {
                    AES256Cipher aes256 = new AES256Cipher();
                    r_OTk = new StreamReader(filePath, System.Text.Encoding.ASCII);
                    // Peek returns -1 at end of file, which ends the loop.
                    while (r_OTk.Peek() > 0)
                    {
                        string line = aes256.AES_decrypt(r_OTk.ReadLine(), keycode);
                        tmplist.Add(line);
                    }
                    r_OTk.Close();
                }
                catch (Exception e)
                {
                    LogBox(filePath + " : " + e.Message);
                    if (r_OTk != null)
                        r_OTk.Close();
                }
            }
            return tmplist.ToArray();
        }

        /// <summary>
        /// Overwrites filePath (append is false) with one encrypted line per element, so OpenOTK
        /// reads back the same array. If any step throws, the error is logged, the writer is still
        /// closed so lines already written are flushed, and false is returned.
        /// </summary>
        public static bool SaveOTK(string filePath, string[] argement)
        {

            StreamWriter stream_Otk = null;
            try
            {
                AES256Cipher aes256 = new AES256Cipher();
                stream_Otk = new StreamWriter(filePath, false, System.Text.Encoding.ASCII);
                foreach (var aa in argement)
                {
                    string line = aes256.AES_encrypt(aa, keycode);
                    stream_Otk.WriteLine(line);
                }
                stream_Otk.Close();
            }
            catch (Exception e)
            {
                LogBox(filePath + " : " + e.Message);
                if (stream_Otk != null)
                    stream_Otk.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when File.Delete succeeds and also when the file never existed; false only
        /// if File.Delete throws.
        /// </summary>
        public static bool DeleteOTK(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception e)
                {
                    LogBox(filePath + " : " + e.Message);
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Reports through userType with -1 and a StateCode login error when no app id is set or
        /// the session has no access key; with a null userType those failures are only logged.
        /// Otherwise the request and its callback go to userInfo.requestPromotionType.
        /// </summary>
        public static void getPromotionType(UserInfo.PromotionTypeResult userType)
        {
            if (string.IsNullOrEmpty(appId))
            {

                LogBox("AppID is null or Empty !!!!");
                if (userType != null )
                {
                    StateCode.eStateCdoe e = StateCode.eStateCdoe.ERROR_CODE_LOGIN_NO_API_KEY;
                    BelreNiaSDK_Result r = new BelreNiaSDK_Result();
                    r.Code = (int)e;
                    r.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, e);
                    userType(-1,r);
                }
              return;
        

            }

            if (string.IsNullOrEmpty(BelreNiaSesssion.getAccesskey()))
            {

                LogBox("Not login !!!!");

                if (userType != null)
                {
                    StateCode.eStateCdoe e = StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED;
                    BelreNiaSDK_Result r = new BelreNiaSDK_Result();
                    r.Code = (int)e;
                    r.returnMessage = StateCode.getStateCodeString(StateCode.eType.login, e);
                    userType(-1, r);
                }

                return;
            }
            userInfo.requestPromotionType(userType);
        }

        /// <summary>
        /// Prefers an already running launcher; UpdateChecker is started, with no page link, only
        /// if no launcher window is found or sending to it fails.
        /// </summary>
        public static bool Openlauncher()
        {
            if (FindOpenlauncher(string.Empty) == true)
                return true;
	       
	       if(StartLauncherProcess(string.Empty) == true)
                return true;

            return false;
        }

        /// <summary>
        /// Returns false at once without an app id; otherwise it returns true as soon as the
        /// request thread starts, before any answer.
        /// </summary>
        public static bool getAppDetailPageUrl()
        {
            if (appId == string.Empty)
            {
                return false;
            }
            // The handler removes itself when the store's answer, the app's page address, arrives.
            sdkHttp.RequestHandler += new SDKHttp.RequestDoWork(AppDetailPageUrl_RequestHandler);
            // RequestHandler is one shared event on sdkHttp, so every handler subscribed at this
            // moment also receives this response.
            sdkHttp.Start("GET", StoreUrl.MobileUrl + "/info_serv/appdetail", null, "appid=" + appId);
            return true;
        }
        /// <summary>
        /// Runs on the SDKHttp worker thread and takes req as the page address: first it is offered
        /// to a running launcher, else it is passed to a newly started UpdateChecker with a -link
        /// argument.
        /// </summary>
        private static bool AppDetailPageUrl_RequestHandler(String req, BelreNiaSDK_Result result)
        {
            sdkHttp.RequestHandler -= new SDKHttp.RequestDoWork(AppDetailPageUrl_RequestHandler);
            if (FindOpenlauncher(req) == false)
                StartLauncherProcess(req);
            return true;
        }
        /// <summary>
        /// Looks for a process named launcher whose main window title is exactly the store title
        /// or, failing that, any top-level window of that process whose title contains it; the
        /// first hit wins. If one is found and this process is not elevated, the launcher is
        /// started again elevated and true is returned without sending AppPageUrl. When elevated,
        /// AppPageUrl goes to the window in a WM_COPYDATA message; false means no window was found
        /// or the send threw.
        /// </summary>
        public static bool FindOpenlauncher(string AppPageUrl)
        {
            string szWindowTitle = "PCMO Store - x86";
            string szProcessName = "launcher";

            IntPtr Mainhwnd = IntPtr.Zero;
            Process[] vProcess = Process.GetProcessesByName(szProcessName);
            foreach (Process process in vProcess)
            {
                if (process.MainWindowHandle != IntPtr.Zero &&
                    process.MainWindowTitle.Equals(szWindowTitle))
                {
                    Mainhwnd = process.MainWindowHandle;
                    break;
                }
                else
                {
                    //서브메뉴 제목 찾기
                    List<IntPtr> windows = (List<IntPtr>)FindWindowsWithText(szWindowTitle, process.Id);
                    if (windows.Count > 0)
                    {
                        Mainhwnd = windows[0];
                        break;
                    }
                }
            }

            if (Mainhwnd != IntPtr.Zero)
            {
                if (IsAdministrator() == false)
                {
                    ReStartLauncherProcess();
                    return true;
                }

                try
                {
                    MessageSender.Win32API.COPYDATASTRUCT cds;
                    cds.dwData = (IntPtr)0;
                    cds.cbData = (uint)AppPageUrl.Length + 1;
                    cds.lpData = AppPageUrl;


                    MessageSender.Win32API.SendMessage(Mainhwnd, MessageSender.Win32API.WM_COPYDATA, (IntPtr)MessageSender.Win32API.MakeLong(0, 200), ref cds);

                    return true;
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Starts launcher.exe from browserPath's folder with the runas verb, which asks Windows
        /// for elevation. Returns false if the browser executable is missing, in which case a web
        /// page is opened with the shell instead, or if Process.Start throws, for example when the
        /// elevation prompt is declined.
        /// </summary>
        private static bool ReStartLauncherProcess()
        {
            if (!File.Exists(browserPath))
            {
                LogBox("Not Found Browser Directory");
                System.Diagnostics.Process.Start("http://www.gamelauncher.example");
                return false;
            }

            // The launcher is taken to sit in the same folder as the browser executable. For
            // example, C:\L\cefBelreNiaSDK.exe gives C:\L\launcher.exe.
            int end = browserPath.LastIndexOf("\\");
            string Dir = browserPath.Substring(0, end);

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.Verb = "runas";
            processStartInfo.WorkingDirectory = Dir;
            processStartInfo.FileName = Dir + "\\launcher.exe";
            processStartInfo.UseShellExecute = true;
            processStartInfo.RedirectStandardOutput = false;
            processStartInfo.Arguments = "";
            Process process = new Process();
            process.StartInfo = processStartInfo;
            process.EnableRaisingEvents = false;
            try
            {
                process.Start();
            }
            catch (System.Exception e)
            {
                process.Close();
                process.Dispose();
                process = null;
                return false;
            }

          
            return true;
        }

        /// <summary>
        /// Runs UpdateChecker.exe from DataPath's parent folder, elevated through runas; for
        /// example, DataPath C:\A\Data gives C:\A\UpdateChecker.exe. A non-empty AppPageUrl is
        /// passed as -link "url" with its double quotes removed so it stays one argument. If
        /// DataPath does not exist, that address is opened with the shell instead and false is
        /// returned.
        /// </summary>
        private static bool StartLauncherProcess(string AppPageUrl)
        {
            if (!Directory.Exists(DataPath))
            {
                LogBox("Not Found Launcher Directory");
                if (!string.IsNullOrEmpty(AppPageUrl))
                    System.Diagnostics.Process.Start(AppPageUrl);
               
                return false;
            }

            int end = DataPath.LastIndexOf("\\");
            string Dir = DataPath.Substring(0, end);

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.Verb = "runas";
            processStartInfo.WorkingDirectory = Dir;
            processStartInfo.FileName = Dir + "\\UpdateChecker.exe";
            processStartInfo.UseShellExecute = true;
            processStartInfo.RedirectStandardOutput = false;


            if (AppPageUrl != null && AppPageUrl != string.Empty)
                processStartInfo.Arguments = "-link \"" + AppPageUrl.Replace("\"", string.Empty) + "\"";
          
            Process process = new Process();
            process.StartInfo = processStartInfo;
            process.EnableRaisingEvents = false;
            try
            {
                process.Start();
            }
            catch (System.Exception e)
            {
                process.Close();
                process.Dispose();
                process = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Capacity is the length plus one for the terminating null that GetWindowText writes; a
        /// zero length, as for a window with no title, returns the empty string.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            int len = GetWindowTextLength(hWnd);
            if (len > 0)
            {
                StringBuilder builder = new StringBuilder(len + 1);
                GetWindowText(hWnd, builder, builder.Capacity);
                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Runs EnumWindows over top-level windows and keeps the first one filter accepts, so the
        /// returned sequence has zero or one handle.
        /// </summary>
        public static IEnumerable<IntPtr> FindWindows(EnumWindowsProc filter)
        {
            IntPtr found = IntPtr.Zero;
            List<IntPtr> windows = new List<IntPtr>();

            EnumWindows(delegate(IntPtr wnd, IntPtr param)
            {
                if (filter(wnd, param))
                {
                    // only add the windows that pass the filter
                    windows.Add(wnd);

                    // stop enumerating at the first match
                    return false;
                }

                // return true to continue enumerating
                return true;
            }, IntPtr.Zero);

            return windows;
        }

        /// <summary>
        /// Matches a window when its owning process id equals processId and its title contains
        /// titleText; String.Contains compares ordinally and is case-sensitive.
        /// </summary>
        public static IEnumerable<IntPtr> FindWindowsWithText(string titleText, int processId)
        {
            return FindWindows(delegate(IntPtr wnd, IntPtr param)
            {
                uint ownProcID = 0;
                uint threadId = GetWindowThreadProcessId(wnd, out ownProcID);
                return (processId == ownProcID) && GetWindowText(wnd).Contains(titleText);
            });
        }


        public static IABPurchase getIAB_instance()
        {
            if (IAB == null)
                IAB = new IABPurchase();

            return IAB;
        }

        /// <summary>
        /// Closes the purchase dialog and clears the field, so the next getIAB_instance creates a
        /// fresh object; does nothing when none exists.
        /// </summary>
        public static void IAB_Release()
        {
            if (IAB != null)
            {
                IAB.CloseDilaog();
                IAB = null;
            }

        }

    }

}
