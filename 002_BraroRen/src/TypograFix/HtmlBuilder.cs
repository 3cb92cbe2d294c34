/*
 * A StringBuilder wrapper whose Append returns itself for chaining and traces each step.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace TypograFix
{
	public sealed class HtmlBuilder
	{
		private readonly StringBuilder sb;

		public HtmlBuilder()
		{
			sb = new StringBuilder();
		}

		public HtmlBuilder Append(object value)
		{
			sb.Append(value);
			// Each trace line repeats the whole buffer so far, not just the appended value.
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "HtmlBuilder appended {0}, contents now {1}", value, sb));
			return this;
		}

		public override string ToString()
		{
			return sb.ToString();
		}
	}
}
