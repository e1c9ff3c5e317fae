/*
 * Holds Facebook's access-token JSON reply. JsonReader fills the fields by name, so they mirror
 * the JSON keys, and expires_in stays a string that facebookSession converts into an expiry time.
 */
using JsonFx.Json;
using System;
using System.Reflection;

namespace ZalreTix.facebook
{
    /// <summary>
    ///  facebook 액세스 토큰
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    [Serializable]
    public class FBAccessToken
    {
        public string access_token;
        public string token_type;
        public string expires_in;
    }
}
