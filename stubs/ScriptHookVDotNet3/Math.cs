// Stand-in for the game's script API (GTA.Math): only the members the mod calls.
namespace GTA.Math
{
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
    }

    /// <summary>
    /// Unlike ScriptHookVDotNet's Vector3, this one has no subtraction, Length or Normalize.
    /// </summary>
    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero => new Vector3(0, 0, 0);
        public static Vector3 WorldNorth => new Vector3(0, 1, 0);
        public static Vector3 WorldEast => new Vector3(1, 0, 0);
        public static Vector3 WorldSouth => new Vector3(0, -1, 0);
        public static Vector3 WorldWest => new Vector3(-1, 0, 0);
        public static Vector3 WorldUp => new Vector3(0, 0, 1);
        public static Vector3 WorldDown => new Vector3(0, 0, -1);

        public static Vector3 operator *(Vector3 v, float scale) => new Vector3(v.X * scale, v.Y * scale, v.Z * scale);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public override string ToString() => $"({X:0.##}, {Y:0.##}, {Z:0.##})";
    }
}
