using System;


namespace ZalreTix
{
    /// <summary>
    /// Result of one SDK call. Code starts at ERROR_CODE_NETWORK_DISCONNECT until a real code is
    /// set.
    /// </summary>
    public class BelreNiaSDK_Result
    {
        public bool Success;
        public int Code = (int)StateCode.eStateCdoe.ERROR_CODE_NETWORK_DISCONNECT;
        public String returnMessage = String.Empty;

        public BelreNiaSDK_Result(){
        }

        public BelreNiaSDK_Result(bool success)
        {
            Success = success;
        }

        public BelreNiaSDK_Result(bool success, int code, String message)
        {
            Success = success;
            Code = code;
            returnMessage = message;
        }

        /// <summary>
        /// Restores the same defaults as the parameterless constructor.
        /// </summary>
        public void Clear()
        {
            Success = false;
            Code = (int)StateCode.eStateCdoe.ERROR_CODE_NETWORK_DISCONNECT;
            returnMessage = String.Empty;
        }
    }
}
