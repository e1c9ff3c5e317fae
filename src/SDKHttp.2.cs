using System.Windows.Forms;

namespace ZalreTix
{
    public partial class SDKHttp
    {
        #region CallBack
        /// <summary>
        /// Shared response callback; a handler is expected to unsubscribe itself once it has
        /// handled its response.
        /// </summary>
        public delegate bool RequestDoWork(string req, BelreNiaSDK_Result result);
        #endregion
    }
}
