/*
 * Measures one character of a GDI+ Font by calling the Win32 GDI function GetGlyphOutline and
 * reading the GLYPHMETRICS it fills. Each public method runs the same sequence: build an identity
 * MAT2, create a 1x1 bitmap at the requested resolution, take its device context, select an HFONT
 * made from the Font, query the glyph, then restore the context and free handles in a finally
 * block. The methods differ only in which metric fields they return. No state is kept between
 * calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GlyphMetrics
{
    public class GlyphMetrics
    {
        /// <summary>
        /// With cbBuffer 0 and lpvBuffer null, no outline data is copied, but lpgm is still filled,
        /// and lpgm is all these methods read.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern uint GetGlyphOutline(
            IntPtr hdc,    // handle of device context
            uint uChar,    // character to query
            uint uFormat,  // format of data to return
            out GLYPHMETRICS lpgm, // glyph metrics
            uint cbBuffer, // size of data buffer
			IntPtr lpvBuffer,
            ref MAT2 lpmat2    // transformation matrix
        );

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(
            IntPtr hdc,
            IntPtr hgdiobj
            );

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(
            IntPtr hObject
            );
        /// <summary>
        /// Fixed-point number with 16 fractional bits; the field order fract then value matches the
        /// native layout, so value 1 with fract 0 means 1.0.
        /// </summary>
        public struct FIXED
        {
            public short fract;
            public short value;
        }
        /// <summary>
        /// Field order and sizes must mirror the native struct because it is marshalled by layout;
        /// gmptGlyphOrigin is the upper-left corner of the black box relative to the character
        /// origin, with y counted upward from the baseline.
        /// </summary>
        public struct GLYPHMETRICS
        {
            public int gmBlackBoxX;
            public int gmBlackBoxY;
            [MarshalAs(UnmanagedType.Struct)]
            public POINT gmptGlyphOrigin;
            public short gmCellIncX;
            public short gmCellIncY;
        }
        public struct MAT2
        {
            [MarshalAs(UnmanagedType.Struct)]
            public FIXED eM11;
            [MarshalAs(UnmanagedType.Struct)]
            public FIXED eM12;
            [MarshalAs(UnmanagedType.Struct)]
            public FIXED eM21;
            [MarshalAs(UnmanagedType.Struct)]
            public FIXED eM22;
        }
        public struct POINT
        {
            public int x;
            public int y;
        }
        public struct POINTFX
        {
            [MarshalAs(UnmanagedType.Struct)]
            public FIXED x;
            [MarshalAs(UnmanagedType.Struct)]
            public FIXED y;
        }
        public struct TTPOLYCURVEHEADER
        {
            public short wType;
            public short cpfx;
        }

        public struct TTPOLYGONHEADER
        {
            public int cb;
            public int dwType;
            [MarshalAs(UnmanagedType.Struct)]
            public POINTFX pfxStart;
        }



        /// <summary>
        /// Width holds the black box top's height above the baseline and Height the black box
        /// height; a box rising 14 units and spanning 18 gives SizeF(14, 18).
        /// </summary>
        public SizeF GetMinMax(Char c, Font font, float dpix, float dpiy)
        {
            GLYPHMETRICS mets = new GLYPHMETRICS();
            MAT2 transform = new MAT2();

            IntPtr hdc = System.IntPtr.Zero;
            IntPtr old = System.IntPtr.Zero;
            IntPtr f = System.IntPtr.Zero;

            // Only the integer parts are set because fract already defaults to 0, giving eM11 =
            // eM22 = 1.0 and zero off-diagonals, so the glyph is measured unscaled and unrotated.
            transform.eM11.value = 1;
            transform.eM12.value = 0;

            transform.eM21.value = 0;
            transform.eM22.value = 1;

			// The bitmap only supplies a Graphics and device context; its resolution is set from
			// dpix and dpiy before the Graphics is created from it.
			using (Bitmap b = new Bitmap(1,1))
			{
			b.SetResolution(dpix, dpiy);
            using (Graphics g = Graphics.FromImage(b))
            {
                try
                {
                    // GetHdc locks the Graphics until ReleaseHdc is called, which is why the
                    // release sits in finally.
                    hdc = g.GetHdc();
                    f = font.ToHfont();
                    old = SelectObject(hdc, f);
					GetGlyphOutline(hdc, c, 0x0002 , out mets, 0, System.IntPtr.Zero, ref transform);
                }
                finally
                {
                    SelectObject(hdc, old);
                    DeleteObject(f);
					DeleteObject(old);
                    g.ReleaseHdc(hdc);
                }
            }
			}

            return new SizeF(mets.gmptGlyphOrigin.y, mets.gmBlackBoxY);
        }



        /// <summary>
        /// Returns gmBlackBoxX, the width of the smallest box enclosing the glyph's ink, which
        /// leaves out side bearings and so can be smaller than the advance.
        /// </summary>
        public float GetWidth(Char c, Font font, float dpix, float dpiy)
        {
            GLYPHMETRICS mets = new GLYPHMETRICS();
            MAT2 transform = new MAT2();

            transform.eM11.value = 1;
            transform.eM12.value = 0;

            transform.eM21.value = 0;
            transform.eM22.value = 1;

			using (Bitmap b = new Bitmap(1,1))
			{
			b.SetResolution(dpix, dpiy);
            using (Graphics g = Graphics.FromImage(b))
            {
                IntPtr hdc = System.IntPtr.Zero;
                IntPtr pFont = System.IntPtr.Zero;
                IntPtr hFont = System.IntPtr.Zero;
                try
                {
                    hdc = g.GetHdc();
                    hFont = font.ToHfont();
                    pFont = SelectObject(hdc, hFont);
                    GetGlyphOutline(hdc, c, 0x0002, out mets, 0, System.IntPtr.Zero, ref transform);
                }
                finally
                {
                    // The previously selected object goes back before the created font is deleted,
                    // so the font is no longer selected into the context when it is freed.
                    SelectObject(hdc, pFont);
                    g.ReleaseHdc(hdc);
                    DeleteObject(hFont);
                }
            }
			}
            return mets.gmBlackBoxX;
        }



        /// <summary>
        /// Returns how far the black box reaches below the baseline: total box height minus the
        /// part above it.
        /// </summary>
        public float GetValues(Char c, Font font, float dpix, float dpiy)
        {
            GLYPHMETRICS mets = new GLYPHMETRICS();
            MAT2 transform = new MAT2();

            transform.eM11.value = 1;
            transform.eM12.value = 0;

            transform.eM21.value = 0;
            transform.eM22.value = 1;

			using (Bitmap b = new Bitmap(1,1))
			{
			b.SetResolution(dpix, dpiy);
            using (Graphics g = Graphics.FromImage(b))
            {
                IntPtr hdc = System.IntPtr.Zero;
                IntPtr pFont = System.IntPtr.Zero;
                IntPtr hFont = System.IntPtr.Zero;
                try
                {
                    hdc = g.GetHdc();
                    hFont = font.ToHfont();
                    pFont = SelectObject(hdc, hFont);
                    GetGlyphOutline(hdc, c, 0x0002, out mets, 0, System.IntPtr.Zero, ref transform);
                }
                finally
                {
                    SelectObject(hdc, pFont);
                    g.ReleaseHdc(hdc);
                    DeleteObject(hFont);
                }
            }
			}
            // Example: box height 18 with origin y 14 gives 4; a glyph whose box sits wholly above
            // the baseline gives 0 or less.
            return (mets.gmBlackBoxY - mets.gmptGlyphOrigin.y);
        }
    }



}
