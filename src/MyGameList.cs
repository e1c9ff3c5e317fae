using JsonFx.Json;

namespace ZalreTix
{
    /// <summary>
    /// Holds an app list parsed with JsonFx into JSONAppListArray.
    /// </summary>
    public class MyGameList
    {
        public JSONAppListArray mApplist;

        public void Start(string point)
        {

        }


        private bool AppList(string list)
        {
            // test data 
            string test = "{\"applist\":[{ \"appSeq\": \"1\", \"appName\": \"맥스포커\", \"iconImage\": \"http://dev.appcatalog.example/data/img/com.badugi_icon.png\", \"point\": \"0.0\", \"price\": \"$0.00\", \"version\": \"110\", \"packageName\": \"MaxPoker\\maxpoker.exe\", \"url\":\"www....\" },{ \"appSeq\": \"24\", \"appName\": \"테스트앱\", \"iconImage\": \"http://dev.appcatalog.example/data/img/www.test.com_icon.jpg\", \"point\": \"0.0\", \"price\": \"$0.00\", \"version\": \"1\", \"packageName\": \"com.belrenia.downloadtestapp\", \"url\":\"www....\"  },{ \"appSeq\": \"23\", \"appName\": \"Holdem Master\", \"iconImage\": \"http://dev.appcatalog.example/data/img/com.holdemmaster_icon.png\", \"point\": \"0.0\", \"price\": \"$0.00\", \"version\": \"2\", \"packageName\": \"com.unity.plugin.googleauth\", \"url\":\"www....\"  },{ \"appSeq\": \"14\", \"appName\": \"MaxPoker\", \"iconImage\": \"http://dev.appcatalog.example/data/img/com.maxpoker_icon.png\", \"point\": \"3.4\", \"price\": \"$0.00\", \"version\": \"123\", \"packageName\": \"com.pgmangames.maxpoker\", \"url\":\"www....\"  },{ \"appSeq\": \"16\", \"appName\": \"mBoardStore\", \"iconImage\": \"http://dev.appcatalog.example/data/img/com.mboardstore_icon.png\", \"point\": \"5.0\", \"price\": \"$0.00\", \"version\": \"112\", \"packageName\": \"com.pgmangames.boardstore\", \"url\":\"www....\" } ]}";

            // Parses the fixed sample JSON instead of the list argument, so the result never
            // depends on the input.
            mApplist = JsonReader.Deserialize<JSONAppListArray>(test);

            return true;
        }
    }
}
