// Stand-in for the game's script API (GTA.UI): notifications are recorded instead of shown.
using System.Collections.Generic;

namespace GTA.UI
{
    public enum Font
    {
        HouseScript = 1,
        ChaletComprimeCologne = 4
    }

    public static class Notification
    {
        /// <summary>Every message shown, oldest first; the host prints and clears it.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static void Show(string message) => Shown.Add(message);
    }
}
