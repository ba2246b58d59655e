// Jobs 24-31 through the player's typed commands: the ads layer on the ads test screen (scene 1)
// with the local ads server, Facebook start-up, and the numbers test (scene 2).
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Assertion helpers over the player's captured console output, used by every test class in
    /// this file.
    /// </summary>
    static class Out
    {
        /// <summary>
        /// Each part is searched from the end of the previous match with ordinal comparison, so
        /// other text may sit between parts but matches may not overlap or come out of order; for
        /// output "abcab", the parts "b","a" match at 1 and 3, while "b","b","b" fail on the third
        /// search, which starts at 5.
        /// </summary>
        public static void InOrder(string o, params string[] parts)
        {
            int at = 0;
            foreach (var p in parts)
            {
                int i = o.IndexOf(p, at, StringComparison.Ordinal);
                Assert.True(i >= 0, $"expected \"{p}\" after offset {at} of:\n{o}");
                at = i + p.Length;
            }
        }
        /// <summary>
        /// Keeps only the lines that begin with the prefix, so a prefix found inside a line is not
        /// counted; lines are split on '\n' alone.
        /// </summary>
        public static string[] Lines(string o, string prefix) => o.Split('\n').Where(l => l.StartsWith(prefix)).ToArray();
        /// <summary>
        /// Fails the test if any exception was logged, and otherwise returns the output so calls
        /// can be chained.
        /// </summary>
        public static string Clean(string o) { Assert.DoesNotContain("[Exception]", o); return o; }
    }

    /// <summary>
    /// As a class fixture, one ads server is started for each derived test class and shared by all
    /// of that class's tests.
    /// </summary>
    public abstract class AdsServerTests : IClassFixture<AdsServerFixture>
    {
        protected readonly AdsServerFixture Server;
        protected AdsServerTests(AdsServerFixture server) => Server = server;
        /// <summary>
        /// A null data path gives a fresh data folder, so no downloaded settings, cached images or
        /// prefs carry over from another test; every run here loads scene 1.
        /// </summary>
        protected string Run(string commands, string data = null) => Out.Clean(Server.Run(data ?? PlayerRun.NewData(), 1, commands));
        /// <summary>
        /// Own ends in the dropdown command without its index, so Own + "1; ..." makes "select
        /// AdTypeDropdown 1"; the asserted log lines show Id with suffix 1, 2 and 3 for the banner,
        /// interstitial and rewarded video units.
        /// </summary>
        protected const string Own = "wait 1; select ProviderDropdown 1; select AdTypeDropdown ", Id = "ca-app-pub-0000000000000000/100000000";
    }

    public class AdsSettingsTests : AdsServerTests
    {
        public AdsSettingsTests(AdsServerFixture s) : base(s) { }

        [Fact]
        public void Job24_SettingsDownloadedAppliedAndStored()
        {
            // The same data folder is read after the run, to check what the player saved there.
            var data = PlayerRun.NewData();
            Out.InOrder(Run("wait 1; screen GMALoggerConsole", data), "Download file : " + Server.Url("AdsSettings.xml?app=com.example.farm&market=android"),
                "Download finished", "[ads] banner created " + Id + "1 SmartBanner full-width x 50 at Bottom", "[ads] interstitial loaded " + Id + "2",
                "[ads] rewarded video loaded " + Id + "3", "text GMALoggerConsole \"[Downloader.DownloadCoroutine] Download file");
            // The stored settings must match the served file's text exactly.
            Assert.Equal(File.ReadAllText(Path.Combine(Server.Dir, "AdsSettings.xml")), File.ReadAllText(Path.Combine(data, "Files", "AdsSettings.xml")));
            Assert.Contains("Ads.showTopBanner2\ti0", File.ReadAllText(Path.Combine(data, "playerprefs.txt")));   // the prefs written at quit
        }

        [Fact]
        public void DownloadFailing_RetriesThenDefaults_GameStillRuns()
        {
            var data = PlayerRun.NewData();
            // The ads URLs point at an unused port, so every settings download fails.
            var o = Out.Clean(Server.Run(data, 1, "wait 5; select AdTypeDropdown 1; screen ReadyLabel; click ShowAdButton", AdsServerFixture.FreePort()));
            // Three numbered errors and a last error come before the banner is created from the
            // default ids, so retries end before the defaults are used.
            Out.InOrder(o, "1 error:", "2 error:", "3 error:", "Last error:", "[ads] banner created ca-app-pub-3940256099942544/6300978111 Banner 320x50",
                "[ads] banner shown", "text ReadyLabel \"Ready\"", "[ads] interstitial opening ca-app-pub-3940256099942544/1033173712");
            // A failed download must not leave a settings file behind.
            Assert.False(File.Exists(Path.Combine(data, "Files", "AdsSettings.xml")));
        }
    }

    public class AdsControllerTests : AdsServerTests
    {
        public AdsControllerTests(AdsServerFixture s) : base(s) { }

        [Fact]
        public void Job25_ProvidersStartAfterSettings_AutoBannerShowsBanner()
            => Out.InOrder(Run("wait 1; screen ReadyLabel"), "Download finished", "[ads] initialized app", "[ads] banner loaded", "[ads] banner hidden",
                "Show AdmobAdsProvider", "[ads] banner shown " + Id + "1 at Bottom", "text ReadyLabel \"Ready\"");

        [Fact]
        public void Job29_ReadyPerDropdownChoice_ShowAd_Consoles()
        {
            var o = Run("wait 1; screen ReadyLabel; select ProviderDropdown 1; screen ReadyLabel; select AdTypeDropdown 1; screen ReadyLabel; select AdTypeDropdown 3; "
                + "screen ReadyLabel; select ProviderDropdown 0; screen ReadyLabel; select AdTypeDropdown 1; click ShowAdButton; screen AdsTestCanvas");
            // Each "screen ReadyLabel" prints one text line; the part between the first pair of
            // quotes is the label, and the six values must follow the dropdown changes in order.
            Assert.Equal(new[] { "Ready", "Not ready", "Ready", "Not ready", "Ready", "Not ready" }, Out.Lines(o, "text ReadyLabel").Select(l => l.Split('"')[1]));
            Out.InOrder(o, "[ads] interstitial opening " + Id + "2", "text LoggerConsole \"", "Show AdmobAdsProvider", "text GMALoggerConsole \"", "Download finished");
        }

        [Fact]
        public void ProviderChoice_SkipsDisabledAndUsedUp_FallsBackToReadyOne()
        {
            // After one interstitial is shown with provider 0, the show with provider 2 must reach
            // the own ads; the two Single checks rule out a second interstitial and a repeated own
            // ad.
            var o = Run("wait 1; select ProviderDropdown 0; select AdTypeDropdown 1; click ShowAdButton; select ProviderDropdown 2; click ShowAdButton; screen OwnAdsCanvas");
            Out.InOrder(o, "[ads] interstitial opening", "Show OwnAdsProvider", "image OwnAdVerticalImage");
            Assert.Single(Out.Lines(o, "[ads] interstitial opening"));
            Assert.Single(Out.Lines(o, "Show OwnAdsProvider"));
        }

        [Fact] // CHANCE 0 for AdMob and 100 for the own ads: the roll, not the list order, picks the own ad each time
        public void ProviderChoice_ChanceRoll()
        {
            // The settings argument serves the chance file in place of the usual settings; closing
            // the own ad and waiting lets the second show start cleanly.
            var o = Out.Clean(Server.Run(PlayerRun.NewData(), 1, "wait 1; select AdTypeDropdown 1; click ShowAdButton; click OwnAdCloseButton; wait 0.5; click ShowAdButton", settings: "AdsSettingsChance.xml"));
            Assert.Equal(2, Out.Lines(o, "Show OwnAdsProvider").Length);
            Assert.DoesNotContain("[ads] interstitial opening", o);
        }

        [Fact] // SHOWTOPBANNER 1,1,0: loading scene 2 hides the banner; AutoBanner then asks again, as after every load.
        public void SceneRules_BannerHiddenOnNumbersTestThenAutoBannerAsksAgain()
        {
            // The banner must be hidden after the scene load and then shown again, in that order.
            var o = Run("wait 1; click LoadNumbersTestButton; wait 0.5");
            Out.InOrder(o, "Level was loaded False False", "[ads] banner hidden", "[ads] banner shown");
        }
    }

    public class AdsProviderTests : AdsServerTests
    {
        public AdsProviderTests(AdsServerFixture s) : base(s) { }

        [Fact]
        public void Job26_AdmobRewardedVideoRewardsThenReloads()
        {
            // The wait of 2.5 seconds gives the rewarded video time to load again, so the second
            // label read turns from "Not ready" to "Ready".
            var o = Run("wait 1; select ProviderDropdown 0; select AdTypeDropdown 3; click ShowAdButton; screen ReadyLabel; wait 2.5; screen ReadyLabel");
            string id = " " + Id + "3";
            Out.InOrder(o, "Show AdmobAdsProvider\n[ads] rewarded video opening" + id, "[ads] rewarded video started" + id, "[ads] rewarded video rewarded reward x1" + id,
                "[ads] rewarded video closed" + id, "text ReadyLabel \"Not ready\"", "[ads] rewarded video loaded" + id, "text ReadyLabel \"Ready\"");
            // Checked anywhere in the output, since the banner request comes before the rewarded
            // flow.
            Assert.Contains("[ads] banner loaded " + Id + "1 (max_ad_content_rating=G)", o);   // the banner request carries the content rating too
        }

        [Theory]
        [InlineData("1080x1920", "verticalImage.png", "OwnAdVerticalImage")]
        [InlineData("1920x1080", "horizontalImage.png", "OwnAdHorizontalImage")]
        public void Job27_OwnAdImageDownloadedCachedShownHidingRoots(string screen, string file, string image)
        {
            var data = PlayerRun.NewData();
            // The same show sequence is reused for the second start below, so both runs reach the
            // own ad in the same way.
            const string show = Own + "1; click ShowAdButton; screen AdsTestCanvas; screen OwnAdsCanvas; ";
            var o = Out.Clean(Server.Run(data, 1, show + "click OwnAdCloseButton; screen OwnAdsCanvas; screen AdsTestCanvas; "
                + "click ShowAdButton; click OwnAdGoToUrlButton; wait 0.5; screen AdsTestCanvas", 0, screen, file));
            Out.InOrder(o, "Download file : " + Server.Url(file), "Show OwnAdsProvider", "no active object AdsTestCanvas", $"image {image} sprite=",
                "no active object OwnAdsCanvas", "text AdsTestTitle", "Show OwnAdsProvider", "[OpenURL] https://example.com/farm-game", "text AdsTestTitle");
            // The downloaded image is stored byte for byte under the data folder, which the second
            // run reuses.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Server.Dir, file)), File.ReadAllBytes(Path.Combine(data, "Data", file)));
            // Port 0 keeps this fixture's server, so only the cache explains the missing download
            // line.
            var again = Out.Clean(Server.Run(data, 1, show, 0, screen, file)); // second start: the cached image, no download
            Out.InOrder(again, "update image False", "load local image", "no active object AdsTestCanvas", $"image {image} sprite=");
            Assert.DoesNotContain("Download file : " + Server.Url(file), again);
        }

        [Fact]
        public void Job28_DummyAdWhenNoProviderCanServe()
        {
            // Own + "3" picks ad type 3 on provider 1, a choice that no provider can serve in
            // these settings, so a dummy ad takes its place.
            var o = Run(Own + "3; click ShowAdButton; wait 1; screen DummyAdsCanvas; click DummyFullscreenCloseButton; screen DummyAdsCanvas; screen ReadyLabel");
            Out.InOrder(o, "Failed False", "image DummyFullscreen sprite=dummy-ad", "text DummyFullscreenTimer \"3\"", "button DummyFullscreenCloseButton on", "text ReadyLabel");
            // Only one image line appears: after the close, the second screen of DummyAdsCanvas
            // shows no image.
            Assert.Single(Out.Lines(o, "image DummyFullscreen"));
        }

        [Fact] // Scene 0 (own ads only, chosen on scene 1): the game's x2 income reward is paid when the dummy closes.
        public void Job28_DummyAdCloseReachesGameCallback()
        {
            // The wait of 5.5 seconds outlasts the dummy's countdown so that the close button can
            // be clicked; the timer text checked below then reads as two-digit minutes and
            // seconds.
            var o = Server.Run(PlayerRun.NewData(), 1, Own + "0; click LoadGameButton; wait 0.5; click MoneyX2Button; screen DummyAdsCanvas; wait 5.5; click DummyFullscreenCloseButton; screen Hud");
            Out.InOrder(o, "ShowAd unskipablevideo", "image DummyFullscreen");
            Assert.Matches("text MoneyX2TimerText \"\\d\\d : \\d\\d\"", o);
        }
    }

    public class AdsStartupTests
    {
        [Fact]
        public void Job30_FacebookStartsOnce()
            => Assert.Equal(new[] { "[fb] initialized", "[fb] app activated" }, Out.Lines(Out.Clean(PlayerRun.Run(PlayerRun.NewData(), "wait 0.1", "--scene", "1")), "[fb]"));
    }

    public class NumbersTests
    {
        [Fact]
        public void Job31_RoundTripMultDivideSpace()
        {
            var o = Out.Clean(PlayerRun.Run(PlayerRun.NewData(), "menu Test TestMult; menu Test TestDivide; key Space; wait 0.1", "--scene", "2"));
            // Each part is matched from the end of the previous one, so the numbers printed by the
            // menu tests come before the increase made by the Space key.
            Out.InOrder(o, "[Error] 1.00K 1000\n", "\n291228\n", "\n6981\n", "Increase\n[Error] 10.0K");
            // InOrder has already found "Increase", so IndexOf cannot return -1 here; 10.0K must
            // first appear after the Space key's increase.
            Assert.DoesNotContain("10.0K", o.Substring(0, o.IndexOf("Increase")));
        }
    }
}
