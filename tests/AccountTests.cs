using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalreTix;

namespace ZalreTix.Tests
{
    /// <summary>
    /// User info, promotion type and the purchase dialog, through the stand-in server. The store
    /// account starts unpaid; only these tests' control calls give it cash, testerFlag or promotion.
    /// </summary>
    public class AccountTests : IDisposable
    {
        public AccountTests()
        {
            Sdk.Control("cash=0&testerFlag=0&promotion=0");
            Sdk.SignIn();
        }

        public void Dispose()
        {
            BelreNiaSDK.IAB_Release();
            Sdk.WaitFor(() => !Application.OpenForms.OfType<PurchaseForm>().Any());
            Sdk.CloseBar();
            Sdk.Control("cash=0&testerFlag=0&promotion=0");
            Sdk.Init();
        }

        static string UserInfo(out BelreNiaSDK_Result result)
        {
            string json = null;
            BelreNiaSDK_Result answer = null;
            UserInfo.UserInfoResult handler = (j, r) => { answer = r; json = j; };
            BelreNiaSDK.BelreNiaUserInfo.bindUserInfoResult(handler);
            try
            {
                BelreNiaSDK.BelreNiaUserInfo.getUserInfo();
                Sdk.WaitFor(() => json != null);
            }
            finally
            {
                BelreNiaSDK.BelreNiaUserInfo.releaseUserInfoResult(handler);
            }
            result = answer;
            return json;
        }

        [Fact]
        public void GetUserInfo_FillsTheAccountAndFollowsItsCash()
        {
            Sdk.Control("cash=1234&testerFlag=1");
            BelreNiaSDK_Result result;

            string json = UserInfo(out result);
            Assert.Contains("\"player01\"", json);
            UserInfoToken user = BelreNiaSDK.BelreNiaUserInfo.mUserInfo;
            Assert.Equal("player01", user.id);
            Assert.Equal(1001, user.userSeq);
            Assert.Equal("Store Player", user.name);
            Assert.Equal(1234, user.cash);
            Assert.True(user.Developer);

            Sdk.Control("cash=50&testerFlag=0");
            UserInfo(out result);
            Assert.Equal(50, user.cash);
            Assert.False(user.Developer);
        }

        [Fact]
        public void GetUserInfo_NotSignedIn_GivesEmptyAndTokenError()
        {
            Sdk.SignOut();
            BelreNiaSDK_Result result;

            Assert.Equal(string.Empty, UserInfo(out result));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_USER_INFO_TOKEN_ERROR, result.Code);
            Assert.Equal("Not Found Oauth Token", result.returnMessage);
        }

        [Fact]
        public void SessionRequestuseinfo_ReachesGetUserInfo()
        {
            string json = null;
            UserInfo.UserInfoResult handler = (j, r) => json = j;
            BelreNiaSDK.BelreNiaUserInfo.bindUserInfoResult(handler);
            try
            {
                new BelreNiaSDK_CEF().SessionRequestuseinfo(true);
                Sdk.WaitFor(() => json != null);
                Assert.Contains("\"Store Player\"", json);
            }
            finally
            {
                BelreNiaSDK.BelreNiaUserInfo.releaseUserInfoResult(handler);
            }
        }

        static int Promotion(out BelreNiaSDK_Result result)
        {
            int? type = null;
            BelreNiaSDK_Result answer = null;
            BelreNiaSDK.getPromotionType((t, r) => { answer = r; type = t; });
            Sdk.WaitFor(() => type != null);
            result = answer;
            return type.Value;
        }

        [Fact]
        public void GetPromotionType_GivesTheAccountsType()
        {
            BelreNiaSDK_Result result;
            Assert.Equal((int)BelreNiaSDK.eUserType.USER_PERSORNAL, Promotion(out result));

            Sdk.Control("promotion=1");
            Assert.Equal((int)BelreNiaSDK.eUserType.USER_PCBANG, Promotion(out result));
        }

        [Fact]
        public void GetPromotionType_NeedsAppIdAndSignIn()
        {
            BelreNiaSDK_Result result;
            BelreNiaSDK.BelreNiaAPPId = string.Empty;
            Assert.Equal(-1, Promotion(out result));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_NO_API_KEY, result.Code);

            Sdk.Init();
            Sdk.SignOut();
            Assert.Equal(-1, Promotion(out result));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_LOGIN_CONNECTED, result.Code);
        }

        readonly ConcurrentQueue<Tuple<string, BelreNiaSDK_Result>> answers = new ConcurrentQueue<Tuple<string, BelreNiaSDK_Result>>();

        IABPurchase Iab()
        {
            IABPurchase iab = BelreNiaSDK.getIAB_instance();
            iab.RequestHandler += (json, result) => { answers.Enqueue(Tuple.Create(json, result)); return true; };
            return iab;
        }

        Tuple<string, BelreNiaSDK_Result> Answer()
        {
            Tuple<string, BelreNiaSDK_Result> answer = null;
            Sdk.WaitFor(() => answers.TryDequeue(out answer));
            return answer;
        }

        /// <summary>
        /// The open purchase dialog, which runs on the SDK's HTTP thread, and a control of it.
        /// </summary>
        static PurchaseForm Dialog()
        {
            PurchaseForm form = null;
            Sdk.WaitFor(() => (form = Application.OpenForms.OfType<PurchaseForm>().FirstOrDefault(f => f.Visible)) != null);
            return form;
        }

        static T Find<T>(PurchaseForm form, string name) where T : Control
        {
            return (T)form.Invoke((Func<Control>)(() => form.Controls.Find(name, true)[0]));
        }

        static void Buy(PurchaseForm form)
        {
            form.Invoke((Action)(() => Find<Button>(form, "btOK").PerformClick()));
        }

        [Fact]
        public void Purchase_Unpaid_BuyIsDisabledAndEscapeCancels()
        {
            IABPurchase iab = Iab();
            Assert.True(iab.launchPurchaseFlow("order-1", 300));

            PurchaseForm form = Dialog();
            Assert.Equal("order-1", Find<Label>(form, "lbTitle").Text);
            Assert.Equal("300 Cash", Find<Label>(form, "lbPrice").Text);
            Assert.Equal("0 Cash", Find<Label>(form, "lbMyPoint").Text);
            Assert.Equal("Store Player", Find<Label>(form, "lbID").Text);
            Assert.False(Find<Button>(form, "btOK").Enabled);

            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            form.Invoke((Action)(() => onKeyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Escape) })));

            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_IAB_PURCHASE_CANCEL, Answer().Item2.Code);
            Sdk.WaitFor(() => !Application.OpenForms.OfType<PurchaseForm>().Any());
        }

        [Fact]
        public void Purchase_WithCash_SpendsThePointsTwice()
        {
            Sdk.Control("cash=1000");
            IABPurchase iab = Iab();

            iab.launchPurchaseFlow("order-1", 300);
            Buy(Dialog());
            Tuple<string, BelreNiaSDK_Result> answer = Answer();
            Assert.Contains("\"returnCode\":0", answer.Item1);
            Assert.Equal(700, BelreNiaSDK.BelreNiaUserInfo.mUserInfo.cash);

            iab.launchPurchaseFlow("order-2", 300);
            PurchaseForm form = Dialog();
            Assert.Equal("700 Cash", Find<Label>(form, "lbMyPoint").Text);
            Buy(form);
            Assert.Contains("\"returnCode\":0", Answer().Item1);
            Assert.Equal(400, BelreNiaSDK.BelreNiaUserInfo.mUserInfo.cash);
        }

        [Fact]
        public void Purchase_TestMode_UsesTheTestAddressAndKeepsTheCash()
        {
            Sdk.Control("testerFlag=1");
            IABPurchase iab = Iab();
            iab.SetTest(true);

            iab.launchPurchaseFlow("order-1", 300);
            PurchaseForm form = Dialog();
            Assert.True(Find<Button>(form, "btOK").Enabled);
            Assert.Equal("\n테스트 계정으로는 실제 결제가 이뤄지지 않습니다.", Find<Label>(form, "label_COMMENT").Text);
            form.Invoke((Action)(() => form.Close()));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_IAB_PURCHASE_CANCEL, Answer().Item2.Code);

            Sdk.Control("cash=1000");
            iab.launchPurchaseFlow("order-2", 300);
            Buy(Dialog());
            Assert.Contains("\"returnCode\":0", Answer().Item1);
            Assert.Equal(1000, BelreNiaSDK.BelreNiaUserInfo.mUserInfo.cash);
        }

        [Fact]
        public void Purchase_SecondFlowWhileOpen_IsRefusedAndReleaseClosesTheDialog()
        {
            IABPurchase iab = Iab();
            iab.launchPurchaseFlow("order-1", 300);
            Dialog();

            Assert.False(iab.launchPurchaseFlow("order-2", 300));
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_PURCHASE_DIALOG_OPEN_ALREADY, Answer().Item2.Code);

            BelreNiaSDK.IAB_Release();
            Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_IAB_PURCHASE_CANCEL, Answer().Item2.Code);
            Sdk.WaitFor(() => !Application.OpenForms.OfType<PurchaseForm>().Any());
        }

        [Fact]
        public void Purchase_NotSignedIn_SignsInThroughTheBarFirst()
        {
            Sdk.SignOut();
            IABPurchase iab = Iab();

            Assert.False(iab.launchPurchaseFlow("order-1", 300));
            Connection bar = Application.OpenForms.OfType<Connection>().Single();
            Sdk.Post(bar, "//:<code-from-browser&|&1>://");

            PurchaseForm form = Dialog();
            Assert.Equal("order-1", Find<Label>(form, "lbTitle").Text);
            Assert.True(BelreNiaSDK.BelreNiaSesssion.IsSessionConnected());
        }
    }
}
