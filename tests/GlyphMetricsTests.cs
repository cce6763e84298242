/*
 * xUnit tests that check GlyphMetrics by comparing results across characters, sizes and styles of
 * DejaVu Sans at 96 dpi, never against exact pixel values.
 */
using System;
using System.Drawing;
using Xunit;

namespace GlyphMetrics
{
    public class GlyphMetricsTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own
        /// GlyphMetrics.
        /// </summary>
        GlyphMetrics gm = new GlyphMetrics();

        [Fact]
        public void GetMinMax()
        {
            using (Font font = new Font("DejaVu Sans", 12))
            using (Font big = new Font("DejaVu Sans", 24))
            {
                SizeF a = gm.GetMinMax('A', font, 96, 96), g = gm.GetMinMax('g', font, 96, 96);
                // For 'A', Width must be positive and equal to Height.
                Assert.True(a.Width > 0 && a.Width == a.Height);
                Assert.True(g.Width < a.Width && g.Height > g.Width);
                Assert.True(gm.GetMinMax('A', big, 96, 96).Width > a.Width);
            }
        }

        [Fact]
        public void GetWidth()
        {
            using (Font font = new Font("DejaVu Sans", 12))
            using (Font bold = new Font("DejaVu Sans", 12, FontStyle.Bold))
            {
                Assert.True(gm.GetWidth('W', font, 96, 96) > gm.GetWidth('i', font, 96, 96));
                Assert.True(gm.GetWidth('W', bold, 96, 96) > gm.GetWidth('W', font, 96, 96));
            }
        }

        [Fact]
        public void GetValues()
        {
            using (Font font = new Font("DejaVu Sans", 12))
            {
                // 'A' must give exactly 0, while 'g' must give more than 0.
                Assert.Equal(0, gm.GetValues('A', font, 96, 96));
                Assert.True(gm.GetValues('g', font, 96, 96) > 0);
            }
        }

        [Fact]
        public void DisposedFontThrowsAndGivesBack()
        {
            Font font = new Font("DejaVu Sans", 12);
            font.Dispose();
            // The call on a disposed font must throw ArgumentException.
            Assert.Throws<ArgumentException>(() => gm.GetWidth('W', font, 96, 96));
            // The same GlyphMetrics instance must still work with a new font after the throw.
            using (font = new Font("DejaVu Sans", 12))
                Assert.True(gm.GetWidth('W', font, 96, 96) > 0);
        }
    }
}
