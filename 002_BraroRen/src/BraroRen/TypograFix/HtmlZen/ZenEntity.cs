/*
 * Parses a compact abbreviation string into a chain of entities and renders that chain as indented
 * markup. Parse walks the text and cuts a token at each character listed in Resources.ZenSymbols.
 * Each token's meaning comes from the symbol before it: a name, an '#' id, a '.' class, a '*'
 * repeat count or a ':' namespace prefix, and '+' hands the rest of the text to a nested entity.
 * ToString(int) emits the tag, its attributes, a '$' placeholder and the inner entity one level
 * deeper, then repeats the whole element cardinality times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BraroRen.TypograFix.Properties;

namespace BraroRen.TypograFix.HtmlZen
{
    class ZenEntity
    {
        /// <summary>
        /// Repeat count taken from a '*' token; zero or a negative count makes the render loop run
        /// no times, so the element renders as an empty string.
        /// </summary>
        private int cardinality = 1;
        
        private string Name { get; set; }
        private string Id { get; set; }
        private string Classes { get; set; }

        private readonly List<string> namespaces = new List<string>();
        /// <summary>
        /// Only one child can be set, so a parsed abbreviation yields a linear chain rather than a
        /// tree.
        /// </summary>
        private ZenEntity innerEntity = null;

        /// <summary>
        /// Prefixes that are not keys of knownNamespaces are dropped silently, so ToString can
        /// always look their URI up.
        /// </summary>
        private void AddNamespace(string namespaceName)
        {
            if (string.IsNullOrEmpty(namespaceName))
                return;

            if (!knownNamespaces.ContainsKey(namespaceName))
                return;

            namespaces.Add(namespaceName);
        }

        /// <summary>
        /// Classes accumulate space-separated, e.g. adding "a" then "b" gives "a b".
        /// </summary>
        private void AddClass(string className)
        {
            if (string.IsNullOrEmpty(Classes))
                Classes = className;
            else
                Classes = Classes + " " + className;
        }

        /// <summary>
        /// When set, this replaces the whole rendered output, and as a field it stays set for later
        /// ToString calls.
        /// </summary>
        private string outputOverride = null;

        const int indentSize = 2;

        public override string ToString()
        {
            return ToString(0);
        }

        static readonly Dictionary<string, string> entityMaps = new Dictionary<string, string>();

        /// <summary>
        /// Matched against the mapped tagName with case-sensitive comparison, unlike the
        /// upper-cased Name checks below.
        /// </summary>
        static readonly string[] singularEntities = new[] {"img", "hr", "br", "habracut", "cut"};

        static readonly Dictionary<string, string> knownNamespaces = new Dictionary<string, string>
                                                            {
                                                                {"", "http://www.w3.org/1999/xhtml"},
                                                                {"rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#"},
                                                                {"rdfs", "http://www.w3.org/2000/01/rdf-schema#"},
                                                                {"foaf", "http://xmlns.com/foaf/0.1/"},
                                                                {"gr", "http://purl.org/goodrelations/v1#"},
                                                                {"xsd", "http://www.w3.org/2001/XMLSchema#"}
                                                            };

        private string ToString(int indent)
        {
            var sb = new StringBuilder();
            // Two spaces per level, e.g. indent 2 gives four spaces.
            sb.Append(string.Empty.PadRight(indent * indentSize));
            sb.Append("<");

            var tagName = entityMaps.ContainsKey(Name) ? entityMaps[Name] : Name;
            sb.Append(tagName);
            foreach (var namespaceName in namespaces)
                sb.AppendFormat(" xmlns{2}{0}=\"{1}\"", namespaceName, knownNamespaces[namespaceName], namespaceName.Length > 0 ? ":" : string.Empty);

            if (!string.IsNullOrEmpty(Id))
                sb.Append(" id=\"" + Id + "\"");

            if (!string.IsNullOrEmpty(Classes))
                sb.Append(" class=\"" + Classes + "\"");

            if (Name.ToUpperInvariant() == "IMG")
                sb.AppendFormat(" src=\"$\" alt=\"\" style=\"border:0\"");

            if (Name.ToUpperInvariant() == "A")
                sb.Append(" href=\"$\"");

            if (Name.ToUpperInvariant() == "HABRACUT")
                sb.Append(" text=\"Если интересно...\"");

            if (Name.ToUpperInvariant() == "CUT")
                sb.Append(" title=\"$\"");

            if (Name.ToUpperInvariant() == "IRONY")
                outputOverride = "`<irony>`$`</irony>`";

            // Padding with spaces matches only a whole class word, so "alignrightx" does not
            // count; the child is changed here, before it is rendered below.
            if (Name.ToUpperInvariant() == "P" && innerEntity != null && innerEntity.Name.ToUpperInvariant() == "IMG"
                && !(" " + innerEntity.Classes + " ").Contains(" alignright "))
                innerEntity.AddClass("alignright");

            if (Name.ToUpperInvariant() == "CARD")
            {
                Action<string, string> addAttr = (name, value) => sb.AppendFormat(" {0}=\"{1}\"", name, value);
                Action<string> addDefAttr = name => addAttr(name, string.Empty);

                sb.Append(" name=\"$\"");
                addAttr("bgr", "8 blue");
                addDefAttr("color");
                addDefAttr("type");
                addDefAttr("cost");
                addDefAttr("pow_tou");
                addDefAttr("rarity");
                addDefAttr("set");
            }

            var isSingularEntity = Array.IndexOf(singularEntities, tagName) != -1;
            if (isSingularEntity)
            {
                sb.Append("/>");

                // A self-closing tag with no placeholder in its attributes gets one after it, e.g.
                // "<br/>$", while img already carries src="$".
                if (!sb.ToString().Contains('$'))
                    sb.Append('$');
            }
            else
            {
                sb.Append(">");

                if (innerEntity != null)
                {
                    sb.AppendLine();
                    // The child sits on its own line one level deeper, and the closing tag is
                    // re-indented to this element's level.
                    sb.AppendLine(innerEntity.ToString(indent + 1));
                    sb.Append(string.Empty.PadRight(indent * indentSize));
                }
                else if (Name.ToUpperInvariant() != "CARD")
                    sb.Append("$");

                sb.AppendFormat("</{0}>", tagName);
            }

            var sb2 = new StringBuilder();

            // Only the first copy keeps '$'; later copies strip every '$', including the child's.
            // Copies are joined by newlines with none trailing, e.g. "li*3" gives "<li>$</li>",
            // "<li></li>", "<li></li>".
            for (int i = 0; i < cardinality; i++)
            {
                sb2.Append((i == 0 ? sb.ToString() : sb.ToString().Replace("$", string.Empty)) + (i + 1 != cardinality ? Environment.NewLine : string.Empty));
            }

            return outputOverride ?? sb2.ToString();
        }

        public static ZenEntity Parse(string text)
        {
            var result = new ZenEntity();

            var textLength = text.Length;
            int start = 0;
            // Starting with 'n' makes the first token the name.
            char previous = 'n';

            for (var i = 0; i < textLength; i++)
            {
                // The last character ends the last token and belongs to it, unless it is a symbol.
                var delta = i + 1 == textLength && !Resources.ZenSymbols.Contains(text[i].ToString()) ? 1 : 0;
                // "div#a": at '#' (i=3, start 0) the length is 3, giving "div"; at the end (i=4,
                // start 4) delta 1 gives length 1, giving "a".
                var length = i - start + delta;

                // Ordinary characters only extend the current token until a symbol or the end is
                // reached.
                if (!Resources.ZenSymbols.Contains(text[i].ToString()) && i + 1 != text.Length) continue;
                switch (previous)
                {
                    case 'n': // name
                        result.Name = text.Substring(start, length);
                        start = i + 1;
                        break;
                    case '#': // id
                        result.Id = text.Substring(start, length);
                        start = i + 1;
                        break;
                    case '.': // class
                        result.AddClass(text.Substring(start, length));
                        start = i + 1;
                        break;
                    case '*': // cardinality
                        int card;
                        if (int.TryParse(text.Substring(start, length), out card))
                            result.cardinality = card;
                        start = i + 1;
                        break;
                    case ':': // namespace
                        result.AddNamespace(text.Substring(start, length));
                        start = i + 1;
                        break;
                    case '+':
                        // The whole remainder after '+' is parsed as the child, e.g. "p+img"
                        // yields child "img", including any further symbols it has.
                        if (start != textLength)
                            result.innerEntity = Parse(text.Substring(start));
                        start = i + 1;
                        // Moving i to the last index ends the loop after this pass, so no later
                        // symbol is applied to this entity.
                        i = textLength - 1;
                        break;
                }
                previous = text[i];
            }

            return result;
        }
    }    
}
