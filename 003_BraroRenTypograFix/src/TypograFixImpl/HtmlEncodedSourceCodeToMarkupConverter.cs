using System;
using System.Net;
using System.Text.RegularExpressions;
using BraroRen.TypograFix.Common;

namespace BraroRen.TypograFixImpl
{
    /// <summary>
    /// Turns the HTML of Generator.CodeFormat into freeform markup.
    /// </summary>
    public static class HtmlEncodedSourceCodeToMarkupConverter
    {
        private static readonly Regex tag = new Regex(@"<(/?)(\w+)([^>]*)>");
        private static readonly Regex color = new Regex(@"color=""(#[0-9A-Fa-f]{6})""");

        /// <summary>
        /// A font colour becomes [#x] and its end [#000000]; em and i become [i] [/i], strong and b
        /// [b] [/b], br a line break. A font tag without a colour, such as CodeFormat's outer
        /// face and size, gives nothing. Any other tag is left as it is. Entities are decoded last,
        /// &amp;nbsp; to a space, so that decoded brackets are not read as tags.
        /// </summary>
        public static string Convert(string html)
        {
            var markup = tag.Replace(html, m =>
                {
                    var closing = m.Groups[1].Value.Length > 0;
                    switch (m.Groups[2].Value.ToLowerInvariant())
                    {
                        case "font":
                            if (closing)
                                return "[#000000]";
                            var c = color.Match(m.Groups[3].Value);
                            return c.Success ? c.Groups[1].Value.InSquareBrackets() : string.Empty;
                        case "em":
                        case "i":
                            return closing ? "[/i]" : "[i]";
                        case "strong":
                        case "b":
                            return closing ? "[/b]" : "[b]";
                        case "br":
                            return Environment.NewLine;
                        default:
                            return m.Value;
                    }
                });
            return WebUtility.HtmlDecode(markup.Replace("&nbsp;", " "));
        }
    }
}
