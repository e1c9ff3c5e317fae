/*
 * A borderless strip form that runs a browser sign-in through a BelreNiaSDK_CEF instance and
 * reports the outcome through that instance's InvokeResult. Loading the form sets the status label
 * from OauthType, brings the form to the front and asks cef to open Address. ReOpen loads a new
 * address in the same cef. Results arrive as WM_COPYDATA messages, and the close button reports a
 * user cancel. Each of these outcomes makes one InvokeResult call and then closes the form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using intherang.mvc.communication;

namespace ZalreTix
{
  public class Connection : System.Windows.Forms.Form
  {
    static string AuthGoogle = "구글 인증중입니다";
    static string AuthFaceBook = "페이스북 인증중입니다";
    static string AuthBrivevex = "소프트닉스 인증중입니다";
    static string AuthBelreNia = "샘플게임즈 인증중입니다";
    static string AuthKakao = "카카오 인증중입니다";
    static string strOpenBrowser = "브라우저 사용중입니다";

    /// <summary>
    /// Address and OauthType must be set before the form loads, because LoadShow passes them to
    /// OpenBrowser.
    /// </summary>
    public String Address;
    public BelreNiaSDK_CEF.eOauthType OauthType;

    public IntPtr mParenthWnd;
    
    BelreNiaSDK_CEF cef;

    System.ComponentModel.IContainer components;
    System.Windows.Forms.Label lbInfoText;
    System.Windows.Forms.Button ConnectClose;
    
    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    public Connection()
    {
      InitializeComponent();

      cef = new BelreNiaSDK_CEF();

      this.Load += new EventHandler(LoadShow);
    }

    /// <summary>
    /// If cef cannot open the browser, the form logs the failure, reports ERR_NOT_FOUND_BROWSER,
    /// returns DialogResult.Cancel and closes itself.
    /// </summary>
    private void LoadShow(Object sender, EventArgs e)
    {
      this.Location = new Point(50, 10);
      SetTitleText();

      SetForegroundWindow(this.Handle);
      this.TopMost = true;

      // start open browser
      if (!cef.OpenBrowser(null, this.Handle, this.Address, this.OauthType))
      {
        this.DialogResult = DialogResult.Cancel;
        BelreNiaSDK_LOG.PushLog("Browser Error - Open Fail");
        // The payload is the array ["error","n"], where n is the enum's integer value.
        cef.InvokeResult("[\"error\",\"" + (int)BelreNiaSDK_CEF.eErrType.ERR_NOT_FOUND_BROWSER + "\"]", false, false);

        this.Close();
      }
    }

    /// <summary>
    /// Any OauthType not matched below falls back to the generic browser-in-use text.
    /// </summary>
    void SetTitleText()
    {
      if (OauthType == BelreNiaSDK_CEF.eOauthType.facebook)
      {
        lbInfoText.Text = AuthFaceBook;
        return;
      }
      else if (OauthType == BelreNiaSDK_CEF.eOauthType.google)
      {
        lbInfoText.Text = AuthGoogle;
        return;
      }
      else if (OauthType == BelreNiaSDK_CEF.eOauthType.brivevex)
      {
        lbInfoText.Text = AuthBrivevex;
        return;
      }
      else if (OauthType == BelreNiaSDK_CEF.eOauthType.pgmangames)
      {
        lbInfoText.Text = AuthBelreNia;
        return;
      }
      else if (OauthType == BelreNiaSDK_CEF.eOauthType.kakao)
      {
        lbInfoText.Text = AuthKakao;
        return;
      }

      lbInfoText.Text = strOpenBrowser;
    }
    
    /// <summary>
    /// This reruns the load steps with null sender and args, so it reopens the browser with the
    /// current Address and OauthType.
    /// </summary>
    public void Connection_Show()
    {
      LoadShow(null, null);
    }

    public void Clear()
    {
      cef.CloseBrowser();
    }

    public void BindResult(BelreNiaSDK_CEF.delResultCode method)
    {
      cef.BindResult(method);
    }

    public void SetTopFocus()
    {
      this.Focus();
      cef.SetTopFocus();
    }

    /// <summary>
    /// Unlike LoadShow, this does not set TopMost and does not check the result of LoadUrl.
    /// </summary>
    public void ReOpen(BelreNiaSDK_CEF.delResultCode method, String address, BelreNiaSDK_CEF.eOauthType type)
    {
      BindResult(method);

      this.Address = address;
      this.OauthType = type;

      this.Location = new Point(50, 10);
      SetTitleText();

      SetForegroundWindow(this.Handle);

      cef.LoadUrl(address, this.OauthType);
    }
        /// <summary>
        /// Every WM_COPYDATA message ends the form: it is parsed into exactly one InvokeResult
        /// call, then the form closes and disposes.
        /// </summary>
        protected override void WndProc(ref Message wMessage)
        {
            if (wMessage.Msg == MessageSender.Win32API.WM_COPYDATA)
            {
                MessageSender.Win32API.COPYDATASTRUCT cdsrx = (MessageSender.Win32API.COPYDATASTRUCT)Marshal.PtrToStructure(wMessage.LParam, typeof(MessageSender.Win32API.COPYDATASTRUCT));
                if (cdsrx.lpData.Length > 0)
                {
                    if (cdsrx.lpData.Equals("exit"))
                    {
                        cef.InvokeResult("[\"error\", \"LOGIN_USER_CANCEL\"]", false, false);
                        this.Close();
                        this.Dispose();
                        return;
                    }
                    // For example, the payload "x//:<abc &|& 1>://" gives the trimmed input "abc
                    // &|& 1" and strResult "abc". The last character is "1", so the call is
                    // InvokeResult(["code","abc"], true, false).
                    int nStart = cdsrx.lpData.IndexOf("//:<");
                    if (nStart > -1)
                    {
                        int nEnd = cdsrx.lpData.IndexOf(">://");
                        nStart += 4;

                        // nEnd is the first ">://" anywhere in the payload. If it does not come
                        // after the start marker, the message falls through to the failure path
                        // below.
                        if (nEnd > nStart)
                        {
                            String strInput = cdsrx.lpData.Substring(nStart, nEnd - nStart);
                            strInput = strInput.Trim();

                            int idx = strInput.IndexOf("&|&");
                            if (idx > -1)
                            {
                                String strResult = strInput.Substring(0, idx);
                                strResult = strResult.Trim();

                                int nFind = strResult.IndexOf("errorCode");
                                if (nFind > -1)
                                {
                                    // This finds the first colon in strResult, and the log keeps
                                    // that colon. For example, "errorCode:E1" logs and reports
                                    // ":E1".
                                    nFind = strResult.IndexOf(":");

                                    String strLog = nFind > -1 ? strResult.Substring(nFind) : strResult;

                                    BelreNiaSDK_LOG.PushLog("Browser Error - " + strLog);
                                    cef.InvokeResult("[\"error\",\"" + strLog + "\"]", false, false);
                                }
                                else
                                {
                                    // The create flag comes from the last character of the whole
                                    // trimmed input, not from strResult.
                                    String strEvent = strInput.Substring(strInput.Length - 1, 1);
                                    bool bCreate = strEvent.Equals("1");

                                    // send result code
                                    cef.InvokeResult("[\"code\",\"" + strResult + "\"]", bCreate, false);
                                }

                                BelreNiaSDK_LOG.PushLog("browser close");
                                this.Close();
                                this.Dispose();
                                return;
                            }
                        }
                    }
                }

                // This path is reached by an empty payload, a missing marker or a missing "&|&"
                // separator. Each of these reports a null result.
                BelreNiaSDK_LOG.PushLog("Error Authrazation");
                cef.InvokeResult(null, false, false);
                this.Close();
                this.Dispose();

                return;
            }
            base.WndProc(ref wMessage);
        }

        /// <summary>
        /// Reports the same user cancel as an "exit" copy-data message.
        /// </summary>
        private void OnClickConnectClose(Object sender, EventArgs e)
    {
      cef.InvokeResult("[\"error\", \"LOGIN_USER_CANCEL\"]", false, false);
      this.Close();
      this.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Builds an 800x35 borderless strip with a centred status label and a 30x30 "X" button wired
    /// to OnClickConnectClose.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbInfoText = new System.Windows.Forms.Label();
      this.ConnectClose = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lbInfoText
      // 
      this.lbInfoText.Font = new System.Drawing.Font("굴림", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
      this.lbInfoText.Location = new System.Drawing.Point(12, 9);
      this.lbInfoText.Name = "lbInfoText";
      this.lbInfoText.Size = new System.Drawing.Size(776, 18);
      this.lbInfoText.TabIndex = 1;
      this.lbInfoText.Text = "start";
      this.lbInfoText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // ConnectClose
      // 
      this.ConnectClose.Location = new System.Drawing.Point(2, 2);
      this.ConnectClose.Name = "ConnectClose";
      this.ConnectClose.Size = new System.Drawing.Size(30, 30);
      this.ConnectClose.TabIndex = 2;
      this.ConnectClose.Text = "X";
      this.ConnectClose.UseVisualStyleBackColor = true;
      this.ConnectClose.Click += new System.EventHandler(this.OnClickConnectClose);
      // 
      // Connection
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.ClientSize = new System.Drawing.Size(800, 35);
      this.Controls.Add(this.ConnectClose);
      this.Controls.Add(this.lbInfoText);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Connection";
      this.Text = "modal";
      this.ResumeLayout(false);

    }
  }
}
