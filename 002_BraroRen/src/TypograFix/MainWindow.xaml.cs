/*
 * Converts typed HTML into typographically refined HTML, showing it as text and in a hosted
 * WinForms browser. Edits only set needsUpdate, which a five-second timer checks, while paste,
 * copy, load and option changes convert at once. TypografixTransform scans the text once, copying
 * tags through, tracking open elements on a context stack and replacing dashes, quotes, dots and
 * symbols outside code, pre, script and backquote spans.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Clipboard = System.Windows.Clipboard;
using Point = System.Windows.Point;
using System.ComponentModel;
using System.Windows.Forms;
using TypograFix.Properties;


namespace TypograFix
{
	public sealed partial class MainWindow : IDisposable
	{
		public MainWindow()
		{
			InitializeComponent();
			propGrid.SelectedObject = App.ConversionOptions;

			webBrowser = new System.Windows.Forms.WebBrowser();
			winFormsHost.Child = webBrowser;

			// Interval is in milliseconds, so typed edits reach the output within about five
			// seconds.
			updateTimer = new System.Windows.Forms.Timer
				{
					Interval = 5000
				};
			updateTimer.Tick += OnTick;
			updateTimer.Start();

			Closing += OnClosing;
			App.ConversionOptions.PropertyChanged += OnConversionOptionsChanged;
		}

		public bool ShowOptions
		{
			get { return (bool) GetValue(ShowOptionsProperty); }
			set { SetValue(ShowOptionsProperty, value); }
		}

		private readonly System.Windows.Forms.Timer updateTimer;
		private readonly System.Windows.Forms.WebBrowser webBrowser;

		public static readonly DependencyProperty ShowOptionsProperty = DependencyProperty.Register("ShowOptions", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

		/// <summary>
		/// Elements whose content gets no replacements; names are lowercased before matching.
		/// </summary>
		private static readonly string[] unsuitable = {"code", "pre", "script"};
		private static readonly string[] codeTags = new[] {"code", "pre"};
		/// <summary>
		/// Elements with no closing tag, popped right after being pushed.
		/// </summary>
		private static readonly string[] voidTags = {"br", "img", "hr", "input", "meta", "link"};

		#region IDisposable Members

		public void Dispose()
		{
			webBrowser.Dispose();
		}

		#endregion

		/// <summary>
		/// Reset at the start of each transform; context is null until the first one, so InCode and
		/// CannotReplace are read only from inside it.
		/// </summary>
		private static Stack<string> context;
		private static bool backquoteOpen;

		private static bool InCode
		{
			get
			{
				foreach (string s in context)
					if (Array.IndexOf(codeTags, s.ToLower()) >= 0)
						return true;

				return false;
			}
		}

		/// <summary>
		/// True inside an open backquote span or while any open element, at any depth, is code, pre
		/// or script.
		/// </summary>
		private static bool CannotReplace
		{
			get
			{
				if (backquoteOpen) return true;
				foreach (string s in context)
					if(Array.IndexOf(unsuitable, s.ToLower()) >= 0)
						return true;

				return false;
			}
		}

		private void DoCopy()
		{
			try
			{
				// Converting first puts output for the current input on the clipboard even before
				// the timer fires; a failure in either step shows the error box.
				DoUpdate();
				System.Windows.Forms.Clipboard.SetText(tbOut.Text);
			}
			catch
			{
				MessageBox.Show("Could not copy text to clipboard.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		private bool needsUpdate;

		private void DoUpdate()
		{
			tbOut.Text = TypografixTransform(tbIn.Text, App.ConversionOptions);
			webBrowser.DocumentText = "<html><head><style type=\"text/css\">body, p, td, li, a { font: 12pt Georgia }code, pre { font: 12pt Consolas }</style></head><body scroll='auto'>" + tbOut.Text + "</body></html>";
			needsUpdate = false;
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			updateTimer.Stop();
			App.EntryText = tbIn.Text;
		}

		private void OnConversionOptionsChanged(object sender, PropertyChangedEventArgs e)
		{
			DoUpdate();
		}

		private void OnCopy(object sender, RoutedEventArgs e)
		{
			DoCopy();
		}

		private void OnCopyAndMinimize(object sender, RoutedEventArgs e)
		{
			DoCopy();
			WindowState = WindowState.Minimized;
		}

		private void OnPaste(object sender, RoutedEventArgs e)
		{
			tbIn.Text = Clipboard.GetText();
			DoUpdate();
		}

		private void OnTick(object sender, EventArgs e)
		{
			if (needsUpdate)
				DoUpdate();
		}

		private void OnInputTextChanged(object sender, TextChangedEventArgs e)
		{
			// Only marks the input dirty, so typing does not re-render the browser on every
			// keystroke.
			needsUpdate = true;
		}

		/// <summary>
		/// Each case either appends a replacement and moves i past what it consumed, or jumps to
		/// default, which handles ordinals and control characters and otherwise copies the
		/// character. With default options, "it's 1st -- ok" becomes "it&amp;rsquo;s
		/// 1&lt;sup&gt;st&lt;/sup&gt; &amp;mdash; ok".
		/// </summary>
		private static string TypografixTransform(string text, ConversionOptions options)
		{
			Trace.WriteLine("Transform(" + text + ")");
			HtmlBuilder sb = new HtmlBuilder();
			context = new Stack<string>();
			backquoteOpen = false;
			// One stack for both quote kinds: a quote closes only when the same kind is on top.
			Stack<char> simpleQuotes = new Stack<char>();

			for (int i = 0; i < text.Length; i++)
			{
				Trace.WriteLine("Met token '" + text[i] + "'");
				switch (text[i])
				{
					case '`':
						// Inside code or pre, or with the option off, a backquote is copied;
						// otherwise it alternates between opening and closing code, tracked by
						// backquoteOpen rather than the context stack.
						if (InCode || !options.BackquoteToCode)
							goto default;
						sb.Append("<" + (backquoteOpen ? "/" : string.Empty) + "code>");
						backquoteOpen = !backquoteOpen;
						continue;

					case '<':
						// In code or pre a '<' not followed by '/' is text to escape; "</pre>"
						// still goes through the tag parser and closes the block.
						if (i + 1 != text.Length && text[i + 1] != '/' && InCode && options.EscapeLessGreaterInCode)
						{
							sb.Append("&lt;");
							continue;
						}
						sb.Append('<');
						StringBuilder lastTag = new StringBuilder();
						bool pushed = false;
						int tagStart = i;

						// Copies the tag through verbatim. The name gathered before the first
						// space or '>' is pushed once; a quoted attribute value is copied whole so a
						// '>' inside it does not end the tag.
						while (++i < text.Length)
						{
							sb.Append(text[i]);
							// Copies through the next '"' or the end of text, so <a title="x>y">
							// is read as one tag.
							if (text[i] == '"') 
							{ 
								if (i + 1 < text.Length)
								{
									do { i++; 
										if (i >= text.Length) 
											break; 
										sb.Append(text[i]); 
									} while (text[i] != '"');
								}
							}
							else if (char.IsWhiteSpace(text[i]))
							{
								if (!pushed)
									context.Push(lastTag.ToString());
								pushed = true;
							}
							else if (text[i] == '/')
							{
								// A '/' that opens a closing tag, or ends a tag whose name was
								// pushed, pops one context entry; then it copies up to the '>'.
								// "<br/>" pushes nothing and pops nothing.
								lastTag = new StringBuilder();
								if ((i == tagStart + 1 || pushed) && context.Count > 0)
									context.Pop();
								while (++i < text.Length)
								{
									// goto default leaves both loops and lets the default branch
									// append this '>'.
									if (text[i] == '>')
										goto default;

									sb.Append(text[i]);
									Console.WriteLine("Appended internally " + text[i]);
								}
							}
							else if (text[i] == '>')
							{
								if (!pushed)
									context.Push(lastTag.ToString());
								// A void tag such as <br> or <img ...> has no closing tag to pop it.
								if (Array.IndexOf(voidTags, context.Peek().ToLower()) >= 0)
									context.Pop();
								break;
							}
							else
								lastTag.Append(text[i]);
						}
						continue;

					case '>':
						// A '>' outside a tag; in code or pre it is escaped if the option is on,
						// except before '/' or at the end of text.
						if (i + 1 != text.Length && text[i + 1] != '/' && InCode)
						{
							if (options.EscapeLessGreaterInCode)
								sb.Append("&gt;");
							else
								sb.Append('>');
						}
						else
							goto default;
						continue;

					case '-':
						if (CannotReplace)
							goto default;
						// A hyphen with a space on each side becomes an en dash; the spaces stay.
						if (i > 0 && i + 1 < text.Length && text[i - 1] == ' ' && text[i + 1] == ' ')
						{
							sb.Append("&ndash;");
							continue;
						}
						else if (i + 1 < text.Length && text[i + 1] == '-' && (i + 2 == text.Length || text[i + 2] != '&'))
						{
							sb.Append("&mdash;");
							i++;
							continue;
						}
						else if (i + 5 < text.Length && text[i + 1] == '-' && text[i + 2] == '&' && text[i + 3] == 'g' && text[i + 4] == 't' && text[i + 5] == ';')
						{
							// Reached when "--" is followed by '&': "--&gt;" becomes &rarr; and i
							// moves past all six characters.
							sb.Append("&rarr;");
							i += 5;
							continue;
						}
						goto default;

					case '(':
						if (CannotReplace)
							goto default;
						// (c), (r) and (tm) match in any letter case; i moves past the whole
						// group.
						if (i + 2 < text.Length && text[i + 2] == ')')
						{
							if (char.ToLower(text[i + 1]) == 'c')
							{
								sb.Append("&copy;");
								i += 2;
								continue;
							}
							else if (char.ToLower(text[i + 1]) == 'r')
							{
								sb.Append("&reg;");
								i += 2;
								continue;
							}
							else
								goto default;
						}
						else if (i + 3 < text.Length && char.ToLower(text[i + 1]) == 't' && char.ToLower(text[i + 2]) == 'm' && char.ToLower(text[i + 3]) == ')')
						{
							sb.Append("&#8482;");
							i += 3;
							continue;
						}
						goto default;
					case '\'':
						if (CannotReplace)
							goto default;
						// Between letters or digits, as in "don't", it is an apostrophe and is not
						// pushed.
						if (i > 0 && i + 1 < text.Length && char.IsLetterOrDigit(text[i - 1]) && char.IsLetterOrDigit(text[i + 1]))
						{
							sb.Append("&rsquo;");
							continue;
						}
						// Closes an open single quote, e.g. "'a' 'b'" gives &lsquo;a&rsquo;
						// &lsquo;b&rsquo;.
						if (simpleQuotes.Count > 0 && simpleQuotes.Peek() == '\'')
						{
							sb.Append("&rsquo;");
							simpleQuotes.Pop();
							continue;
						}
						else if (i + 1 < text.Length && " ".Contains(text[i + 1]))
						{
							// A quote before a space closes nothing that is open, so it is an
							// apostrophe, as in "the boys' books", and is not pushed.
							sb.Append("&rsquo;");
							continue;
						}
						else
						{
							sb.Append("&lsquo;");
						}
						simpleQuotes.Push('\'');
						continue;
					case '"':
						if (CannotReplace)
							goto default;
						if (simpleQuotes.Count > 0 && simpleQuotes.Peek() == '"')
						{
							sb.Append("&rdquo;");
							simpleQuotes.Pop();
							continue;
						}
						else
							sb.Append("&ldquo;");
						simpleQuotes.Push('"');
						continue;
					case '.':
						if (CannotReplace || i + 2 >= text.Length || text[i + 1] != '.' || text[i + 2] != '.')
							goto default;
						// ellipsis on it's own line
						if (i > 0 && i + 3 < text.Length)
						{
							char prevCh = text[i - 1];
							char nextCh = text[i + 3];
							// With line-break characters directly before and after, &#8942; is
							// used; at the very start or end of text it stays &hellip;.
							if (Environment.NewLine.IndexOf(prevCh) >= 0 && Environment.NewLine.IndexOf(nextCh) >= 0)
							{
								sb.Append("&#8942;");
								i += 2;
								continue;
							}
						}
						sb.Append("&hellip;");
						i += 2;
						continue;
					case 'x':
						if (CannotReplace)
							goto default;
						// The x becomes &times; only after a digit and before a digit, whitespace,
						// '<' or the end of text: "3x4" and "3x" do, "3xl" does not.
						if (i <= 0 || !char.IsDigit(text[i - 1]) ||
							((i + 1 >= text.Length || (!char.IsDigit(text[i + 1]) && !char.IsWhiteSpace(text[i + 1]) && text[i + 1] != '<')) && (i + 1) != text.Length)) goto default;
						sb.Append("&times;");
						continue;
					case '&':
						if (CannotReplace)
							goto default;
						// Needs "&lt;" and two more characters: "&lt;--" gives &larr;, "&lt;=="
						// gives &lArr;.
						if (i + 5 >= text.Length || text[i + 1] != 'l' || text[i + 2] != 't' || text[i + 3] != ';') goto default;
						if (text[i + 4] == '-' && text[i + 5] == '-')
						{
							sb.Append("&larr;");
							i += 5;
							continue;
						}
						else if (text[i + 4] == '=' && text[i + 5] == '=')
						{
							sb.Append("&lArr;");
							i += 5;
							continue;
						}
						goto default;
					case '+':
						if (CannotReplace)
							goto default;
						if (!options.ConvertPM || i + 1 == text.Length || text[i + 1] != '-') goto default;
						sb.Append("&plusmn;");
						i++;
						continue;
					case '^':
						if (CannotReplace)
							goto default;
						if (!options.ConvertSuper || i + 1 == text.Length || "123".IndexOf(text[i + 1]) == -1) goto default;
						sb.Append("&sup" + text[i + 1] + ";");
						i++;
						continue;
					case 'f':
						if (CannotReplace)
							goto default;
						if (!options.ConvertFiAndFl || i + 1 == text.Length || "il".IndexOf(text[i + 1]) == -1) goto default;
						sb.Append(text[i + 1] == 'i' ? "&#64257;" : "&#64258;");
						i++;
						continue;
					case '@':
						if (CannotReplace)
							goto default;
						if (!options.ObfuscateAt) goto default;
						sb.Append("/a&tau;/");
						continue;
					case '‘':
						if (CannotReplace)
							goto default;
						sb.Append("&lsquo;");
						continue;
					case '’':
						if (CannotReplace)
							goto default;
						sb.Append("&rsquo;");
						continue;
					case '“':
						if (CannotReplace)
							goto default;
						sb.Append("&ldquo;");
						continue;
					case '”':
						if (CannotReplace)
							goto default;
						sb.Append("&rdquo;");
						continue;
					case '…':
						if (CannotReplace)
							goto default;
						sb.Append("&hellip;");
						continue;
					case '–':
						if (CannotReplace)
							goto default;
						sb.Append("&ndash;");
						continue;

					default:
						// A digit run, commas included, followed by st, nd, rd or th gets the
						// suffix in sup; st, nd and rd need the matching last digit, th takes any,
						// as in "1,000th".
						if (text[i] >= '0' && text[i] <= '9' && !CannotReplace)
						{
							// Support for printing ordinals and fractions
							StringBuilder currentNum = new StringBuilder();
							int j;
							for (j = i; j < text.Length; j++)
							{
								if (!char.IsDigit(text[j]) && text[j] != ',')
									break;
								currentNum.Append(text[j]);
							}
							// With fewer than two characters after the run, only this digit is
							// copied and the next digits take their own passes.
							if (j + 1 < text.Length)
							{
								char lastDig = currentNum.ToString().Last();
								if ((lastDig == '1' && text[j] == 's' && text[j + 1] == 't') ||
								    (lastDig == '2' && text[j] == 'n' && text[j + 1] == 'd') ||
								    (lastDig == '3' && text[j] == 'r' && text[j + 1] == 'd') ||
								    (text[j] == 't' && text[j + 1] == 'h'))
								{
									sb.Append(currentNum + "<sup>" + text[j] + text[j + 1] + "</sup>");
									// For "21st", i += 3 lands on 't' and the loop's increment
									// moves past it.
									i += currentNum.Length + 1;
									continue;
								}
							}
						}
						// Outside exempt spans, control characters not in Environment.NewLine,
						// such as tabs, are dropped.
						if (!CannotReplace && char.IsControl(text[i]) && !Environment.NewLine.Contains(text[i])) 
							continue;

						sb.Append(text[i]);
						continue;
				}
			}
			return sb.ToString();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Version ver = Assembly.GetExecutingAssembly().GetName().Version;
			Title += string.Format(CultureInfo.CurrentCulture, " v{0}.{1}", ver.Major, ver.Minor);

			tbIn.Text = App.EntryText;
			// Setting Text above raised TextChanged; this converts at once and clears needsUpdate.
			DoUpdate();
		}

		private void OnToggleOptions(object sender, RoutedEventArgs e)
		{
			ShowOptions = !ShowOptions;
		}
	}
}
