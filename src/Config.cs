/*
 * Loads menu and key settings from SuperwindV\config.ini into static fields that other code reads
 * directly. Read matches each key=value line against known keys and overwrites a field only when
 * its value parses. It then builds two gradient colours and a screen-relative menu offset from the
 * final values. The fields are static and never reset, so a later Read layers the file over what
 * the previous one left: a key removed from the file keeps its last value rather than its default.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GTA.Math;

namespace SuperwindV
{
    public static class Config
    {
        /// <summary>
        /// Read does not check that this file exists; File.ReadAllLines raises
        /// FileNotFoundException when it is absent.
        /// </summary>
        private static string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuperwindV", "config.ini");

        public static bool IsConfigReloadable = true;
        public static bool IsMenu = true;
        public static Keys MenuKey = Keys.F7;
        public static int MenuOffsetX = 0;
        public static int MenuOffsetY = 0;
        public static int ResX = 1920;
        public static int ResY = 1080;
        public static int MenuGradientLeftR = 100;
        public static int MenuGradientLeftG = 200;
        public static int MenuGradientLeftB = 255;
        public static int MenuGradientLeftA = 255;
        public static int MenuGradientRightR = 50;
        public static int MenuGradientRightG = 255;
        public static int MenuGradientRightB = 255;
        public static int MenuGradientRightA = 255;
        public static int MenuGradientSteps = 150;
        public static string MenuTitle = "SuperwindV";
        public static string MenuDescription = "VERSION 1.0.0";
        /// <summary>
        /// These three are set only at the end of Read, so until Read has run once the colours are
        /// null and the offset is a zero vector.
        /// </summary>
        public static IntColor GradientColor1;
        public static IntColor GradientColor2;
        public static Vector2 MenuOffset;

        public static void Read()
        {
            foreach (var item in File.ReadAllLines(path))
            {
                // Splitting on every '=' keeps only lines with exactly one, so lines without '='
                // and values containing '=', such as a title "A=B", are skipped. Keys are not
                // trimmed and comparison is case-sensitive, so "ResX = 1920" yields the key "ResX
                // " and matches nothing.
                string[] split = item.Split('=');
                if (split.Length == 2)
                {
                    if (split[0] == "ResX")
                    {
                        // A numeric key keeps its previous value when TryParse fails, and a key
                        // repeated later in the file overwrites the earlier one.
                        if (int.TryParse(split[1], out int val)) { ResX = val; }
                    }
                    if (split[0] == "ResY")
                    {
                        if (int.TryParse(split[1], out int val)) { ResY = val; }
                    }

                    if (split[0] == "MenuTitle")
                    {
                        // Text values are taken verbatim, including surrounding spaces or an empty
                        // string.
                        MenuTitle = split[1];
                    }
                    if (split[0] == "MenuDescription")
                    {
                        MenuDescription = split[1];
                    }
                    if (split[0] == "MenuGradientSteps")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientSteps = val; }
                    }
                    if (split[0] == "MenuGradientLeftR")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientLeftR = val; }
                    }
                    if (split[0] == "MenuGradientLeftG")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientLeftG = val; }
                    }
                    if (split[0] == "MenuGradientLeftB")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientLeftB = val; }
                    }
                    if (split[0] == "MenuGradientLeftA")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientLeftA = val; }
                    }
                    if (split[0] == "MenuGradientRightR")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientRightR = val; }
                    }
                    if (split[0] == "MenuGradientRightG")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientRightG = val; }
                    }
                    if (split[0] == "MenuGradientRightB")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientRightB = val; }
                    }
                    if (split[0] == "MenuGradientRightA")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuGradientRightA = val; }
                    }
                    if (split[0] == "MenuOffsetX")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuOffsetX = val; }
                    }
                    if (split[0] == "MenuOffsetY")
                    {
                        if (int.TryParse(split[1], out int val)) { MenuOffsetY = val; }
                    }
                    if (split[0] == "IsConfigReloadable")
                    {
                        // bool.TryParse ignores letter case, so "True" and "FALSE" both work.
                        if (bool.TryParse(split[1], out bool val)) { IsConfigReloadable = val; }
                    }
                    if (split[0] == "IsMenu")
                    {
                        if (bool.TryParse(split[1], out bool val)) { IsMenu = val; }
                    }
                    if (split[0] == "MenuKey")
                    {
                        // A one-character value is cast from its character code: "M" is 77, which
                        // is Keys.M, but "a" is 97, which is Keys.NumPad1. Longer values try the
                        // function-key names below, and anything else leaves MenuKey unchanged.
                        if (char.TryParse(split[1], out char val)) { MenuKey = (Keys)val; }
                        else
                        {
                            if (split[1] == "F1") MenuKey = Keys.F1;
                            else if (split[1] == "F2") MenuKey = Keys.F2;
                            else if (split[1] == "F3") MenuKey = Keys.F3;
                            else if (split[1] == "F4") MenuKey = Keys.F4;
                            else if (split[1] == "F5") MenuKey = Keys.F5;
                            else if (split[1] == "F6") MenuKey = Keys.F6;
                            else if (split[1] == "F7") MenuKey = Keys.F7;
                            else if (split[1] == "F8") MenuKey = Keys.F8;
                            else if (split[1] == "F9") MenuKey = Keys.F9;
                            else if (split[1] == "F10") MenuKey = Keys.F10;
                            else if (split[1] == "F11") MenuKey = Keys.F11;
                            else if (split[1] == "F12") MenuKey = Keys.F12;
                            else if (split[1] == "F13") MenuKey = Keys.F13;
                            else if (split[1] == "F14") MenuKey = Keys.F14;
                            else if (split[1] == "F15") MenuKey = Keys.F15;
                            else if (split[1] == "F16") MenuKey = Keys.F16;
                            else if (split[1] == "F17") MenuKey = Keys.F17;
                            else if (split[1] == "F18") MenuKey = Keys.F18;
                            else if (split[1] == "F19") MenuKey = Keys.F19;
                            else if (split[1] == "F20") MenuKey = Keys.F20;
                            else if (split[1] == "F21") MenuKey = Keys.F21;
                            else if (split[1] == "F22") MenuKey = Keys.F22;
                            else if (split[1] == "F23") MenuKey = Keys.F23;
                            else if (split[1] == "F24") MenuKey = Keys.F24;
                        }
                    }
                }
            }
            // Built after the loop, so each colour uses the last value read for every channel,
            // whatever order the keys appear in.
            GradientColor1 = new IntColor(MenuGradientLeftR, MenuGradientLeftG, MenuGradientLeftB, MenuGradientLeftA);
            GradientColor2 = new IntColor(MenuGradientRightR, MenuGradientRightG, MenuGradientRightB, MenuGradientRightA);
            // Pixel offsets become screen fractions: MenuOffsetX 96 over ResX 1920 gives 0.05. The
            // cast makes this float division, so a zero resolution gives infinity or NaN rather
            // than an exception.
            MenuOffset = new Vector2((float)MenuOffsetX / ResX, (float)MenuOffsetY / ResY);
        }
    }
}
