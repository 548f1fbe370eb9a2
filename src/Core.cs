/*
 * Runs a wind effect as a game script. The constructor restores five settings from cache.cac,
 * reads config.ini, builds the menu when it is enabled, and hooks the tick, key and abort events.
 * Each tick processes the menu, starts or stops a looping siren when the wind or siren switch
 * changes, and applies wind through SimulateWind while it is on. It then writes the settings back
 * to the cache. The menu items are fields created once, so their values survive menu rebuilds and
 * drive both the simulation and the cache.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Forms;

namespace SuperwindV
{
    class Core : Script
    {
        MenuPool pool;
        Menu main;
        MenuItem affectPlayer;
        MenuItem affectTrains;
        MenuItem playSirens;
        MenuItem windDirection;
        MenuItem windStrength;

        bool isWindActive;
        /// <summary>
        /// One setting per line, in the order the constructor reads and Loop writes; both orders
        /// must stay in step.
        /// </summary>
        string cachepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV", "cache.cac");
        SoundPlayer sirenPlayer;
        bool wasMenuActive;
        Vector3 windDir = Vector3.WorldNorth;
        bool wereSirensOn = false;
        bool wasWindActive = false;
        public Core()
        {
            affectPlayer = new MenuItem("Affect Player", null, UIItemMode.Bool);
            affectTrains = new MenuItem("Affect Trains", null, UIItemMode.Bool);
            playSirens = new MenuItem("Play Sirens", null, UIItemMode.Bool);
            windDirection = new MenuItem("Wind Direction", null, UIItemMode.Int);
            windStrength = new MenuItem("Wind Strength", null, UIItemMode.Float);
            windDirection.isIntEnum = true;
            windDirection.minValue = 0;
            windDirection.maxValue = 5;
            windDirection.IntToEnumNames = new string[] { "North", "East", "South", "West", "Up", "Down" };
            windDirection.offsetX = -0.025f;
            // The file needs at least five lines; a short or malformed file makes the index or
            // Parse throw here. float.Parse and ToString both use the current culture, so values
            // round-trip on the same machine.
            if (File.Exists(cachepath))
            {
                string[] caches = File.ReadAllLines(cachepath);
                affectPlayer.Bool = bool.Parse(caches[0]);
                affectTrains.Bool = bool.Parse(caches[1]);
                playSirens.Bool = bool.Parse(caches[2]);
                windDirection.Int = int.Parse(caches[3]);
                windStrength.Float = float.Parse(caches[4]);
            }
            else
            {
                // Without a cache, trains are affected and the wind blows North at strength 1; the
                // other two switches keep the MenuItem's initial value.
                affectTrains.Bool = true;
                windDirection.Int = 0;
                windStrength.Float = 1;
            }

            // Read first so this check sees IsMenu from config.ini; ReloadMenu reads it again.
            Config.Read();
            if (Config.IsMenu)
            {
                ReloadMenu();
            }
            Tick += Loop;
            KeyDown += KeyStroke;
            Aborted += OnAbort;

            // создаём плеер
            string sirenPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV", "siren2.wav");
            // Without the WAV, sirenPlayer stays null and UpdateSiren returns at once, so the
            // script runs silently.
            if (File.Exists(sirenPath))
            {
                sirenPlayer = new SoundPlayer(sirenPath);
            }
            else
            {
                Notification.Show("siren2.wav not found at: " + sirenPath);
            }
        }

        void ReloadMenu()
        {
            Config.Read();
            // Each call builds a new pool and menu but adds the same MenuItem instances. Toggles
            // and values therefore survive a reload, while the key, colours, title and offset come
            // from the fresh read.
            pool = new MenuPool();
            main = new Menu();
            main.ToggleKey = Config.MenuKey;
            main.isGradient = true;
            main.GradientColor1 = Config.GradientColor1;
            main.GradientColor2 = Config.GradientColor2;
            main.GradientSteps = Config.MenuGradientSteps;
            main.offset = Config.MenuOffset;
            main.MenuTitle = Config.MenuTitle;
            main.Description = Config.MenuDescription;
            // These actions only set the flag; Loop sees the change on its next tick and handles
            // the siren and weather.
            main.AddItem(new MenuItem("Start wind", () => isWindActive = true));
            main.AddItem(new MenuItem("Stop wind", () => isWindActive = false));
            main.AddItem(affectPlayer);
            main.AddItem(affectTrains);
            main.AddItem(playSirens);
            main.AddItem(windDirection);
            main.AddItem(windStrength);
            if (Config.IsConfigReloadable) main.AddItem(new MenuItem("Reload Config", ReloadMenu));
            pool.AddMenu(main);
            pool.Main = main;
            pool.SwitchMenu(main);
            // Reopens the menu after a rebuild if the last key left it open. The script
            // waits 200 ms first.
            if (wasMenuActive)
            {
                Wait(200);
                pool.IsActive = true; 
            }
        }

        void Loop(object sender, EventArgs e)
        {
            // pool is null when IsMenu was false at startup; the settings then stay as restored
            // from the cache.
            pool?.ProcessMenus();

            // Each check compares against the last seen value, so UpdateSiren runs only on a
            // change. wereSirensOn starts false, so a cache with sirens on triggers one call on
            // the first tick, which stops the player while the wind is off.
            if(wereSirensOn != playSirens.Bool)
            {
                UpdateSiren();
                wereSirensOn = playSirens.Bool;
            }
            if(wasWindActive != isWindActive)
            {
                UpdateSiren();
                wasWindActive = isWindActive;
                // Weather goes to Clear once, on the tick the wind turns off; SimulateWind sets
                // ThunderStorm on every tick while it is on.
                if(!wasWindActive) World.Weather = Weather.Clear;
            }

            if (isWindActive) SimulateWind();

            List<string> caches = new List<string>();
            caches.Add(affectPlayer.Bool.ToString());
            caches.Add(affectTrains.Bool.ToString());
            caches.Add(playSirens.Bool.ToString());
            caches.Add(windDirection.Int.ToString());
            caches.Add(windStrength.Float.ToString());
            // Rewritten on every tick, so the next script load restores the latest values.
            File.WriteAllLines(cachepath, caches);
        }

        void SimulateWind()
        {
            // The unit vector is chosen afresh each tick before scaling, so strength does not
            // compound: index 1 with strength 2.5 gives (2.5, 0, 0). The menu limits the index to
            // 0–5, one per case.
            switch (windDirection.Int)
            {
                case 0:
                    windDir = Vector3.WorldNorth;
                    break;
                case 1:
                    windDir = Vector3.WorldEast;
                    break;
                case 2:
                    windDir = Vector3.WorldSouth;
                    break;
                case 3:
                    windDir = Vector3.WorldWest;
                    break;
                case 4:
                    windDir = Vector3.WorldUp;
                    break;
                case 5:
                    windDir = Vector3.WorldDown;
                    break;
            }
            
            windDir *= windStrength.Float;

            World.Weather = Weather.ThunderStorm;

            // Trains are replaced before the loop below unfreezes them, while they still count as frozen.
            if (affectTrains.Bool)
            {
                // Замена поездов моделью
                foreach (var v in World.GetAllVehicles())
                {
                    if (v.IsTrain)
                    {
                        // Hiding the original and disabling its collision makes this test fail for
                        // it on later ticks, so each frozen train is copied once, keeping model,
                        // pose, colours and velocity.
                        if (v.IsPositionFrozen && v.IsVisible && v.IsCollisionEnabled)
                        {
                            Vehicle replacement = World.CreateVehicle(v.Model, v.Position, v.Heading);
                            replacement.Rotation = v.Rotation;

                            if (v.Mods.IsPrimaryColorCustom)
                                replacement.Mods.CustomPrimaryColor = v.Mods.CustomPrimaryColor;
                            else
                                replacement.Mods.PrimaryColor = v.Mods.PrimaryColor;

                            if (v.Mods.IsSecondaryColorCustom)
                                replacement.Mods.CustomSecondaryColor = v.Mods.CustomSecondaryColor;
                            else
                                replacement.Mods.SecondaryColor = v.Mods.SecondaryColor;

                            replacement.Velocity = v.Velocity;

                            v.IsVisible = false;
                            v.IsCollisionEnabled = false;
                        }
                    }
                }
            }

            // Every entity except the player and the player's vehicle is unfrozen and pushed with
            // the same force each tick, with zero offset. On foot, CurrentVehicle is null, so only
            // the ped is excluded.
            foreach (var t in World.GetAllEntities())
            { 
                if (t != Game.Player.Character && t != Game.Player.Character.CurrentVehicle)
                {
                    t.IsPositionFrozen = false;
                    t.ApplyForce(windDir, Vector3.Zero, ForceType.MaxForceRot2);
                }
            }

            if (affectPlayer.Bool)
            {
                // The force goes to the player's vehicle when they are in one, otherwise to the
                // ped.
                if (Game.Player.Character.CurrentVehicle != null)
                {
                    Game.Player.Character.CurrentVehicle.ApplyForce(windDir, Vector3.Zero, ForceType.MaxForceRot2);
                }

                else
                {
                    Game.Player.Character.ApplyForce(windDir, Vector3.Zero, ForceType.MaxForceRot2);
                }
            }

            // Рагдолл для педов
            foreach (var p in World.GetAllPeds())
            {
                if (p != Game.Player.Character)
                {
                    // The 3000 ms ragdoll is requested again on every tick while the wind runs.
                    p.Ragdoll(3000, RagdollType.Normal);
                }
                // This check sits inside the ped loop, so the player's ragdoll call repeats once
                // per ped listed.
                if (affectPlayer.Bool)
                {
                    Game.Player.Character.Ragdoll(3000, RagdollType.Normal);
                }
            }
        }
        /// <summary>
        /// Every key goes to the menu. wasMenuActive then follows whether the menu key or Back left
        /// the menu open, which ReloadMenu uses to decide whether to reopen.
        /// </summary>
        void KeyStroke(object sender, KeyEventArgs e)
        {
            // main is null when the menu was never built, so keys then have no effect.
            main?.OnKeyDown(e);
            wasMenuActive = pool?.IsActive == true;
        }

        void UpdateSiren()
        {
            if (sirenPlayer == null) return;

            // Wind off silences the siren whatever playSirens says.
            if (!isWindActive)
            {
                try { sirenPlayer.Stop(); } catch { }
                return;
            }

            if (playSirens.Bool)
            {
                // A load or play failure shows a notification instead of escaping the tick
                // handler.
                try { sirenPlayer.PlayLooping(); }
                catch (Exception ex) { Notification.Show("Error playing siren: " + ex.Message); }
            }
            else
            {
                try { sirenPlayer.Stop(); }
                catch { }
            }
        }

        void OnAbort(object sender, EventArgs e)
        {
           
            // Clearing the field makes any later UpdateSiren return early.
            sirenPlayer?.Stop();
            sirenPlayer = null;
        }

    }

    public class IntColor
    {
        public int R;
        public int G;
        public int B;
        public int A;

        /// <summary>
        /// Uses the first four elements as R, G, B, A; the array needs at least four, and extras
        /// are ignored.
        /// </summary>
        public IntColor(int[] rgba)
        {
            R = rgba[0];
            G = rgba[1];
            B = rgba[2];
            A = rgba[3];
        }
        public IntColor(int R, int G,int B,int A)
        {
            this.R = R;
            this.G = G;
            this.B = B;
            this.A = A;
        }
        public static implicit operator IntColor(int[] value)
        {
            return new IntColor(value);
        }
        /// <summary>
        /// Lets a tuple such as (100, 200, 255, 255) stand wherever an IntColor is expected.
        /// </summary>
        public static implicit operator IntColor((int, int, int, int) value)
        {
            return new IntColor(value.Item1, value.Item2, value.Item3, value.Item4);
        }
    }
}
