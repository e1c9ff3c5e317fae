/*
 * Covers the SDK jobs that need no server and no window: Initiailzation's registry reads, the
 * encrypted token files, the log queue, state-code names and purchase argument checks. The
 * registry tests save the current user's launcher and datapath values first. Restore puts them
 * back in a finally block and reinitialises with the shared test app id, so other test classes
 * still find the paths they rely on.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;
using ZalreTix;

namespace ZalreTix.Tests
{
    /// <summary>
    /// Start-up, token files, the log queue, result names and the purchase argument checks: the
    /// jobs that need no server and no window.
    /// </summary>
    public class StartupTests
    {
        /// <summary>
        /// The full hive path is the form Registry.GetValue and SetValue take. Code that opens the
        /// key directly uses the software\BelreNiaGames subkey form instead.
        /// </summary>
        const string Key = @"HKEY_CURRENT_USER\software\BelreNiaGames";

        [Fact]
        public void Initiailzation_KeepsAppIdAndReadsBothPathsFromTheRegistry()
        {
            object launcher = Registry.GetValue(Key, "launcher", null);
            object datapath = Registry.GetValue(Key, "datapath", null);
            try
            {
                Registry.SetValue(Key, "launcher", @"C:\Games\Launcher");
                Registry.SetValue(Key, "datapath", @"C:\Games\Launcher\data");
                // Both paths are cleared so Initiailzation must read them from the registry rather
                // than reuse earlier values.
                BelreNiaSDK.browserPath = string.Empty;
                BelreNiaSDK.DataPath = string.Empty;

                BelreNiaSDK_Result result = BelreNiaSDK.Initiailzation("game-1");

                Assert.Equal(0, result.Code);
                Assert.Equal("game-1", BelreNiaSDK.BelreNiaAPPId);
                // browserPath is the launcher value plus "\cefBelreNiaSDK.exe": C:\Games\Launcher
                // becomes C:\Games\Launcher\cefBelreNiaSDK.exe.
                Assert.Equal(@"C:\Games\Launcher\cefBelreNiaSDK.exe", BelreNiaSDK.browserPath);
                Assert.Equal(@"C:\Games\Launcher\data", BelreNiaSDK.DataPath);
            }
            finally
            {
                Restore(launcher, datapath);
            }
        }

        [Fact]
        public void Initiailzation_FailsOnEmptyAppIdAndOnMissingRegistryValues()
        {
            // An empty app id fails with -1 before any registry value is looked at.
            BelreNiaSDK_Result result = BelreNiaSDK.Initiailzation(string.Empty);
            Assert.Equal(-1, result.Code);
            Assert.Equal("AppID is null or empty", result.returnMessage);

            object launcher = Registry.GetValue(Key, "launcher", null);
            object datapath = Registry.GetValue(Key, "datapath", null);
            try
            {
                Registry.SetValue(Key, "launcher", @"C:\Games\Launcher");
                // CreateSubKey opens the key writable, creating it if it is absent. DeleteValue
                // with false does not throw when the value is already gone.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"software\BelreNiaGames"))
                    key.DeleteValue("datapath", false);
                BelreNiaSDK.browserPath = string.Empty;
                BelreNiaSDK.DataPath = string.Empty;
                // Launcher present but datapath missing gives the data-path message. Removing
                // launcher afterwards gives the launcher message instead.
                result = BelreNiaSDK.Initiailzation("game-1");
                Assert.Equal(-1, result.Code);
                Assert.Equal("not find launcher data path", result.returnMessage);

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"software\BelreNiaGames"))
                    key.DeleteValue("launcher", false);
                BelreNiaSDK.browserPath = string.Empty;
                result = BelreNiaSDK.Initiailzation("game-1");
                Assert.Equal(-1, result.Code);
                Assert.Equal("launcher path does not exist.", result.returnMessage);
            }
            finally
            {
                Restore(launcher, datapath);
            }
        }

        /// <summary>
        /// A null saved value means it was absent before the test, so it is deleted rather than
        /// written back.
        /// </summary>
        static void Restore(object launcher, object datapath)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"software\BelreNiaGames"))
            {
                if (launcher != null) key.SetValue("launcher", launcher); else key.DeleteValue("launcher", false);
                if (datapath != null) key.SetValue("datapath", datapath); else key.DeleteValue("datapath", false);
            }
            BelreNiaSDK.browserPath = string.Empty;
            BelreNiaSDK.DataPath = string.Empty;
            BelreNiaSDK.Initiailzation(Sdk.AppId);
        }

        [Fact]
        public void TokenFiles_RoundTripEncryptedLines_MissingReadsEmpty_DeleteRemoves()
        {
            string path = Path.Combine(Path.GetTempPath(), "otk-test.otk");
            string[] lines = { "access-1", "refresh-1", "637000000000000000" };

            Assert.True(BelreNiaSDK.SaveOTK(path, lines));
            // The plain text must not appear in the file, so the lines are stored encrypted.
            Assert.DoesNotContain("access-1", File.ReadAllText(path));
            Assert.Equal(lines, BelreNiaSDK.OpenOTK(path));

            Assert.True(BelreNiaSDK.DeleteOTK(path));
            Assert.False(File.Exists(path));
            // Once the file is gone, reading it gives an empty array and deleting it again still
            // returns true.
            Assert.Empty(BelreNiaSDK.OpenOTK(path));
            Assert.True(BelreNiaSDK.DeleteOTK(path));
        }

        [Fact]
        public void LogQueue_GivesLinesInOrderThenNull()
        {
            // Drains whatever earlier tests queued, so the order check sees only these two lines.
            BelreNiaSDK_LOG.PopLog();
            BelreNiaSDK_LOG.PushLog("first");
            // LogBox adds to the same queue as PushLog.
            BelreNiaSDK.LogBox("second");

            Assert.True(BelreNiaSDK_LOG.Peek);
            Assert.Equal(new[] { "first", "second" }, BelreNiaSDK_LOG.PopLog());
            Assert.False(BelreNiaSDK_LOG.Peek);
            // PopLog returns all queued lines at once and returns null once the queue is empty.
            Assert.Null(BelreNiaSDK_LOG.PopLog());
        }

        /// <summary>
        /// Names are looked up within a group, so -1 names differ between login and userInfo. A
        /// code the group lacks, like -16 for userType, falls back to the unknown-error name.
        /// </summary>
        [Theory]
        [InlineData(StateCode.eType.login, -1, "ERROR_CODE_LOGIN_CONNECTED")]
        [InlineData(StateCode.eType.userInfo, -1, "ERROR_CODE_USER_INFO_DB_ERROR")]
        [InlineData(StateCode.eType.login, -16, "ERROR_CODE_LOGIN_FOREIGN_USER")]
        [InlineData(StateCode.eType.login, -17, "ERROR_CODE_LOGIN_REMAIN_3_YEARS")]
        [InlineData(StateCode.eType.login, -18, "ERROR_CODE_LOGIN_OUT_RESIDENCE")]
        [InlineData(StateCode.eType.usePoint, -701, "ERROR_CODE_PURCHASE_CASH_NOT_ENOUGH")]
        [InlineData(StateCode.eType.userType, -11, "ERROR_CODE_USERTYPE_PCBANG_TOKEN_ERROR")]
        [InlineData(StateCode.eType.userType, -16, "ERROR_CODE_UNKNOWN_ERROR")]
        public void StateCodeNames_AreReadWithinTheirGroup(StateCode.eType type, int code, string name)
        {
            Assert.Equal(name, StateCode.getStateCodeString(type, (StateCode.eStateCdoe)code));
        }

        [Fact]
        public void LaunchPurchaseFlow_RejectsEmptyOrderIdAndNegativePoint()
        {
            // launchPurchaseFlow returns false and reports the failure through RequestHandler
            // before returning, so answer is set without waiting.
            BelreNiaSDK_Result answer = null;
            IABPurchase.PurchaseRequest handler = (json, result) => { answer = result; return true; };
            IABPurchase iab = BelreNiaSDK.getIAB_instance();
            iab.RequestHandler += handler;
            try
            {
                Assert.False(iab.launchPurchaseFlow(string.Empty, 100));
                Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_PURCHAES_WRONG_ORDERID, answer.Code);

                Assert.False(iab.launchPurchaseFlow("order-1", -1));
                Assert.Equal((int)StateCode.eStateCdoe.ERROR_CODE_PURCHAES_WRONG_POINT, answer.Code);
            }
            finally
            {
                // The instance from getIAB_instance is shared, so the handler must be removed.
                iab.RequestHandler -= handler;
            }
        }
    }
}
