/*
 * Runs the built mod through the script host and checks it only through what it leaves behind:
 * recorded drawings, sounds and notifications, entity fields, the weather and the cache file. For
 * each test, the constructor rebuilds the world. Start then appends any config lines and loads a
 * fresh script instance, and Press drives that instance. Dispose aborts the script and restores
 * config.ini and the cache. The world, Function's lists, Program.Scripts and these files are
 * shared, static state, so the assembly disables parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using ScriptHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SuperwindV.Tests
{
    /// <summary>
    /// Each test starts the mod as the host does, on the copies of config.ini and siren2.wav in the
    /// output, and puts back what it changes.
    /// </summary>
    public class ScriptTests : IDisposable
    {
        static readonly string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV");
        static readonly string configPath = Path.Combine(dir, "config.ini");
        static readonly string cachePath = Path.Combine(dir, "cache.cac");
        static readonly string sirenPath = Path.Combine(dir, "siren2.wav");
        /// <summary>
        /// xUnit builds a new instance for every test, so this holds the file's text from before
        /// Start appended anything, and Dispose writes that text back.
        /// </summary>
        readonly string config = File.ReadAllText(configPath);

        public ScriptTests()
        {
            // With no cache file the script starts from its defaults; File.Delete does nothing
            // when the file is absent.
            File.Delete(cachePath);
            // The world and the recorded sounds and messages are static and shared by all tests,
            // so they are reset before every test.
            Program.BuildWorld();
            Function.Sounds.Clear();
            Notification.Shown.Clear();
        }

        public void Dispose()
        {
            // The siren test shows that Abort also stops the siren.
            foreach (var script in Program.Scripts) script.Abort();
            File.WriteAllText(configPath, config);
            File.Delete(cachePath);
        }

        static Script Start(params string[] configLines)
        {
            // Appended lines follow the file's own, and ConfigSetsKeyTextsGradientAndOffset shows
            // they take effect on this start.
            File.AppendAllLines(configPath, configLines);
            Program.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV.dll"));
            // Each call makes a new instance. Single fails unless the assembly holds exactly one
            // concrete Script subclass.
            return Program.Scripts.Single();
        }

        static void Press(params Keys[] keys)
        {
            // Each key is one KeyDown followed by ten ticks. Drawn is cleared before every tick,
            // so only the tenth frame's drawings remain.
            foreach (var key in keys) Program.Press(key);
        }

        static List<string> Texts => Function.Drawn.Where(d => d.Kind == "text").Select(d => d.Text).ToList();
        static Drawing Text(string text) => Function.Drawn.First(d => d.Kind == "text" && d.Text == text);
        /// <summary>
        /// Looks for a sprite at a menu row's height: 0.18 plus 0.04 per row, counting rows from 0,
        /// so row 2 is at 0.26. In drawing order, rows 2, 3 and 4 are Affect Player, Affect Trains
        /// and Play Sirens, the order of the first three cache lines.
        /// </summary>
        static bool Ticked(int row) => Function.Drawn.Any(d => d.Kind == "sprite" && System.Math.Abs(d.Y - (0.18f + 0.04f * row)) < 0.001f);
        /// <summary>
        /// The title's gradient bands: 150 by default, otherwise MenuGradientSteps.
        /// </summary>
        static List<Drawing> TitleBox => Function.Drawn.Where(d => d.Kind == "rect" && d.Height == 0.1f).ToList();
        static Ped Player => Game.Player.Character;
        static Vehicle Car => World.Entities.OfType<Vehicle>().First(v => !v.IsTrain);

        [Fact]
        public void StartTakesTheDefaultsWithoutACache()
        {
            // The defaults: only Affect Trains is ticked, the direction is North and the strength
            // is 1.
            Start();
            Press(Keys.F7);
            Assert.Empty(Notification.Shown);
            Assert.Equal(new[] { false, true, false }, new[] { 2, 3, 4 }.Select(Ticked));
            Assert.Contains("< North >", Texts);
            Assert.Contains("< 1 >", Texts);
        }

        [Fact]
        public void MissingSirenIsNotifiedAndTheScriptStillStarts()
        {
            // The siren is moved before Start, so the script meets the missing file while loading;
            // finally puts it back even if Start or the key throws.
            File.Move(sirenPath, sirenPath + ".away");
            try
            {
                Start();
                Press(Keys.F7);
            }
            finally { File.Move(sirenPath + ".away", sirenPath); }
            Assert.Equal("siren2.wav not found at: " + sirenPath, Notification.Shown.Single());
            Assert.Contains("1/8", Texts);
        }

        [Fact]
        public void MenuKeyShowsTheMenuAndTheKeyAgainOrBackHidesIt()
        {
            Start();
            Press(Keys.F7);
            // The title is drawn twice, then the version, the eight rows with their direction and
            // strength values, and the row counter.
            Assert.Equal(new[] { "SuperwindV", "SuperwindV", "VERSION 1.0.0", "Start wind", "Stop wind", "Affect Player", "Affect Trains",
                "Play Sirens", "Wind Direction", "< North >", "Wind Strength", "< 1 >", "Reload Config", "1/8" }, Texts);
            Assert.Equal(150, TitleBox.Count);
            Press(Keys.F7);
            Assert.Empty(Function.Drawn);
            Press(Keys.F7, Keys.Back);
            Assert.Empty(Function.Drawn);
        }

        [Fact]
        public void NavigationIsIgnoredForTenFramesAfterOpening()
        {
            var core = Start();
            // Raised directly to control frame timing: one Down comes before the tenth tick after
            // opening, the other after it.
            core.RaiseKeyDown(Keys.F7);
            for (int i = 0; i < 9; i++) core.RaiseTick();
            core.RaiseKeyDown(Keys.Down);
            core.RaiseTick();
            core.RaiseKeyDown(Keys.Down);
            Function.Drawn.Clear();
            core.RaiseTick();
            // Only the Down after the tenth tick moved the selection, from 1/8 to 2/8. Drawn was
            // cleared before the last tick, so Texts holds that frame alone.
            Assert.Contains("2/8", Texts);
        }

        [Fact]
        public void KeysMoveTheSelectionAndEditTheRows()
        {
            Start();
            // Two Downs reach row 2, shown as 3/8, and Enter ticks it; a second Enter unticks it.
            Press(Keys.F7, Keys.Down, Keys.Down, Keys.Return);
            Assert.Contains("3/8", Texts);
            Assert.True(Ticked(2));
            Press(Keys.Return);
            Assert.False(Ticked(2));
            // Three Downs from row 2 reach Wind Direction, where Right turns North into East. The
            // next row, Wind Strength, steps by 0.1: from 1 to 1.1, then two Lefts give 0.9.
            Press(Keys.Down, Keys.Down, Keys.Down, Keys.Right);
            Assert.Contains("< East >", Texts);
            Press(Keys.Down, Keys.Right);
            Assert.Contains("< 1.1 >", Texts);
            Press(Keys.Left, Keys.Left);
            Assert.Contains("< 0.9 >", Texts);
        }

        [Fact]
        public void SelectionAndDirectionWrapAndEnterLeavesNumberRowsAlone()
        {
            // Cache lines in order: Affect Player, Affect Trains, Play Sirens, direction index,
            // strength.
            File.WriteAllLines(cachePath, new[] { "False", "True", "False", "6", "1" });
            Start();
            // Up from the first row wraps to 8/8, and Down from the last wraps back to 1/8.
            Press(Keys.F7, Keys.Up);
            Assert.Contains("8/8", Texts);
            Press(Keys.Down);
            Assert.Contains("1/8", Texts);
            Press(Keys.Up, Keys.Up, Keys.Up);
            // Three Ups from row 0 go to rows 7, 6 and 5 (Wind Direction), which shows the cached
            // 6 as a bare number. Right wraps it to North, and Left from North wraps to Down.
            Assert.Contains("< 6 >", Texts);
            Press(Keys.Right);
            Assert.Contains("< North >", Texts);
            Press(Keys.Left);
            Assert.Contains("< Down >", Texts);
            // Enter on Wind Direction, and then on Wind Strength, changes neither value.
            Press(Keys.Right, Keys.Return, Keys.Down, Keys.Return);
            Assert.Contains("< North >", Texts);
            Assert.Contains("< 1 >", Texts);
        }

        [Fact]
        public void WindPushesEveryOtherEntityByDirectionTimesStrengthUntilStopped()
        {
            // Direction 1 is East. The strength uses the current culture's ToString, the form the
            // caching test shows the script writes.
            File.WriteAllLines(cachePath, new[] { "False", "False", "False", "1", 2.5f.ToString() });
            Start();
            // Enter on Start wind blows for ten ticks of East times 2.5, taking every entity but
            // the player to (25, 0, 0). The train reaches it too, so it was unfrozen, since the
            // stub does not move frozen entities.
            Press(Keys.F7, Keys.Return);
            Assert.Equal(Weather.ThunderStorm, World.Weather);
            var others = World.Entities.Where(e => e != Player).ToList();
            Assert.All(others, e => Assert.Equal(new Vector3(25, 0, 0), e.Velocity));
            Assert.All(others, e => Assert.False(e.IsPositionFrozen));
            // Other peds are ragdolled for 3000 ms. With Affect Player off, the player is neither
            // pushed nor ragdolled.
            Assert.All(others.OfType<Ped>(), p => Assert.Equal(3000, p.RagdollDuration));
            Assert.Equal(Vector3.Zero, Player.Velocity);
            Assert.Null(Player.RagdollType);
            // The Down press still adds 25 before Enter on Stop wind ends the wind and sets Clear.
            Press(Keys.Down, Keys.Return);
            Assert.Equal(Weather.Clear, World.Weather);
            // After stopping, weather set from outside stays, and velocities remain at 50.
            World.Weather = Weather.ThunderStorm;
            Press(Keys.Down);
            Assert.Equal(Weather.ThunderStorm, World.Weather);
            Assert.All(others, e => Assert.Equal(new Vector3(50, 0, 0), e.Velocity));
        }

        [Fact]
        public void AffectPlayerPushesThePlayerOrTheVehicleThePlayerSitsIn()
        {
            var car = Car;
            // The player is seated before the start; Affect Player is off by default.
            Player.CurrentVehicle = car;
            Start();
            Press(Keys.F7, Keys.Return);
            // With Affect Player off, the player's car is left alone while the wind blows.
            Assert.Equal(Vector3.Zero, car.Velocity);
            // Two Downs reach Affect Player. Its Enter turns it on, and ten North pushes of 1 take
            // the car, not the seated player, to (0, 10, 0).
            Press(Keys.Down, Keys.Down, Keys.Return);
            Assert.Equal(new Vector3(0, 10, 0), car.Velocity);
            Assert.Equal(Vector3.Zero, Player.Velocity);
            // Once the player is out, the next ten ticks push and ragdoll the player instead.
            Player.CurrentVehicle = null;
            Press(Keys.Down);
            Assert.Equal(new Vector3(0, 10, 0), Player.Velocity);
            Assert.Equal(3000, Player.RagdollDuration);
        }

        [Fact]
        public void AffectTrainsReplacesEachFrozenTrainOnce()
        {
            var train = World.Entities.OfType<Vehicle>().Single(v => v.IsTrain);
            train.Rotation = new Vector3(1, 2, 3);
            train.Velocity = new Vector3(3, 0, 0);
            Start();
            Press(Keys.F7, Keys.Return);
            // Starting the wind, with Affect Trains on by default, adds a replacement train, and
            // the original is hidden without collision.
            var copy = World.Entities.OfType<Vehicle>().Single(v => v.IsTrain && v != train);
            Assert.False(train.IsVisible);
            Assert.False(train.IsCollisionEnabled);
            Assert.Equal(train.Position, copy.Position);
            Assert.Equal(train.Heading, copy.Heading);
            Assert.Equal(train.Rotation, copy.Rotation);
            // Only colours the original had set as custom are carried over: a red primary and no
            // custom secondary.
            Assert.Equal(Color.Red, copy.Mods.CustomPrimaryColor);
            Assert.False(copy.Mods.IsSecondaryColorCustom);
            // The original's (3, 0, 0) plus ten North pushes of 1.
            Assert.Equal(new Vector3(3, 10, 0), copy.Velocity);
            Press(Keys.Down);
            // Later ticks add no third train.
            Assert.Equal(2, World.Entities.OfType<Vehicle>().Count(v => v.IsTrain));
        }

        [Fact]
        public void SirenLoopsWhileWindBlowsAndSirensAreOn()
        {
            File.WriteAllLines(cachePath, new[] { "False", "False", "True", "0", "1" });
            var core = Start();
            // Reads the script's private sirenPlayer field by reflection.
            var siren = (SoundPlayer)core.GetType().GetField("sirenPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(core);
            // Mono's SoundPlayer: a play sets load_completed and clears stopped on a pool thread, Stop sets stopped.
            bool Playing() => (bool)Field("load_completed") && !(bool)Field("stopped");
            object Field(string name) => typeof(SoundPlayer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(siren);
            Press(Keys.F7);
            Assert.False(Playing());
            Press(Keys.Return);
            // SpinUntil waits up to 5 seconds because playback starts on a pool thread; stopping
            // is checked at once.
            Assert.True(SpinWait.SpinUntil(Playing, 5000));
            // Stop wind silences the siren and Start wind restarts it. Four Downs from row 0 reach
            // Play Sirens, and turning it off and on stops and restarts the siren while the wind
            // blows.
            Press(Keys.Down, Keys.Return);
            Assert.False(Playing());
            Press(Keys.Up, Keys.Return);
            Assert.True(SpinWait.SpinUntil(Playing, 5000));
            Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Return);
            Assert.False(Playing());
            Press(Keys.Return);
            Assert.True(SpinWait.SpinUntil(Playing, 5000));
            core.Abort();
            Assert.False(Playing());
        }

        [Fact]
        public void ChoicesAreCachedEveryTickAndRestoredAtTheNextStart()
        {
            Start();
            // Toggles rows 2 to 4 and steps the direction to East and the strength to 1.1; the
            // cache holds these while the menu is still open.
            Press(Keys.F7, Keys.Down, Keys.Down, Keys.Return, Keys.Down, Keys.Return, Keys.Down, Keys.Return,
                Keys.Down, Keys.Right, Keys.Down, Keys.Right);
            Assert.Equal(new[] { "True", "False", "True", "1", 1.1f.ToString() }, File.ReadAllLines(cachePath));
            // A new instance started on the same cache shows all five values again.
            Program.Scripts.Single().Abort();
            Start();
            Press(Keys.F7);
            Assert.Equal(new[] { true, false, true }, new[] { 2, 3, 4 }.Select(Ticked));
            Assert.Contains("< East >", Texts);
            Assert.Contains("< 1.1 >", Texts);
        }

        [Fact]
        public void ConfigSetsKeyTextsGradientAndOffset()
        {
            Start("MenuKey=F9", "MenuTitle=Storm", "MenuDescription=Gusts", "MenuGradientSteps=4", "MenuGradientLeftR=10",
                "MenuGradientLeftG=20", "MenuGradientLeftB=30", "MenuGradientLeftA=40", "MenuGradientRightR=50",
                "MenuGradientRightG=60", "MenuGradientRightB=70", "MenuGradientRightA=80",
                "MenuOffsetX=96", "ResX=960", "MenuOffsetY=54", "ResY=540");
            Press(Keys.F7);
            // After the move to F9, F7 opens nothing.
            Assert.Empty(Function.Drawn);
            Press(Keys.F9);
            // The description takes the version line's place.
            Assert.Equal(new[] { "Storm", "Storm", "Gusts" }, Texts.Take(3));
            Assert.Equal(4, TitleBox.Count);
            // The first band has the left colour and the last the right.
            Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { TitleBox[0].R, TitleBox[0].G, TitleBox[0].B, TitleBox[0].A });
            Assert.Equal(new[] { 50, 60, 70, 80 }, new[] { TitleBox[3].R, TitleBox[3].G, TitleBox[3].B, TitleBox[3].A });
            // 96 of 960 and 54 of 540 are each 0.1 of the screen.
            Assert.Equal(0.115f, Text("Start wind").X, 4);
            Assert.Equal(0.265f, Text("Start wind").Y, 4);
            Program.Scripts.Single().Abort();
            // Earlier lines stay, so F9 is still the key; with IsMenu=False nothing is drawn.
            Start("IsMenu=False");
            Press(Keys.F9, Keys.Return);
            Assert.Empty(Function.Drawn);
        }

        [Fact]
        public void ConfigIgnoresSpacedKeysAndBadValuesAndTakesOneCharacterKeys()
        {
            // A one-character key works. The spaced key is ignored, so the default title stays.
            // The bad second value leaves 4, and "no" does not remove Reload Config.
            Start("MenuKey=A", " MenuTitle = Spaced", "MenuGradientSteps=4", "MenuGradientSteps=many", "IsConfigReloadable=no");
            Press(Keys.A);
            Assert.Equal("SuperwindV", Texts[0]);
            Assert.Equal(4, TitleBox.Count);
            Assert.Contains("Reload Config", Texts);
        }

        [Fact]
        public void ReloadConfigRebuildsTheMenuKeepsTheValuesAndReopensIt()
        {
            Start();
            // Reopening keeps the selection on row 2, which stays ticked.
            Press(Keys.F7, Keys.Down, Keys.Down, Keys.Return, Keys.Back, Keys.F7);
            File.AppendAllLines(configPath, new[] { "MenuTitle=Reloaded" });
            // Three Ups from row 2 wrap to Reload Config (row 7). The reload applies the new
            // title, reopens the menu at 1/8 and keeps the ticks.
            Press(Keys.Up, Keys.Up, Keys.Up, Keys.Return);
            Assert.Equal("Reloaded", Texts[0]);
            Assert.Contains("1/8", Texts);
            Assert.True(Ticked(2));
            File.AppendAllLines(configPath, new[] { "IsConfigReloadable=False" });
            // Up from row 0 wraps to Reload Config again; this reload drops that row, leaving
            // seven.
            Press(Keys.Up, Keys.Return);
            Assert.Contains("1/7", Texts);
            Assert.DoesNotContain("Reload Config", Texts);
        }

        [Fact]
        public void MenuLibraryOpensSubmenusGoesBackRaisesChangesAndTakesColours()
        {
            // Drives the mod's menu classes directly: a pool, a main menu and a child whose parent
            // is main.
            var pool = new MenuPool();
            var main = new Menu { MenuTitle = "Main" };
            var child = new Menu();
            pool.AddMenu(main);
            pool.AddMenu(child);
            pool.Main = main;
            pool.SwitchMenu(main);
            child.AddParentMenu(main);
            child.AddItem(new MenuItem("Child row", null));
            main.AddItem(new MenuItem("Open child", child.SwitchCurrentToThis, UIItemMode.Submenu));
            var strength = new MenuItem("Strength", null, UIItemMode.Float);
            float seen = 0;
            strength.OnValueChanged += (sender, e) => seen = ((MenuItem)sender).Float;
            main.AddItem(strength);
            main.SetMenuTitleColor(new IntColor(1, 2, 3, 4));
            // Each key goes to both menus, then ten ProcessMenus frames run, with Drawn cleared
            // before each as in Program.Press.
            void Key(Keys key)
            {
                main.OnKeyDown(new KeyEventArgs(key));
                child.OnKeyDown(new KeyEventArgs(key));
                for (int i = 0; i < 10; i++)
                {
                    Function.Drawn.Clear();
                    pool.ProcessMenus();
                }
            }
            Key(Keys.F7);
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { Text("Main").R, Text("Main").G, Text("Main").B, Text("Main").A });
            Key(Keys.Down);
            // Down reaches Strength, and Right raises OnValueChanged with 0.1.
            Key(Keys.Right);
            Assert.Equal(0.1f, seen);
            Key(Keys.Up);
            // Up returns to Open child, Enter shows the child, and Back returns to main.
            Key(Keys.Return);
            Assert.Contains("Child row", Texts);
            Key(Keys.Back);
            Assert.Contains("Open child", Texts);
        }
    }
}
