// Jobs 1-12 (scene 0) through typed commands and the rules they rest on. Field 0 cell (r,c) is
// at (200+170c, 1510-170r); a dragged shape's cell sits 170 px above the finger. s[i] of Screens = i-th screen + what follows.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Tests
{
    using P = FieldPlayer;

    /// <summary>
    /// Builds command strings for the player, runs it on a data folder, and reads results back from
    /// the printed screen, from playerprefs.txt and from the harvest_version2.json save.
    /// </summary>
    static class FieldPlayer
    {
        /// <summary>
        /// Clear11 hits cell (2,1) four times, enough for its 20 health at 5 per hit; Plant11 drags
        /// the first shelf card to finger (370,1000), which puts the shape's cell on (2,1) at
        /// (370,1170); LevelUp fills the bar through the debug menu, levels up and waits 3.1 s
        /// before clicking the take button.
        /// </summary>
        public const string Clear11 = "tap 370 1170; tap 370 1170; tap 370 1170; tap 370 1170; ", Plant11 = "drag 150 440 370 1000; ",
            LevelUp = "menu PlayerData TestAddExp; click GlobalLevelUpButton; wait 3.1; click LevelUpTakeButton; wait 0.1; ";
        /// <summary>
        /// Builds one profile past the tutorial the first time it is asked for and keeps that
        /// folder for the life of the test process; callers get copies of it through Skipped.
        /// </summary>
        static readonly Lazy<string> skipped = new(() => { var d = PlayerRun.NewData(); PlayerRun.Run(d, "wait 0.2; " + LevelUp); return d; });
        public static string Run(string data, string commands) => Out.Clean(PlayerRun.Run(data, commands));
        public static string Fresh(string commands) => Run(PlayerRun.NewData(), commands);
        /// <summary>A copy of a profile whose tutorial the level-up ended (level 2, 2.50K coins, tabs free after the restart).</summary>
        public static string Skipped()
        {
            var d = PlayerRun.NewData();
            // Copies only the files at the folder's top level, so each test can change its copy
            // without touching the shared one.
            foreach (var f in Directory.GetFiles(skipped.Value)) File.Copy(f, Path.Combine(d, Path.GetFileName(f)));
            return d;
        }
        static string PrefsFile(string d) => Path.Combine(d, "playerprefs.txt");
        /// <summary>
        /// Each prefs line is key, tab, value; the value comes back as stored, with its type letter
        /// ("i1", "s5000", "f20"), or null when the key is absent.
        /// </summary>
        public static string[] Prefs(string d, params string[] keys) => keys.Select(k => File.ReadAllLines(PrefsFile(d)).FirstOrDefault(l => l.StartsWith(k + "\t"))?.Split('\t')[1]).ToArray();
        /// <summary>
        /// Drops every line for the key and appends the new one at the end; the file must already
        /// exist, so the player has to have run on the folder first.
        /// </summary>
        public static void SetPref(string d, string key, string value) => File.WriteAllLines(PrefsFile(d), File.ReadAllLines(PrefsFile(d)).Where(l => !l.StartsWith(key + "\t")).Append(key + "\t" + value));
        /// <summary>
        /// The first entry of SaveGameBoardInfoList, which the tests treat as field 0.
        /// </summary>
        public static JsonElement Board0(string d) => JsonDocument.Parse(File.ReadAllText(Path.Combine(d, "harvest_version2.json"))).RootElement.GetProperty("SaveGameBoardInfoList")[0];
        public static string[] Screens(string o) => o.Split("\nimage Background ");
        public static void Has(string o, params string[] parts) { foreach (var p in parts) Assert.Contains(p, o); }
        public static string[] Texts(string o, params string[] names) => names.Select(n => Text(o, n)).ToArray();
        /// <summary>
        /// Takes the text between the first pair of quotes, so text MoneyText "15" gives 15;
        /// without first set, the last matching line, from the latest dump, is used, and null comes
        /// back when no line matches.
        /// </summary>
        public static string Text(string o, string name, bool first = false) { var l = Out.Lines(o, "text " + name + " "); return (first ? l.FirstOrDefault() : l.LastOrDefault())?.Split('"')[1]; }
        /// <summary>
        /// Reads the number after fill= on the last matching image line, parsed with the invariant
        /// culture because the output writes a point, as in fill=0.00.
        /// </summary>
        public static float Fill(string o, string name) => float.Parse(Out.Lines(o, "image " + name + " ").Last().Split("fill=")[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
        public static string At(string o, string prefix) => string.Join(" ", Out.Lines(o, prefix).Where(l => !l.Contains("alpha=0.00")).Select(l => l.Split(' ')[2].Split('=')[1] + l.Split(' ').Last()));
        /// <summary>
        /// Cuts the output from the card's icon to the next BoosterCard(Clone), or to the end for
        /// the last card, so asserts see only that card's lines.
        /// </summary>
        public static string Card(string o, string icon) { int i = o.IndexOf("image Icon sprite=" + icon + " "), j = o.IndexOf("BoosterCard(Clone)", i); return o[i..(j < 0 ? o.Length : j)]; }
        /// <summary>
        /// Written with the s prefix that string prefs carry, as a local time in the invariant
        /// culture.
        /// </summary>
        public static string Now(int seconds) => "s" + DateTime.Now.AddSeconds(seconds).ToString(System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Times(2, "tap 1 2") gives "tap 1 2; tap 1 2; ", ready to join with more commands.
        /// </summary>
        public static string Times(int n, string command) => string.Concat(Enumerable.Repeat(command + "; ", n));
    }

    /// <summary>
    /// Follows play through the numbered jobs, each on its own data folder, mostly by cutting the
    /// output into screen dumps and checking texts, positions and saved values.
    /// </summary>
    public class FieldJobTests
    {
        [Fact]
        public void Job01_NewProfile_DefaultsFieldsShelfBoostersHand()
        {
            var data = PlayerRun.NewData();
            var o = P.Run(data, "wait 1.2; screen");
            P.Has(o, "text LevelText \"Level 1\"", "text MoneyText \"0\"", "image LevelBarFill sprite=bar fill=0.00", "image TutorialHand sprite=hand @370,1170", "text SaplingCount \"1/1\"",
                "text UnlockLevelText \"Reach level 15 to open the field\" @540,2070", "text UnlockedText \"Reach level 2 to unlock\"", "Damage: <color=blue>5</color>", "button TabHoeButton off");
            Assert.Equal(5, Out.Lines(o, "text BoosterName").Length);
            // A new profile has level 1, no coins, 5000 experience to the next level, and the
            // tutorial on.
            Assert.Equal(new[] { "i1", "s0", "s5000", "i1" }, P.Prefs(data, "GlobalLevel", "GlobalMoney", "NeedGlobalLevelExp", "IsTutorial"));
            // For each field, this gives the health of its rubbish cells, grouped by rubbish type.
            var boards = JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "harvest_version2.json"))).RootElement.GetProperty("SaveGameBoardInfoList").EnumerateArray()
                .Select(b => b.GetProperty("BlockAllMatrixList").EnumerateArray().Where(c => c.GetProperty("IsGarbage").GetBoolean())
                    .ToLookup(c => c.GetProperty("GarbageType").GetInt32(), c => int.Parse(c.GetProperty("GarbageDefaultHealth").GetString()))).ToArray();
            Assert.Equal(2, boards.Length);
            // Each field-1 cell is compared with the first field-0 cell of the same type, so every
            // type on field 1 must also occur on field 0.
            foreach (var type in boards[1]) Assert.All(type, h => Assert.Equal(2 * boards[0][type.Key].First(), h));   // field 1: doubled health
        }

        [Fact]
        public void Job02_Hoe_DamageTextHealthBar_CellFreeAtZero()
        {
            var data = PlayerRun.NewData();
            // Each of the four hits is followed by dumps of FieldView and HealthBar, and one more
            // FieldView dump closes the run.
            var o = P.Run(data, "wait 0.3; " + P.Times(4, "tap 370 1170; screen FieldView; screen HealthBar") + "screen FieldView");
            int health = 20;
            // The part before the first haptic marker comes before any hit; each later part holds
            // one hit and its dumps.
            foreach (var part in o.Split("\n[haptic]").Skip(1))
            {
                // The hit is read from the floating damage text, such as "-5"; when a part has
                // none, it is taken as the drop in health.
                int now = int.Parse(P.Text(part, "HealthText").Split('/')[0]), hit = -int.Parse(P.Text(part, "DamageText(Clone)") ?? "-" + (health - now));
                Assert.Contains(hit, new[] { 5, 10 });   // 5, or x2 on a critical hit
                // Health clamps at zero: 20, then 15, then a critical 10 leaves 5, and a last hit
                // of 5 or 10 ends at 0.
                Assert.Equal(Math.Max(0, health -= hit), now);
                // The bar shows the share of 20 that is left, so 15 health gives 0.75.
                Assert.Equal(now / 20f, P.Fill(part, "HealthBarFill"), 2);
                health = now;
            }
            Assert.Equal(0, health);
            // Only the FieldView dump after the last hit is searched, because the rubbish sprite
            // is still in the earlier dumps.
            Assert.DoesNotContain("BlockImage sprite=garbage1 @370,1170", o[o.LastIndexOf("image FieldView")..]);
            // Entry 11 of the field-0 cell list is the one the test reads for the tapped cell
            // (2,1).
            Assert.False(P.Board0(data).GetProperty("BlockAllMatrixList")[11].GetProperty("IsGarbage").GetBoolean());
        }

        [Fact]
        public void Job03_Planting_CropOnClearedCell_CardShowsCount()
        {
            var data = PlayerRun.NewData();
            var o = P.Run(data, "wait 0.3; " + P.Clear11 + P.Plant11 + "screen");
            // The crop sits on (2,1), the cell under Plant11's drop, and the card's one sapling is
            // in use.
            P.Has(o, "image Crop0(Clone) sprite=carrot @370,1170", "text SaplingCount \"0/1\"");
            Assert.Equal(1, P.Board0(data).GetProperty("GameShapeInfoList").GetArrayLength());
        }

        [Fact]
        public void Job04_MoveCrop_DropOutsideRemovesIt()
        {
            // The crop moves from (2,1) to (2,0) with the finger, stays at (2,0) after a drag to
            // finger (540,1340), and is gone after a drag off the field to (600,300).
            var s = P.Screens(P.Fresh("wait 0.3; " + P.Clear11 + P.Plant11 + "drag 370 1170 200 1170; drag 200 1170 540 1340; screen; drag 200 1170 600 300; wait 0.6; screen"));
            Assert.Equal("carrot@200,1170", P.At(s[1], "image Crop"));
            Assert.Equal("", P.At(s[2], "image Crop"));
            // Removing the crop gives the sapling back to the card.
            Assert.Equal("1/1", P.Text(s[2], "SaplingCount"));
        }

        [Fact]
        public void Job05_Rotating_ShelfShapeTurnsOnTapOnceTheTutorialAllowsIt()
        {
            var data = PlayerRun.NewData();
            // Rotation is reached through the planting tutorial, nine card level-ups paid with
            // debug money, and a global level-up; the shelf potato at (150,190) is then tapped
            // twice between dumps.
            var s = P.Screens(P.Run(data, "wait 0.3; " + P.Clear11 + P.Plant11 + P.Clear11 + "menu PlayerData TestAddMoney; " + P.Times(9, "click LevelUpButton") + P.LevelUp
                + "screen; tap 150 190; screen; tap 150 190; screen"));
            // The second potato cell goes from right of the first (218,258) to above it (150,190),
            // then back.
            Assert.Equal(new[] { "potato@150,258 potato@218,258", "potato@150,258 potato@150,190", "potato@150,258 potato@218,258" }, s.Skip(1).Select(p => P.At(p, "image Icon sprite=potato")));
            Assert.Equal("i1", P.Prefs(data, "IsAllowShapeRotate")[0]);
            // The permission is kept in prefs, so after a restart and the offline popup a single
            // tap already turns the shape.
            Assert.Equal("potato@150,258 potato@150,190", P.At(P.Run(data, "wait 3.1; click OfflineTakeButton; tap 150 190; screen SaplingShelf"), "image Icon sprite=potato"));   // after a restart (popup taken)
        }

        [Fact]
        public void Job06_Income_EachRipening_DoubledByMoneyBooster()
        {
            var data = PlayerRun.NewData();
            // The first ripening comes within the 3.1 s wait; the booster is clicked a second
            // later, and the next ripening comes before the second dump.
            var s = P.Screens(P.Run(data, "wait 0.3; " + P.Clear11 + P.Plant11 + "wait 3.1; screen; wait 1; click MoneyX2Button; wait 2.2; screen"));
            Assert.Equal(new[] { "+5", "5" }, P.Texts(s[1], "IncomeText(Clone)", "MoneyText"));
            P.Has(s[1], "[ads] rewarded video rewarded");
            P.Has(s[2], "text IncomeText(Clone) \"+10\" @370,1170", "text MoneyText \"15\"");
            // Experience equals the 15 coins earned, 5 + 10.
            Assert.Equal("s15", P.Prefs(data, "CurrentGlobalLevelExp")[0]);
        }

        [Fact]
        public void Job07_TappingCrop_RipensThreeTimesFasterForHalfASecond()
        {
            // Fill is sampled before the tap, 0.3 s after it, and 0.8 s after that.
            var s = P.Screens(P.Fresh("wait 0.3; " + P.Clear11 + P.Plant11 + "screen; tap 370 1170; wait 0.3; screen; wait 0.8; screen"));
            float a = P.Fill(s[1], "Ripening"), b = P.Fill(s[2], "Ripening"), c = P.Fill(s[3], "Ripening");
            Assert.InRange(b - a, 0.30f, 0.44f);   // 0.37 s at x3 of 3 s (x1: 0.12)
            Assert.InRange(c - b, 0.33f, 0.45f);   // x3 for 0.17 s more, then x1 (lasting x3: 0.8)
        }

        [Fact]
        public void Job08_CardLevelUp_PaysRaisesIncomeAndCap_LockedCardOpens()
        {
            var data = PlayerRun.NewData();
            // The 6.2 s wait covers two ripenings of 5 coins, exactly the first level-up cost of
            // 10.
            var s = P.Screens(P.Run(data, "wait 0.3; " + P.Clear11 + P.Plant11 + "wait 6.2; screen; click LevelUpButton; screen; menu PlayerData TestAddMoney; "
                + P.Times(8, "click LevelUpButton") + "screen; " + P.LevelUp + "screen"));
            Assert.Equal(new[] { "10", "10" }, P.Texts(s[1], "MoneyText", "LevelUpCost"));
            P.Has(s[1], "button LevelUpButton on @900,440");
            Assert.Equal(new[] { "0", "+10", "2 lvl" }, P.Texts(s[2], "MoneyText", "SaplingIncome", "LevelProgressText"));
            P.Has(s[2], "button LevelUpButton off @900,440");
            // After nine level-ups in all, the card shows level 10 and income +55, and its cap has
            // grown to two with one in use.
            Assert.Equal(new[] { "1/2", "+55", "10 lvl" }, P.Texts(s[3], "SaplingCount", "SaplingIncome", "LevelProgressText"));
            // The global level-up opens the potato card.
            P.Has(s[4], "text SaplingName \"Potato\" @560,260");
            Assert.DoesNotContain("Reach level 2 to unlock", s[4]);
            Assert.Equal("+55", P.Text(P.Run(data, "wait 0.2; screen SaplingShelf"), "SaplingIncome", true));   // kept as paid for after a restart
        }

        [Fact]
        public void Job09_HoeUpgrades_DamageChanceMultiplier_ChanceStopsAt100()
        {
            // Starts from the skipped profile's 2.50K coins and buys one step of each hoe upgrade
            // before the debug money is added.
            var s = P.Screens(P.Run(P.Skipped(), "wait 0.3; click TabHoeButton; click BaseDamageUpgradeButton; click CriticalChanceUpgradeButton; click CriticalMultiplierUpgradeButton; "
                + "screen; menu PlayerData TestAddMoney; " + P.Times(94, "click CriticalChanceUpgradeButton") + "screen"));
            // The three buys cost 600 together, leaving 1.90K; the damage step doubles 5 to 10.
            P.Has(s[1], "button TabHoeButton off", "button TabSaplingsButton on", "Damage: <color=blue>10</color>", "text BaseDamageLevelText \"Lvl. 2\"", "text BaseDamageCostText \"150\"",
                "Critical chance: <color=blue>6%</color>", "Critical multiplier:<color=blue> X 2.5 </color>", "text MoneyText \"1.90K\"");
            // After 94 more chance steps the chance reaches 100% and that button turns off, while
            // damage can still be bought.
            P.Has(s[2], "Critical chance: <color=blue>100%</color>", "button CriticalChanceUpgradeButton off", "button BaseDamageUpgradeButton on");
        }

        [Fact]
        public void Job10_LevelUp_RewardScreen_TakeX3AfterAd()
        {
            var data = PlayerRun.NewData();
            // The debug experience is added after 4 s; the reward screen first offers only the X3
            // take, and the plain take appears after 3.1 s.
            var s = P.Screens(P.Run(data, "wait 4; menu PlayerData TestAddExp; screen; click GlobalLevelUpButton; screen; wait 3.1; screen; click LevelUpTakeX3Button; wait 0.2; screen"));
            P.Has(s[1], "image LevelBarFill sprite=bar fill=1.00", "button GlobalLevelUpButton on");
            P.Has(s[2], "text LevelUpRewardText \"+2.50K\"", "button LevelUpTakeX3Button on");
            Assert.DoesNotContain("LevelUpTakeButton", s[2]);
            // This part includes the X3 click and the rewarded ad it plays.
            P.Has(s[3], "button LevelUpTakeButton on", "[ads] rewarded video rewarded");
            // X3 of the 2.50K reward gives 7.50K.
            Assert.Equal(new[] { "Level 2", "7.50K" }, P.Texts(s[4], "LevelText", "MoneyText"));
            // Level 2 needs three times the first 5000 experience, and the level-up ended the
            // tutorial.
            Assert.Equal(new[] { "i2", "s15000", "i0" }, P.Prefs(data, "GlobalLevel", "NeedGlobalLevelExp", "IsTutorial"));
        }

        [Fact]
        public void Job11_Booster_ActivatePlaceActsOnFacedCropRotateExpire()
        {
            var data = P.Skipped();
            // A crop goes on (0,0) from finger (200,1340), the cell 170 px higher at 1510, and the
            // sprayer goes on (1,0) from finger (200,1170); the dumps then follow ripening, a
            // refused move, and a tap that turns the sprayer.
            var s = P.Screens(P.Run(data, "wait 4; drag 150 440 200 1340; click TabBoostersButton; click ActivateButton; drag 150 555 200 1170; screen; wait 0.6; screen; drag 200 1340 210 1340; screen; "
                + "tap 200 1340; screen; scroll BoosterShelf 0; wait 1.5; tap 910 225; drag 150 225 200 1000"));   // the rewarded video loads again 2 s after the sprayer's
            // One second into its run, the count is used up and activation is off.
            P.Has(P.Card(s[1], "sprayer"), "text BoosterTimer \"00 : 59\"", "text BoosterCount \"0/1\"", "button ActivateButton off");
            Assert.DoesNotContain("LockPanel", P.Card(s[1], "sprayer"));
            Assert.Equal("sprayer_used@200,1510 sprayer_used@200,1340", P.At(s[1], "image BackCell"));   // faces up: the crop at (0,0)
            Assert.InRange(P.Fill(s[2], "Ripening") - P.Fill(s[1], "Ripening"), 0.34f, 0.46f);   // 0.6 s at x2 of 3 s
            Assert.Equal(P.At(s[1], "image BackCell"), P.At(s[3], "image BackCell"));   // lifted, refused over the crop: back, acting again
            Assert.Equal("sprayer_used@200,1340 sprayer_used@370,1340", P.At(s[4], "image BackCell"));   // turned to the right
            P.SetPref(data, "CurrentTimeSprayer", "f20");   // far more than a start takes: it runs out in play
            P.SetPref(data, "CurrentTimeScarecrow", "f20");   // placed at (2,0): it faces no cell
            P.SetPref(data, "LastGameTime", P.Now(0));   // no time away: no offline popup
            // After the restart, 20.5 s is enough for both 20 s timers to run out in play.
            var o = P.Run(data, "wait 0.2; click TabBoostersButton; wait 20.5; screen");
            Assert.DoesNotMatch("SprayerAnimation|ScarecrowAnimation", o);
            // A finished booster goes back to a locked card with its full timer and count.
            P.Has(P.Card(o, "sprayer"), "image LockPanel", "text BoosterTimer \"01 : 00\"", "text BoosterCount \"1/1\"", "button ActivateButton on");
            P.Has(P.Card(o, "scarecrow"), "text BoosterTimer \"01 : 30\"", "text BoosterCount \"1/1\"", "button ActivateButton on");
            Assert.Equal("f60", P.Prefs(data, "CurrentTimeGardenGnome")[0]);   // never active: no time away taken off at the starts
            var two = P.Skipped();   // two uses per booster: the tapped sprayer turns, from its own form
            var save = Path.Combine(two, "harvest_version2.json");
            // Raises every booster's cap by editing the save text, which relies on the JSON being
            // written as "MaxBoosterCount": 1.
            File.WriteAllText(save, File.ReadAllText(save).Replace("\"MaxBoosterCount\": 1", "\"MaxBoosterCount\": 2"));
            // Sprayers go on (1,0) and (2,0) from fingers at 1170 and 1000; a tap on (2,0), then
            // one on (1,0), turns each in turn.
            var t = P.Screens(P.Run(two, "wait 4; drag 150 440 200 1340; click TabBoostersButton; click ActivateButton; drag 150 555 200 1170; drag 150 555 200 1000; tap 200 1170; screen; tap 200 1340; screen"));
            Assert.Equal("sprayer_used@200,1510 sprayer_used@200,1170 sprayer_used@370,1170", P.At(t[1], "image BackCell"));   // (2,0) turned right, (1,0) still on the crop
            Assert.Equal("sprayer_used@370,1340 sprayer_used@200,1170 sprayer_used@370,1170", P.At(t[2], "image BackCell"));   // then (1,0) turned right
        }

        [Fact]
        public void Job12_TimedOffers_TakeTurns_RunAfterAd_HoeX3_DoubleIncomeAddMinutes()
        {
            var data = PlayerRun.NewData();
            // A first run creates the prefs file that SetPref rewrites.
            P.Run(data, "wait 1.2");
            P.SetPref(data, "currentTimeOfAppearanceMaturation", "f5");   // shortened first waits (30 s each)
            P.SetPref(data, "currentTimeOfAppearancePoliv", "f3");
            P.SetPref(data, "currentTimeOfAppearanceMotiga", "f1");
            // The dumps show money X2 just taken, the ripening offer shown, that offer hidden 15.5
            // s later, the watering offer taken, the hoe offer taken with one hit on (2,1), and
            // the minutes added.
            var s = P.Screens(P.Run(data, "wait 4.5; click MoneyX2Button; screen; wait 1; screen; wait 15.5; screen; wait 2.5; click OfferWateringButton; screen; wait 1.5; "
                + "click OfferHoeButton; tap 370 1170; screen; wait 2.5; click AddMinutesButton; wait 0.1; screen"));
            P.Has(s[1], "text MoneyX2TimerText \"05 : 00\"");
            P.Has(s[2], "animator OfferRipening Show", "button OfferRipeningButton on");
            P.Has(s[3], "animator OfferRipening Hide");
            Assert.DoesNotContain("animator OfferWatering", s[3]);
            P.Has(s[4], "animator WateringTimer Appear", "text WateringTimerText \"60\"");
            P.Has(s[5], "animator HoeTimer Appear");
            Assert.Contains(P.Text(s[5], "HealthText"), new[] { "5/20", "0/20" });   // one hit of 5 x3, or 10 (critical) x3
            P.Has(s[6], "animator AddMinutes Hide", "text MoneyX2TimerText \"19 : ");
        }
    }

    /// <summary>
    /// Checks single rules on the skipped profile: where shapes can go, which cells a booster
    /// reaches, and what a level threshold changes.
    /// </summary>
    public class FieldRuleTests
    {
        [Fact]
        public void Placement_RefusesRubbishFilledCellBoardEdge_SaplingAtMaxWontLift()
        {
            // After 20 damage upgrades bought with debug money, one tap each clears (2,1), (0,4)
            // and (0,3); the drags then try (1,1), (2,1), a potato over a filled cell and over the
            // edge, (0,3)+(0,4), and (0,0).
            var s = P.Screens(P.Run(P.Skipped(), "wait 0.3; menu PlayerData TestAddMoney; click TabHoeButton; " + P.Times(20, "click BaseDamageUpgradeButton") + "click TabSaplingsButton; tap 370 1170; tap 880 1510; tap 710 1510; "
                + "drag 150 440 370 1170; screen; drag 150 440 370 1000; screen; drag 150 190 200 1000; drag 150 190 880 1340; screen; drag 150 190 710 1340; screen; drag 150 440 200 1340; screen"));
            Assert.Equal(new[] { "", "carrot@370,1170", "carrot@370,1170" }, s[1..4].Select(p => P.At(p, "image Crop")));   // rubbish; cleared (2,1); potato onto filled (2,1), over the edge (0,4)
            Assert.Equal("potato@710,1510 potato@880,1510 carrot@370,1170", P.At(s[4], "image Crop"));                        // potato onto cleared (0,3)+(0,4)
            Assert.True(s[4].Split("[haptic]").Length > 2);                                                                     // carrot at its maximum pulses...
            Assert.Equal(P.At(s[4], "image Crop"), P.At(s[5], "image Crop"));                                                  // ...and won't lift onto free (0,0)
            // Both cards stay at 0/1, so the refused lift did not give the carrot back.
            Assert.Equal("0/1 0/1", string.Join(" ", Out.Lines(s[5], "text SaplingCount").Select(l => l.Split('"')[1])));
        }

        [Fact]
        public void BoosterReach_AtFieldEdge_OnlyCellsOnTheField()
        {
            // The sprayer goes on (0,0); after 1.5 s a second booster goes from (150,125) onto
            // (2,0), and a tap on (2,0) turns it.
            var s = P.Screens(P.Run(P.Skipped(), "wait 4; click TabBoostersButton; click ActivateButton; drag 150 555 200 1340; screen; wait 1.5; tap 910 125; drag 150 125 200 1000; screen; tap 200 1170; screen"));
            Assert.Equal("sprayer_used@200,1510", P.At(s[1], "image BackCell"));                                               // (0,0) facing up: none
            Assert.Equal("sprayer_used@200,1510 rare_sprayer_used@200,1340 rare_sprayer_used@200,1170 rare_sprayer_used@200,1000", P.At(s[2], "image BackCell")); // (2,0) up/down
            Assert.Equal("sprayer_used@200,1510 rare_sprayer_used@200,1170 rare_sprayer_used@370,1170", P.At(s[3], "image BackCell"));   // left/right at column 0: column 1 only
        }

        [Fact]
        public void LevelThresholds_NeedTriples_Level15OpensFieldAndAddsNext()
        {
            var data = P.Skipped();
            // Only the level is changed and the stored need of 15000 stays, so the next two needs
            // are 45000 and 135000.
            P.SetPref(data, "GlobalLevel", "i13");
            const string up = "menu PlayerData TestAddExp; click GlobalLevelUpButton; screen; wait 3.1; click LevelUpTakeButton; wait 0.1; screen; ";
            var s = P.Screens(P.Run(data, "wait 0.3; " + up + up));
            // Rewards triple per level, 2.50K, 7.50K and 22.5K, and money after the first is 2.50K
            // + 7.50K = 10.0K.
            Assert.Equal(new[] { "+7.50K", "Level 14", "10.0K", "+22.5K", "Level 15" }, new[] { P.Text(s[1], "LevelUpRewardText") }.Concat(P.Texts(s[2], "LevelText", "MoneyText"))
                .Append(P.Text(s[3], "LevelUpRewardText")).Append(P.Text(s[4], "LevelText")));
            P.Has(s[2], "text UnlockLevelText \"Reach level 15 to open the field\" @540,2070");
            Assert.DoesNotContain("@540,2070", string.Join("", Out.Lines(s[4], "image FieldClosed").Concat(Out.Lines(s[4], "text UnlockLevelText"))));
            P.Has(s[4], "text UnlockLevelText \"Reach level 30 to open the field\" @540,2970", "text NewFieldHintText");
            // Level 15 switches the current field to 1.
            Assert.Equal(new[] { "s135000", "i1" }, P.Prefs(data, "NeedGlobalLevelExp", "CurrentGameBoardId"));
        }
    }

    /// <summary>
    /// Checks that each hoe upgrade button follows the coins left after a purchase.
    /// </summary>
    public class HoePanelTests
    {
        [Fact] // buttons follow the money after a purchase too: of 700 coins each upgrade leaves less than its next cost (400 < 451, 200 < 301, 100 < 150)
        public void HoeUpgradeButton_OffWhenTheNextCostIsUnaffordable()
        {
            var data = P.Skipped();
            P.SetPref(data, "GlobalMoney", "s700");
            var o = P.Run(data, "wait 0.3; click TabHoeButton; click CriticalMultiplierUpgradeButton; screen CriticalMultiplierUpgradeButton; click CriticalChanceUpgradeButton; "
                + "screen CriticalChanceUpgradeButton; click BaseDamageUpgradeButton; screen BaseDamageUpgradeButton; click BaseDamageUpgradeButton; screen MoneyText");
            // The second damage click finds its button off and leaves the coins at 100 = 700 - 300
            // - 200 - 100.
            Assert.Equal(new[] { "CriticalMultiplierUpgradeButton off", "CriticalChanceUpgradeButton off", "BaseDamageUpgradeButton off", "BaseDamageUpgradeButton is" },
                Out.Lines(o, "button ").Select(l => string.Join(" ", l.Split(' ')[1..3])));
            Assert.Equal("100", P.Text(o, "MoneyText"));
        }
    }
}
