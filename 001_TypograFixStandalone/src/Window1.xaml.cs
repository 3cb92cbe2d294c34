using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Win32;

namespace TypograFixStandalone
{
	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>
	public partial class Window1 : Window
	{
		// The element substitutions should be limited to appear only in
		// text content. In HTML, we may not, by convention, substitute
		// texts inside the following tags. Note the "nested stack-based parsing"
		// problem: DOM tags may be either "normal" ones: '<tag> </tag>', completely
		// "static" ones, e.g. '<br />', or partially "static" ones, e.g. '<img />'.
		// This can be avoided by adding a dummy closing tag for all three of those
		// i.e. forcing the parser to treat '<img />' as '<img></img>', but that adds no value.
		// The general idea is to define a class of tags that should be "pushed"
		// when enountered and "popped" later when the matching tag:

		//	STATIC TAGS (PUSHED AT START): <img>, <br>
		//  NORMAL TAGS (PUSHED AT START AND POPPED AT END): <code>, <pre>

		private static readonly string[] unsuitable = new string[] { "code", "pre", "script" };
		private static readonly string[] staticTags = new string[] { "br", "img", "hr", "input", "meta", "link" };
		
		// Store all kinds of info about the state, context etc. in a Stack so we're not limited to
		// two recent tags only.
		private static readonly Stack<string> context = new Stack<string>();
		/// <summary>
		/// True when any open tag on the context stack is code, pre or script, compared
		/// case-insensitively, so nested text inside them is left as typed.
		/// </summary>
		private static bool cannotReplace
		{
			get
			{
				foreach (string tag in context)
				{
					if (Array.IndexOf(unsuitable, tag.ToLower()) >= 0) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// This is the method that actually does the job.
		/// </summary>
		private static string TypografixTransform(string text)
		{
			Trace.WriteLine("Transform(" + text + ")");
			// The context stack is static and shared, so it is emptied before each run to drop
			// tags left open by the previous input.
			context.Clear();
			HtmlBuilder b = new HtmlBuilder();
			// Keep track of the nesting of quoting marks. The purpose is to route
			// nested quotes to the right setting in Typografix, 
			// e.g. "«...„...“...»" etc.
			Stack<char> sQuoteContext = new Stack<char>();

			for (int i = 0; i < text.Length; ++i)
				{
				Trace.WriteLine("Met token '" + text[i] + "'");
				switch (text[i])
				{
					// DOM initiated, skip to the end of it, we don't care as for now
					case '<':
						b.Append('<');
						StringBuilder sbTag = new StringBuilder();
						// The tag name is pushed once, at the first whitespace or at '>'.
						bool pushed = false;
						int tagStart = i;
						// Here skip every character until '>'. However, lots of stuff may
						// be between < and >...
						for (++i; i < text.Length; ++i)
						{
							b.Append(text[i]);
							if (text[i] == '\"')
								// Don't check characters inside quoted value assignments
								// e.g '<img alt="a < b > c"'
								for (++i; i < text.Length; ++i)
								{
									b.Append(text[i]);
									if (text[i] == '\"') break;
								}
							else if (Char.IsWhiteSpace(text[i]))
							{
								// Finish saving the tag name at the first whitespace
								if (!pushed)
									context.Push(sbTag.ToString());
								pushed = true;
								Trace.WriteLine("The string '" + sbTag + "' has been pushed, items count = " + context.Count);
							}
							else if (text[i] == '/')
							{
								// Capture the whole tag name that is being closed
								sbTag = new StringBuilder();
								// A closing tag, or a self-closing one whose name was pushed, pops one
								// entry; "<br/>" pushed nothing and pops nothing. The closing tag name
								// itself is never compared with what is popped.
								string poppedTag = (i == tagStart + 1 || pushed) && context.Count > 0 ? context.Pop() : null;
								Trace.WriteLine("Popped " + poppedTag + " off context stack, items remaining = " + context.Count);
								for (++i; i < text.Length; ++i)
								{
									// Jumps to default, which appends the closing '>' and ends
									// this switch case.
									if (text[i] == '>') goto default;
									b.Append(text[i]);
									Console.WriteLine("Appended internally " + text[i]);
								}
							}
							else if (text[i] == '>')
							{
								// A tag with no attributes is pushed here; with attributes its
								// name was pushed at the first whitespace.
								if (!pushed)
									context.Push(sbTag.ToString());
								Trace.WriteLine("The string '" + sbTag + "' has been pushed, items count = " + context.Count);
								// A static tag such as <br> or <img ...> is popped at once, as if it
								// were '<img></img>'.
								if (Array.IndexOf(staticTags, context.Peek().ToLower()) >= 0)
									context.Pop();
								break;
							}
							else sbTag.Append(text[i]);
						}
						break;

					// Em and En-dashes, right arrow
					case '-':
						if (cannotReplace) goto default;
						// A single hyphen between spaces becomes an en dash, e.g. "a - b".
						if (i > 0 && i + 1 < text.Length && text[i - 1] == ' ' && text[i + 1] == ' ')
							b.Append("&ndash;");
						else if (i + 1 < text.Length && text[i + 1] == '-' && (i + 2 == text.Length || text[i + 2] != '&'))
						{
							b.Append("&mdash;");
							// Skips the second hyphen.
							++i;
						}
						else if (i + 5 < text.Length && text[i + 1] == '-' && text[i + 2] == '&' &&
							text[i + 3] == 'g' && text[i + 4] == 't' && text[i + 5] == ';')
						{
							b.Append("&rarr;");
							// Consumes "-&gt;" beyond the first hyphen, six characters in total.
							i += 5;
						}
						else goto default;
						break;

					// (c) and (r)
					case '(':
						if (cannotReplace) goto default;
						// Checked before the (tm) branch; "(c)" and "(r)" are three characters,
						// case-insensitive.
						if (i + 2 < text.Length && text[i + 2] == ')')
						{
							if (Char.ToLower(text[i + 1]) == 'c')
							{
								b.Append("&copy;");
								i += 2;
							}
							else if (Char.ToLower(text[i + 1]) == 'r')
							{
								b.Append("&reg;");
								i += 2;
							}
							else goto default;
						}
						else if (i + 3 < text.Length && Char.ToLower(text[i + 1]) == 't' &&
							Char.ToLower(text[i + 2]) == 'm' && Char.ToLower(text[i + 3]) == ')')
						{
							b.Append("&#8482;");
							i += 3;
						}
						else goto default;
						break;

					// Apostrophy, single quote
					case '\'':
						if (cannotReplace) goto default;
						// A quote between two letters or digits is an apostrophe, e.g. "don't",
						// and does not touch the quote stack.
						if (i > 0 && i + 1 < text.Length && Char.IsLetterOrDigit(text[i - 1]) && Char.IsLetterOrDigit(text[i + 1]))
						{
							b.Append("&rsquo;");
						}
						else if (sQuoteContext.Count > 0 && sQuoteContext.Peek() == '\'')
						{
							b.Append("&rsquo;");
							sQuoteContext.Pop();
						}
						else
						{
							b.Append("&lsquo;");
							sQuoteContext.Push('\'');
						}
						break;

					// Double quote
					case '\"':
						Trace.WriteLine("Double quote!");
						if (cannotReplace) goto default;
						// Closes an open quote
						if (sQuoteContext.Count > 0 && sQuoteContext.Peek() == '"')
						{
							b.Append("&rdquo;");
							sQuoteContext.Pop();
						}
						else
						{
							b.Append("&ldquo;");
							sQuoteContext.Push('"');
						}
						break;

					// Typografix takes care of avoiding widows for us. It is our responsibility
					// to figure out what is a valid replacement, namely: "three or more adjacent dots
					// surrounded at the beginning or end of line, with whitespace between the dots".
					// That way we don't interfere with file access i.e. '../..'
					case '.':
						if (cannotReplace) goto default;
						if (i + 2 < text.Length && text[i + 1] == '.' && text[i + 2] == '.')
						{
							if (i > 0 && i + 3 < text.Length)
							{
								// Save each character and compare to \r or \n
								char cPrev = text[i - 1];
								char cNext = text[i + 3];
								// Both neighbours must be CR or LF characters, e.g. "\n...\r" or
								// "\n...\n".
								if (Environment.NewLine.IndexOf(cPrev) >= 0 && Environment.NewLine.IndexOf(cNext) >= 0)
								{
									// We can't have both &#8942; and &hellip; since Typografix will perform
									// the replacement before HTML-decoding entities, thus avoiding widows
									// in this clause -- so we must live with a fallback with low prob. of widow
									b.Append("&#8942;");
									i += 2;
									break;
								}
							}
							b.Append("&hellip;");
							i += 2; // 2 more chars to read
						}
						else goto default;
						break;

					case 'x':
						// Combo: &times;
						if (cannotReplace) goto default;
						// A digit must come before the x, and after it a digit, whitespace, '<' or
						// the end of text, e.g. "3x4" or "1920x 1080".
						if (i > 0 && Char.IsDigit(text[i - 1]) &&
							((i + 1 < text.Length && (Char.IsDigit(text[i + 1]) || Char.IsWhiteSpace(text[i + 1]) || text[i + 1] == '<')) || (i + 1 == text.Length)))
						{
							b.Append("&times;");
						}
						else goto default;
						break;
					case '&':
						// Single left arrow, double left arrow
						if (cannotReplace) goto default;
						// Matches "&lt;--" and "&lt;==", six characters; i += 5 consumes the rest
						// after '&'.
						if (i + 5 < text.Length && (text[i + 1] == 'l' && text[i + 2] == 't') && text[i + 3] == ';')
						{
							// Single left arrow
							if (text[i + 4] == '-' && text[i + 5] == '-')
							{
								Trace.WriteLine("Single left arrow");
								b.Append("&larr;");
								i += 5;
							}
							// Double left arrow
							else if (text[i + 4] == '=' && text[i + 5] == '=')
							{
								b.Append("&lArr;");
								i += 5;
							}
							else goto default;
						}
						else goto default;
						break;

					// Sup tags after a 1 or 2 digit number
					case '0': case '1': case '2': case '3': case '4':
					case '5': case '6': case '7': case '8': case '9':
						if (cannotReplace) goto default;
						StringBuilder number = new StringBuilder();
						int j;
						// Commas are kept in the number, so "1,001st" is matched as one number.
						for (j = i; j < text.Length; ++j)
						{
							if (Char.IsDigit(text[j]) || text[j] == ',')
								number.Append(text[j]);
							else break;
						}
						// Look ahead, capture the whole number in a StringBuilder, compare whether the next
						// chars are fitting.
						if (j + 1 < text.Length)
						{
							// Only the last item counts if it's 21st or 22nd
							char t = number.ToString().Last();
							if (t == '1' && text[j] == 's' && text[j + 1] == 't')
							{
								b.Append(number + "<sup>st</sup>");
								// Skips the remaining digits and the first suffix letter; the loop
								// increment skips the second, e.g. "21st": i moves by 3, then 1.
								i += (number.Length + 1);
							}
							else if (t == '2' && text[j] == 'n' && text[j + 1] == 'd')
							{
								b.Append(number + "<sup>nd</sup>");
								i += (number.Length + 1);
							}
							else if (t == '3' && text[j] == 'r' && text[j + 1] == 'd')
							{
								b.Append(number + "<sup>rd</sup>");
								i += (number.Length + 1);
							}
							else if (text[j] == 't' && text[j + 1] == 'h')
							{
								b.Append(number + "<sup>th</sup>");
								i += (number.Length + 1);
							}
							else goto default;
						}
						else goto default;
						break;
					default:
						Trace.WriteLine("Default appending " + text[i]);
						b.Append(text[i]);
						break;
				}
			}
			return b.ToString();
		}

		private readonly System.Windows.Forms.WebBrowser webBrowser;
		private readonly System.Windows.Forms.Timer updateTimer;
		private bool needsUpdate;

		public Window1()
		{
			InitializeComponent();

			webBrowser = new System.Windows.Forms.WebBrowser();
			winFormsHost.Child = webBrowser;

			updateTimer = new System.Windows.Forms.Timer();
			// The preview refreshes at most once every 5 seconds, and only after input changed.
			updateTimer.Interval = 5000; // 5 seconds
			updateTimer.Tick += OnTick;
			updateTimer.Start();

			Closing += OnClosing;
		}

		/// <summary>
		/// Stop refreshing when asked to exit.
		/// </summary>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			updateTimer.Stop();
		}

		/// <summary>
		/// Run the updates as needed.
		/// </summary>
		private void OnTick(object sender, EventArgs e)
		{
			if (needsUpdate) DoUpdate();
		}

		/// <summary>
		/// Do a checkup of text fields and update accordingly.
		/// </summary>
		private void DoUpdate()
		{
			tbOut.Text = TypografixTransform(tbIn.Text);
			// The preview wraps the output in a bare document so partial HTML still renders.
			webBrowser.DocumentText = "<html><body>" + tbOut.Text + "</body></html>";
			needsUpdate = false;
		}

		/// <summary>
		/// Set the flag that flags some update as should be attended to.
		/// </summary>
		private void tbIn_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			needsUpdate = true;
		}

		/// <summary>
		/// Get assembly version number.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Version v = Assembly.GetExecutingAssembly().GetName().Version;
			Title += string.Format(" v{0}.{1}", v.Major, v.Minor);
		}

		/// <summary>
		/// Closed event handler.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// "Copy" clipboard button click handler.
		/// </summary>
		private void lnkCopy_Click(object sender, RoutedEventArgs e)
		{
			// Forces a transform first so the clipboard gets output for the current input, not the
			// last timer tick.
			DoUpdate();
			// The clipboard takes no empty text, so an empty output copies nothing.
			if (tbOut.Text.Length > 0)
				System.Windows.Forms.Clipboard.SetText(tbOut.Text);
		}

		/// <summary>
		/// "Paste" clipboard button click handler.
		/// </summary>
		private void lnkPaste_Click(object sender, RoutedEventArgs e)
		{
			// Shameless reference to whole clipboard; our intended feature is
			// that it should only be used internally in our tool, "ignoring"
			// prior complex formatting i.e. caused by copying and pasting from IE...
			tbIn.Text = Clipboard.GetText();
		}
	}
}
