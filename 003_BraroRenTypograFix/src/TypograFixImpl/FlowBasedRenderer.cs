/*
 * Finds the bounding rectangle of a bitmap's visible content and returns a copy of just that area.
 * Crop copies the pixels out as 32-bit ARGB integers, then scans for pixels that are neither fully
 * transparent nor pure white. It widens the box by two pixels when asked and clones that area.
 * Generator uses it to trim the full-size canvas the freeform renderer draws on.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BraroRen.TypograFixImpl
{
    public static class FlowBasedRenderer
    {
        /// <summary>
        /// A new bitmap of the smallest rectangle holding every pixel that is neither transparent
        /// nor white; margin keeps 2 pixels around it, within the picture. An empty picture gives
        /// a 1x1 bitmap.
        /// </summary>
        public static Bitmap Crop(Bitmap bitmap, bool margin = false)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            // Rows are copied one at a time because Stride can be larger than four bytes times the
            // width.
            var pixels = new int[width * height];
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (var y = 0; y < height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
            bitmap.UnlockBits(data);

            // The bounds start inverted, so right stays -1 unless some pixel counts as content.
            int left = width, top = height, right = -1, bottom = -1;
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var argb = pixels[y * width + x];
                    // In Format32bppArgb the alpha byte is the highest byte of the int, so masking
                    // it tests for full transparency.
                    var transparent = (argb & unchecked((int) 0xFF000000)) == 0;
                    // White means all three colour bytes are 255, whatever the alpha.
                    var white = (argb & 0xFFFFFF) == 0xFFFFFF;
                    if (transparent || white)
                        continue;
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                    top = Math.Min(top, y);
                    bottom = Math.Max(bottom, y);
                }
            }

            // No content pixel was found.
            if (right < 0)
                return new Bitmap(1, 1);

            // The two-pixel widening is clamped so the rectangle never leaves the bitmap.
            if (margin)
            {
                left = Math.Max(0, left - 2);
                top = Math.Max(0, top - 2);
                right = Math.Min(width - 1, right + 2);
                bottom = Math.Min(height - 1, bottom + 2);
            }

            // The bounds are inclusive: left 3 and right 7 give a width of 5.
            return bitmap.Clone(new Rectangle(left, top, right - left + 1, bottom - top + 1), bitmap.PixelFormat);
        }
    }
}
