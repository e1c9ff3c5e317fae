/*
 * Holds user fields. cash and cashBack are stored XORed with a fixed constant and XORed again on
 * read, so the getters return the value last set.
 */
namespace ZalreTix
{      
    public class UserInfoToken
    {
        private int cashData = 0;
        public int cash { get { return cashData ^ 887177; } set { cashData = value ^ 887177; } }
        
        private int cashBackData = 0;
        public int cashBack { get { return cashBackData ^ 887177; } set { cashBackData = value ^ 887177; } }

        public string id;       
        public int userSeq;
        public string name;
        public string profileImage;
        public bool Developer;
    }  
}
