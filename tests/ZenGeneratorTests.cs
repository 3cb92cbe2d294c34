/*
 * Checks that ZenGenerator expands tag#id.class*count into newline-joined copies, with the $ caret
 * only in the first copy.
 */
using System;
using BraroRen.TypograFix.HtmlZen;
using Xunit;

namespace TypograFix.Tests
{
    public class ZenGeneratorTests
    {
        [Fact]
        public void ExpandsNameIdClassAndCountWithTheCaretMarkInTheFirstCopyOnly()
        {
            var html = new ZenGenerator().Generate("div#main.a*3");

            var copy = "<div id=\"main\" class=\"a\">{0}</div>";
            Assert.Equal(string.Join(Environment.NewLine, string.Format(copy, "$"), string.Format(copy, ""), string.Format(copy, "")), html);
        }

        [Fact]
        public void NonNumericCountKeepsOneCopy()
        {
            // A non-numeric count leaves one copy.
            Assert.Equal("<p>$</p>", new ZenGenerator().Generate("p*x"));
        }
    }
}
