// Stand-in for the game's script API (GTA.Native): instead of calling the game, Function.Call
// records what a frame draws and which frontend sounds play.
using System;
using System.Collections.Generic;

namespace GTA.Native
{
    public enum Hash
    {
        PLAY_SOUND_FRONTEND,
        DISABLE_CONTROL_ACTION,
        REQUEST_STREAMED_TEXTURE_DICT,
        HAS_STREAMED_TEXTURE_DICT_LOADED,
        DRAW_SPRITE,
        DRAW_RECT,
        SET_TEXT_SCALE,
        SET_TEXT_COLOUR,
        SET_TEXT_CENTRE,
        SET_TEXT_OUTLINE,
        SET_TEXT_FONT,
        BEGIN_TEXT_COMMAND_DISPLAY_TEXT,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        END_TEXT_COMMAND_DISPLAY_TEXT
    }

    /// <summary>A rectangle, sprite or text drawn. A text's Width and Height are its scale.</summary>
    public class Drawing
    {
        public string Kind = "text", Text;
        public float X, Y, Width, Height;
        public int R, G, B, A, Font;
        public bool Centre, Outline;

        public override string ToString() => Kind == "text"
            ? $"text \"{Text}\" at ({X:0.####}, {Y:0.####}) scale {Width:0.##} colour {R},{G},{B},{A} font {Font}{(Centre ? " centred" : "")}{(Outline ? " outlined" : "")}"
            : $"{Kind} {Text}at ({X:0.####}, {Y:0.####}) size {Width:0.####}x{Height:0.####} colour {R},{G},{B},{A}";
    }

    public static class Function
    {
        /// <summary>What the current frame drew; the host clears it before each tick.</summary>
        public static readonly List<Drawing> Drawn = new List<Drawing>();
        /// <summary>Frontend sounds played, oldest first; the host prints and clears it.</summary>
        public static readonly List<string> Sounds = new List<string>();
        static readonly HashSet<string> loadedTextureDicts = new HashSet<string>();
        static Drawing text = new Drawing();

        public static void Call(Hash hash, params object[] args) => Call<object>(hash, args);

        /// <summary>
        /// Hashes without a case here, such as DISABLE_CONTROL_ACTION, do nothing, and every call
        /// returns default(T) except HAS_STREAMED_TEXTURE_DICT_LOADED.
        /// </summary>
        public static T Call<T>(Hash hash, params object[] args)
        {
            float F(int i) => Convert.ToSingle(args[i]);
            int I(int i) => Convert.ToInt32(args[i]);
            switch (hash)
            {
                case Hash.PLAY_SOUND_FRONTEND: Sounds.Add((string)args[1]); break;
                case Hash.REQUEST_STREAMED_TEXTURE_DICT: loadedTextureDicts.Add((string)args[0]); break;
                // A dictionary counts as loaded as soon as it is requested, whereas the game
                // streams it in over later frames.
                case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED: return (T)(object)loadedTextureDicts.Contains((string)args[0]);
                case Hash.DRAW_RECT:
                    Drawn.Add(new Drawing { Kind = "rect", X = F(0), Y = F(1), Width = F(2), Height = F(3), R = I(4), G = I(5), B = I(6), A = I(7) });
                    break;
                case Hash.DRAW_SPRITE:
                    Drawn.Add(new Drawing { Kind = "sprite", Text = args[0] + "/" + args[1] + " ", X = F(2), Y = F(3), Width = F(4), Height = F(5), R = I(7), G = I(8), B = I(9), A = I(10) });
                    break;
                case Hash.SET_TEXT_SCALE: text.Width = F(0); text.Height = F(1); break;
                case Hash.SET_TEXT_COLOUR: text.R = I(0); text.G = I(1); text.B = I(2); text.A = I(3); break;
                case Hash.SET_TEXT_CENTRE: text.Centre = (bool)args[0]; break;
                case Hash.SET_TEXT_OUTLINE: text.Outline = true; break;
                case Hash.SET_TEXT_FONT: text.Font = I(0); break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME: text.Text = (string)args[0]; break;
                case Hash.END_TEXT_COMMAND_DISPLAY_TEXT:
                    text.X = F(0); text.Y = F(1);
                    Drawn.Add(text);
                    text = new Drawing();
                    break;
            }
            return default(T);
        }
    }
}
