/*
 * Describes the user-info JSON reply, including the nested picture.data object; JsonReader fills
 * fields by name, so each field mirrors a JSON key.
 */
using JsonFx.Json;
using System;
using System.Reflection;

namespace ZalreTix.facebook
{
    /// <summary>
    /// facebook 유저 정보가 저장된 클래스
    /// </summary>
     [Obfuscation(Feature = "renaming", Exclude = true)]
    [Serializable]
    public class FBUserInfo
    {
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public class userPicture
        {
            [Obfuscation(Feature = "renaming", Exclude = true)]
            public class PictureData
            {
                public bool is_silhouette;
                public string url;
            }
            /// <summary>
            /// The picture details sit under a data object, so this extra nesting level mirrors the
            /// JSON.
            /// </summary>
            public PictureData data;
        }

       public bool result;
       public string id;
       public string name;
       public userPicture picture;

    }

}
