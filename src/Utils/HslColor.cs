/*
 * Converts a "#RRGGBB" colour to hue in degrees, saturation and lightness, moves the lightness by
 * a fixed 0.2 and converts back. Hue and saturation are set once in the constructor; only
 * lightness changes, kept within 0 to 1.
 */
using System;
using System.Globalization;

namespace Scada.WebEngine.WebLogic.Utils
{
    /// <summary>
    /// A colour as hue, saturation and lightness, made lighter or darker by one fixed step.
    /// </summary>
    internal class HslColor
    {
        private const double LightnessStep = 0.2;

        private readonly double _hue;
        private readonly double _saturation;
        private double _lightness;

        /// <param name="rgbHexString">The colour as "#RRGGBB".</param>
        internal HslColor(string rgbHexString)
        {
            // TrimStart removes any leading '#'; a non-hex string throws FormatException.
            var rgb = int.Parse(rgbHexString.TrimStart('#'), NumberStyles.HexNumber);
            double r = ((rgb >> 16) & 0xFF) / 255d, g = ((rgb >> 8) & 0xFF) / 255d, b = (rgb & 0xFF) / 255d;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), delta = max - min;

            _lightness = (max + min) / 2;
            // For a grey, hue and saturation stay 0 and only lightness is kept, which also avoids
            // dividing by zero below.
            if (delta == 0)
                return;

            _saturation = delta / (1 - Math.Abs(2 * _lightness - 1));
            // Adding 6 before % 6 keeps the red-sector hue non-negative when b is greater than g.
            if (max == r)
                _hue = 60 * (((g - b) / delta + 6) % 6);
            else if (max == g)
                _hue = 60 * ((b - r) / delta + 2);
            else
                _hue = 60 * ((r - g) / delta + 4);
        }

        internal void CalculateLighterColor()
        {
            // Example: "#FF0000" has lightness 0.5, saturation 1 and hue 0; one step gives 0.7,
            // then chroma 0.6, m 0.4 and "#FF6666".
            _lightness = Math.Min(1, _lightness + LightnessStep);
        }

        internal void CalculateDarkerColor()
        {
            _lightness = Math.Max(0, _lightness - LightnessStep);
        }

        internal string ToRgbHexString()
        {
            var chroma = (1 - Math.Abs(2 * _lightness - 1)) * _saturation;
            var x = chroma * (1 - Math.Abs(_hue / 60 % 2 - 1));
            var m = _lightness - chroma / 2;
            double r = 0, g = 0, b = 0;
            // Picks the 60-degree sector of the hue, which decides which channel takes chroma and
            // which takes x.
            switch ((int)(_hue / 60) % 6)
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        private static int ToByte(double value)
        {
            // Math.Round rounds midpoints to even, so 0.4 * 255 = 102 becomes 0x66.
            return (int)Math.Round(value * 255);
        }
    }
}
