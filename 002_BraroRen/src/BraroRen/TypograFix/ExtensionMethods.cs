/*
 * Extension helpers for strings, enums and exceptions: replacement only when a flag is set,
 * CSS-style names for ListStyleType values, null-tolerant ToString, null or empty checks, and an
 * error text built from an exception chain.
 */
using System;
using System.Text;
using System.Windows.Controls;

namespace BraroRen.TypograFix
{
  static class ExtensionMethods
  {
    internal static string ReplaceIf(this string target, string what, string whatToReplaceWith, bool condition)
    {
      if (!condition)
        return target;
      else
        return target.Replace(what, whatToReplaceWith);
    }

    internal static string ToLowercaseCSS(this ListStyleType target)
    {
      // Underscores become hyphens and letters are lowercased, so a member named Upper_Alpha would
      // give upper-alpha.
      return Enum.GetName(typeof(ListStyleType), target).Replace('_', '-').ToLowerInvariant();
    }

    internal static string ToStringUnlessNull(this object o)
    {
      if (o != null)
        return o.ToString();
      return string.Empty;
    }

    internal static bool IsNullOrEmpty(this string text)
    {
      return string.IsNullOrEmpty(text);
    }

    internal static bool IsNeitherNullNorEmpty(this string text)
    {
      return !string.IsNullOrEmpty(text);
    }

    internal static string ToErrorMessage(this Exception exception)
    {
      StringBuilder sb = new StringBuilder();
      // The outer message comes first, then the full ToString of that exception and of each inner
      // exception in turn.
      sb.AppendLine(exception.Message);
      for (Exception e = exception; e != null; e = e.InnerException)
        sb.AppendLine(e.ToString());
      return sb.ToString();
    }
  }
}
