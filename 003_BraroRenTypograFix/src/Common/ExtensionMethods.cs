/*
 * Extension and helper methods shared across the program: small control-flow and string helpers,
 * formatting of colours, enum names, exceptions and Greek letter names, a pixel-by-pixel bitmap
 * assertion, and saving WPF images as PNG. Each method stands alone. None keeps state, and the
 * only shared data are two read-only lookup tables.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BraroRen.TypograFix.Common
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// object.Equals matches a null obj against a null candidate without throwing. With no
		/// candidates, the result is false.
		/// </summary>
		public static bool IsOneOf<T>(this T obj, params T[] candidates) =>
			candidates.Any(c => object.Equals(c, obj));

        /// <summary>
        /// Calls action with 0 through count - 1 in order, so a count of zero or less never calls
        /// it.
        /// </summary>
        public static void Times(this int count, Action<int> action)
        {
            for (int i = 0; i < count; ++i)
                action(i);
        }

        public static void Then(this bool condition, Action action)
        {
            if (condition)
                action();
        }

        public static bool StartsWithOneOf(this string self, params string[] prefixes)
        {
            return prefixes.Any(self.StartsWith);
        }

        public static string ƒ(this string self, params object[] args)
        {
            return string.Format(self, args);
        }

        public static string InSquareBrackets(this string text)
        {
            return "[" + text + "]";
        }

        /// <summary>
        /// Turns the two-character sequences backslash-t, backslash-n and backslash-r into tab,
        /// newline and carriage return. Other backslash sequences stay as they are.
        /// </summary>
        public static string ResolveEscapeSequences(this string text)
        {
            return text
                .Replace(@"\t", "\t")
                .Replace(@"\n", "\n")
                .Replace(@"\r", "\r");
        }

        public static string Unquote(this string text)
        {
            // The length check keeps a bare pair of quotes or a lone quote unchanged, so only text
            // with at least one character between the quotes is stripped.
            if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length > 2)
                return text.Substring(1, text.Length - 2);
            return text;
        }

        /// <summary>
        /// Throws on the first mismatch, scanning row by row. The message gives the pixel from lhs,
        /// rhs and original, so original must be at least as large as lhs.
        /// </summary>
        public static void ShouldBeSameAs(this Bitmap lhs, Bitmap rhs, Bitmap original)
        {
            if (lhs == null || rhs == null)
                throw new ArgumentException("Can only compare non-null bitmaps");

            if (lhs.Width != rhs.Width)
                throw new Exception("Bitmaps are of different width");
            if (lhs.Height != rhs.Height)
                throw new Exception("Bitmaps are of different height");

            for (int y = 0; y < lhs.Height; ++y)
            {
                for (int x = 0; x < lhs.Width; ++x)
                {
                    if (lhs.GetPixel(x, y) != rhs.GetPixel(x, y))
                    {
                        var msg = new StringBuilder(string.Format("Pixel mismatch at ({0},{1}): lhs is {2} rhs is {3} orig is {4}", x, y, lhs.GetPixel(x, y), rhs.GetPixel(x, y), original.GetPixel(x, y)));
                        // Extra context is added only when the pixel five places to the right
                        // exists, so GetPixel(x + 5, y) stays in range.
                        if (x + 5 < lhs.Width) // display next five pixels
                        {
                            msg.AppendLine();
                            for (int i = 1; i <= 5; ++i)
                                msg.AppendLine("pixel " + i + " lhs = " + lhs.GetPixel(x + i, y)  + " rhs = " + rhs.GetPixel(x + i, y) + " orig = " + original.GetPixel(x + i, y));
                        }
                        throw new Exception(msg.ToString());
                    }
                }
            }
        }

        public static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static string ReplaceIf(string target, string what, string whatToReplaceWith, bool condition)
        {
            return condition ? target.Replace(what, whatToReplaceWith) : target;
        }

        public static string ToLowercaseCSS(ListStyleOptions target)
        {
            // Turns the enum member name into CSS form, so a name such as Upper_Roman becomes
            // upper-roman. A value with no defined name makes GetName return null, and the Replace
            // call then throws.
            return Enum.GetName(typeof(ListStyleOptions), target).Replace('_', '-').ToLowerInvariant();
        }

        public static string ToStringUnlessNull(object o)
        {
            return (o != null) ? o.ToString() : string.Empty;
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool IsNeitherNullNorEmpty(this string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        public static string CropLeading(this string s)
        {
            // Splits after every CRLF except one at the very end, then strips leading spaces and
            // tabs from each piece. For example, "  a\r\n\tb" becomes "a\r\nb".
            var parts = Regex.Split(s, @"(?<=\r\n)(?!$)");
            return new string(parts.SelectMany(p => p.TrimStart(new[] { ' ', '\t' })).ToArray());
        }

        public static string ToErrorMessage(Exception exception)
        {
            var sb = new StringBuilder();
            sb.AppendLine(exception.Message);
            // After the top message, the full text of each exception in the chain is appended,
            // from the outermost to the innermost.
            for (var e = exception; e != null; e = e.InnerException)
            {
                sb.AppendLine(e.ToString());
            }
            return sb.ToString();
        }

        public static bool StartsWithRegex(string text, string regex, int startingIndex)
        {
            var r = new Regex(regex);
            var matches = r.Matches(text, startingIndex);

            // Tests each match from startingIndex onwards and returns true when text begins with
            // the value of its first capture group.
            return matches.Cast<Match>()
                          .Where(m => text.StartsWith(m.Groups[1].Value))
                          .Any();
        }

        public static ConversionOptions DeepCopy(this ConversionOptions options)
        {
            // The copy is a new instance filled by CopyFrom, so how deep it goes depends entirely
            // on CopyFrom.
            var copy = new ConversionOptions();
            copy.CopyFrom(options);
            return copy;
        }

        public static void SaveImageAsPng(this BitmapSource image, string fileName)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            // File.Create overwrites an existing file, and the using block closes the stream once
            // the encoder has written it.
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Lowercase names in the order of U+03B1 to U+03C9; U+03C2 is the final sigma.
        /// </summary>
        private static readonly string[] greekLetterNames =
        {
            "alpha", "beta", "gamma", "delta", "epsilon", "zeta", "eta", "theta", "iota", "kappa", "lambda", "mu",
            "nu", "xi", "omicron", "pi", "rho", "final sigma", "sigma", "tau", "upsilon", "phi", "chi", "psi", "omega"
        };

        /// <summary>
        /// The English name of a Greek letter, capitalized for a capital letter; empty for any
        /// other character.
        /// </summary>
        public static string GreekLetterName(this char letter)
        {
            // Indexes by offset from alpha. For example, U+03B3 gives index 2, which is "gamma".
            if (letter >= '\u03B1' && letter <= '\u03C9')
                return greekLetterNames[letter - '\u03B1'];
            if (letter >= '\u0391' && letter <= '\u03A9')
            {
                // Capitals use the same table offset from U+0391, and the first letter is raised,
                // so U+0393 gives "Gamma".
                var name = greekLetterNames[letter - '\u0391'];
                return char.ToUpperInvariant(name[0]) + name.Substring(1);
            }
            return string.Empty;
        }

        private static readonly char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Writes two uppercase hex digits each for red, green and blue, dropping alpha. For
        /// example, R=255, G=128, B=0 gives "FF8000".
        /// </summary>
        public static string AsHex(this System.Windows.Media.Color color)
        {
            var colors = new[] { color.R, color.G, color.B };
            var chars = new char[colors.Length * 2];

            for (var i = 0; i < colors.Length; i++)
            {
                var b = colors[i];
                // The high nibble picks the first digit and the low nibble the second, so 128
                // gives '8' then '0'.
                chars[i * 2] = hexDigits[b >> 4];
                chars[i * 2 + 1] = hexDigits[b & 0xF];
            }
            return new string(chars);
        }
    }
}
