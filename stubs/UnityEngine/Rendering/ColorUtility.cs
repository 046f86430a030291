// Stand-in for UnityEngine.ColorUtility: parses HTML colour strings (#RGB, #RGBA, #RRGGBB, #RRGGBBAA and the engine's colour names).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "red", "#FF0000" }, { "cyan", "#00FFFF" }, { "blue", "#0000FF" }, { "darkblue", "#0000A0" }, { "lightblue", "#ADD8E6" },
            { "purple", "#800080" }, { "yellow", "#FFFF00" }, { "lime", "#00FF00" }, { "fuchsia", "#FF00FF" }, { "white", "#FFFFFF" },
            { "silver", "#C0C0C0" }, { "grey", "#808080" }, { "black", "#000000" }, { "orange", "#FFA500" }, { "brown", "#A52A2A" },
            { "maroon", "#800000" }, { "green", "#008000" }, { "olive", "#808000" }, { "navy", "#000080" }, { "teal", "#008080" },
            { "aqua", "#00FFFF" }, { "magenta", "#FF00FF" },
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string hex;
            if (names.TryGetValue(htmlString.ToLowerInvariant(), out hex)) htmlString = hex;
            if (htmlString[0] != '#') return false;
            var h = htmlString.Substring(1);
            if (h.Length == 3 || h.Length == 4)
            {
                var wide = "";
                foreach (var ch in h) wide += new string(ch, 2);
                h = wide;
            }
            if (h.Length == 6) h += "FF";
            uint v;
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
