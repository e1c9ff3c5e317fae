/*
 * Checks the game list, the web sign-out, the store's app page and the launcher start against the
 * SDK. Each test starts signed in with an empty start log, because the constructor calls
 * Sdk.SignIn and then Sdk.ClearStarted. Dispose unhooks Handler and calls Sdk.Init, which also
 * restores the app id that the page test blanks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZalreTix;

namespace ZalreTix.Tests
{
    /// <summary>
    /// Game list, web sign-out, the app's store page and the launcher, through the stand-in server
    /// and the updater stand-in.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        string answer;
        BelreNiaSDK_Result result;

        /// <summary>
        /// Sets result before answer, because the tests wait on answer and then read result.
        /// </summary>
        bool Handler(string req, BelreNiaSDK_Result r)
        {
            result = r;
            answer = req;
            return true;
        }

        public LauncherTests()
        {
            Sdk.SignIn();
            Sdk.ClearStarted();
        }

        public void Dispose()
        {
            // RequestHandler is reached through BelreNiaSDK, so a handler left attached would keep
            // firing into this instance during later tests.
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler -= Handler;
            Sdk.Init();
        }

        [Fact]
        public void GameList_HoldsTheStoresApps()
        {
            MyGameList games = new MyGameList();
            games.Start("0");

            // Names and appSeq values are compared in the same order, so the pairs must line up:
            // Max Poker with 1 and Holdem Master with 23.
            Assert.Equal(new[] { "Max Poker", "Holdem Master" }, games.mApplist.applist.Select(a => a.appName));
            Assert.Equal(new[] { 1, 23 }, games.mApplist.applist.Select(a => a.appSeq));
        }

        [Fact]
        public void ReleaseWeb_SendsTheWebSignOutOnlyWhenSignedIn()
        {
            BelreNiaSDK.BelreNiaSDKHttp.RequestHandler += Handler;

            BelreNiaSDK.BelreNiaSesssion.ReleaseWeb();
            Sdk.WaitFor(() => answer != null);
            Assert.Equal("logout", answer);
            Assert.Equal(200, result.Code);

            // Clearing answer first lets the second call show that no request was sent at all.
            answer = null;
            Sdk.SignOut();
            BelreNiaSDK.BelreNiaSesssion.ReleaseWeb();
            // A fixed sleep is used because the expected outcome is that nothing arrives, so there
            // is nothing to wait for.
            Thread.Sleep(1000);
            Assert.Null(answer);
        }

        [Fact]
        public void AppDetailPage_StartsTheUpdaterWithThePageOnce()
        {
            Assert.True(BelreNiaSDK.getAppDetailPageUrl());
            Assert.Equal("UpdateChecker.exe -link http://www.pritanor.example/store/app/test-app",
                Sdk.StartedLine("UpdateChecker.exe"));

            // Signing in again must start nothing, so the updater runs only on the explicit call.
            Sdk.ClearStarted();
            Sdk.SignIn();
            Thread.Sleep(2000);
            Assert.Empty(File.ReadAllText(Environment.GetEnvironmentVariable("STANDIN_LOG")));

            BelreNiaSDK.BelreNiaAPPId = string.Empty;
            Assert.False(BelreNiaSDK.getAppDetailPageUrl());
        }

        [Fact]
        public void Openlauncher_StartsTheUpdaterWithoutAPage()
        {
            Assert.True(BelreNiaSDK.Openlauncher());
            // The expected line is the program name, one space, and no -link argument.
            Assert.Equal("UpdateChecker.exe ", Sdk.StartedLine("UpdateChecker.exe"));
        }
    }
}
