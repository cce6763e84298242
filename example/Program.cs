/*
 * For each character of the first argument, prints four GlyphMetrics results at 96 by 96 dpi,
 * using an optional font family (second argument) and size (third argument).
 */
using System;
using System.Drawing;

namespace GlyphMetrics
{
    class Program
    {
        static void Main(string[] args)
        {
            GlyphMetrics gm = new GlyphMetrics();
            using (Font font = new Font(args.Length > 1 ? args[1] : "DejaVu Sans", args.Length > 2 ? float.Parse(args[2]) : 12))
            {
                foreach (Char c in args[0])
                {
                    // The returned SizeF is printed as two values: its Width as above and its
                    // Height as height.
                    SizeF minMax = gm.GetMinMax(c, font, 96, 96);
                    Console.WriteLine("{0}: above {1}, height {2}, width {3}, below {4}",
                        c, minMax.Width, minMax.Height, gm.GetWidth(c, font, 96, 96), gm.GetValues(c, font, 96, 96));
                }
            }
        }
    }
}
