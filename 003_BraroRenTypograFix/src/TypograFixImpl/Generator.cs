using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Documents;
using BraroRen.TypograFix;
using BraroRen.TypograFix.Common;
using ConversionStatus = BraroRen.TypograFix.ConversionStatus;

namespace BraroRen.TypograFixImpl
{
    /// <summary>
    /// The converter: typographic HTML from lightly marked-up text.
    /// </summary>
    public class Generator
    {
        public string Generate(string text, ConversionOptions options, int timeoutMsec, bool validate,
                               out ConversionStatus status, out string message)
        {
            throw new NotImplementedException();
        }

        public static FlowDocument Transform(string text, PrintOptions options, int timeoutMsec)
        {
            throw new NotImplementedException();
        }

        public static string CodeFormat(string code, string annotation, char language, ConversionOptions options)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Draws freeform markup with the Freeform options, crops it and saves it as a PNG in the
        /// temp folder, named FreeformPrefix plus a hash of the markup and settings, so the same
        /// input gives the same file. Returns the file's full path.
        /// </summary>
        public static string RegenerateFreeformImage(ConversionOptions options, string markup, int maxWidth, bool transparent)
        {
            var width = Math.Min(maxWidth, options.FreeformMaxWidth);
            var height = options.FreeformMaxHeight;
            var settings = string.Join("|", markup, width, height, transparent, options.FreeformFontFamily,
                                       options.FreeformFontSize, options.FreeformSmallCaps, options.FreeformItalic,
                                       options.FreeformContextualLigatures, options.FreeformStandardLigatures,
                                       options.FreeformSwash, options.FreeformStylisticSet, options.FreeformLineSpacing,
                                       options.FreeformBaseline);
            string hash;
            using (var md5 = MD5.Create())
                hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(settings))).Replace("-", string.Empty);
            var path = Path.Combine(Path.GetTempPath(), options.FreeformPrefix + hash + ".png");
            if (File.Exists(path))
                return path;

            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(transparent ? Color.Transparent : Color.White);

                var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                var result = NativeMethods.RenderMarkup(data.Scan0, markup, width, height, data.Stride,
                                                        options.FreeformFontFamily, options.FreeformFontSize,
                                                        options.FreeformSmallCaps, options.FreeformItalic,
                                                        options.FreeformContextualLigatures, options.FreeformStandardLigatures,
                                                        options.FreeformSwash, options.FreeformStylisticSet,
                                                        options.FreeformLineSpacing, options.FreeformBaseline);
                bitmap.UnlockBits(data);
                if (result != HRESULT.S_OK)
                    throw new InvalidOperationException("The freeform renderer failed with " + result);

                using (var cropped = FlowBasedRenderer.Crop(bitmap))
                    cropped.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
