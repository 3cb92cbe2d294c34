/*
 * Writes an opening brace, runs the callback between Indent and Unindent calls, then writes a
 * closing brace.
 */
using System;

namespace BraroRen.TypograFix.Common
{
  public class CodeBuilder : HtmlBuilder
  {
    public CodeBuilder InScope(Action continuation)
    {
      AppendLine("{").Indent();
      continuation();
      Unindent().AppendLine("}");
      return this;
    }
  }
}
