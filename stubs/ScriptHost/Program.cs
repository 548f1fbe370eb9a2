// Stand-in for the game and its script hook: loads the mod's assembly, creates each Script in it,
// and plays a small world. Each key name read from standard input (one a line, as in Keys) is
// raised as KeyDown, followed by 10 ticks; then it prints what the last frame drew and the world.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace ScriptHost
{
    public static class Program
    {
        public static List<Script> Scripts = new List<Script>();

        public static int Main()
        {
            try
            {
                BuildWorld();
                Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV.dll"));
                Console.Write(Report());
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    if (line.Trim() == "") continue;
                    Console.WriteLine("== key " + line.Trim());
                    Press((Keys)Enum.Parse(typeof(Keys), line.Trim(), true));
                    Console.Write(Report());
                }
                foreach (var script in Scripts) script.Abort();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>The player on foot, two peds, a car, and a frozen train with a custom primary colour.</summary>
        public static void BuildWorld()
        {
            World.Entities.Clear();
            World.Weather = Weather.Clear;
            Game.Player.Character = new Ped { Model = new Model("player") };
            var train = new Vehicle { Model = new Model("freight", true), Position = new Vector3(40, 0, 0), Heading = 90, IsPositionFrozen = true };
            train.Mods.CustomPrimaryColor = Color.Red;
            World.Entities.AddRange(new Entity[] { Game.Player.Character,
                new Ped { Model = new Model("ped"), Position = new Vector3(5, 0, 0) },
                new Ped { Model = new Model("ped"), Position = new Vector3(0, 5, 0) },
                new Vehicle { Model = new Model("car"), Position = new Vector3(10, 10, 0) }, train });
        }

        /// <summary>Creates each Script subclass in the assembly through its parameterless constructor.</summary>
        public static void Load(string path)
        {
            Scripts = Assembly.LoadFrom(path).GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract)
                .Select(t => (Script)Activator.CreateInstance(t)).ToList();
        }

        public static void Press(Keys key)
        {
            foreach (var script in Scripts) script.RaiseKeyDown(key);
            for (int i = 0; i < 10; i++)
            {
                Function.Drawn.Clear();
                foreach (var script in Scripts) script.RaiseTick();
            }
        }

        public static string Report()
        {
            var report = new StringBuilder("frame:\n");
            foreach (var drawing in Function.Drawn) report.Append("  " + drawing + "\n");
            foreach (var sound in Function.Sounds) report.Append("sound: " + sound + "\n");
            foreach (var message in Notification.Shown) report.Append("notification: " + message + "\n");
            Function.Sounds.Clear();
            Notification.Shown.Clear();
            report.Append("weather: " + World.Weather + "\n");
            foreach (var e in World.Entities)
            {
                var ped = e as Ped;
                report.Append($"{e.Model.Name}{(e == Game.Player.Character ? " (player)" : "")} at {e.Position} velocity {e.Velocity} frozen {e.IsPositionFrozen} visible {e.IsVisible} collision {e.IsCollisionEnabled}"
                    + (e is Vehicle v ? $" colour {(v.Mods.IsPrimaryColorCustom ? v.Mods.CustomPrimaryColor.Name : v.Mods.PrimaryColor.ToString())}" : "")
                    + (ped?.RagdollType != null ? $" ragdoll {ped.RagdollDuration} ms {ped.RagdollType}" : "") + "\n");
            }
            return report.ToString();
        }
    }
}
