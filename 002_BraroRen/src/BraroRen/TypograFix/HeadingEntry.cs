/*
 * Immutable heading level and text, where TagText keeps only letters and digits, so "1. Intro!"
 * gives "1Intro".
 */
using System;
using System.Linq;

namespace BraroRen.TypograFix
{
  internal struct HeadingEntry
  {
    public readonly int Level;
    public readonly string Text;
    public HeadingEntry(int level, string text)
    {
      Level = level;
      Text = text;
    }

    public string TagText
    {
      get
      {
        return new string(
          Text.Where(c => Char.IsLetterOrDigit(c)).ToArray());
      }
    }
  }
}
