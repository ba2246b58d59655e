// Jobs 13-23, 32 and 33 (scene 0) through the player, and the rules they rest on: save and restart, offline
// income in whole ripening cycles, the input throttle.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests;

/// <summary>
/// Shared helpers for the tests: they build a profile directory, run the player on it with a
/// command script, and pull quoted text values, numbers and saved prefs out of the output.
/// </summary>
static class Profiles
{
    /// <summary>
    /// The returned string serves as the profile directory: R hands it to the player and Pref reads
    /// playerprefs.txt inside it, so runs on the same string share saved state.
    /// </summary>
    public static string New() => PlayerRun.NewData();
    // A saved profile past the tutorial (level-up taken): level 2, money 2500, no crops.
    public static string Done() => FieldPlayer.Skipped();
    // Clears cell 11 (a fifth tap in case of no critical hit) and plants the carrot (5 every 3 s) there.
    public static readonly string Plant = string.Concat(Enumerable.Repeat("tap 370 1170; ", 5)) + "wait 1.2; drag 150 440 370 1000; wait 0.3; ";
    /// <summary>
    /// Extra arguments in a reach the player's command line, as with "--no-ads" or "--screen
    /// 1080x2400"; the raw output is passed through Out.Clean before any test reads it.
    /// </summary>
    public static string R(string d, string c, params string[] a) => Out.Clean(PlayerRun.Run(d, c, a));
    public static string[] T(string o, string name) => Out.Lines(o, "text " + name + " \"").Select(l => l.Split('"')[1]).ToArray();
    /// <summary>
    /// A leading plus is trimmed, so "+100" reads as 100; int.Parse throws on shortened values such
    /// as "2.50K", so tests read numbers this way only while money stays under 1000.
    /// </summary>
    public static int[] N(string o, string name) => T(o, name).Select(t => int.Parse(t.TrimStart('+'))).ToArray();
    /// <summary>
    /// Keys and values are tab-separated, one pair per line; the value comes back with its type
    /// letter, such as "i4", and First throws if the key was never saved.
    /// </summary>
    public static string Pref(string d, string key) => File.ReadLines(Path.Combine(d, "playerprefs.txt")).First(l => l.StartsWith(key + "\t")).Substring(key.Length + 1);
    /// <summary>Starts again after time away: the output, and the income of the whole 3 s cycles the game can have counted.</summary>
    public static (string, int[]) Away(string d, string c)
    {
        // Substring(1) drops the one-letter type prefix of the stored time before parsing.
        var last = DateTime.Parse(Pref(d, "LastGameTime").Substring(1));
        // The game reads the clock at some point inside the run, so t0 and t1 bracket every moment
        // it could have used.
        var t0 = DateTime.Now; var o = R(d, c); var t1 = DateTime.Now;
        // The cast applies to the seconds, then integer division counts whole cycles: 7.9 s away
        // at t0 and 9.2 s at t1 give c0 = 2 and c1 = 3.
        int c0 = (int)(t0 - last).TotalSeconds / 3, c1 = (int)(t1 - last).TotalSeconds / 3;
        // Each possible cycle count pays 5, so that example yields { 10, 15 }; the test then
        // requires the offer to be one of these.
        return (o, Enumerable.Range(c0, c1 - c0 + 1).Select(n => 5 * n).ToArray());
    }
}

/// <summary>
/// Each test runs the player more than once on one profile directory, so state written by one run
/// is what the next run loads.
/// </summary>
public class SavedProfileTests
{
    [Fact]
    public void Job13_OfflineIncome_WholeCycles_TakeAfter3s()
    {
        var d = Profiles.New(); // new profile: money under 1000 shows in full
        // Quitting after planting leaves LastGameTime in the prefs, which Away reads as the moment
        // of leaving.
        Profiles.R(d, "wait 0.5; " + Profiles.Plant + "quit");
        // Three seconds away guarantees c0 is at least 1, so the list holds at least one payout
        // above zero.
        Thread.Sleep(3000);
        var (o, pay) = Profiles.Away(d, "wait 0.5; screen OfflineIncomeScreen; wait 3; screen OfflineIncomeScreen; screen MoneyText; click OfflineTakeButton; screen MoneyText; screen OfflineIncomeScreen");
        Out.InOrder(o, "text OfflineIncomeText", "button OfflineTakeX3Button on", "text OfflineIncomeText", "button OfflineTakeButton on", "no active object OfflineIncomeScreen");
        // The take button appears in only one of the two popup dumps, so it was absent at 0.5 s
        // and shown after the 3 s wait.
        Assert.Single(Out.Lines(o, "button OfflineTakeButton"));
        // MoneyText is dumped twice, before and after taking, so the two values give the amount
        // actually paid.
        int offered = Profiles.N(o, "OfflineIncomeText")[0], gain = Profiles.N(o, "MoneyText")[1] - Profiles.N(o, "MoneyText")[0];
        Assert.Contains(offered, pay.Where(p => p > 0));
        Assert.Contains(gain, new[] { offered, offered + 5 }); // + a ripening in that frame
    }

    [Fact]
    public void OfflineCycles_TwoCycles_X3AfterAd_NoSecondPayout()
    {
        var d = Profiles.New();
        Profiles.R(d, "wait 0.5; " + Profiles.Plant + "quit");
        // 6.5 s away is more than two whole cycles, which is why the offer must be at least 10.
        Thread.Sleep(6500);
        var (o, pay) = Profiles.Away(d, "wait 5; screen OfflineIncomeText; screen MoneyText; click OfflineTakeX3Button; screen MoneyText; screen OfflineIncomeScreen; "
            + "focus off; focus on; screen OfflineIncomeScreen"); // away and back at once: no second payout
        int offered = Profiles.N(o, "OfflineIncomeText")[0], gain = Profiles.N(o, "MoneyText")[1] - Profiles.N(o, "MoneyText")[0];
        Assert.Contains(offered, pay.Where(p => p >= 10));
        // With an offer of 10 the x3 payout adds 30, or 35 if a carrot ripens in the same frame.
        Assert.Contains(gain, new[] { 3 * offered, 3 * offered + 5 });
        // The second hidden-popup line comes after losing and regaining focus at once, so no new
        // offline popup opened.
        Out.InOrder(o, "[ads] rewarded video rewarded", "no active object OfflineIncomeScreen", "no active object OfflineIncomeScreen");
    }

    [Fact] // the hoe upgrade, the last purchase, saves itself; the booster and offer timers go on
    public void Job18_Restart_MoneyLevelExpCropRubbishHoeBoosterOffer()
    {
        var d = Profiles.Done();
        // The tap at 880,1510 hits a cell so its health is read before restarting; the booster is
        // activated and experience added so both must survive the restart.
        var o = Profiles.R(d, "wait 0.5; tap 880 1510; screen HealthText; " + Profiles.Plant + "wait 3; click TabBoostersButton; click ActivateButton; "
            + "menu PlayerData TestAddExp; wait 12; click TabHoeButton; click BaseDamageUpgradeButton; screen Hud; screen SaplingCount; screen BoosterCard(Clone); screen OfferRipening; quit");
        // Setting the time to now makes the second run see no time away, so no offline popup
        // covers the screens it dumps.
        FieldPlayer.SetPref(d, "LastGameTime", FieldPlayer.Now(0)); // no time away: no offline popup
        var r = Profiles.R(d, "wait 0.1; screen Hud; screen GameBoard0; screen SaplingCount; screen HoePanel; screen BoosterCard(Clone); tap 880 1510; screen HealthText; wait 16; screen OfferRipening");
        // The last value shown in run 1 must be the first shown in run 2, so money, level and
        // sapling count load unchanged.
        foreach (var name in new[] { "MoneyText", "LevelText", "SaplingCount" }) Assert.Equal(Profiles.T(o, name).Last(), Profiles.T(r, name)[0]);
        Out.InOrder(r, "LevelBarFill sprite=bar fill=1.00", "button GlobalLevelUpButton on", "image Crop0(Clone) sprite=carrot @370,1170", "text BaseDamageLevelText \"Lvl. 2\"",
            "text BoosterTimer \"00 : ", "button ActivateButton off", "button OfferRipeningButton on"); // the offer's 30 s go on from run 1's 18 s
        // The offer never showed in run 1, so its appearance in run 2 proves its timer carried on
        // rather than restarting.
        Assert.DoesNotContain("button OfferRipeningButton", o);
        // Both timers share the "00 : ss" layout, so an ordinal comparison orders them by time
        // left: run 2 may not show more than run 1.
        Assert.True(string.CompareOrdinal(Profiles.T(r, "BoosterTimer")[0], Profiles.T(o, "BoosterTimer")[0]) <= 0);
        // Health reads as "current/80"; the damage value sits between > and < in the rich text of
        // BaseDamageText.
        int hp = int.Parse(Profiles.T(o, "HealthText")[0].Split('/')[0]), dmg = int.Parse(Regex.Match(Profiles.T(r, "BaseDamageText")[0], @">(\d+)<").Groups[1].Value);
        // With 70 health and 6 damage before the tap, run 2 must show "64/80" or "58/80".
        Assert.Contains(Profiles.T(r, "HealthText")[0], new[] { $"{hp - dmg}/80", $"{hp - 2 * dmg}/80" }); // or a critical hit
    }

    [Fact]
    public void Job17_Tutorial_Steps_SurviveRestart()
    {
        var d = Profiles.New();
        // Inserting a dump before the drag captures the hand at four points: start, during the
        // drag step, after planting, and after four more taps.
        var o = Profiles.R(d, "wait 1; screen TutorialHand; " + Profiles.Plant.Replace("drag", "screen TutorialHand; drag") + "screen TutorialHand; "
            + string.Concat(Enumerable.Repeat("tap 370 1170; ", 4)) + "wait 0.3; screen TutorialHand; quit");
        // Keeps the position after the @ of each hand image line.
        var hand = Out.Lines(o, "image TutorialHand").Select(l => l.Split('@')[1]).ToArray();
        Assert.Equal(new[] { "370,1170", "370,1170", "900,440" }, new[] { hand[0], hand[2], hand[3] }); // rubbish, crop, card level-up
        Assert.NotEqual("370,1170", hand[1]); // sliding from the shelf to cell 11
        // The third word of each animator line is its state; only the drag step uses IsStop.
        Assert.Equal("IsTap IsStop IsTap IsTap".Split(' '), Out.Lines(o, "animator TutorialHand").Select(a => a.Split(' ')[2]));
        // Four tutorial steps done are saved as the integer 4.
        Assert.Equal("i4", Profiles.Pref(d, "StepIndex"));
        // A restart resumes the tutorial at the card level-up step instead of starting over.
        Out.InOrder(Profiles.R(d, "wait 0.5; screen TutorialHand"), "image TutorialHand sprite=hand @900,440", "animator TutorialHand IsTap");
    }

    [Fact]
    public void Job19_Fields_Snap_CurrentTakesInput_NewAtLevel15()
    {
        var d = Profiles.Done();
        // One level below 15, so a single level-up unlocks the next field.
        FieldPlayer.SetPref(d, "GlobalLevel", "i14");
        // Taps a 5 by 5 grid from the bottom row up: i = 7 gives tap 540 1170, i = 24 gives tap
        // 880 830.
        string all = string.Concat(Enumerable.Range(0, 25).Select(i => $"tap {200 + 170 * (i % 5)} {1510 - 170 * (i / 5)}; "));
        // i = 19 drags a carrot to 880,830, the top of the fourth row.
        string plant = string.Concat(Enumerable.Range(0, 20).Select(i => $"drag 150 440 {200 + 170 * (i % 5)} {1340 - 170 * (i / 5)}; ")); // a carrot onto rows 0-3
        // Scrolled to the locked field, every tap and drag must be ignored; scrolling back and
        // levelling to 15 should then show the new-field hint.
        var o = Profiles.R(d, "wait 0.5; scroll FieldView 0.8; wait 2; screen GameBoard(Clone); " + all + plant + "screen HealthBar; screen GameBoard(Clone); scroll FieldView 0; wait 2; "
            + "menu PlayerData TestAddExp; click GlobalLevelUpButton; wait 3.1; click LevelUpTakeButton; wait 0.5; screen NewFieldHint; quit");
        Out.InOrder(o, "FieldImage sprite=field_meadow @540,1170", "UnlockLevelText \"Reach level 15 to open the field\" @540,1170", "no active object HealthBar", "NewFieldHintText \"New field");
        Assert.DoesNotContain("Crop0(Clone)", o); // the locked field took none
        // Group 1 is the digit in the rubbish sprite name, groups 2 and 3 the cell's position.
        var cell = Regex.Match(o, @"BlockImage sprite=garbage(\d) @(\d+),(\d+)").Groups; // a rubbish cell of field 1
        var r = Profiles.R(d, $"wait 0.5; scroll FieldView 0.5; wait 2; screen FieldContent; tap {cell[2]} {cell[3]}; screen HealthText");
        Out.InOrder(r, "UnlockLevelText \"Reach level 30", "FieldImage sprite=field_meadow @540,1170", "FieldImage sprite=field_default @540,270");
        Assert.Single(Out.Lines(r, "text UnlockLevelText"));
        // Health grows as 10 shifted left by that digit, so garbage2 must end in "/40".
        Assert.EndsWith("/" + (10 << int.Parse(cell[1].Value)), Profiles.T(r, "HealthText")[0]); // doubled health of field 1
    }
}

/// <summary>
/// Popups and screens are checked through their dumped text, sounds, haptics and ad log lines.
/// </summary>
public class ScreenTests
{
    [Fact]
    public void Job14_Cockroach_AfterWait_TapPaysMinuteOfIncome()
    {
        var o = Profiles.R(Profiles.New(), "wait 0.5; " + Profiles.Plant + "wait 74; screen Cockroach; wait 28; screen Cockroach; click Cockroach; screen RavenScreen; "
            + "wait 3.1; screen RavenTakeButton; screen MoneyText; click RavenTakeX3Button; screen MoneyText; screen RavenScreen; screen Cockroach");
        Out.InOrder(o, "no active object Cockroach", "button Cockroach on @", "RavenRewardText \"+100\"", "button RavenTakeX3Button on",
            "button RavenTakeButton on", "[ads] rewarded video rewarded", "no active object RavenScreen", "no active object Cockroach");
        // Coordinates may be negative while the cockroach is still off screen, so the pattern
        // allows a minus sign.
        var at = Regex.Match(o, @"button Cockroach on @(-?\d+),(-?\d+)").Groups;
        Assert.True(int.Parse(at[1].Value) is > 0 and < 1080 && int.Parse(at[2].Value) is > 0 and < 1920, at[0].Value); // walked into view
        Assert.Single(Out.Lines(o, "button RavenTakeButton")); // not at once
        // The reward of 100 taken x3 gives 300, or 305 with a carrot ripening in that frame.
        Assert.Contains(Profiles.N(o, "MoneyText")[1] - Profiles.N(o, "MoneyText")[0], new[] { 300, 305 });
    }

    [Fact] // no tap reaches a button under a popup, so the screen comes from the game: the offline income on regaining focus
    public void Job32_ScreenManager_PopupOnTop_ScreenHidesOthers()
    {
        var d = Profiles.Done(); // no crop at start, so no offline popup then
        // A start ten minutes back, with no crop at load, lets the offline popup open only when
        // focus returns after planting.
        FieldPlayer.SetPref(d, "LastGameTime", "s" + DateTime.Now.AddMinutes(-10).ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Splitting at the LevelText dump separates the screens before regaining focus from those
        // after.
        var parts = Profiles.R(d, "wait 0.5; " + Profiles.Plant + "click SettingsButton; screen Screens; screen LevelText; focus on; screen Screens").Split("text LevelText");
        Assert.Contains("SettingsScreenTitle", parts[0]);
        Assert.Contains("OfflineIncomeScreenTitle", parts[1]);
        Assert.DoesNotContain("SettingsScreenTitle", parts[1]);
    }

    [Fact]
    public void Job16_Settings_Privacy_Languages_Close()
    {
        var o = Profiles.R(Profiles.Done(), "wait 0.5; click SettingsButton; screen SettingsScreen; click PrivacyPolicyButton; click RussianButton; screen SettingsScreenTitle; "
            + "screen TabHoeButton; click EnglishButton; screen SettingsScreenTitle; screen TabHoeButton; click SettingsCloseButton; screen SettingsScreen");
        Out.InOrder(o, "button VibrationButton on @790,1160 sprite=vibration_off", "button SettingsCloseButton on", "[OpenURL] https://example.com/privacy", "\"Настройки\"", "TabHoeButtonLabel \"Мотыга\"", "\"Settings\"", "TabHoeButtonLabel \"Hoe\"", "no active object SettingsScreen");
    }

    [Fact]
    public void Job21_LeftoverPopups_Throttled_Animated()
    {
        var o = Profiles.R(Profiles.Done(), "wait 0.5; click PauseButton; screen PauseScreen; click MainMenuButton; wait 0.6; click PlayButton; screen SelectModeScreenTitle; "
            + "wait 0.3; screen SelectModeScreenTitle; click SelectModeCloseButton; wait 0.1; screen SelectModeScreenTitle; wait 0.2; screen SelectModeScreen; "
            + "click MainScreenCloseButton; wait 0.3; click PauseSettingsButton; wait 0.6; click RateButton; wait 0.3; click SettingsPopupCloseButton; wait 0.3; "
            + "screen SettingsPopupTitle; click SettingsPopupCloseButton; wait 0.3; click ResumeButton; click PauseButton; screen PauseScreen; wait 0.3; click PauseButton; "
            + "click PauseHelpButton; wait 0.6; screen HelpPopup; click HelpCloseButton; wait 0.3; screen LevelText; screen Menus; click ResumeButton; screen PauseScreen");
        Out.InOrder(o, "[sound] ButtonClick", "button ResumeButton on", "button PauseHelpButton on", "[sound] ButtonClick", "SelectModeScreenTitle", "SelectModeScreenTitle \"Select mode\" @540,1280", "SelectModeScreenTitle", "no active object SelectModeScreen",
            "SettingsPopupTitle", "no active object PauseScreen", "button HelpCloseButton on", "no active object PauseScreen"); // Close refused 0.3 s after Rate, Pause 0.3 s after Close
        // The last comma-separated number of each title line is its y position.
        var ys = Out.Lines(o, "text SelectModeScreenTitle").Select(l => int.Parse(l.Split(',').Last())).ToArray();
        Assert.True(ys[0] < 1280 && ys[2] is < 1280 and > 960, string.Join(" ", ys)); // scaling in, scaling away
        var menus = o.Split("text LevelText")[1];
        // After Help closes only the pause screen's title remains among the open menus.
        Assert.Equal(new[] { "PauseScreenTitle" }, Out.Lines(menus, "text ").Where(l => l.Contains("Title")).Select(l => l.Split(' ')[1]));
    }

    [Fact]
    public void Job20_Vibration_OnlyWhileEnabled()
    {
        var d = Profiles.Done(); // switched off, it stays off after a restart
        var o = Profiles.R(d, "wait 0.5; tap 880 1510; screen LevelText; click SettingsButton; click VibrationButton; click SettingsCloseButton; quit") + Profiles.R(d, "wait 0.6; "
            + "tap 880 1510; click TabHoeButton; screen LevelText; click SettingsButton; click VibrationButton; screen LevelText; click SettingsCloseButton");
        // The three LevelText dumps split the two runs into four stretches, and each must hold
        // exactly one MediumImpact.
        Assert.Equal(new[] { 1, 1, 1, 1 }, o.Split("text LevelText").Select(p => Out.Lines(p, "[haptic] MediumImpact").Length));
    }
}

public class TabsAndOptionsTests
{
    [Fact]
    public void Job15_Tabs_LockedInTutorial_ChosenPanelOnTop()
    {
        // On a new profile all three tabs start locked.
        Out.InOrder(Profiles.R(Profiles.New(), "wait 0.5; screen Toolbar"), "TabSaplingsButton off", "TabHoeButton off", "TabBoostersButton off");
        var o = Profiles.R(Profiles.Done(), "wait 0.5; click TabHoeButton; screen Toolbar; click TabBoostersButton; screen Toolbar; click TabSaplingsButton; screen Toolbar");
        // Each toolbar dump lists the three tabs, and the third word of each line is on or off.
        Assert.Equal("on off on on on off off on on".Split(' '), Out.Lines(o, "button Tab").Select(l => l.Split(' ')[2]));
        var panels = Out.Lines(o, "image ").Where(l => Regex.IsMatch(l, @"^image \w+Panel sprite=panel")).Select(l => l.Split(' ')[1]).ToArray();
        // Each dump shows three panels, and the chosen one is the last of its three.
        Assert.Equal(new[] { "HoePanel", "BoostersPanel", "SaplingsPanel" }, new[] { panels[2], panels[5], panels[8] }); // drawn last
    }

    [Fact]
    public void Job22_EditorCommands()
    {
        var d = Profiles.Done();
        var o = Profiles.R(d, "wait 0.5; menu PlayerData TestAddMoney; menu PlayerData TestAddExp; menu PlayerData Calculate; screen Hud; click LevelUpButton; screen LevelProgressText; "
            + "menu GameBoardGenerator TestCreateGameBoard; menu GameBoardGenerator SaveGame; menu ShapeBlockList DefaultSettings; menu PlayerData ShapeAllSet; menu PlayerData Save; quit");
        Out.InOrder(o, "Доход: 6240000000000000", "Стоимость: 6500000000000000", "MoneyText \"100aq\"", "LevelBarFill sprite=bar fill=1.00", "button GlobalLevelUpButton on", "\"2 lvl\"");
        // The second run loads what the first run's menu commands saved.
        var r = Profiles.R(d, "wait 0.2; screen FieldContent; screen LevelProgressText; screen MoneyText; menu PlayerData Clear; quit");
        Out.InOrder(r, "sprite=field_autumn", "sprite=field_meadow", "sprite=field_default", "\"1 lvl\"", "MoneyText \"100aq\"");
        // After Clear the third run falls back to default values.
        Out.InOrder(Profiles.R(d, "wait 0.2; screen Hud"), "LoadDefault", "MoneyText \"0\"", "LevelText \"Level 1\"");
    }

    [Fact] // --no-ads: the booster and the x3 reward come without an ad, and no banner shows
    public void Job33_NoAds_BoosterAndLevelUpX3WithoutAd()
    {
        var o = Profiles.R(Profiles.Done(), "wait 4; click TabBoostersButton; click ActivateButton; screen ActivateButton; menu PlayerData TestAddExp; click GlobalLevelUpButton; wait 3.1; "
            + "click LevelUpTakeX3Button; wait 0.2; screen MoneyText", "--no-ads");
        // The booster goes off at once and the x3 level-up reward arrives without any ad being
        // opened.
        Out.InOrder(o, "button ActivateButton off", "text MoneyText \"25.0K\"");
        Assert.DoesNotContain("[ads] rewarded video opening", o);
        Assert.DoesNotContain("[ads] banner shown", o);
    }

    [Theory]
    [InlineData("1080x2400", 1f, "@360,2340", "@540,630")] // taller than 1.86: matched by width
    [InlineData("1440x2560", 4 / 3f, "@480,2480", "@720,840")] // matched by height
    public void Job23_UiHelpers(string screen, float unit, string money, string hoeTab)
    {
        var o = Profiles.R(Profiles.Done(), "wait 0.5; screen Hud; screen Toolbar", "--screen", screen);
        Assert.Matches("text FpsText \"\\d+ FPS\"", o);
        Out.InOrder(o, "MoneyText \"2.50K\" " + money, "LevelBarFill sprite=bar fill=0.00", "LevelText \"Level 2\"", "button TabHoeButton on " + hoeTab);
        var ys = Out.Lines(o, "image BoosterCard(Clone)").Select(l => int.Parse(l.Split(',').Last())).ToArray();
        // Exactly five booster cards must be drawn.
        Assert.Equal(5, ys.Length);
        // With unit 4/3 the step is 286.67, so only 286 or 287 pass; with unit 1 it must be 214 to
        // 216.
        Assert.All(ys.Zip(ys.Skip(1), (a, b) => a - b), step => Assert.InRange(step, 215 * unit - 1, 215 * unit + 1)); // card 200 + space 15
    }
}
