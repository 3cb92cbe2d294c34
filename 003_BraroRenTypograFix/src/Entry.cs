/*
 * Pairs a stored text with the conversion options saved alongside it, and keeps these pairs in an
 * ordered, serializable collection.
 */
using System;

namespace BraroRen.TypograFix
{
  [Serializable]
  public class StoredEntries : System.Collections.ObjectModel.Collection<StoredEntry>
  {
  }

  [Serializable]
  public class StoredEntry
  {
    public StoredEntry(string text, Common.ConversionOptions conversionOptions)
    {
      Text = text;
      ConversionOptions = conversionOptions;
    }

    public string Text { get; set; }
    public Common.ConversionOptions ConversionOptions { get; set; }
  }
}
