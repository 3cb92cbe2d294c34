using System;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace TypograFixStandalone
{
	/// <summary>
	/// Thin wrapper over StringBuilder; every Append writes the whole buffer so far to Trace, so
	/// tracing cost grows with output length.
	/// </summary>
	public class HtmlBuilder
	{
		// General-purpose mutable string buffer.
		private readonly StringBuilder sb;

		/// <summary>
		/// Constructor.
		/// </summary>
		public HtmlBuilder()
		{
			sb = new StringBuilder();
		}

		// This builder eats stuff, e.g.
		// builder.Append(c).Append(s)
		// Watch-up! Polymorphic guy here!
		public HtmlBuilder Append(object obj)
		{
			// Returns this so calls chain; a null argument appends nothing.
			sb.Append(obj);
			Trace.WriteLine(String.Format("HtmlBuilder appended {0}, contents now {1}", obj, sb));
			return this;
		}

		/// <summary>
		/// Spits out what's been eaten.
		/// </summary>
		public override string ToString()
		{
			return sb.ToString();
		}
	}
}
