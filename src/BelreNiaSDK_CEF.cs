using System;

using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using intherang.mvc.communication;

namespace ZalreTix
{
    /// <summary>
    /// Drives a separate login browser process. It starts the process with tagged arguments, later
    /// sends it new addresses through WM_COPYDATA, and can bring it to the front or close it.
    /// </summary>
    public class BelreNiaSDK_CEF
    {
        #region USER32

        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi)]
        public static extern bool SetWindowText(IntPtr hwnd, String lpString);

        [DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(String className, String windowName);

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        #endregion

        /// <summary>
        /// The order must match the type array below, because each value's integer is used as an
        /// index into it; none maps to the empty first entry.
        /// </summary>
        public enum eOauthType { none, google, facebook, brivevex, pgmangames, kakao };

        /// <summary>
        /// Browser failures; the number is what the callback receives, e.g. ["error","-9"].
        /// </summary>
        public enum eErrType { ERR_NOT_FOUND_BROWSER = -9 };
        
        /// <summary>
        /// Callback that receives the result code and the keep-login flag once the browser reports
        /// back.
        /// </summary>
        public delegate bool delResultCode(String Code, bool keepLogin, bool result);
        Process BrowserProcess = null;
        IntPtr BrowserHandle = IntPtr.Zero;
        
        /// <summary>
        /// Provider tags sent to the browser, indexed by (int)eOauthType; adding an enum member
        /// without a matching entry here throws IndexOutOfRangeException.
        /// </summary>
        String[] type = new String[] {
            "",
            "google",
            "facebook",
            "brivevex",
            "pgmangames",
            "kakao"
        };

        /// <summary>
        /// Set only by the OpenBrowser overload that takes a handle; while empty, no parent tag is
        /// sent.
        /// </summary>
        String ParentWindowHandle = String.Empty;
        public delResultCode RunResult;

        public static IntPtr GetWindowHandle()
        {
            return GetActiveWindow();
        }

        /// <summary>
        /// Replaces any previously bound callback, so only one listener is kept.
        /// </summary>
        public void BindResult(delResultCode method)
        {
            RunResult = new delResultCode(method);
        }

        /// <summary>
        /// The bound callback receives the arguments as given; the browser is closed afterwards
        /// even when no callback is bound.
        /// </summary>
        public void InvokeResult(String code, bool keepLogin, bool result)
        {
            if (RunResult != null ) RunResult(code, keepLogin, result);
            BelreNiaSDK.CloseBrowser();
        }

        /// <summary>
        /// The process argument is not used; only the handle's integer value is kept and sent as
        /// the parent tag.
        /// </summary>
        public bool OpenBrowser(Process process, IntPtr Handle, String Address, eOauthType Type)
        {   
            // ToInt32 throws OverflowException on a 64-bit process if the handle does not fit in
            // 32 bits.
            ParentWindowHandle = Handle.ToInt32().ToString();
            return OpenBrowser(Address, Type);
        }

        /// <summary>
        /// Builds the argument string from tag-wrapped parts, e.g.
        /// "&lt;arg&gt;addr&lt;/arg&gt;&lt;type&gt;google&lt;/type&gt;&lt;parent&gt;1234&lt;/parent&gt;".
        /// The values are not escaped, so an address containing a tag or a space reaches the
        /// browser unchanged.
        /// </summary>
        public bool OpenBrowser(String Address, eOauthType Type)
        {
            String exeName = BelreNiaSDK.browserPath;    // 실행할 프로세스 이름
            String commandline = Address;      // 실행 인수
            String sendArgs = String.Empty;

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.Verb = "open";     // 프로세스 실행
            startInfo.FileName = exeName;
            // UseShellExecute is false, so the Verb setting has no effect and FileName must be a
            // path to the executable.
            startInfo.UseShellExecute = false;

            startInfo.RedirectStandardOutput = false;

            if (commandline != null && commandline != string.Empty)
            {
                sendArgs += "<arg>" + commandline + "</arg>";
            }

            if (Type != eOauthType.none)
            {
                sendArgs += "<type>" + type[(int)Type] + "</type>";
            }

            if (!string.IsNullOrEmpty(ParentWindowHandle))
            {
                sendArgs += "<parent>" + ParentWindowHandle + "</parent>";
            }

     
            startInfo.Arguments = sendArgs;

            Console.WriteLine("Openbrowser : " + startInfo.FileName + " / " + startInfo.Arguments); 

            BrowserProcess = new Process();     // 다른 프로세스 시작을 위한 객체
            BrowserProcess.StartInfo = startInfo;
            // No Exited event is raised; CloseBrowser and SetTopFocus rely on the stored
            // BrowserProcess field instead.
            BrowserProcess.EnableRaisingEvents = false;

            try
            {
                BrowserProcess.Start();
            }
            catch (Exception e)
            {
                // A failed start shows a message box and returns false, leaving BrowserProcess
                // null so that later calls skip it.
                System.Windows.Forms.MessageBox.Show("Open browser Error - " + e.Message);
                BrowserProcess.Close();
                BrowserProcess.Dispose();
                BrowserProcess = null;
                return false;
            }
            //프로세스가 사용할 준비가 될 때까지 해당 프로세스가 WaitForInputIdle을 호출(MSDN 설명에서)
            BrowserProcess.WaitForInputIdle();
            return true;
        }

        /// <summary>
        /// Does nothing if the browser was never started; one that has already exited is only
        /// released. The handle is read before the process object is released, because
        /// MainWindowHandle cannot be read afterwards.
        /// </summary>
        public void CloseBrowser()
        {
            if (BrowserProcess != null)
            {
                if (!BrowserProcess.HasExited)
                {
                    BrowserHandle = BrowserProcess.MainWindowHandle;
                    BrowserProcess.CloseMainWindow();
                }
                BrowserProcess.Close();
                BrowserProcess.Dispose();
                BrowserProcess = null;
            }
        }

        /// <summary>
        /// Both calls use the process's current main window handle; if the browser has not created
        /// its window yet, this handle is IntPtr.Zero. A browser that has exited is left alone.
        /// </summary>
        public void SetTopFocus()
        {
            if( BrowserProcess != null && !BrowserProcess.HasExited )
            {
                BrowserHandle = BrowserProcess.MainWindowHandle;

                SetForegroundWindow(BrowserHandle);
                SetActiveWindow(BrowserHandle);
            }
        }

        /// <summary>
        /// On success, user info is requested; on failure, only a log line is written.
        /// </summary>
        public void SessionRequestuseinfo(bool result)
        {
            BelreNiaSDK.LogBox("SessionRequestuseinfo : " + result);

            if (result == false)
            {
                BelreNiaSDK.LogBox("Auth fail.......");
            }
            else
            {
                BelreNiaSDK.BelreNiaUserInfo.getUserInfo();
            }
        }

        /// <summary>
        /// Sends a new address to the running browser instead of starting another one. Only a
        /// window of the browser process titled "BelreNiaSDK Auth" is used, and the first match is
        /// chosen.
        /// </summary>
        public void LoadUrl(String Address, eOauthType typeTag)
        { 
            if( BrowserProcess != null  )
            {
                List<IntPtr> processWindow = (List<IntPtr>)BelreNiaSDK.FindWindowsWithText("BelreNiaSDK Auth", BrowserProcess.Id);
                if ( processWindow.Count > 0 )
                {
                    BrowserHandle = processWindow[0];

                    // The receiver gets one space-separated string, e.g. "addr google ". With
                    // typeTag none, it is "addr  ".
                    String authAddress = Address + " " + type[(int)typeTag] + " ";
                    // wParam packs 200 into the low word and 0 into the high word.
                    IntPtr ptr = new IntPtr(MessageSender.Win32API.MakeLong(200, 0));
                    byte[] param = Encoding.Default.GetBytes(authAddress);

                    MessageSender.Win32API.COPYDATASTRUCT cds = new MessageSender.Win32API.COPYDATASTRUCT();
                    cds.dwData = IntPtr.Zero;
                    // cbData is the byte count in the system default ANSI code page, while lpData
                    // carries the string itself; the two stay equal only when the marshalled
                    // string uses that same encoding.
                    cds.cbData = (uint)param.Length;
                    cds.lpData = authAddress;    //전송할 문자열

                    MessageSender.Win32API.SendMessage(BrowserHandle, MessageSender.Win32API.WM_COPYDATA, ptr, ref cds);
                }
            }
        }
    }
}
