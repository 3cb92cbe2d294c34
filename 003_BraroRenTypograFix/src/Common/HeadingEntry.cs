/*
 * Holds a heading's level and text, and derives a tag candidate from the text by stripping
 * angle-bracket tags and keeping only letters and digits.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace BraroRen.TypograFix.Common
{
  public struct HeadingEntry
  {
    public int Level { get; private set; }
    public string Text { get; private set; }
    public string TagText { get; set; }

    public HeadingEntry(int level, string text)
      : this()
    {
      Level = level;
      Text = text;
    }

    public string SuggestedTagText
    {
      get
      {
        StringBuilder result = new StringBuilder();
        string text = RemoveTags(Text);
        for (int i = 0; i < text.Length; i++)
        {
          char c = text[i];
          // Spaces and punctuation are dropped, so "<b>1. Intro</b>" becomes "1Intro", and a
          // heading made only of punctuation yields an empty string.
          if (char.IsLetterOrDigit(c))
            result.Append(c);
        }
        return result.ToString();
      }
    }

    internal static string RemoveTags(string text)
    {
      // Each match runs from a '<' to the next '>', so a '<' with no closing '>' stays in the
      // text.
      return Regex.Replace(text, @"<[^>]*>", string.Empty);
    }
  }
}
