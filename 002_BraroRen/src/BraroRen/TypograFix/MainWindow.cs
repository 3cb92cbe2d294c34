/*
 * Turns the marked-up text typed into tbIn into HTML and keeps every view of that result current.
 * Each edit, option change or preset load runs DoUpdate, which sends the text and
 * App.ConversionOptions through a container-held Generator. SetGeneratedData then fills the output
 * box, the browser preview, a printable FlowDocument and a symbol count. The options object can be
 * replaced at runtime, so UpdateOptions moves the PropertyChanged subscription to the new object
 * and property-grid edits keep triggering conversions. Save slots in App.StoredEntries2 are shown
 * as numbered buttons whose Tag holds the list index. A timer copies the input to a temp file that
 * the recover command reads back, and closing hands the text and presets back to App.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;
using BraroRen.TypograFix.Common;
using BraroRen.TypograFix.HtmlZen;
using BraroRen.TypograFix.Pages;
using BraroRen.TypograFix.Properties;
using BraroRen.TypograFixImpl;
using Unity;
using Unity.Lifetime;
using Microsoft.Win32;
using Microsoft.SqlServer.MessageBox;
using Image = System.Windows.Controls.Image;

namespace BraroRen.TypograFix
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// File name inside the user's temp folder; BackupTimerTick writes it and OnRecoverClick
        /// reads it, so both must build the path the same way.
        /// </summary>
        private const string backupFileName = "typografix_backup.txt";

        public static readonly DependencyProperty ConversionMessageProperty = DependencyProperty.Register("ConversionMessage",
            typeof(string), typeof(MainWindow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Registered under the name "Status", the name of its CLR wrapper, not "ConversionStatus";
        /// bindings have to use "Status".
        /// </summary>
        public static readonly DependencyProperty ConversionStatusProperty = DependencyProperty.Register("Status",
            typeof(ConversionStatus), typeof(MainWindow), new PropertyMetadata(ConversionStatus.Unknown));

        /// <summary>
        /// The dictionary in the metadata is a single default instance shared by every window, but
        /// the constructor replaces it with App.OptionPresets before the XAML loads, and presets
        /// are written into that assigned dictionary.
        /// </summary>
        public static readonly DependencyProperty OptionPresetsProperty = DependencyProperty.Register("OptionPresets",
            typeof(Dictionary<string, ConversionOptions>), typeof(MainWindow),
            new UIPropertyMetadata(new Dictionary<string, ConversionOptions>()));

        public static readonly DependencyProperty PrintableDocumentProperty = DependencyProperty.Register("PrintableDocument",
            typeof(FlowDocument), typeof(MainWindow), new PropertyMetadata(null));

        /// <summary>
        /// Every change to SearchText runs OnSearchTextChanged, which selects the first match in
        /// the input and resets the point from which Enter continues the search.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string),
            typeof(MainWindow), new PropertyMetadata(string.Empty, OnSearchTextChanged));

        public static readonly DependencyProperty ShowOptionsProperty = DependencyProperty.Register("ShowOptions", typeof(bool),
            typeof(MainWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowResultPaneProperty = DependencyProperty.Register("ShowResultPane", typeof(bool),
            typeof(MainWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty SymbolCountProperty = DependencyProperty.Register("SymbolCount", typeof(int),
            typeof(MainWindow), new UIPropertyMetadata(0));

        /// <summary>
        /// Keys are the link captions added under the input box in OnLoad; values are the element
        /// names wrapped around the selection, so clicking "quote" turns a selected "x" into
        /// "&lt;blockquote&gt;x&lt;/blockquote&gt;".
        /// </summary>
        private static readonly Dictionary<string, string> wrappingOptions = new Dictionary<string, string>
        {
            {"quote", "blockquote"},
            {"delete", "del"}
        };

        /// <summary>
        /// When pasted text ends in one of these, it is inserted as it is instead of being turned
        /// into link markup. EndsWith is case-sensitive here, so ".PNG" does not count as a match.
        /// </summary>
        private readonly string[] imageExtensions = new[] {".png", ".jpg", ".jpeg", ".gif"};
        /// <summary>
        /// Both registrations use a container-controlled lifetime, so every Resolve of Generator
        /// returns the same object, and every Resolve of "zen" returns the same ZenGenerator.
        /// </summary>
        private readonly IUnityContainer iocContainer = new UnityContainer();
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that started it, which is the UI thread
        /// here, so BackupTimerTick can read tbIn.Text directly.
        /// </summary>
        private readonly System.Windows.Forms.Timer backupTimer;
        /// <summary>
        /// Start index of the most recent search hit; OnSearchKeyDown looks for the next match from
        /// one character after it.
        /// </summary>
        private int lastSearchIndex;
        /// <summary>
        /// Set by OneTimeViewerInitialization so the preview shell is loaded only once per window.
        /// </summary>
        private bool webControlContentsInitialized;

        public MainWindow()
        {
            // Assigned before InitializeComponent, so the property already holds App's presets
            // while the XAML is being loaded and bound.
            OptionPresets = App.OptionPresets;
            InitializeComponent();
            // Loads the empty preview page; SetGeneratedData later replaces only that page's body.
            OneTimeViewerInitialization();

            BrowserSilencer.SetSilent(PreviewWebBrowser, true);
            BrowserSilencer.SetSilent(UnicodeMapBrowser, true);
            BrowserSilencer.SetSilent(FeatureGuideBrowser, true);

            // The unnamed Generator serves DoUpdate and the printable document. The ZenGenerator
            // named "zen" expands abbreviations when Tab is pressed in OnInputBoxKeyDown.
            iocContainer
                .RegisterType<Generator>(new ContainerControlledLifetimeManager())
                .RegisterType<IGenerator, ZenGenerator>("zen", new ContainerControlledLifetimeManager());

            // Interval is in milliseconds, so 20000 writes a backup every 20 seconds for as long
            // as the window is open.
            backupTimer = new System.Windows.Forms.Timer
                {
                    Interval = 20000
                };
            backupTimer.Tick += BackupTimerTick;
            backupTimer.Start();

            // OnClosing stops the backup timer and hands the input text and presets back to App.
            Closing += OnClosing;
        }

        public string ConversionMessage
        {
            get { return (string) GetValue(ConversionMessageProperty); }
            set { SetValue(ConversionMessageProperty, value); }
        }

        public Dictionary<string, ConversionOptions> OptionPresets
        {
            get { return (Dictionary<string, ConversionOptions>) GetValue(OptionPresetsProperty); }
            set { SetValue(OptionPresetsProperty, value); }
        }

        public FlowDocument PrintableDocument
        {
            get { return (FlowDocument) GetValue(PrintableDocumentProperty); }
            set { SetValue(PrintableDocumentProperty, value); }
        }

        public string SearchText
        {
            get { return (string) GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public bool ShowOptions
        {
            get { return (bool) GetValue(ShowOptionsProperty); }
            set { SetValue(ShowOptionsProperty, value); }
        }

        public bool ShowResultPane
        {
            get { return (bool) GetValue(ShowResultPaneProperty); }
            set { SetValue(ShowResultPaneProperty, value); }
        }

        public ConversionStatus Status
        {
            get { return (ConversionStatus) GetValue(ConversionStatusProperty); }
            set { SetValue(ConversionStatusProperty, value); }
        }

        public int SymbolCount
        {
            get { return (int) GetValue(SymbolCountProperty); }
            set { SetValue(SymbolCountProperty, value); }
        }

        /// <summary>
        /// Builds the button for the stored entry at entryIndex. The label is one-based, so index 0
        /// shows "1", and the Tag keeps the zero-based index. A click loads the entry, a double
        /// click offers to remove it, and a right press offers to overwrite it.
        /// </summary>
        private void AddSlotButton(int entryIndex)
        {
            var storedEntry = App.StoredEntries2[entryIndex];

            var button = new Button
                {
                    ToolTip = storedEntry.Text.Substring(0, Math.Min(100, storedEntry.Text.Length)) + "...",
                    Content = (entryIndex + 1).ToString(),
                    Margin = new Thickness(0, 3, 3, 3)
                };
            button.MinWidth = button.MinHeight = 23;
            // The Tag is the only link between the button and its list entry; OnRemoveSaveSlot
            // lowers it when an earlier slot is removed.
            button.Tag = entryIndex;

            button.Click += (s, a) =>
                {
                    // Reads the Tag when clicked instead of capturing entryIndex, so the button
                    // still opens the right entry after earlier slots are removed and the Tags
                    // shift down.
                    var e = App.StoredEntries2[(int) ((Button) s).Tag];
                    tbIn.Text = e.Text;
                    // The options go through UpdateOptions so the property grid and the change
                    // subscription follow the loaded options object.
                    UpdateOptions(e.ConversionOptions);
                };

            button.MouseDoubleClick += OnRemoveSaveSlot;
            button.MouseRightButtonDown += OnSaveIntoSaveSlot;

            SavePanel.Children.Add(button);
        }

        /// <summary>
        /// Overwrites the temp backup with the current input on each tick. Every exception is
        /// swallowed, so a failed write never interrupts editing; the next tick simply tries again.
        /// </summary>
        private void BackupTimerTick(object sender, EventArgs e)
        {
            try
            {
                var backupFile = Path.Combine(Path.GetTempPath(), backupFileName);
                File.WriteAllText(backupFile, tbIn.Text);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The paste command is always allowed; CommandBindingExecuted decides what happens based
        /// on the clipboard contents.
        /// </summary>
        private void CommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Custom paste for a TextBox sender, checked in order: an image is saved as a temp PNG and
        /// inserted as an img tag, CSV becomes an HTML table, and text becomes link markup when it
        /// is a URL. Any other sender is ignored.
        /// </summary>
        private void CommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var thisbox = sender as TextBox;
            if (thisbox == null) return;

            if (Clipboard.ContainsImage())
            {
                // A random name under the temp path; OnSave later finds these paths by that prefix
                // and the .png ending and copies the files next to the saved HTML.
                string filename = Path.Combine(Path.GetTempPath(),
                                               Path.GetRandomFileName() + ".png");
                Clipboard.GetImage().SaveImageAsPng(filename);
                thisbox.SelectedText = String.Format("<img src=\"{0}\"/>", filename);
                // After the replacement the inserted text is the selection, so adding its length
                // moves the caret past it, and clearing the length leaves a plain caret there.
                thisbox.SelectionStart += thisbox.SelectionLength;
                thisbox.SelectionLength = 0;
            }
            else if (Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue))
            {
                var csv = Clipboard.GetText(TextDataFormat.CommaSeparatedValue);
                // Rows split on "\n" only, and cells split on ","; empty pieces are dropped in
                // both cases, so "a,,b" gives the two cells "a" and "b", and blank lines give no
                // row.
                var lines = csv.Split(new[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
                var table = new XElement("table");

                foreach (var line in lines)
                {
                    var tr = new XElement("tr");
                    foreach (var cell in line.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // XText content is escaped when the table is serialized, so a "<" inside a
                        // cell ends up as "&lt;".
                        var td = new XElement("td", new XText(cell));
                        tr.Add(td);
                    }

                    table.Add(tr);
                }

                thisbox.SelectedText = table.ToString();
                thisbox.SelectionStart += thisbox.SelectionLength;
                thisbox.SelectionLength = 0;
            }
            else if (Clipboard.ContainsText())
            {
                var text = Clipboard.GetText();
                var selected = false;

                // The link caption is the current selection, or "link" when nothing is selected;
                // its length drives the selection arithmetic below.
                var selection = thisbox.SelectionLength > 0
                                    ? thisbox.SelectedText
                                    : "link";

                // Text that ends in an image extension is inserted unchanged even when it starts
                // with a URL scheme.
                if (!imageExtensions.Any(ie => text.EndsWith(ie)))
                {
                    if (text.StartsWith("http://") || text.StartsWith("https://") || text.StartsWith("mailto:") || text.StartsWith("ftp://"))
                    {
                        text = "|{0} {1}|".ƒ(text, selection);
                        selected = true;
                    }
                }

                thisbox.SelectedText = text;
                if (selected)
                {
                    // The inserted text is selected. This moves the start to selection.Length + 1
                    // characters before its end and selects selection.Length characters, which is
                    // where the caption sits in the "|{0} {1}|" pattern, just before the closing
                    // bar. Example: 20 characters inserted at 10 with caption "link" give start 10
                    // + 20 - 5 = 25 and length 4, so typing replaces the caption.
                    thisbox.SelectionStart += thisbox.SelectionLength - selection.Length - 1;
                    thisbox.SelectionLength = selection.Length;
                }
                else
                {
                    thisbox.SelectionStart += thisbox.SelectionLength;
                    thisbox.SelectionLength = 0;
                }
            }
        }

        /// <summary>
        /// Reconverts first so the clipboard gets output for the current input. A failure in either
        /// the conversion or the clipboard call produces the same error box.
        /// </summary>
        private void DoCopy()
        {
            try
            {
                DoUpdate();
                Clipboard.SetText(tbOut.Text);
            }
            catch
            {
                MessageBox.Show("Could not copy text to clipboard.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Converts tbIn's text synchronously on the calling thread, using App.ConversionOptions
        /// and the shared Generator. The result, message and status go to SetGeneratedData
        /// together.
        /// </summary>
        private void DoUpdate()
        {
            var input = tbIn.Text;
            Func<Generator, string, Triple<string, string, ConversionStatus>> action = 
                    (generator, text) =>
                        {
                            var result = new Triple<string, string, ConversionStatus>();

                            // Fallback values for when Generate throws: the default status and a
                            // generic message. On success, the out parameters replace both.
                            ConversionStatus stat = default(ConversionStatus);
                            string msg = "An exception has occurred";
                            try
                            {
                                result.First = generator.Generate(text, App.ConversionOptions, 5000, true, out stat, out msg);
                            }
                            catch (Exception ex)
                            {
                                var sb = new StringBuilder();
                                sb.AppendLine("<pre>");
                                // Walks the inner-exception chain, one message per line with the
                                // outer exception first, then adds only the outer stack trace; the
                                // whole block is shown as the output HTML.
                                for (var e = ex; e != null; e = e.InnerException)
                                    sb.AppendLine(e.Message);
                                sb.AppendLine(ex.StackTrace);
                                sb.AppendLine("</pre>");
                                result.First = sb.ToString();
                            }
                            result.Second = msg;
                            result.Third = stat;
                            return result;
                        };

            // Because of the container-controlled lifetime, this is the same Generator object on
            // every call.
            var gen = iocContainer.Resolve<Generator>();
            var result = action(gen, input);
            SetGeneratedData(result.Third, result.Second, result.First);
        }

        /// <summary>
        /// Loads an HTML shell into the preview browser. The shell configures MathJax with "$latex
        /// ... $" and "\( ... \)" as inline delimiters, defines updateMath to queue a typeset pass,
        /// sets the page styles, and leaves the body empty. SetGeneratedData writes into that body
        /// and calls updateMath after each conversion.
        /// </summary>
        private void OneTimeViewerInitialization()
        {
            if (webControlContentsInitialized) return;
            webControlContentsInitialized = true;
            var html = "<html><head>"
                       + @"<meta http-equiv=""content-type"" content=""text/html; charset=UTF-8"" />"
                       + @"
<script type=""text/x-mathjax-config"">
  MathJax.Hub.Config({tex2jax: {inlineMath: [['$latex','$'], ['\\(','\\)']]}});
</script>
<script type=""text/javascript""
  src=""http://cdn.mathjax.org/mathjax/latest/MathJax.js?config=TeX-AMS-MML_HTMLorMML"">
</script>
<script type=""text/javascript"">
function updateMath()
{
  MathJax.Hub.Queue([""Typeset"",MathJax.Hub]);
}
</script>"
                       + "<style type=\"text/css\">"
                       + @"body, p, td, li, a { font: 1em Calibri, Arial, sans-serif; }
body { font-size: 12pt; }
p { font-size: 12pt; /* 12px */
line-height: 18pt; /* 18px */
margin: 0 0 18pt 0; }

blockquote, pre, code { font: 10pt Consolas }
blockquote, pre { border: 1px dashed gray; padding: 10px }
kbd{padding:2px 4px;white-space:nowrap;color:#000;background:#eee;border-width:1px 3px 3px 1px;border-style:solid;border-color:#ccc #aaa #888 #bbb;}
h1 { font-size: 1.5em; /* 18px */
line-height: 1em; /* 18px */
margin: 0 0 1em 0; }

.sidenote { font-size: 0.8333em; /* 10px */
line-height: 1.8em; /* 18px */ }

h2, h3, h4, h5, h6 { font-size: 1.1667em;
line-height: 1.286em;
margin-top: 1.929em;
margin-bottom: 0.643em; }"
                       + "</style>"
                       + "</head><body scroll='auto'></body></html>";
            // SetGeneratedData writes into this page only when the browser's Document is an HTML
            // document; otherwise the preview step is skipped.
            PreviewWebBrowser.NavigateToString(html);
        }

        /// <summary>
        /// The new entry is appended, so Count - 1 is its index and its button gets the next
        /// number.
        /// </summary>
        private void OnAddSaveSlot(object sender, RoutedEventArgs e)
        {
            App.StoredEntries2.Add(new StoredEntry(tbIn.Text, App.ConversionOptions));
            AddSlotButton(App.StoredEntries2.Count - 1);
        }

        private void OnCharMap(object sender, RoutedEventArgs e)
        {
            Process.Start("charmap.exe");
        }

        /// <summary>
        /// Converts explicitly after clearing, so the output and counters reset along with the
        /// input.
        /// </summary>
        private void OnClear(object sender, RoutedEventArgs e)
        {
            tbIn.Text = string.Empty;
            DoUpdate();
        }

        /// <summary>
        /// Stops the timer first, so no backup is written while the window closes. The text and the
        /// presets then go back to App.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            backupTimer.Stop();
            App.EntryText = tbIn.Text;
            App.OptionPresets = OptionPresets;
        }

        private void OnComment(object sender, RoutedEventArgs e)
        {
            Process.Start("http://feedback.example");
        }

        /// <summary>
        /// Any property change on the current options object triggers a full reconversion; OnLoad
        /// and UpdateOptions manage this subscription.
        /// </summary>
        private void OnConversionOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            DoUpdate();
        }

        private void OnCopy(object sender, RoutedEventArgs e)
        {
            DoCopy();
        }

        /// <summary>
        /// Copies the freshly converted output before minimizing, so the clipboard is filled even
        /// if the window is then hidden.
        /// </summary>
        private void OnCopyAndMinimize(object sender, RoutedEventArgs e)
        {
            DoCopy();
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Key handling for the input box: function-key snippets, indenting or outdenting the
        /// selected lines with Tab and Shift+Tab, dash entities on Alt or Ctrl with minus, and,
        /// with no selection, expanding the word before the caret on Tab.
        /// </summary>
        private void OnInputBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Each function key replaces the selection with its configured text, and a null or
            // empty binding does nothing. These branches do not set Handled, so the key still goes
            // on to normal processing.
            if (e.Key == Key.F1 && !String.IsNullOrEmpty(App.ConversionOptions.F1KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F1KeyBinding;
            if (e.Key == Key.F2 && !String.IsNullOrEmpty(App.ConversionOptions.F2KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F2KeyBinding;
            if (e.Key == Key.F3 && !String.IsNullOrEmpty(App.ConversionOptions.F3KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F3KeyBinding;
            if (e.Key == Key.F4 && !String.IsNullOrEmpty(App.ConversionOptions.F4KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F4KeyBinding;
            if (e.Key == Key.F5 && !String.IsNullOrEmpty(App.ConversionOptions.F5KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F5KeyBinding;
            if (e.Key == Key.F6 && !String.IsNullOrEmpty(App.ConversionOptions.F6KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F6KeyBinding;
            if (e.Key == Key.F7 && !String.IsNullOrEmpty(App.ConversionOptions.F7KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F7KeyBinding;
            if (e.Key == Key.F8 && !String.IsNullOrEmpty(App.ConversionOptions.F8KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F8KeyBinding;
            if (e.Key == Key.F9 && !String.IsNullOrEmpty(App.ConversionOptions.F9KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F9KeyBinding;
            if (e.Key == Key.F10 && !String.IsNullOrEmpty(App.ConversionOptions.F10KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F10KeyBinding;
            if (e.Key == Key.F11 && !String.IsNullOrEmpty(App.ConversionOptions.F11KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F11KeyBinding;
            if (e.Key == Key.F12 && !String.IsNullOrEmpty(App.ConversionOptions.F12KeyBinding))
                tbIn.SelectedText = App.ConversionOptions.F12KeyBinding;

            if (e.Key == Key.Tab
                && tbIn.SelectionLength > 0)
            {
                // Splits after each CRLF unless it ends the text, and each piece keeps its own
                // CRLF: "a\r\nb\r\n" gives "a\r\n" and "b\r\n", with no empty third piece.
                var selected = Regex.Split(tbIn.SelectedText, @"(?<=\r\n)(?!$)");
                var sb = new StringBuilder();
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    foreach (var sel in selected)
                    {
                        // Shift+Tab strips up to two leading spaces from each piece: "  x" becomes
                        // "x" and " x" becomes "x". A piece that is exactly "  " or " " disappears
                        // completely.
                        if (sel.StartsWith("  "))
                        {
                            if (sel.Length > 2)
                                sb.Append(sel.Substring(2));
                        }
                        else if (sel.StartsWith(" "))
                        {
                            if (sel.Length > 1)
                                sb.Append(sel.Substring(1));
                        }
                        else
                        {
                            sb.Append(sel);
                        }
                    }
                }
                else
                {
                    // Tab puts two spaces in front of every piece, so each selected line moves
                    // right by two columns.
                    foreach (var sel in selected)
                    {
                        sb.Append("  ");
                        sb.Append(sel);
                    }
                }

                tbIn.SelectedText = sb.ToString();
                // Marking the key handled keeps the TextBox from inserting its own tab or moving
                // focus.
                e.Handled = true;
            }

            // Modifiers must equal Alt or Control exactly, so Ctrl+Alt+minus matches neither
            // branch. Select moves the caret past the inserted entity.
            if (e.Key == Key.OemMinus && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                tbIn.SelectedText = "&ndash;";
                tbIn.Select(tbIn.SelectionStart + tbIn.SelectedText.Length, 0);
                e.Handled = true;
            }

            if (e.Key == Key.OemMinus && Keyboard.Modifiers == ModifierKeys.Control)
            {
                tbIn.SelectedText = "&mdash;";
                tbIn.Select(tbIn.SelectionStart + tbIn.SelectedText.Length, 0);
                e.Handled = true;
            }

            // Tab with only a caret: scans left from the caret across letters, digits and
            // characters listed in ZenSymbols to find where the abbreviation starts.
            if (e.Key == Key.Tab
                && tbIn.SelectionLength == 0
                && tbIn.SelectionStart > 0)
            {
                var i = tbIn.SelectionStart;
                var j = i;
                // The loop stops with i on the first character that does not belong, or at -1 when
                // everything before the caret matched. For "ab cd" with the caret at 5, i stops at
                // 2 and the word is Substring(3, 2) = "cd".
                while (i-- > 0)
                {
                    var currentChar = tbIn.Text[i];
                    if (!char.IsLetterOrDigit(currentChar)
                        && !Properties.Resources.ZenSymbols.Contains(currentChar))
                        break;
                }

                // j - i > 1 means at least one character was collected. Otherwise the caret
                // follows a non-word character, and Tab inserts two spaces.
                if (j - i > 1)
                {
                    var gen = iocContainer.Resolve<IGenerator>("zen");
                    // The ZenGenerator output replaces exactly the collected word; the text before
                    // i + 1 and from the caret onward is kept.
                    var selectedText = tbIn.Text.Substring(i + 1, j - i - 1);
                    var generatedText = gen.Generate(selectedText);

                    tbIn.Text = tbIn.Text.Substring(0, i + 1) + generatedText + tbIn.Text.Substring(j);
                    // A '$' in the expansion marks the caret position. The search starts at i + 1,
                    // so it finds the first '$' inside the generated text; that single character
                    // is selected and then deleted, leaving the caret where it was.
                    if (generatedText.Contains('$'))
                    {
                        tbIn.SelectionStart = tbIn.Text.IndexOf('$', i + 1);
                        tbIn.SelectionLength = 1;
                    }
                    else
                    {
                        // Without a marker the caret goes right after the expansion, and assigning
                        // an empty SelectedText to an empty selection changes nothing.
                        tbIn.SelectionStart = i + generatedText.Length + 1;
                    }
                    tbIn.SelectedText = string.Empty;
                }
                else
                {
                    // The two spaces become the selection, so moving the start by 2 and clearing
                    // the length puts the caret after them.
                    tbIn.SelectedText = "  ";
                    tbIn.SelectionStart += 2;
                    tbIn.SelectionLength = 0;
                }

                e.Handled = true;
            }
        }

        private void OnInputBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control
                && e.Key == Key.B
                && tbIn.SelectionLength > 0)
            {
                tbIn.SelectedText = "**{0}**".ƒ(tbIn.SelectedText);
            }

            if (Keyboard.Modifiers == ModifierKeys.Control
                && e.Key == Key.I
                && tbIn.SelectionLength > 0)
            {
                tbIn.SelectedText = "*{0}*".ƒ(tbIn.SelectedText);
            }
        }

        /// <summary>
        /// Order matters: unsubscribing from the old object first stops it from triggering
        /// conversions, and the new object is subscribed before the grid shows it. This method does
        /// not convert by itself.
        /// </summary>
        private void UpdateOptions(ConversionOptions options)
        {
            App.ConversionOptions.PropertyChanged -= OnConversionOptionsChanged;
            App.ConversionOptions = options;
            App.ConversionOptions.PropertyChanged += OnConversionOptionsChanged;
            propGrid.SelectedObject = App.ConversionOptions;
        }

        private void OnInputTextChanged(object sender, TextChangedEventArgs e)
        {
            DoUpdate();
        }

        /// <summary>
        /// Startup after the window loads: puts the version and process bitness in the title,
        /// restores the input, hooks up the options, loads the help browsers, builds slot buttons,
        /// the letter popup and wrapping links, then runs the first conversion.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            Title = Title + string.Format(CultureInfo.CurrentCulture, " v{0}.{1}.{2} ({3})",
                currentVersion.Major, currentVersion.Minor, currentVersion.Build, Environment.Is64BitProcess ? "x64" : "x86");
            
            tbIn.Text = App.EntryText;

            App.ConversionOptions.PropertyChanged += OnConversionOptionsChanged;
            propGrid.SelectedObject = App.ConversionOptions;

            var assembly = Assembly.GetExecutingAssembly();
            // If the embedded resource is missing, the stream is null and the Unicode map browser
            // stays empty.
            using (var stream = assembly.GetManifestResourceStream("BraroRen.TypograFix.UnicodeMap.htm"))
            {
                if (stream != null)
                    using (var sr = new StreamReader(stream))
                    {
                        UnicodeMapBrowser.NavigateToString(sr.ReadToEnd());
                    }
            }

            var loc = Assembly.GetExecutingAssembly().Location;
            // The feature guide is looked up one folder above the assembly's folder, first under
            // doc\build\default and then under docs. If neither file exists, the guide browser is
            // not navigated.
            var dir = new FileInfo(loc).Directory.Parent.FullName;
            var filename = @"doc\build\default\webframe.html";
            var filepath = Path.Combine(dir, filename);
            if (File.Exists(filepath))
            {
                FeatureGuideBrowser.Navigate("file:///" + filepath);
            }
            else
            {
                filepath = Path.Combine(dir, @"docs\webframe.html");
                if (File.Exists(filepath))
                {
                    FeatureGuideBrowser.Navigate("file:///" + filepath);
                }
            }

            UpdateSlots();

            var popupGrid = new Grid();

            // Two runs of 25 consecutive code points, starting at U+0391 and U+03B1 (the Greek
            // block of the Unicode standard). Index i * 25 + j puts the first run in row 0 and the
            // second in row 1.
            var chars = Enumerable.Range(0x0391, 25)
                                  .Select(c => (char)c)
                                  .Concat(
                                      Enumerable.Range(0x3B1, 25).Select(c => (char)c))
                                  .ToArray();

            for (int i = 0; i < 25; i++)
            {
                var colDef = new ColumnDefinition();
                popupGrid.ColumnDefinitions.Add(colDef);
            }

            for (int i = 0; i < 2; i++)
            {
                var rowDef = new RowDefinition();
                popupGrid.RowDefinitions.Add(rowDef);
                for (int j = 0; j < 25; j++)
                {
                    // Column 17 of row 0 is skipped, so that one code point gets no button and its
                    // cell stays empty.
                    if (i == 0 && j == 17) continue;

                    var theChar = chars[i*25 + j];
                    var button = new Button();
                    button.Width = button.Height = 23;
                    button.Content = theChar.ToString();
                    button.SetValue(Grid.RowProperty, i);
                    button.SetValue(Grid.ColumnProperty, j);
                    button.Margin = new Thickness(3);
                    button.ToolTip = new ToolTip {Content = theChar.GreekLetterName()};
                    // Inserts the letter in place of the selection, moves the caret past that
                    // single character, and closes the popup.
                    button.Click += (s, args) =>
                        {
                            tbIn.SelectedText = ((Button) s).Content.ToString();
                            tbIn.SelectionLength = 0;
                            tbIn.SelectionStart += 1;
                            GreekLetterPopup.IsOpen = false;
                        };
                    popupGrid.Children.Add(button);
                }
            }

            GreekBorder.Child = popupGrid;

            // One hyperlink per wrappingOptions entry. The tag variable is declared inside the
            // loop, so each click handler keeps its own element name.
            foreach (var option in wrappingOptions.Keys)
            {
                var hl = new Hyperlink(new Run(option));
                var tag = wrappingOptions[option];

                hl.Click += (o, _) =>
                        {
                            tbIn.SelectedText = string.Format("<{0}>{1}</{0}>", tag, tbIn.SelectedText);
                        };
                InputLinksBlock.Inlines.Add(hl);
            }

            // First conversion, so the output, preview and counters match the restored text.
            DoUpdate();
        }

        /// <summary>
        /// Marking the event handled stops the lost-focus event from routing further up the tree.
        /// </summary>
        private void OnLostInputFocus(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Every space in the selection becomes an entity, so "10 kg" turns into "10&amp;nbsp;kg".
        /// With no selection nothing changes.
        /// </summary>
        private void OnNoBreakClick(object sender, RoutedEventArgs e)
        {
            tbIn.SelectedText = tbIn.SelectedText.Replace(" ", "&nbsp;");
        }

        /// <summary>
        /// Cancelling the dialog leaves the input as it is; a chosen file replaces the whole input.
        /// </summary>
        private void OnOpen(object sender, RoutedEventArgs e)
        {
            var ofd = new OpenFileDialog();
            if (ofd.ShowDialog() ?? false)
                tbIn.Text = File.ReadAllText(ofd.FileName);
        }

        /// <summary>
        /// Paste path for CSV content or plain text. The table is built from the plain-text form of
        /// the clipboard, with rows split on line breaks and cells on tabs, each cell trimmed. Text
        /// starting with a link scheme becomes link markup. A conversion always follows.
        /// </summary>
        [Obsolete("Must map to command binding")]
        private void OnPaste(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue))
            {
                var text = Clipboard.GetText();
                var lines = text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);

                if (lines.Length > 0)
                {
                    var table = new XElement("table");
                    foreach (var line in lines)
                    {
                        var tr = new XElement("tr");
                        var cells = line.Split('\t');

                        foreach (var cell in cells)
                            tr.Add(new XElement("td", cell.Trim()));

                        table.Add(tr);
                    }
                    tbIn.SelectedText = table.ToString();
                }
            }
            else if (Clipboard.ContainsText(TextDataFormat.Text)
                     || Clipboard.ContainsText(TextDataFormat.UnicodeText))
            {
                var text = Clipboard.GetText();

                if (text.StartsWith("http://") || text.StartsWith("mailto:") || text.StartsWith("ftp://"))
                    text = "|{0} link|".ƒ(text);
                else if (
                    text.StartsWith("https://twitter.com/#!/") && text.Contains("/status/")
                    && App.ConversionOptions.SyntaxMarkupOptions == SyntaxMarkupOptions.Twitter)
                {
                    var parts = text.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    text = "|https://twitter.com/twitterapi/status/" + parts.Last() + "|";
                }

                tbIn.SelectedText = text;
            }
            DoUpdate();
        }

        /// <summary>
        /// After confirmation, removes the entry and moves later buttons down so that Tag and label
        /// match the list again. Removing slot 2 of 4 (index 1) turns button "3" with Tag 2 into
        /// "2" with Tag 1, and "4" into "3".
        /// </summary>
        private void OnRemoveSaveSlot(object sender, MouseButtonEventArgs e)
        {
            var index = (int) ((Button) sender).Tag;
            var answer = MessageBox.Show("Are you sure you want to remove slot " + (index + 1) + "?", "TypograFix",
                                      MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (answer == MessageBoxResult.Yes)
            {
                App.StoredEntries2.RemoveAt(index);

                // Buttons without a Tag are skipped. The panel's children are only changed after
                // this loop, so enumerating them lazily is unaffected.
                var laterSlots = SavePanel.Children.OfType<Button>().Where(b => b.Tag != null && (int) b.Tag > index);
                foreach (var slot in laterSlots)
                {
                    slot.Tag = ((int) slot.Tag) - 1;
                    slot.Content = (int.Parse(slot.Content.ToString()) - 1).ToString();
                }

                SavePanel.Children.Remove((Button) sender);
            }
        }

        /// <summary>
        /// Converts, writes the HTML to the chosen file with temp image paths pointed at
        /// ExternalImageBaseline, copies pasted temp PNGs next to it, and saves the raw input as
        /// "Source_" plus the file name in the same folder.
        /// </summary>
        private void OnSave(object sender, RoutedEventArgs e)
        {
            var sfd = new SaveFileDialog
                {
                    Filter = "All Files|*.*",
                    FileName = "Untitled.htm"
                };
            if (sfd.ShowDialog() ?? false)
            {
                try
                {
                    DoUpdate();

                    // copy images
                    var imgRegex = new Regex(Path.GetTempPath().Replace("\\", "\\\\") + "([^\"]+\\.png)");
                    // Group 1 is the part after the temp path, so "<temp>abc.png" in the output
                    // yields "abc.png".
                    var matches = imgRegex.Matches(tbOut.Text);

                    foreach (Match match in matches)
                    {
                        var originalPath = match.Value;
                        // Swaps the saved file's name for the image name within the same path:
                        // "C:\out\Untitled.htm" and "abc.png" give "C:\out\abc.png".
                        var dest = sfd.FileName.Replace(Path.GetFileName(sfd.FileName), match.Groups[1].Value);
                        try
                        {
                            // Delete and copy failures each show their own box and the loop moves
                            // on to the next image, so the HTML is still written even if some
                            // images are not.
                            if (File.Exists(dest)) File.Delete(dest);
                        }
                        catch (Exception ex)
                        {
                            var err = new Exception("Exception while deleting file " + dest, ex);
                            var exceptionMessageBox = new ExceptionMessageBox(err);
                            exceptionMessageBox.Show(null);
                        }

                        try
                        {
                            File.Copy(originalPath, dest);
                        }
                        catch (Exception ex)
                        {
                            var err =
                                new Exception(
                                    string.Format("Exception while moving file from {0} to {1}", originalPath, dest), ex);
                            var exceptionMessageBox = new ExceptionMessageBox(err);
                            exceptionMessageBox.Show(null);
                        }
                    }

                    // copy config images
                    var imgbase = App.ConversionOptions.ExternalImageBaseline;
                    // The baseline is made to end in "/" before replacing, so with baseline "img"
                    // the reference "<temp>abc.png" becomes "img/abc.png".
                    if (!imgbase.EndsWith("/")) imgbase += "/";
                    var htmloutput = tbOut.Text.Replace(Path.GetTempPath(), imgbase);

                    File.WriteAllText(sfd.FileName, htmloutput);

                    // Same folder with a prefixed name: "C:\out\Untitled.htm" gives
                    // "C:\out\Source_Untitled.htm", which holds the unconverted input.
                    string htmlSource = sfd.FileName.Replace(Path.GetFileName(sfd.FileName), "Source_" + Path.GetFileName(sfd.FileName));

                    File.WriteAllText(htmlSource, tbIn.Text);
                }
                catch
                {
                    // Any failure not caught inside the image loop, including writing either file,
                    // ends the save with this single message.
                    MessageBox.Show(this, "Could not save file. Make sure target directory is not write-protected.",
                                    "TypograFix", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void OnSaveIntoSaveSlot(object sender, MouseButtonEventArgs e)
        {
            // Replaces the entry at the button's index with the current text and options after
            // confirmation; the button's label and Tag stay the same.
            var index = (int) ((Button) sender).Tag;
            var answer = MessageBox.Show("Overwrite contents of slot " + (index + 1) + "?",
                                    "TypograFix", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (answer == MessageBoxResult.OK)
                App.StoredEntries2[index] = new StoredEntry(tbIn.Text, App.ConversionOptions);
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter looks for the next match after the last one, ignoring case like the first
                // search in OnSearchTextChanged. With no further match lastSearchIndex stays put,
                // so repeated Enter does nothing.
                var index = tbIn.Text.IndexOf(TbSearch.Text, lastSearchIndex + 1, StringComparison.InvariantCultureIgnoreCase);
                if (index >= 0)
                {
                    tbIn.Focus();
                    tbIn.Select(index, SearchText.Length);
                    TbSearch.Focus();
                    lastSearchIndex = index;
                }
            }
        }

        /// <summary>
        /// Searches the input for the first case-insensitive match. When nothing matches,
        /// lastSearchIndex becomes 0, so Enter then searches from index 1. Empty search text leaves
        /// both the selection and lastSearchIndex unchanged.
        /// </summary>
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var win = (MainWindow) d;
            var input = win.tbIn;
            if (!string.IsNullOrEmpty(win.SearchText))
            {
                var index = input.Text.IndexOf(win.SearchText, StringComparison.InvariantCultureIgnoreCase);
                if (index >= 0)
                {
                    // The input gets focus while the match is selected, then focus goes back to
                    // the search box so typing continues there.
                    input.Focus();
                    input.Select(index, win.SearchText.Length);
                    win.TbSearch.Focus();
                }
                win.lastSearchIndex = Math.Max(index, 0);
            }
        }

        private void OnStatusRectClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Flips the options pane and swaps every '+' and '-' in the link's first run, so "+
        /// Options" reads "- Options" while the pane is shown. Labels with no such character stay
        /// as they are.
        /// </summary>
        private void OnToggleOptions(object sender, RoutedEventArgs e)
        {
            ShowOptions = !ShowOptions;

            var firstInline = lnkToggleOptions.Inlines.First() as Run;
            if (firstInline != null)
            {
                if (ShowOptions)
                    firstInline.Text = firstInline.Text.Replace('+', '-');
                else
                    firstInline.Text = firstInline.Text.Replace('-', '+');
            }
        }

        private void OnToggleResultPane(object sender, RoutedEventArgs e)
        {
            ShowResultPane = !ShowResultPane;
        }

        private void SetGeneratedData(ConversionStatus status, string message, string processedHtml)
        {
            // Dispatcher.Invoke runs the block synchronously on the window's thread, so all views
            // are updated before DoUpdate returns.
            Dispatcher.Invoke(new Action(() =>
                                  {
                                      Status = status;
                                      ConversionMessage = message;
                                      tbOut.Text = processedHtml;
                                      // Works through the dynamic mshtml document. When the
                                      // Document is not an HTML document, the preview and the
                                      // MathJax pass are skipped and the other updates still run.
                                      dynamic doc = PreviewWebBrowser.Document as mshtml.HTMLDocument;
                                      if (doc != null)
                                      {
                                          doc.body.innerHTML = processedHtml;
                                          PreviewWebBrowser.InvokeScript("updateMath");
                                      }
                                      // The printable document is built from the raw input with
                                      // App.PrintOptions, not from processedHtml. The symbol
                                      // count, by contrast, uses the generated HTML.
                                      PrintableDocument = Generator.Transform(tbIn.Text, App.PrintOptions, 5000);
                                      SymbolCount = SymbolCounter.CountNumberOfSymbols(processedHtml);
                                  }));
        }

        private void ShowGreekLetterPopup(object sender, RoutedEventArgs e)
        {
            GreekLetterPopup.IsOpen = true;
        }

        /// <summary>
        /// Adds one button per stored entry in list order, so labels 1 to n match indexes 0 to n-1.
        /// It never clears SavePanel, so it expects no slot buttons to exist yet.
        /// </summary>
        private void UpdateSlots()
        {
            for (int i = 0; i < App.StoredEntries2.Count; i++)
            {
                AddSlotButton(i);
            }
        }

        private void OnSavePreset(object sender, RoutedEventArgs e)
        {
            var presetName = cbPresets.Text;
            // Only a null name stops the save; an existing name needs the user to confirm
            // overwriting it.
            if (presetName == null) return;
            if (OptionPresets.ContainsKey(presetName))
            {
                var text = "Override preset <{0}>?".ƒ(presetName);
                var confirm = MessageBox.Show(text, "Confirm overwriting preset", MessageBoxButton.YesNo);
                if (confirm != MessageBoxResult.Yes) return;
            }

            // A deep copy, so later property-grid edits to the current options do not alter the
            // stored preset.
            OptionPresets[presetName] = App.ConversionOptions.DeepCopy();
        }

        private void OnEdit(object sender, RoutedEventArgs e)
        {
            EditorPopup.IsOpen = true;
        }

        private void OnLoadPreset(object sender, RoutedEventArgs e)
        {
            var presetName = cbPresets.Text;
            if (OptionPresets.ContainsKey(presetName))
            {
                // Deep copy so edits to the loaded options leave the preset unchanged. Swapped through
                // UpdateOptions, like a slot click, so grid edits keep re-converting.
                UpdateOptions(OptionPresets[presetName].DeepCopy());
                DoUpdate();
            }
            else
            {
                // For an unknown name, lists the existing preset names in sorted order, each
                // behind a bullet decoded from the "&bull;" entity. The current options stay
                // unchanged.
                var sb = new StringBuilder();
                sb.AppendFormat("The preset '{0}' does not exist".ƒ(presetName)).AppendLine();
                if (OptionPresets.Keys.Count > 0)
                {
                    sb.AppendLine().AppendLine("Available presets:").AppendLine();
                    var bul = WebUtility.HtmlDecode("&bull;");
                    foreach (var k in OptionPresets.Keys.OrderBy(k => k))
                        sb.Append(" ").Append(bul).Append(" ").AppendLine(k);
                }

                var exceptionMessageBox = new ExceptionMessageBox(sb.ToString());
                exceptionMessageBox.Show(null);
            }
        }

        private void SelectedTabChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab index 1 activates freeformEditor and index 2 activates statelessEditor; every
            // other tab deactivates both.
            var tabControl = (TabControl) sender;
            freeformEditor.Active = tabControl.SelectedIndex == 1;
            statelessEditor.Active = tabControl.SelectedIndex == 2;
        }

        /// <summary>
        /// Replaces the whole input with the temp backup, but only after the user answers Yes; a
        /// missing backup file shows an error instead.
        /// </summary>
        private void OnRecoverClick(object sender, RoutedEventArgs e)
        {
            var backupFile = Path.Combine(Path.GetTempPath(), backupFileName);
            if (File.Exists(backupFile))
            {
                var emb = new ExceptionMessageBox("Recover file from backup?", "TypograFix",
                                                  ExceptionMessageBoxButtons.YesNo, ExceptionMessageBoxSymbol.Question,
                                                  ExceptionMessageBoxDefaultButton.Button1);

                if (emb.Show(null) == System.Windows.Forms.DialogResult.Yes)
                    tbIn.Text = File.ReadAllText(backupFile);
            }
            else
            {
                var emb = new ExceptionMessageBox("There is no back-up file", "Error", ExceptionMessageBoxButtons.OK,
                                                  ExceptionMessageBoxSymbol.Error);
                emb.Show(null);
            }
        }

        /// <summary>
        /// Counts visible characters in generated HTML for the SymbolCount display.
        /// </summary>
        private static class SymbolCounter
        {
            public static int CountNumberOfSymbols(string html)
            {
                // Counts letters, digits and punctuation outside tags. Entities are not decoded
                // and count as their characters. Example: "<p>Hi, &amp;</p>" strips to "Hi, &amp;"
                // and counts 8: H, i, comma, &, a, m, p, semicolon.
                return StripTagsCharArray(html).Count(c => char.IsLetterOrDigit(c) || char.IsPunctuation(c));
            }

            /// <summary>
            /// A single pass that drops everything from '&lt;' through the next '&gt;'. The buffer
            /// is sized to the input because the result can only be shorter. "a&lt;b&gt;c" gives
            /// "ac"; a lone '&gt;' is dropped, and an unclosed '&lt;' hides the rest of the text.
            /// </summary>
            private static string StripTagsCharArray(string source)
            {
                var array = new char[source.Length];
                var arrayIndex = 0;
                var inside = false;

                for (var i = 0; i < source.Length; i++)
                {
                    var let = source[i];
                    if (let == '<')
                    {
                        inside = true;
                    }
                    else if (let == '>')
                    {
                        inside = false;
                    }
                    else if (!inside)
                    {
                        array[arrayIndex] = let;
                        arrayIndex++;
                    }
                }

                return new string(array, 0, arrayIndex);
            }
        }
    }
}
