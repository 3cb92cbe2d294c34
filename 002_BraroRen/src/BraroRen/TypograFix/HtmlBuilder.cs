/*
 * Chainable wrapper around a StringBuilder that puts two spaces per indent level before each
 * appended value. Indent and Unindent change the level for later appends, and ToString returns the
 * accumulated text.
 */
using System;
using System.Linq;
using System.Text;

namespace BraroRen.TypograFix
{
  public class HtmlBuilder
  {
    private readonly StringBuilder sb;
    private int indentLevel;
    public HtmlBuilder()
    {
      sb = new StringBuilder();
    }

    public HtmlBuilder(object initialContent) : this()
    {
      Append(initialContent);
    }

    public int IndentLevel
    {
      get { return indentLevel; }
      private set { indentLevel = value; }
    }

    private string IndentString
    {
      // Level 3 gives six spaces, while a negative level from extra Unindent calls makes Repeat
      // throw.
      get { return new string(Enumerable.Repeat(' ', indentLevel * 2).ToArray()); }
    }

    public HtmlBuilder Indent()
    {
      IndentLevel ++;
      return this;
    }

    public HtmlBuilder Unindent()
    {
      IndentLevel --;
      return this;
    }

    public HtmlBuilder Append(object value)
    {
      sb.Append(IndentString);
      sb.Append(value);
      return this;
    }

    public HtmlBuilder AppendFormat(string text, params object[] parameters)
    {
      return Append(string.Format(text, parameters));
    }

    public HtmlBuilder AppendLine(object value)
    {
      Append(value);
      // The newline also passes through Append, so it gets the indent string too, leaving trailing
      // spaces on each line.
      return Append(Environment.NewLine);
    }

    public HtmlBuilder AppendLineIf(object value, bool condition)
    {
      if (condition)
        return AppendLine(value);

      return this;
    }

    public override string ToString()
    {
      return sb.ToString();
    }

    public HtmlBuilder Insert(string text, int pos)
    {
      // Inserts at a raw character position without adding any indent.
      sb.Insert(pos, text);
      return this;
    }
  }
}
