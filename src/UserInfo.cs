using System;

using JsonFx.Json;

namespace ZalreTix
{
    /// <summary>
    /// Holds the signed-in player's store account, fetched with the session's access token, and
    /// asks the store for the player's promotion type.
    /// </summary>
    public class UserInfo
    {
        public UserInfoToken mUserInfo = new UserInfoToken();

        public delegate void UserInfoResult(string json, BelreNiaSDK_Result result);
        public delegate void PromotionTypeResult(int userType, BelreNiaSDK_Result result);

        public event UserInfoResult UserInfoEvent;

        private PromotionTypeResult promotionResult;

        public void bindUserInfoResult(UserInfoResult resultDoWork)
        {
            if (resultDoWork != null)
                UserInfoEvent += resultDoWork;
        }

        public void releaseUserInfoResult(UserInfoResult resultDoWork)
        {
            if (UserInfoEvent != null)
                UserInfoEvent -= resultDoWork;
        }

        /// <summary>
        /// Without an access token the callbacks get an empty string at once; otherwise the answer
        /// arrives later in UserInfoRequestDoWork.
        /// </summary>
        public void getUserInfo()
        {
            string access = BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_ACCESS);
            if (string.IsNullOrEmpty(access))
            {
                BelreNiaSDK_Result result = new BelreNiaSDK_Result();
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_USER_INFO_TOKEN_ERROR;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_AUTH_TOKEN;
                if (UserInfoEvent != null)
                    UserInfoEvent(string.Empty, result);
                return;
            }

            string token = "bearer " + access;
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(UserInfoRequestDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("GET", StoreUrl.userInfoUrl, token, null, false);
        }

        public bool UserInfoRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= new SDKHttp.RequestDoWork(UserInfoRequestDoWork);
            JSONuserInfoResult info = JsonReader.Deserialize<JSONuserInfoResult>(req);

            if (info == null)
            {
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_USER_INFO_ERROR;
                result.returnMessage = BelreNiaSDK_Help.BELRENIA_ERROR_USERINFO_TOKEN;
                if (UserInfoEvent != null)
                    UserInfoEvent(string.Empty, result);
                return false;
            }

            if (info.returnCode != "0")
            {
                int code = Convert.ToInt32(info.returnCode);
                result.Code = code;
                result.returnMessage = StateCode.getStateCodeString(StateCode.eType.userInfo, (StateCode.eStateCdoe)code);
                if (UserInfoEvent != null)
                    UserInfoEvent(string.Empty, result);
                return false;
            }

            mUserInfo.id = info.id;
            mUserInfo.userSeq = Convert.ToInt32(info.userSeq);
            mUserInfo.name = info.name;
            mUserInfo.profileImage = info.profileImage;
            mUserInfo.cash = Convert.ToInt32(info.cash);
            mUserInfo.cashBack = Convert.ToInt32(info.cashBack);
            mUserInfo.Developer = (info.testerFlag == "1");

            if (UserInfoEvent != null)
                UserInfoEvent(req, result);
            return true;
        }

        /// <summary>
        /// Called by BelreNiaSDK.getPromotionType once the app id and the sign-in are checked.
        /// </summary>
        public void requestPromotionType(PromotionTypeResult cb)
        {
            promotionResult = cb;
            string token = "bearer " + BelreNiaSDK.BelreNiaSesssion.get(Session.SESSION_ACCESS);
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += new SDKHttp.RequestDoWork(PromotionRequestDoWork);
            BelreNiaSDK.BelreNiaSDKHttp.Start("GET", StoreUrl.userInfoUrl + "promotion", token, null, false);
        }

        public bool PromotionRequestDoWork(string req, BelreNiaSDK_Result result)
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= new SDKHttp.RequestDoWork(PromotionRequestDoWork);
            PCBangPromotionCheck promotion = JsonReader.Deserialize<PCBangPromotionCheck>(req);

            if (promotion == null)
            {
                result.Code = (int)StateCode.eStateCdoe.ERROR_CODE_USER_TYPE_ERROR;
                result.returnMessage = StateCode.getStateCodeString(StateCode.eType.userInfo, StateCode.eStateCdoe.ERROR_CODE_USER_TYPE_ERROR);
                if (promotionResult != null)
                    promotionResult(-1, result);
                return false;
            }

            if (promotion.result != "0")
            {
                int code = Convert.ToInt32(promotion.result);
                result.Code = code;
                result.returnMessage = StateCode.getStateCodeString(StateCode.eType.userType, (StateCode.eStateCdoe)code);
                if (promotionResult != null)
                    promotionResult(-1, result);
                return false;
            }

            if (promotionResult != null)
                promotionResult(Convert.ToInt32(promotion.promotion), result);
            return true;
        }
    }
}
