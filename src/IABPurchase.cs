/*
 * Runs a point purchase as a chain of callbacks. launchPurchaseFlow checks and stores the order,
 * then starts a login or user-info request. That request's callback ends in ShowPurchaseBox, which
 * shows a modal form and, on OK, posts the amount to the store. IABResult receives that reply,
 * updates the user's cash on success and forwards the reply to RequestHandler. Each step attaches
 * its handler to a shared SDK object just before the call and detaches it on entry. mOrderID and
 * mPoint carry the order across these steps, and the open form lives on the instance returned by
 * getIAB_instance.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace ZalreTix
{
    public class IABPurchase
    {
        /// <summary>
        /// The first argument is the server's raw JSON for a completed request, and an empty string
        /// for any local rejection, cancel or parse failure; the code and message travel in the
        /// result object.
        /// </summary>
        public delegate bool PurchaseRequest(string json, BelreNiaSDK_Result result);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private string mOrderID;
        private int mPoint;
        private bool mTest;

        /// <summary>
        /// Non-null only while a dialog is shown. It is kept on the shared instance and checked so
        /// a second dialog is refused.
        /// </summary>
        public PurchaseForm mPurchaseBox = null;

        public event PurchaseRequest RequestHandler;

        /// <summary>
        /// Posts point=N to usepoint with the session's bearer token, attaching IABResult first so
        /// it gets the reply. Without an access token it returns false and sends nothing; true
        /// means only that the request was sent.
        /// </summary>
        private bool Start(string point)
        {
            string token = BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_ACCESS);
            if (token == null || token == string.Empty)
                return false;

            string url = StoreUrl.userInfoUrl + "usepoint";
            string auth = "bearer " + token;
            string post = string.Format("point={0}", point);

            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(IABResult);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, auth, post, false);

            BelreNiaSDK.LogBox("IAB : " + url + " " + post);

            return true;
        }

        /// <summary>
        /// Same as Start, against usepoint_test.
        /// </summary>
        private bool StartTest(string point)
        {
            string token = BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_ACCESS);
            if (token == null || token == string.Empty)
                return false;

            string url = StoreUrl.userInfoUrl + "usepoint_test";
            string auth = "bearer " + token;
            string post = string.Format("point={0}", point);

            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(IABResult);
            BelreNiaSDK.BelreNiaSDKHttp.Start("POST", url, auth, post, false);

            BelreNiaSDK.LogBox("IAB Test : " + url + " " + post);

            return true;
        }

        /// <summary>
        /// Detaches first, because the HTTP handler is shared and a later request would otherwise
        /// call it again. A reply that deserializes to null gives the token-error code with an
        /// empty string. Otherwise the raw JSON is forwarded, and only returnCode 0 copies the
        /// returned point into the user's cash.
        /// </summary>
        private bool IABResult(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.LogBox("IABResult : " + req);
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= new SDKHttp.RequestDoWork(IABResult);
            JSONPGManPurchase purchase = JsonFx.Json.JsonReader.Deserialize<JSONPGManPurchase>(req);

            if (purchase == null)
            {
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_PURCHAES_TOKEN_ERROR;
                result.returnMessage = StateCode.getStateCodeString(StateCode.eType.usePoint, StateCode.eStateCdoe.ERROR_CODE_PURCHAES_TOKEN_ERROR);
                if (RequestHandler != null)
                    RequestHandler(string.Empty, result);
                return false;
            }

            if (purchase.returnCode == 0)
            {
                BelreNiaSDK.BelreNiaUserInfo.mUserInfo.cash = purchase.point;
            }
            if (RequestHandler != null)
                RequestHandler(req, result);
            return true;
        }

        /// <summary>
        /// Rejections are reported through RequestHandler and return false: an open dialog, a null
        /// or empty order ID, or a negative point (0 passes). Otherwise the order is stored and the
        /// flow goes on asynchronously. False after starting Login means the purchase is pending,
        /// not failed; true means user info was requested.
        /// </summary>
        public bool launchPurchaseFlow(string orderID, int point)
        {
            IABPurchase iab = BelreNiaSDK.getIAB_instance();
            if (!iab.Equals(this))
                mPurchaseBox = iab.mPurchaseBox;

            if (mPurchaseBox != null)
            {
                BelreNiaSDK_Result result = new BelreNiaSDK_Result();
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_PURCHASE_DIALOG_OPEN_ALREADY;
                result.returnMessage = "Purchase Dialog open alreay";
                // RequestHandler is invoked without a null check here and in the other rejections
                // below, so a handler must be subscribed before calling.
                RequestHandler(string.Empty, result);

                // Queues the call on the form's own thread, where the modal loop runs it; this
                // method does not wait for it.
                mPurchaseBox.BeginInvoke((Action)(() =>
                {        
                    SetForegroundWindow(mPurchaseBox.Handle);                
                }));
                return false;
            }

            if (orderID == null || orderID == string.Empty)
            {
                BelreNiaSDK_Result result = new BelreNiaSDK_Result();
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_PURCHAES_WRONG_ORDERID;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_PURCHASE_ORDER_WORNG;
                RequestHandler(string.Empty, result);
                Release();
                return false;
            }

            if (point < 0)
            {
                BelreNiaSDK_Result result = new BelreNiaSDK_Result();
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_PURCHAES_WRONG_POINT;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_PURCHASE_POINT_WORNG;
                RequestHandler(string.Empty, result);
                Release();
                return false;
            }

            mOrderID = orderID;
            mPoint = point;

            if (!BelreNiaSDK.BelreNiaSesssion.IsSessionConnected())
            {
                // Bound before Login, because Login can raise SessionEvent before it returns.
                BelreNiaSDK.BelreNiaSesssion.bindSessionResult(new Session.SessionResult(IAB_Init_Login));
                BelreNiaSDK.BelreNiaSesssion.Login();
                return false;
            }
            else
            {
                BelreNiaSDK.BelreNiaUserInfo.bindUserInfoResult(new UserInfo.UserInfoResult(IAB_Init_userInfo));
                BelreNiaSDK.BelreNiaUserInfo.getUserInfo();
            }

            return true;
        }

        /// <summary>
        /// After Release, the empty ID and the -1 point stop this check, so a late callback opens
        /// no dialog.
        /// </summary>
        public void launchPurchaseFlow()
        {
            if (mOrderID != string.Empty && mPoint > -1)
            {
                ShowPurchaseBox();               
            }
        }

        /// <summary>
        /// Blocks in ShowDialog until the form closes. OK sends the request, test or live depending
        /// on mTest; Cancel reports a cancel code; any other result reports nothing. The form is
        /// always disposed and the order released. Returns true only if OK was chosen and the
        /// request went out.
        /// </summary>
        public bool ShowPurchaseBox()
        {
            IABPurchase iab = BelreNiaSDK.getIAB_instance();          
            
            PurchaseForm purchase;
            // The form is stored on the shared instance, whichever instance shows it, so
            // CloseDilaog on the shared one can reach it.
            iab.mPurchaseBox = new PurchaseForm();
            purchase = iab.mPurchaseBox;

            purchase.SetPurchase(mOrderID, mPoint, mTest);

            BelreNiaSDK.LogBox(purchase.Width + " : " + purchase.Height);
            DialogResult result = purchase.ShowDialog();

            bool bRun = false;
            if (result == DialogResult.OK)
            {
                if (mTest)
                    bRun = StartTest(mPoint.ToString());
                else
                    bRun = Start(mPoint.ToString());
            }
            else if (result == DialogResult.Cancel)
            {
                BelreNiaSDK_Result resultMessage = new BelreNiaSDK_Result();
                resultMessage.Code = (int)StateCode.eStateCdoe.ERROR_CODE_IAB_PURCHASE_CANCEL;
                resultMessage.returnMessage = StateCode.getStateCodeString(StateCode.eType.usePoint, StateCode.eStateCdoe.ERROR_CODE_IAB_PURCHASE_CANCEL);
                if (RequestHandler != null)
                    RequestHandler(string.Empty, resultMessage);
            }

            purchase.Dispose();
            iab.mPurchaseBox = null;
            Release();

            return bRun;
        }
        
        
        /// <summary>
        /// An empty json drops the stored order and forwards the result. Any other value goes on to
        /// show the stored order.
        /// </summary>
        public void IAB_Init_userInfo(string json, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaUserInfo.releaseUserInfoResult(new UserInfo.UserInfoResult(IAB_Init_userInfo));

            if (json == string.Empty)
            {
                Release();
                if (RequestHandler != null)
                    RequestHandler(string.Empty, result);
                return;
            }

            BelreNiaSDK.LogBox("IAB userInfo - launchPurchaseFlow");
            launchPurchaseFlow();
        }

        /// <summary>
        /// A failed login is forwarded as it is. On success it requests user info, whose reply
        /// reaches IAB_Init_userInfo.
        /// </summary>
        public void IAB_Init_Login(string result, BelreNiaSDK_Result resultMesage)
        {
            BelreNiaSDK.BelreNiaSesssion.releaseSessionResult(new Session.SessionResult(IAB_Init_Login));
            if (!resultMesage.Success)
            {
                RequestHandler(string.Empty, resultMesage);
                return;
            }
            else
            {
                BelreNiaSDK.BelreNiaUserInfo.bindUserInfoResult(new UserInfo.UserInfoResult(IAB_Init_userInfo));
                BelreNiaSDK.BelreNiaUserInfo.getUserInfo();
                
            }
        }

        /// <summary>
        /// Closing the form ends ShowDialog in ShowPurchaseBox, which then disposes the form and
        /// clears the reference.
        /// </summary>
        public void CloseDilaog()
        {
            if (mPurchaseBox != null)
            {
                mPurchaseBox.Close();               
            }
        }

        /// <summary>
        /// Must be set before ShowPurchaseBox reads mTest after the dialog closes.
        /// </summary>
        public void SetTest(bool bTest)
        {
            mTest = bTest;
        }


        /// <summary>
        /// string.Empty and -1 are the markers the parameterless launchPurchaseFlow treats as no
        /// pending order.
        /// </summary>
        private void Release()
        {
            mOrderID = string.Empty;
            mPoint = -1;
        }
    }
}
