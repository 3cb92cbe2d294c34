using BraroRen.TypograFix.Common;

namespace BraroRen.TypograFix.HtmlZen
{
    /// <summary>
    /// Expands a tag abbreviation such as "div#main.a*3" into HTML; '$' marks where the caret goes.
    /// </summary>
    public class ZenGenerator : IGenerator
    {
        public string Generate(string text)
        {
            return ZenEntity.Parse(text).ToString();
        }
    }
}
