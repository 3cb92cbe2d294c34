// Stand-in for the native freeform renderer (a DirectWrite library) behind
// NativeMethods.RenderMarkup, which is not rebuilt here. This managed version draws the markup as
// text with GDI+ into the locked 32bpp bits it is given. Markup directives: [Name] font family,
// [12] size, [#RRGGBB] colour, [i] [/i] italic, [b] [/b] bold; a line break starts a new line.
// Small caps, ligatures, swash and stylistic sets are accepted and not drawn.
namespace BraroRen.TypograFixImpl
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;

    public enum HRESULT
    {
        S_OK = 0,
        E_INVALIDARG = unchecked((int) 0x80070057)
    }

    public static class NativeMethods
    {
        private static readonly Regex token = new Regex(@"\[([^\[\]\r\n]+)\]|\r\n|\n|[^\[\r\n]+|\[");

        /// <summary>
        /// Line n (from 0) has its baseline at baseline + n * lineSpacing pixels from the top; the
        /// font size is in pixels.
        /// </summary>
        public static HRESULT RenderMarkup(IntPtr buffer, string markup, int width, int height, int stride,
                                           string fontFamily, float fontSize, bool smallCaps, bool italic,
                                           bool contextualLigatures, bool standardLigatures, bool swash,
                                           int stylisticSet, float lineSpacing, float baseline)
        {
            if (buffer == IntPtr.Zero || markup == null)
                return HRESULT.E_INVALIDARG;

            var family = fontFamily;
            var size = fontSize;
            var color = Color.Black;
            var isItalic = italic;
            var isBold = false;
            float x = 0;
            var line = 0;

            // Drawn on a bitmap of its own, loaded from the buffer and copied back to it: a GDI+
            // bitmap made over the buffer is not written through under every GDI+.
            var bytes = new byte[stride * height];
            Marshal.Copy(buffer, bytes, 0, bytes.Length);
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                Transfer(bitmap, bytes, stride, true);
                using (var graphics = Graphics.FromImage(bitmap))
                using (var format = (StringFormat) StringFormat.GenericTypographic.Clone())
                {
                    graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                    format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                    foreach (Match match in token.Matches(markup))
                    {
                        var directive = match.Groups[1];
                        if (match.Value == "\n" || match.Value == "\r\n")
                        {
                            line++;
                            x = 0;
                        }
                        else if (!directive.Success)
                        {
                            var style = (isItalic ? FontStyle.Italic : FontStyle.Regular) | (isBold ? FontStyle.Bold : FontStyle.Regular);
                            using (var font = new Font(family, size, style, GraphicsUnit.Pixel))
                            using (var brush = new SolidBrush(color))
                            {
                                var ascent = size * font.FontFamily.GetCellAscent(style) / font.FontFamily.GetEmHeight(style);
                                var top = baseline + line * lineSpacing - ascent;
                                graphics.DrawString(match.Value, font, brush, x, top, format);
                                x += graphics.MeasureString(match.Value, font, PointF.Empty, format).Width;
                            }
                        }
                        else
                        {
                            var name = directive.Value;
                            float newSize;
                            if (name == "i" || name == "/i")
                                isItalic = name == "i";
                            else if (name == "b" || name == "/b")
                                isBold = name == "b";
                            else if (name.StartsWith("#") && name.Length == 7)
                                color = Color.FromArgb(int.Parse(name.Substring(1), NumberStyles.HexNumber) | unchecked((int) 0xFF000000));
                            else if (float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out newSize))
                                size = newSize;
                            else
                                family = name;
                        }
                    }
                }
                Transfer(bitmap, bytes, stride, false);
            }
            Marshal.Copy(bytes, 0, buffer, bytes.Length);

            return HRESULT.S_OK;
        }

        private static void Transfer(Bitmap bitmap, byte[] bytes, int stride, bool intoBitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                       intoBitmap ? ImageLockMode.WriteOnly : ImageLockMode.ReadOnly,
                                       PixelFormat.Format32bppArgb);
            for (var y = 0; y < bitmap.Height; y++)
            {
                if (intoBitmap)
                    Marshal.Copy(bytes, y * stride, data.Scan0 + y * data.Stride, bitmap.Width * 4);
                else
                    Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * stride, bitmap.Width * 4);
            }
            bitmap.UnlockBits(data);
        }
    }
}
