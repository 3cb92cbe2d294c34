/*
 * Turns lightly marked-up text into HTML through three passes that share one list of code blocks.
 * ConvertBlocks handles line-level syntax and swaps each code block for a numbered placeholder
 * tag; ConvertInline walks every character while tracking the open tags; ConvertDocument numbers
 * headings, builds the table of contents and applies list and paragraph settings. Convert then
 * puts the code blocks back, or emits Confluence markup instead. Generate wraps all of this in a
 * timeout and an optional tag-balance check. Images for code, headings and comments are saved as
 * PNGs in the temp folder under a hash of their inputs, so a repeated conversion reuses existing
 * files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Documents;
using HeadingNumberingOptions = BraroRen.TypograFix.HeadingNumberingOptions;
using HtmlBuilder = BraroRen.TypograFix.HtmlBuilder;
using BraroRen.TypograFix.Common;
using ConversionStatus = BraroRen.TypograFix.ConversionStatus;

namespace BraroRen.TypograFixImpl
{
    /// <summary>
    /// The converter: typographic HTML from lightly marked-up text. A conversion runs in three
    /// passes: blocks (code blocks, wiki headings, quick tables, paragraphs), inline substitutions,
    /// then the whole document (headings, table of contents, lists, post-processing).
    /// </summary>
    public class Generator
    {
        /// <summary>
        /// Line joins and line-break checks use the platform's newline, which on Windows is the two
        /// characters "\r\n".
        /// </summary>
        private static readonly string nl = Environment.NewLine;
        /// <summary>
        /// Inside any of these open tags the inline substitutions stop; backquote code has the same
        /// effect.
        /// </summary>
        private static readonly string[] unsuitable = {"code", "pre", "script"};
        /// <summary>
        /// Backquote conversion and the escaping of &lt; and &gt; look only at these tags, so
        /// script content is not treated as code there.
        /// </summary>
        private static readonly string[] codeTags = {"code", "pre"};
        private static readonly string[] urlPrefixes = {"http://", "https://", "mailto:", "ftp://"};
        /// <summary>
        /// Tags with no closing tag: the balance check passes over them, and ConvertInline pops
        /// them from its context as soon as their '&gt;' is reached.
        /// </summary>
        private static readonly string[] voidTags = {"br", "img", "hr", "input", "meta", "link"};
        /// <summary>
        /// Each match moves the raw depth of ConvertBlocks one step: up for an opening tag, down
        /// for a closing one.
        /// </summary>
        private static readonly Regex rawTag = new Regex(@"<(/?)(pre|code|script)\b", RegexOptions.IgnoreCase);
        /// <summary>
        /// A paragraph run whose first line starts with one of these tags is not wrapped in
        /// &lt;p&gt;.
        /// </summary>
        private static readonly Regex blockTag = new Regex(@"^\s*<(p|h[1-6]|ul|ol|li|table|blockquote|pre|div)\b", RegexOptions.IgnoreCase);
        /// <summary>
        /// "{{" alone opens a code block in the default language; one more character picks the
        /// language, as in "{{#" for C#.
        /// </summary>
        private static readonly Regex codeBlockStart = new Regex(@"^\{\{(.?)$");
        /// <summary>
        /// The back-reference requires the same number of '=' on both ends, so "== Title ==" gives
        /// an h2 and "== Title =" gives nothing.
        /// </summary>
        private static readonly Regex wikiHeading = new Regex(@"^(={1,6})\s+(.*?)\s+\1$");
        private static readonly Regex ruleLine = new Regex(@"^[+|][+\-|\s]*[+|]$");
        /// <summary>
        /// \G anchors the match at the start index passed to Match, so it succeeds only when an
        /// entity begins exactly there.
        /// </summary>
        private static readonly Regex entity = new Regex(@"\G&(#\d+|#x[0-9a-fA-F]+|[a-zA-Z][a-zA-Z0-9]*);");
        /// <summary>
        /// Group 1 is the closing slash, group 2 the tag name and group 3 the self-closing slash.
        /// </summary>
        private static readonly Regex anyTag = new Regex(@"<(/?)([a-zA-Z][a-zA-Z0-9]*)[^>]*?(/?)>");
        /// <summary>
        /// \1 makes the closing tag's level match the opening one, and Singleline lets a heading
        /// span lines.
        /// </summary>
        private static readonly Regex heading = new Regex(@"<h([1-6])([^>]*)>(.*?)</h\1>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// The number is the block's index in the codeBlocks list.
        /// </summary>
        private static readonly Regex placeholder = new Regex(@"<codeblock(\d+) />");

        private static readonly Dictionary<char, string> swedish = new Dictionary<char, string>
        {
            {'å', "&aring;"}, {'ä', "&auml;"}, {'ö', "&ouml;"}, {'é', "&eacute;"},
            {'Å', "&Aring;"}, {'Ä', "&Auml;"}, {'Ö', "&Ouml;"}, {'É', "&Eacute;"}
        };

        /// <summary>
        /// None has no entry; the backquote case checks for it before this lookup.
        /// </summary>
        private static readonly Dictionary<BackquoteTransformationOptions, string> backquoteTags = new Dictionary<BackquoteTransformationOptions, string>
        {
            {BackquoteTransformationOptions.Code, "code"},
            {BackquoteTransformationOptions.Font, "font"},
            {BackquoteTransformationOptions.Pre, "pre"},
            {BackquoteTransformationOptions.Strong, "strong"}
        };

        /// <summary>
        /// Runs the conversion on a worker task and waits at most timeoutMsec; on time-out the
        /// input comes back unchanged with status Failure. An exception of the conversion
        /// propagates. With validate, output whose tags do not balance gives Malformed and a message
        /// naming the first failing tag with an extract of the output around it.
        /// </summary>
        public string Generate(string text, ConversionOptions options, int timeoutMsec, bool validate,
                               out ConversionStatus status, out string message)
        {
            // If the conversion throws, Wait rethrows it wrapped in an AggregateException.
            var task = Task.Run(() => Convert(text, options));
            // A Wait that returns false does not stop the task; it keeps running and its result is
            // never read.
            if (!task.Wait(timeoutMsec))
            {
                status = ConversionStatus.Failure;
                message = "The conversion did not finish within {0} ms.".ƒ(timeoutMsec);
                return text;
            }

            var result = task.Result;
            status = ConversionStatus.Success;
            message = string.Empty;
            if (validate)
            {
                var failure = FindUnbalancedTag(result);
                if (failure != null)
                {
                    status = ConversionStatus.Malformed;
                    // The extract starts 30 characters before the tag and runs the tag's length
                    // plus 60. Example: a 5-character tag at index 100 gives characters 70 to 134.
                    // Near the start the beginning is clamped to 0 and the extract takes in more
                    // text after the tag.
                    var start = Math.Max(0, failure.Index - 30);
                    var extract = result.Substring(start, Math.Min(result.Length - start, failure.Length + 60));
                    message = "The tag {0} is not balanced near '{1}'.".ƒ(failure.Value, extract);
                }
            }
            return result;
        }

        /// <summary>
        /// The first closing tag without its opening tag, else the first tag left open; null when
        /// every tag balances. Void tags and self-closed tags are passed over.
        /// </summary>
        private static Match FindUnbalancedTag(string html)
        {
            // Used as a stack: the last entry is the innermost open tag.
            var open = new List<Match>();
            foreach (Match tag in anyTag.Matches(html))
            {
                var name = tag.Groups[2].Value.ToLowerInvariant();
                if (tag.Groups[3].Value == "/" || voidTags.Contains(name))
                    continue;
                if (tag.Groups[1].Value != "/")
                    open.Add(tag);
                else if (open.Count > 0 && open[open.Count - 1].Groups[2].Value.ToLowerInvariant() == name)
                    open.RemoveAt(open.Count - 1);
                else
                    return tag;
            }
            // Of the tags still open, the outermost is reported.
            return open.FirstOrDefault();
        }

        /// <summary>
        /// The printable view of the raw input: a paragraph per blank-line-separated block, with
        /// tags removed and entities decoded.
        /// </summary>
        public static FlowDocument Transform(string text, PrintOptions options, int timeoutMsec)
        {
            var document = new FlowDocument();
            foreach (var block in Regex.Split(text, @"\r?\n\s*\r?\n").Where(b => b.Trim().Length > 0))
                document.Blocks.Add(new Paragraph(new Run(WebUtility.HtmlDecode(HeadingEntry.RemoveTags(block.Trim())))));
            return document;
        }

        private static string Convert(string text, ConversionOptions options)
        {
            // ConvertBlocks fills this list and RestoreCodeBlocks reads it; each placeholder's
            // number is a position in it.
            var codeBlocks = new List<Tuple<string, string>>();
            var html = ConvertBlocks(text, options, codeBlocks);
            html = ConvertInline(html, options);
            html = ConvertDocument(html, options);

            // For HTML the code blocks are restored before ForceUtf8, so their entities are
            // decoded too. For Confluence, ToConfluence runs while the placeholders are still in
            // place, so it does not strip the code's HTML, and the raw code is inserted
            // afterwards.
            var confluence = options.PostprocessingOptions == PostprocessingOptions.HtmlToConfluence;
            if (!confluence)
                html = RestoreCodeBlocks(html, codeBlocks, false);
            // Every entity is turned into its character except &lt;, &gt;, &amp; and &quot;, which
            // must stay encoded to keep their meaning in HTML: "&eacute;" becomes "é", while
            // "&lt;" stays.
            if (options.ForceUtf8)
                html = Regex.Replace(html, @"&(#\d+|#x[0-9a-fA-F]+|[a-zA-Z][a-zA-Z0-9]*);",
                                     m => m.Value.IsOneOf("&lt;", "&gt;", "&amp;", "&quot;") ? m.Value : WebUtility.HtmlDecode(m.Value));
            if (confluence)
                html = RestoreCodeBlocks(ToConfluence(html), codeBlocks, true);
            return html;
        }

        /// <summary>
        /// Code blocks stand in the text as placeholder tags while the later passes run, so that
        /// their HTML is not converted again. Item1 is the block's HTML, Item2 its code.
        /// </summary>
        private static string RestoreCodeBlocks(string html, List<Tuple<string, string>> codeBlocks, bool confluence)
        {
            return placeholder.Replace(html, m =>
                {
                    var block = codeBlocks[int.Parse(m.Groups[1].Value)];
                    return confluence ? "{code}" + nl + block.Item2 + nl + "{code}" : block.Item1;
                });
        }

        /// <summary>
        /// Supplies the default code block letter; any language not listed gives ' ', which
        /// CodeFormat draws without colours.
        /// </summary>
        private static char LanguageLetter(ProgrammingLanguage language)
        {
            switch (language)
            {
                case ProgrammingLanguage.CSharp: return '#';
                case ProgrammingLanguage.CPlusPlus: return '+';
                case ProgrammingLanguage.D: return 'd';
                case ProgrammingLanguage.FSharp: return 'f';
                case ProgrammingLanguage.Boo: return 'b';
                case ProgrammingLanguage.TSql: return 't';
                default: return ' ';
            }
        }

        private static string ConvertBlocks(string text, ConversionOptions options, List<Tuple<string, string>> codeBlocks)
        {
            // Each iteration adds exactly one entry to output and one to raw, so the two lists
            // stay aligned by index even when a table takes in several input lines.
            var lines = Regex.Split(text, @"\r?\n");
            var output = new List<string>();
            // Lines that begin inside <pre>, <code> or <script> are kept as they are.
            var raw = new List<bool>();
            var rawDepth = 0;
            var blockNumber = 0;

            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                // inRaw is read before this line's tags are counted. The line that opens <pre> is
                // therefore converted normally, and the line that closes it is kept as it is. The
                // depth never drops below zero.
                var inRaw = rawDepth > 0;
                foreach (Match m in rawTag.Matches(line))
                    rawDepth = Math.Max(0, rawDepth + (m.Groups[1].Value == "/" ? -1 : 1));

                Match match;
                List<string> tableLines;
                if (inRaw)
                {
                    output.Add(line);
                }
                else if ((match = codeBlockStart.Match(line.Trim())).Success)
                {
                    var letter = match.Groups[1].Value.Length > 0 ? match.Groups[1].Value[0] : LanguageLetter(options.ProgrammingLanguage);
                    var annotation = string.Empty;
                    // With annotations on, the line right after the opening one is taken as the
                    // annotation unless it already closes the block.
                    if (options.CodeBlockAnnotations && i + 1 < lines.Length && lines[i + 1].Trim() != "}}")
                        annotation = lines[++i];
                    var codeLines = new List<string>();
                    // Stops on the "}}" line, which the for loop's increment then steps past. An
                    // unclosed block runs to the end of the input.
                    while (++i < lines.Length && lines[i].Trim() != "}}")
                        codeLines.Add(lines[i]);
                    var code = string.Join(nl, codeLines);
                    // Counted for every code block, Twitter and rasterized ones included, but used
                    // only in the right-hand label.
                    blockNumber++;

                    if (options.SyntaxMarkupOptions == SyntaxMarkupOptions.Twitter)
                    {
                        // The code goes into the blockquote without encoding and without a
                        // placeholder, so the later passes still process it.
                        output.Add("<blockquote class=\"twitter-tweet\">" + code + "</blockquote>");
                    }
                    else if (options.RasterizeCode)
                    {
                        // CodeFormat's HTML is converted to freeform markup headed by the font
                        // name in square brackets, then drawn to a PNG; int.MaxValue leaves
                        // FreeformMaxWidth as the only width limit.
                        var markup = options.RasterizationFont.InSquareBrackets()
                                     + HtmlEncodedSourceCodeToMarkupConverter.Convert(CodeFormat(code, annotation, letter, options));
                        output.Add("<img src=\"{0}\" alt=\"code\" />".ƒ(RegenerateFreeformImage(options, markup, int.MaxValue, false)));
                    }
                    else
                    {
                        var number = string.Empty;
                        // The label is CodeBlockLabel filled with the block number, floated right
                        // in the major font size; an annotation then gets the minor size.
                        if (options.CodeBlockNumbering == CodeBlockNumberingOptions.RightHandSide)
                        {
                            number = "<span style=\"float: right; font-family: {0}; font-size: {1}pt\">{2}</span>"
                                .ƒ(options.CodeBlockFontFamily, options.CodeBlockMajorFontSize, options.CodeBlockLabel.ƒ(blockNumber));
                            if (annotation.Length > 0)
                                annotation = "<span style=\"font-family: {0}; font-size: {1}pt\">{2}</span>"
                                    .ƒ(options.CodeBlockFontFamily, options.CodeBlockMinorFontSize, annotation);
                        }
                        // Item1 is the formatted HTML, restored for HTML output; Item2 is the
                        // plain code, used for Confluence.
                        codeBlocks.Add(Tuple.Create(CodeFormat(code, annotation, letter, options), code));
                        // Count - 1 is the index the tuple was just added at, so the placeholder
                        // finds it again.
                        output.Add("<blockquote>" + number + "<codeblock" + (codeBlocks.Count - 1) + " /></blockquote>");
                    }
                }
                else if (options.WikiHeadings && (match = wikiHeading.Match(line.Trim())).Success)
                {
                    // The number of '=' characters sets the heading level.
                    output.Add("<h{0}>{1}</h{0}>".ƒ(match.Groups[1].Length, match.Groups[2].Value));
                }
                else if ((tableLines = lines.Skip(i).TakeWhile(l => IsTableLine(l, options)).ToList()).Any(l => !IsRuleLine(l, options)))
                {
                    var table = new HtmlBuilder().Append("<table>");
                    foreach (var row in tableLines.Where(l => !IsRuleLine(l, options)).Select(l => l.Trim()))
                    {
                        // The outer pipes are cut off before splitting, so "| a | b |" gives the
                        // cells "a" and "b" once trimmed.
                        var cells = row.Substring(1, row.Length - 2).Split('|');
                        table.Append(nl).Append("<tr>");
                        foreach (var cell in cells)
                            table.Append("<td>").Append(cell.Trim()).Append("</td>");
                        table.Append("</tr>");
                    }
                    // Minus one because the for loop adds one more.
                    i += tableLines.Count - 1;
                    output.Add(table.Append(nl).Append("</table>").ToString());
                }
                else
                {
                    output.Add(line);
                }
                raw.Add(inRaw);
            }

            if (options.AutoParagraphs)
            {
                // Each run of non-blank output lines is a paragraph; only its first line decides,
                // through raw and blockTag, whether <p> and </p> are added at its two ends.
                for (var start = 0; start < output.Count; start++)
                {
                    if (output[start].Trim().Length == 0)
                        continue;
                    var end = start;
                    while (end + 1 < output.Count && output[end + 1].Trim().Length > 0)
                        end++;
                    if (!raw[start] && !blockTag.IsMatch(output[start]))
                    {
                        output[start] = "<p>" + output[start];
                        output[end] = output[end] + "</p>";
                    }
                    // The loop's increment then moves to the line after the run.
                    start = end;
                }
            }
            return string.Join(nl, output);
        }

        /// <summary>
        /// A row of a quick table: it starts and ends with | and holds another |. Under
        /// PlusesAndMinuses a rule line (+---+ or |---|) is a line of the table too.
        /// </summary>
        private static bool IsTableLine(string line, ConversionOptions options)
        {
            var trimmed = line.Trim();
            // The search covers only the inner positions 1 to Length - 2, so "|ab|" is not a row
            // and "|a|b|" is.
            return trimmed.Length > 2 && trimmed[0] == '|' && trimmed[trimmed.Length - 1] == '|'
                   && trimmed.IndexOf('|', 1, trimmed.Length - 2) >= 0
                   || IsRuleLine(line, options);
        }

        /// <summary>
        /// Under PlusesAndMinuses, a line that starts and ends with + or | and holds only + - |
        /// and spaces: it draws the table and gives no row.
        /// </summary>
        private static bool IsRuleLine(string line, ConversionOptions options)
        {
            return options.QTableOptions == QTableOptions.PlusesAndMinuses && ruleLine.IsMatch(line.Trim());
        }

        /// <summary>
        /// The substitutions of the earlier transform, each gated by its option, and the inline
        /// markup: links, emphasis, references, Twitter names and tags, ampersands, diacritics.
        /// Text inside tags, code, pre, script, backquotes and $latex ...$ is left alone.
        /// </summary>
        private static string ConvertInline(string text, ConversionOptions options)
        {
            var sb = new HtmlBuilder();
            // Names of the tags open at the current character, innermost on top.
            var context = new Stack<string>();
            var backquoteOpen = false;
            var strongOpen = false;
            var emOpen = false;
            // Open quote characters, so the next matching quote is written as the closing form.
            var quotes = new Stack<char>();
            // Cited texts in order of appearance; referencesShown counts how many of them have
            // been listed so far.
            var references = new List<string>();
            var referencesShown = 0;

            Func<bool> inCode = () => context.Any(s => codeTags.Contains(s.ToLowerInvariant()));
            Func<bool> cannotReplace = () => backquoteOpen || context.Any(s => unsuitable.Contains(s.ToLowerInvariant()));
            // Index of the next '\n' at or after from, or the text's length; links, emphasis and
            // references must close before it.
            Func<int, int> lineEnd = from =>
                {
                    var n = text.IndexOf('\n', from);
                    return n < 0 ? text.Length : n;
                };
            // Lists only the references added since the last call; the ref{n} anchors pair with
            // the back{n} anchors written at the citations.
            Action showReferences = () =>
                {
                    if (referencesShown == references.Count)
                        return;
                    if (options.RefLabel.IsNeitherNullNorEmpty())
                        sb.Append("<p><strong>" + options.RefLabel + "</strong></p>");
                    sb.Append("<ol>");
                    for (; referencesShown < references.Count; referencesShown++)
                    {
                        var n = referencesShown + 1;
                        var back = options.BackReferenceText.IsNeitherNullNorEmpty()
                                       ? "<a href=\"#back{0}\">{1}</a>".ƒ(n, options.BackReferenceText)
                                       : null;
                        var item = references[referencesShown];
                        if (back != null)
                            item = options.BackReferenceLocation == BackReferenceLocationOptions.Before ? back + " " + item : item + " " + back;
                        sb.Append("<li><a name=\"ref{0}\"></a>{1}</li>".ƒ(n, item));
                    }
                    sb.Append("</ol>");
                };

            for (int i = 0; i < text.Length; i++)
            {
                switch (text[i])
                {
                    case '`':
                        // A backquote inside code, or with the option off, stays a literal
                        // character.
                        if (inCode() || options.BackquoteToCode == BackquoteTransformationOptions.None)
                            goto default;
                        var tag = backquoteTags[options.BackquoteToCode];
                        if (backquoteOpen)
                            sb.Append("</" + tag + ">");
                        else
                            sb.Append(tag == "font" ? "<font face=\"Courier New\">" : "<" + tag + ">");
                        // Backquotes toggle, so the next one closes the tag that this one opened.
                        backquoteOpen = !backquoteOpen;
                        continue;

                    case '<':
                        // Inside code, '<' is escaped when the option is on, except before '/', so
                        // that the code's own closing tag is still read as a tag.
                        if (i + 1 != text.Length && text[i + 1] != '/' && inCode() && options.EscapeLessGreaterInCode)
                        {
                            sb.Append("&lt;");
                            continue;
                        }
                        sb.Append('<');
                        // Copies the tag through verbatim; a quoted attribute value is copied whole
                        // so a '>' inside it does not end the tag. The name, gathered up to the first
                        // space or '>', is pushed once; a closing tag pops one entry, and so does a
                        // self-closing tag whose name was pushed, or a void tag at its '>'.
                        var name = new StringBuilder();
                        var pushed = false;
                        var tagStart = i;
                        while (++i < text.Length)
                        {
                            sb.Append(text[i]);
                            if (text[i] == '"')
                            {
                                while (++i < text.Length)
                                {
                                    sb.Append(text[i]);
                                    if (text[i] == '"')
                                        break;
                                }
                            }
                            else if (char.IsWhiteSpace(text[i]) || text[i] == '>')
                            {
                                // The name is pushed at the first whitespace or '>' and never
                                // again, so attributes do not change it.
                                if (!pushed)
                                    context.Push(name.ToString());
                                pushed = true;
                                if (text[i] == '>')
                                {
                                    if (voidTags.Contains(context.Peek().ToLowerInvariant()))
                                        context.Pop();
                                    break;
                                }
                            }
                            else if (text[i] == '/')
                            {
                                // Example: "</code>" pops at the slash right after '<', and "<img
                                // src=\"x\" />" pops the img it pushed at the space. "<br/>"
                                // neither pushes nor pops, because the slash comes before any
                                // whitespace or '>'.
                                if ((i == tagStart + 1 || pushed) && context.Count > 0)
                                    context.Pop();
                                while (++i < text.Length)
                                {
                                    sb.Append(text[i]);
                                    if (text[i] == '>')
                                        break;
                                }
                                break;
                            }
                            else if (!pushed)
                                name.Append(text[i]);
                        }
                        continue;

                    case '>':
                        // Inside code, '>' not followed by '/' is escaped only when the option is
                        // on.
                        if (i + 1 != text.Length && text[i + 1] != '/' && inCode())
                            sb.Append(options.EscapeLessGreaterInCode ? "&gt;" : ">");
                        else
                            goto default;
                        continue;

                    case '$':
                        // $latex ...$ is copied through for MathJax.
                        var latexEnd = string.CompareOrdinal(text, i, "$latex", 0, 6) == 0 ? text.IndexOf('$', i + 6) : -1;
                        if (cannotReplace() || latexEnd < 0)
                            goto default;
                        sb.Append(text.Substring(i, latexEnd - i + 1));
                        i = latexEnd;
                        continue;

                    case '|':
                        if (cannotReplace())
                            goto default;
                        var linkEnd = text.IndexOf('|', i + 1);
                        // The URL must follow the pipe directly, and the closing pipe must be on
                        // the same line.
                        if (linkEnd < 0 || linkEnd > lineEnd(i) || !text.Substring(i + 1).StartsWithOneOf(urlPrefixes))
                            goto default;
                        var link = text.Substring(i + 1, linkEnd - i - 1).Trim();
                        var space = link.IndexOf(' ');
                        var url = space < 0 ? link : link.Substring(0, space);
                        var label = space < 0 ? link : link.Substring(space + 1).Trim();
                        sb.Append("<a href=\"{0}\">{1}</a>".ƒ(url, label));
                        i = linkEnd;
                        continue;

                    case '*':
                        if (cannotReplace())
                            goto default;
                        if (i + 1 < text.Length && text[i + 1] == '*')
                        {
                            var close = text.IndexOf("**", i + 2, StringComparison.Ordinal);
                            // "**" opens bold only if another "**" follows on the same line; a
                            // closing "**" is accepted whenever bold is open.
                            if (!strongOpen && (close < 0 || close > lineEnd(i)))
                                goto default;
                            sb.Append(strongOpen ? "</strong>" : "<strong>");
                            strongOpen = !strongOpen;
                            i++;
                            continue;
                        }
                        if (!emOpen)
                        {
                            var closeAt = text.IndexOf('*', i + 1);
                            // Emphasis opens only with a closing '*' on the same line and no
                            // whitespace right after the opening one, so "a * b" stays literal.
                            if (closeAt < 0 || closeAt > lineEnd(i) || char.IsWhiteSpace(text[i + 1]))
                                goto default;
                        }
                        var font = options.EmphasisFontOverride.IsNeitherNullNorEmpty();
                        if (emOpen)
                            sb.Append(font ? "</font></em>" : "</em>");
                        else
                            sb.Append(font ? "<em><font face=\"{0}\">".ƒ(options.EmphasisFontOverride) : "<em>");
                        emOpen = !emOpen;
                        continue;

                    case '[':
                        if (cannotReplace() || options.ReferenceStyleOptions == ReferenceStyleOptions.None)
                            goto default;
                        var referenceEnd = text.IndexOf(']', i + 1);
                        // The closing bracket must be on the same line, and an empty "[]" is left
                        // alone.
                        if (referenceEnd < 0 || referenceEnd > lineEnd(i) || referenceEnd == i + 1)
                            goto default;
                        references.Add(text.Substring(i + 1, referenceEnd - i - 1));
                        // Citation numbers keep counting across the whole text, even after a list
                        // has been shown.
                        var number = references.Count;
                        if (options.ReferenceStyleOptions == ReferenceStyleOptions.Numbered)
                            sb.Append("<a name=\"back{0}\" href=\"#ref{0}\">{1}</a>".ƒ(number, number.ToString().InSquareBrackets()));
                        else
                            sb.Append("<sup><a name=\"back{0}\" href=\"#ref{0}\">{0}</a></sup>".ƒ(number));
                        i = referenceEnd;
                        continue;

                    case '\n':
                        sb.Append('\n');
                        // After the block that cites them: at the blank line that ends it.
                        if (options.ReferenceLocation == ReferenceLocationOptions.AfterParagraph
                            && text.Substring(i + 1, lineEnd(i + 1) - i - 1).Trim().Length == 0)
                            showReferences();
                        continue;

                    case '-':
                        if (cannotReplace())
                            goto default;
                        // A hyphen with a space on each side becomes an en dash.
                        if (i > 0 && i + 1 < text.Length && text[i - 1] == ' ' && text[i + 1] == ' ')
                        {
                            sb.Append("&ndash;");
                            continue;
                        }
                        else if (i + 1 < text.Length && text[i + 1] == '-' && (i + 2 == text.Length || text[i + 2] != '&'))
                        {
                            sb.Append("&mdash;");
                            i++;
                            continue;
                        }
                        else if (i + 5 < text.Length && text[i + 1] == '-' && text[i + 2] == '&' && text[i + 3] == 'g' && text[i + 4] == 't' && text[i + 5] == ';')
                        {
                            sb.Append("&rarr;");
                            i += 5;
                            continue;
                        }
                        goto default;

                    case '(':
                        if (cannotReplace())
                            goto default;
                        // "(c)" and "(r)" match in either case; "(tm)" is four characters and is
                        // checked separately.
                        if (i + 2 < text.Length && text[i + 2] == ')')
                        {
                            if (char.ToLower(text[i + 1]) == 'c')
                            {
                                sb.Append("&copy;");
                                i += 2;
                                continue;
                            }
                            else if (char.ToLower(text[i + 1]) == 'r')
                            {
                                sb.Append("&reg;");
                                i += 2;
                                continue;
                            }
                            else
                                goto default;
                        }
                        else if (i + 3 < text.Length && char.ToLower(text[i + 1]) == 't' && char.ToLower(text[i + 2]) == 'm' && char.ToLower(text[i + 3]) == ')')
                        {
                            sb.Append("&#8482;");
                            i += 3;
                            continue;
                        }
                        goto default;

                    case '\'':
                        if (cannotReplace())
                            goto default;
                        // A quote between letters or digits, as in "don't", is an apostrophe and
                        // does not touch the quote stack.
                        if (i > 0 && i + 1 < text.Length && char.IsLetterOrDigit(text[i - 1]) && char.IsLetterOrDigit(text[i + 1]))
                        {
                            sb.Append("&rsquo;");
                            continue;
                        }
                        // A single quote closes only when the innermost open quote is also a
                        // single quote.
                        if (quotes.Count > 0 && quotes.Peek() == '\'')
                        {
                            sb.Append("&rsquo;");
                            quotes.Pop();
                            continue;
                        }
                        else if (i + 1 < text.Length && text[i + 1] == ' ')
                        {
                            // An apostrophe, as in "the boys' books": not pushed.
                            sb.Append("&rsquo;");
                            continue;
                        }
                        else
                        {
                            sb.Append("&lsquo;");
                        }
                        quotes.Push('\'');
                        continue;

                    case '"':
                        if (cannotReplace())
                            goto default;
                        // Double quotes pair through the same stack, so quotes of both kinds can
                        // nest.
                        if (quotes.Count > 0 && quotes.Peek() == '"')
                        {
                            sb.Append(options.AngledDoubleQuotes ? "&raquo;" : "&rdquo;");
                            quotes.Pop();
                            continue;
                        }
                        sb.Append(options.AngledDoubleQuotes ? "&laquo;" : "&ldquo;");
                        quotes.Push('"');
                        continue;

                    case '.':
                        if (cannotReplace() || i + 2 >= text.Length || text[i + 1] != '.' || text[i + 2] != '.')
                            goto default;
                        // ellipsis on its own line
                        if (options.VerticalEllipsis && i > 0 && i + 3 < text.Length)
                        {
                            // The characters on each side of "..." must be line-break characters,
                            // so only an ellipsis alone on its line becomes vertical.
                            if (nl.IndexOf(text[i - 1]) >= 0 && nl.IndexOf(text[i + 3]) >= 0)
                            {
                                sb.Append("&#8942;");
                                i += 2;
                                continue;
                            }
                        }
                        sb.Append("&hellip;");
                        i += 2;
                        continue;

                    case 'x':
                        if (cannotReplace())
                            goto default;
                        // 'x' becomes a multiplication sign after a digit when a digit, whitespace
                        // or '<' follows, or at the end of the text: "3x4" and "2x" convert, while
                        // "4xl" does not.
                        if (i <= 0 || !char.IsDigit(text[i - 1]) ||
                            ((i + 1 >= text.Length || (!char.IsDigit(text[i + 1]) && !char.IsWhiteSpace(text[i + 1]) && text[i + 1] != '<')) && (i + 1) != text.Length)) goto default;
                        sb.Append("&times;");
                        continue;

                    case '&':
                        if (cannotReplace())
                            goto default;
                        var entityMatch = entity.Match(text, i);
                        // "&lt;--" and "&lt;==" become left arrows, and this is checked before the
                        // entity copy, which would otherwise take "&lt;" on its own.
                        if (i + 5 < text.Length && string.CompareOrdinal(text, i, "&lt;", 0, 4) == 0)
                        {
                            if (text[i + 4] == '-' && text[i + 5] == '-')
                            {
                                sb.Append("&larr;");
                                i += 5;
                                continue;
                            }
                            if (text[i + 4] == '=' && text[i + 5] == '=')
                            {
                                sb.Append("&lArr;");
                                i += 5;
                                continue;
                            }
                        }
                        // An existing entity is copied whole, so it is not encoded a second time.
                        if (entityMatch.Success)
                        {
                            sb.Append(entityMatch.Value);
                            i += entityMatch.Length - 1;
                            continue;
                        }
                        // A lone ampersand becomes a styled span or a Wingdings &amp;, or else is
                        // written as it is.
                        if (options.EmitAmpersandClass)
                            sb.Append("<span class=\"amp\">&amp;</span>");
                        else if (options.PrettyAmpersand)
                            sb.Append("<font face=\"Wingdings\">&amp;</font>");
                        else
                            goto default;
                        continue;

                    case '~':
                        if (cannotReplace() || !options.ConvertApprox || i + 1 == text.Length || text[i + 1] != '=')
                            goto default;
                        sb.Append("&asymp;");
                        i++;
                        continue;

                    case 'f':
                        if (cannotReplace() || !options.ConvertFiAndFl || i + 1 == text.Length || "il".IndexOf(text[i + 1]) == -1)
                            goto default;
                        // These are the decimal code points of the fi and fl ligature characters.
                        sb.Append(text[i + 1] == 'i' ? "&#64257;" : "&#64258;");
                        i++;
                        continue;

                    case '+':
                        if (cannotReplace())
                            goto default;
                        if (!options.ConvertPM || i + 1 == text.Length || text[i + 1] != '-') goto default;
                        sb.Append("&plusmn;");
                        i++;
                        continue;

                    case '^':
                        if (cannotReplace())
                            goto default;
                        if (!options.ConvertSuper || i + 1 == text.Length || "123".IndexOf(text[i + 1]) == -1) goto default;
                        // "^2" becomes "&sup2;"; only 1, 2 and 3 are accepted.
                        sb.Append("&sup" + text[i + 1] + ";");
                        i++;
                        continue;

                    case '#':
                    case '@':
                        if (cannotReplace())
                            goto default;
                        var word = Regex.Match(text.Substring(i + 1), @"^\w+").Value;
                        // A tag or name converts only at the start of the text or after
                        // whitespace, so "a@b" is not linked; i then skips the word.
                        if (options.AutoTwitter && word.Length > 0 && (i == 0 || char.IsWhiteSpace(text[i - 1])))
                        {
                            sb.Append(text[i] == '@'
                                          ? "<a href=\"https://twitter.com/{0}\">@{0}</a>".ƒ(word)
                                          : "<a href=\"https://twitter.com/search?q=%23{0}\">#{0}</a>".ƒ(word));
                            i += word.Length;
                            continue;
                        }
                        if (text[i] == '#' || !options.ObfuscateAt) goto default;
                        sb.Append("/a&tau;/");
                        continue;

                    // Typographic characters typed directly are written as their entities.
                    case '‘':
                        if (cannotReplace())
                            goto default;
                        sb.Append("&lsquo;");
                        continue;
                    case '’':
                        if (cannotReplace())
                            goto default;
                        sb.Append("&rsquo;");
                        continue;
                    case '“':
                        if (cannotReplace())
                            goto default;
                        sb.Append("&ldquo;");
                        continue;
                    case '”':
                        if (cannotReplace())
                            goto default;
                        sb.Append("&rdquo;");
                        continue;
                    case '…':
                        if (cannotReplace())
                            goto default;
                        sb.Append("&hellip;");
                        continue;
                    case '–':
                        if (cannotReplace())
                            goto default;
                        sb.Append("&ndash;");
                        continue;

                    default:
                        // Example: "1,021st" gathers "1,021"; the last digit 1 with "st" after it
                        // gives "1,021<sup>st</sup>", and "th" is accepted after any digit.
                        if (text[i] >= '0' && text[i] <= '9' && !cannotReplace())
                        {
                            // Ordinals: "1,021st" gives "1,021<sup>st</sup>".
                            var currentNum = new StringBuilder();
                            int j;
                            for (j = i; j < text.Length; j++)
                            {
                                if (!char.IsDigit(text[j]) && text[j] != ',')
                                    break;
                                currentNum.Append(text[j]);
                            }
                            if (j + 1 < text.Length)
                            {
                                var lastDig = currentNum[currentNum.Length - 1];
                                if ((lastDig == '1' && text[j] == 's' && text[j + 1] == 't') ||
                                    (lastDig == '2' && text[j] == 'n' && text[j + 1] == 'd') ||
                                    (lastDig == '3' && text[j] == 'r' && text[j + 1] == 'd') ||
                                    (text[j] == 't' && text[j + 1] == 'h'))
                                {
                                    sb.Append(currentNum + "<sup>" + text[j] + text[j + 1] + "</sup>");
                                    // i lands on the suffix's second letter, which the loop's
                                    // increment then passes.
                                    i += currentNum.Length + 1;
                                    continue;
                                }
                            }
                        }
                        if (!cannotReplace())
                        {
                            // Outside code a tab becomes spaces, and other control characters but
                            // line breaks are dropped.
                            if (text[i] == '\t')
                            {
                                sb.Append(new string(' ', options.SpacesPerTab));
                                continue;
                            }
                            // '\n' never gets this far, because its own case handles it.
                            if (char.IsControl(text[i]) && text[i] != '\r')
                                continue;
                            string diacritic;
                            if (options.DiactricsOptions == DiactricsOptions.Swedish && swedish.TryGetValue(text[i], out diacritic))
                            {
                                sb.Append(diacritic);
                                continue;
                            }
                            // Every remaining character, spaces included, becomes a decimal
                            // numeric entity.
                            if (options.ObfuscateText && text[i] != '\r')
                            {
                                sb.Append("&#" + (int) text[i] + ";");
                                continue;
                            }
                        }
                        sb.Append(text[i]);
                        continue;
                }
            }
            // References not yet listed go at the end, whatever location is chosen.
            showReferences();
            return sb.ToString();
        }

        private static string ConvertDocument(string html, ConversionOptions options)
        {
            var entries = new List<HeadingEntry>();
            // One counter per heading level; a deeper level restarts whenever a higher one moves
            // on.
            var counters = new int[6];
            html = heading.Replace(html, m =>
                {
                    var level = int.Parse(m.Groups[1].Value);
                    var attributes = m.Groups[2].Value;
                    var text = m.Groups[3].Value;

                    if (options.HeadingNumberingOptions == HeadingNumberingOptions.Numbered)
                    {
                        counters[level - 1]++;
                        for (var k = level; k < 6; k++)
                            counters[k] = 0;
                        // Example: h1, h2, h2, h1 are numbered "1. ", "1.1. ", "1.2. ", "2. "; an
                        // h2 before any h1 gets "0.1. ".
                        text = string.Join(".", counters.Take(level)) + ". " + text;
                    }

                    var entry = new HeadingEntry(level, text);
                    // This anchor name is used both for the heading's anchor and for its link in
                    // the contents.
                    entry.TagText = entry.SuggestedTagText;
                    entries.Add(entry);

                    var styles = new List<string>();
                    if (options.ColorHeadings)
                        styles.Add("color: #" + options.ImageHeadingForegroundColor.AsHex());
                    if (options.ImageSubstitutionOption != ImageSubstitutionOption.None)
                    {
                        var image = HeadingImage(options, level, text);
                        // Image replaces the heading text with the picture, using the tag-free
                        // text as alt with its quotes escaped; the other choice keeps the text and
                        // shows the picture as a background.
                        if (options.ImageSubstitutionOption == ImageSubstitutionOption.Image)
                            text = "<img src=\"{0}\" alt=\"{1}\" />".ƒ(image, HeadingEntry.RemoveTags(text).Replace("\"", "&quot;"));
                        else
                            styles.Add("background-image: url({0})".ƒ(image));
                    }
                    if (styles.Count > 0)
                        attributes += " style=\"" + string.Join("; ", styles) + "\"";
                    if (options.GenerateToc)
                        text = "<a name=\"{0}\"></a>".ƒ(entry.TagText) + text;

                    return (options.BlankLineBeforeHeadings ? "<br />" : string.Empty) + "<h{0}{1}>{2}</h{0}>".ƒ(level, attributes, text);
                });

            if (options.GenerateToc && entries.Count > 0)
            {
                var toc = new HtmlBuilder();
                if (options.TocLabel.IsNeitherNullNorEmpty())
                    toc.Append("<p><strong>" + options.TocLabel + "</strong></p>");
                // Nesting counts from the shallowest heading present. Example: levels 2, 3, 2 give
                // "<ul><li>…<ul><li>…</ul><li>…</ul>", with the nested list placed after the item
                // rather than inside it.
                var top = entries.Min(e => e.Level);
                var depth = 0;
                foreach (var entry in entries)
                {
                    for (; depth < entry.Level - top + 1; depth++)
                        toc.Append("<ul>");
                    for (; depth > entry.Level - top + 1; depth--)
                        toc.Append("</ul>");
                    toc.Append("<li><a href=\"#{0}\">{1}</a></li>".ƒ(entry.TagText, HeadingEntry.RemoveTags(entry.Text)));
                }
                for (; depth > 0; depth--)
                    toc.Append("</ul>");

                var tocHtml = options.TocRightAlign ? "<div style=\"float: right\">" + toc + "</div>" : toc.ToString();
                // The contents go right after the first occurrence of TocAfterToken, or at the
                // very start when the token is empty or absent.
                var at = options.TocAfterToken.IsNullOrEmpty() ? -1 : html.IndexOf(options.TocAfterToken, StringComparison.Ordinal);
                html = html.Insert(at < 0 ? 0 : at + options.TocAfterToken.Length, tocHtml);
            }

            if (options.OrderedListStyleType != ListStyleOptions.Default)
                html = Regex.Replace(html, @"<ol\b", "<ol style=\"list-style-type: {0}\"".ƒ(ExtensionMethods.ToLowercaseCSS(options.OrderedListStyleType)), RegexOptions.IgnoreCase);
            if (options.UnorderedListStyleType != ListStyleOptions.Default)
                html = Regex.Replace(html, @"<ul\b", "<ul style=\"list-style-type: {0}\"".ƒ(ExtensionMethods.ToLowercaseCSS(options.UnorderedListStyleType)), RegexOptions.IgnoreCase);

            if (options.ForcePInsideLI)
                html = Regex.Replace(html, @"<li>(.*?)</li>",
                                     m => m.Groups[1].Value.TrimStart().StartsWith("<p>") ? m.Value : "<li><p>" + m.Groups[1].Value + "</p></li>",
                                     RegexOptions.Singleline);

            if (options.BlankLineAfterClosingParagraph)
                html = html.Replace("</p>", "</p>" + nl);

            if (options.PreIndent > 0)
            {
                var indent = string.Concat(Enumerable.Repeat("&nbsp;", options.PreIndent));
                // The indent is put in after the start of the content and after each line break
                // inside a pre element.
                html = Regex.Replace(html, @"(<pre[^>]*>)(.*?)(</pre>)",
                                     m => m.Groups[1].Value + Regex.Replace(m.Groups[2].Value, @"(^|\n)", "$1" + indent) + m.Groups[3].Value,
                                     RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }
            return html;
        }

        /// <summary>
        /// The heading's text drawn as an image with the image heading settings; returns its path.
        /// </summary>
        private static string HeadingImage(ConversionOptions options, int level, string text)
        {
            // Headings of level 3 to 6 share the tertiary size.
            var size = level == 1 ? options.ImageHeadingFontSizePrimary
                       : level == 2 ? options.ImageHeadingFontSizeSecondary
                       : options.ImageHeadingFontSizeTertiary;
            // The markup is the font name, the size if above zero, the colour and an optional
            // "[i]", each in brackets, followed by the decoded heading text without tags.
            var markup = options.ImageHeadingFontFamily.InSquareBrackets()
                         + (size > 0 ? size.ToString(System.Globalization.CultureInfo.InvariantCulture).InSquareBrackets() : string.Empty)
                         + ("#" + options.ImageHeadingForegroundColor.AsHex()).InSquareBrackets()
                         + (options.ImageHeadingItalic ? "[i]" : string.Empty)
                         + WebUtility.HtmlDecode(HeadingEntry.RemoveTags(text));
            // The copy lets the prefix change without touching the caller's options.
            var imageOptions = options.DeepCopy();
            imageOptions.FreeformPrefix = options.ImageHeadingPrefix;
            return RegenerateFreeformImage(imageOptions, markup, int.MaxValue, true);
        }

        /// <summary>
        /// Confluence wiki markup from the HTML: headings, bold, italics, links, list items, code
        /// blocks, paragraphs and line breaks; any other tag is dropped. Code block placeholders
        /// stay for RestoreCodeBlocks.
        /// </summary>
        private static string ToConfluence(string html)
        {
            // The order matters: links must become Confluence links before the last step removes
            // the remaining tags, and list items get their markers before </li> becomes a line
            // break.
            html = Regex.Replace(html, @"<h([1-6])[^>]*>", "h$1. ", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</h[1-6]>", nl, RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</?(strong|b)>", "*", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</?(em|i)>", "_", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<a\s[^>]*href=""([^""]*)""[^>]*>(.*?)</a>", "[$2|$1]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"<(ul|ol)[^>]*>(.*?)</\1>",
                                 m => Regex.Replace(m.Groups[2].Value, @"<li[^>]*>", m.Groups[1].Value.ToLowerInvariant() == "ul" ? "* " : "# ", RegexOptions.IgnoreCase),
                                 RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"</li>", nl, RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</?pre[^>]*>", "{code}", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</p>|<br\s*/?>", nl, RegexOptions.IgnoreCase);
            // The negative lookahead keeps the code block placeholders, so RestoreCodeBlocks can
            // still find them.
            return Regex.Replace(html, @"<(?!codeblock\d+ />)[^>]+>", string.Empty);
        }

        /// <summary>
        /// Source code as HTML: keywords, strings, comments and preprocessor lines in their colours,
        /// lines joined by &lt;br /&gt; in a Consolas font of FontSize. language is a code block
        /// letter: '#' C#, '+' C++, 'd' D, 'f' F#, 'b' Boo, 't' T-SQL; any other, no colours.
        /// </summary>
        public static string CodeFormat(string code, string annotation, char language, ConversionOptions options)
        {
            var lines = Regex.Split(code, @"\r?\n").ToList();
            // Blank lines at both ends are removed, then the smallest indent of the non-blank
            // lines is cut from every line. Example: "    a" and "      b" become "a" and "  b". A
            // tab counts as one character here.
            if (options.CodeTrim)
            {
                while (lines.Count > 0 && lines[0].Trim().Length == 0)
                    lines.RemoveAt(0);
                while (lines.Count > 0 && lines[lines.Count - 1].Trim().Length == 0)
                    lines.RemoveAt(lines.Count - 1);
                var common = lines.Where(l => l.Trim().Length > 0)
                                  .Select(l => l.Length - l.TrimStart(' ', '\t').Length)
                                  .DefaultIfEmpty(0).Min();
                lines = lines.Select(l => l.Length >= common ? l.Substring(common) : string.Empty).ToList();
            }

            var blockOpen = language == 'f' ? "(*" : "/*";
            var blockClose = language == 'f' ? "*)" : "*/";
            var images = new List<string>();

            // Image comments: each block comment is drawn as an image and stands in the code as a
            // private-use character until the HTML is built.
            if (options.UseImageComments)
            {
                // The lines are joined first so that a block comment spanning several lines is
                // caught as one image.
                var joined = Regex.Replace(string.Join("\n", lines), Regex.Escape(blockOpen) + "(.*?)" + Regex.Escape(blockClose), m =>
                    {
                        images.Add(CommentImage(options, m.Value));
                        // Each comment becomes a private-use character; HighlightLine copies it
                        // through unchanged, and the loop at the end swaps it for its img tag.
                        return ((char) (0xE000 + images.Count - 1)).ToString();
                    }, RegexOptions.Singleline);
                lines = joined.Split('\n').ToList();
            }

            var html = new HtmlBuilder().Append("<font face=\"Consolas\" size=\"{0}\">".ƒ(options.FontSize));
            if (annotation.IsNeitherNullNorEmpty())
                html.Append("<em>" + annotation + "</em><br />");

            // Carried from line to line by reference, so a block comment still open at a line's
            // end colours the following lines.
            var inComment = false;
            for (var n = 0; n < lines.Count; n++)
            {
                var line = new HtmlBuilder();
                if (options.LineNumbers)
                    line.Append(n + 1).Append("&nbsp;");
                var endsInComment = HighlightLine(lines[n], line, options, language, ref inComment);

                var text = line.ToString();
                // Lines at odd indices, the 2nd, 4th and so on, get the grey background.
                if (options.Alternate && n % 2 == 1)
                    text = "<span style=\"background-color: #F0F0F0\">" + text + "</span>";
                html.Append(text);
                // Nothing is added after the last line; when a line ends in a comment and
                // NoBreaksAfterComments is on, a plain newline replaces <br />.
                if (n + 1 < lines.Count)
                    html.Append(options.NoBreaksAfterComments && endsInComment ? nl : "<br />");
            }
            html.Append("</font>");

            var result = html.ToString();
            if (options.DoubleAtInCode)
                result = Regex.Replace(result, "@@(.*?)@@", "<strong>$1</strong>");
            for (var k = 0; k < images.Count; k++)
                result = result.Replace(((char) (0xE000 + k)).ToString(), "<img src=\"{0}\" style=\"{1}\" />".ƒ(images[k], CommentImageStyle(options)));
            return result;
        }

        /// <summary>
        /// Appends one line of code as HTML; returns whether the line ends in a comment.
        /// </summary>
        private static bool HighlightLine(string line, HtmlBuilder html, ConversionOptions options, char language, ref bool inComment)
        {
            // Only the six known letters are coloured; any other letter still gets words and
            // punctuation encoded.
            var colours = language.IsOneOf('#', '+', 'd', 'f', 'b', 't');
            var keywords = Keywords.For(language);
            // T-SQL comments start with "--", Boo comments with "#", and all others with "//".
            var lineComment = language == 't' ? "--" : language == 'b' ? "#" : "//";
            var blockOpen = language == 'f' ? "(*" : "/*";
            var blockClose = language == 'f' ? "*)" : "*/";

            var indent = line.Length - line.TrimStart(' ', '\t').Length;
            // Leading whitespace becomes non-breaking spaces, with SpacesPerTab of them for a tab.
            foreach (var c in line.Substring(0, indent))
                html.Append(c == '\t' ? string.Concat(Enumerable.Repeat("&nbsp;", options.SpacesPerTab)) : "&nbsp;");

            var i = indent;
            var endsInComment = inComment;
            // For C#, C++ and D, a line whose first non-blank character is '#' is coloured whole
            // as a preprocessor line.
            if (colours && !inComment && i < line.Length && line[i] == '#' && "#+d".IndexOf(language) >= 0)
            {
                html.Append(Coloured(line.Substring(i), options.PreprocColor, options));
                return false;
            }

            while (i < line.Length)
            {
                int end;
                // This covers a comment carried over from the previous line as well as one opening
                // here. With no close on this line, inComment stays set for the next line.
                if (inComment || (colours && string.CompareOrdinal(line, i, blockOpen, 0, blockOpen.Length) == 0))
                {
                    var from = inComment ? i : i + blockOpen.Length;
                    var close = line.IndexOf(blockClose, from, StringComparison.Ordinal);
                    end = close < 0 ? line.Length : close + blockClose.Length;
                    inComment = close < 0;
                    html.Append(Comment(line.Substring(i, end - i), options));
                    // The line ends in a comment only if the comment segment reaches its end.
                    endsInComment = end == line.Length;
                }
                else if (colours && string.CompareOrdinal(line, i, lineComment, 0, lineComment.Length) == 0)
                {
                    end = line.Length;
                    html.Append(Comment(line.Substring(i), options));
                    endsInComment = true;
                }
                else if (colours && (line[i] == '"' || line[i] == '\''))
                {
                    end = i + 1;
                    while (end < line.Length && line[end] != line[i])
                        end += line[end] == '\\' ? 2 : 1;
                    end = Math.Min(end + 1, line.Length);
                    html.Append(Coloured(line.Substring(i, end - i), options.StringColor, options));
                    endsInComment = false;
                }
                else if (char.IsLetter(line[i]) || line[i] == '_')
                {
                    end = i;
                    while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '_'))
                        end++;
                    var word = line.Substring(i, end - i);
                    // Whole words are looked up, so a keyword inside a longer identifier is not
                    // coloured.
                    html.Append(keywords.Contains(word) ? Coloured(word, options.KeywordColor, options) : Encode(word, options));
                    endsInComment = false;
                }
                else
                {
                    end = i + 1;
                    html.Append(Encode(line[i].ToString(), options));
                    // Whitespace after a trailing comment keeps endsInComment set; any other
                    // character clears it.
                    endsInComment = endsInComment && char.IsWhiteSpace(line[i]);
                }
                i = end;
            }
            return endsInComment;
        }

        private static string Encode(string text, ConversionOptions options)
        {
            // '&' is replaced first, so the entities that the later replacements add are not
            // escaped again.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;")
                       .Replace("\t", string.Concat(Enumerable.Repeat("&nbsp;", options.SpacesPerTab)));
        }

        private static string Coloured(string text, System.Windows.Media.Color colour, ConversionOptions options)
        {
            return "<font color=\"#{0}\">{1}</font>".ƒ(colour.AsHex(), Encode(text, options));
        }

        private static string Comment(string text, ConversionOptions options)
        {
            var encoded = Encode(text, options);
            return "<font color=\"#{0}\">{1}</font>".ƒ(options.CommentColor.AsHex(), options.ItalicizeComments ? "<em>" + encoded + "</em>" : encoded);
        }

        /// <summary>
        /// A block comment drawn with GDI+ in the image comment settings: the measured text plus
        /// the padding, on the background colour, with the rendering hint. Saved as a PNG in the
        /// temp folder, named ImageCommentsPrefix plus a hash of the comment and settings; returns its path.
        /// </summary>
        private static string CommentImage(ConversionOptions options, string comment)
        {
            var padding = options.ImageCommentsPadding;
            // Every setting that affects the picture goes into the name, so a change produces a
            // new file and an existing file is reused as it is.
            var path = TempImagePath(options.ImageCommentsPrefix, comment, options.ImageCommentFont, options.ImageCommentFontSize,
                                     padding.Left, padding.Top, padding.Right, padding.Bottom, options.ImageCommentsBackgroundColor,
                                     options.ImageCommentsForegroundColor, options.ImageCommentsRendering);
            if (File.Exists(path))
                return path;

            using (var font = new Font(options.ImageCommentFont, options.ImageCommentFontSize))
            {
                Size size;
                using (var probe = new Bitmap(1, 1))
                using (var g = Graphics.FromImage(probe))
                {
                    g.TextRenderingHint = options.ImageCommentsRendering;
                    // The text is measured with the same rendering hint it is drawn with;
                    // Size.Ceiling rounds fractional sizes up.
                    size = Size.Ceiling(g.MeasureString(comment, font));
                }
                // The padding is added to the measured size and rounded up, and the text is drawn
                // at the left and top padding.
                using (var bitmap = new Bitmap(size.Width + (int) Math.Ceiling(padding.Left + padding.Right),
                                               size.Height + (int) Math.Ceiling(padding.Top + padding.Bottom)))
                {
                    using (var g = Graphics.FromImage(bitmap))
                    using (var brush = new SolidBrush(options.ImageCommentsForegroundColor.ToDrawingColor()))
                    {
                        g.TextRenderingHint = options.ImageCommentsRendering;
                        g.Clear(options.ImageCommentsBackgroundColor.ToDrawingColor());
                        g.DrawString(comment, font, brush, (float) padding.Left, (float) padding.Top);
                    }
                    bitmap.Save(path, ImageFormat.Png);
                }
            }
            return path;
        }

        /// <summary>
        /// The comment image's margin, which lies outside the picture, as CSS on its img tag.
        /// </summary>
        private static string CommentImageStyle(ConversionOptions options)
        {
            var t = options.ImageCommentsMargin;
            // CSS margin order is top, right, bottom, left; the invariant culture writes decimals
            // with a '.'.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "margin: {0}px {1}px {2}px {3}px", t.Top, t.Right, t.Bottom, t.Left);
        }

        /// <summary>
        /// A PNG's path in the temp folder: the prefix plus a hash of the settings, so the same
        /// input gives the same file.
        /// </summary>
        private static string TempImagePath(string prefix, params object[] settings)
        {
            string hash;
            // The settings are joined with '|' and hashed; the hash is written as hex digits
            // without dashes.
            using (var md5 = MD5.Create())
                hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", settings)))).Replace("-", string.Empty);
            return Path.Combine(Path.GetTempPath(), prefix + hash + ".png");
        }

        /// <summary>
        /// Draws freeform markup with the Freeform options, crops it and saves it as a PNG in the
        /// temp folder, named FreeformPrefix plus a hash of the markup and settings, so the same
        /// input gives the same file. Returns the file's full path.
        /// </summary>
        public static string RegenerateFreeformImage(ConversionOptions options, string markup, int maxWidth, bool transparent)
        {
            // The canvas is the smaller of the caller's limit and FreeformMaxWidth by
            // FreeformMaxHeight, and Crop trims it afterwards.
            var width = Math.Min(maxWidth, options.FreeformMaxWidth);
            var height = options.FreeformMaxHeight;
            var path = TempImagePath(options.FreeformPrefix, markup, width, height, transparent, options.FreeformFontFamily,
                                     options.FreeformFontSize, options.FreeformSmallCaps, options.FreeformItalic,
                                     options.FreeformContextualLigatures, options.FreeformStandardLigatures,
                                     options.FreeformSwash, options.FreeformStylisticSet, options.FreeformLineSpacing,
                                     options.FreeformBaseline);
            // A file of the same name was made from the same inputs, so it is returned without
            // drawing again.
            if (File.Exists(path))
                return path;

            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(transparent ? Color.Transparent : Color.White);

                // The native renderer writes straight into the locked pixel buffer through Scan0
                // and Stride.
                var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                var result = NativeMethods.RenderMarkup(data.Scan0, markup, width, height, data.Stride,
                                                        options.FreeformFontFamily, options.FreeformFontSize,
                                                        options.FreeformSmallCaps, options.FreeformItalic,
                                                        options.FreeformContextualLigatures, options.FreeformStandardLigatures,
                                                        options.FreeformSwash, options.FreeformStylisticSet,
                                                        options.FreeformLineSpacing, options.FreeformBaseline);
                // The bits are unlocked before the result is checked, so a failure leaves the
                // bitmap unlocked when it is disposed.
                bitmap.UnlockBits(data);
                if (result != HRESULT.S_OK)
                    throw new InvalidOperationException("The freeform renderer failed with " + result);

                // Cropped without the two-pixel margin, so the PNG holds just the drawn content.
                using (var cropped = FlowBasedRenderer.Crop(bitmap))
                    cropped.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
