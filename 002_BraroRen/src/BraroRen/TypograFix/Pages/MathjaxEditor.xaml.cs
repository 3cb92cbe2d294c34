namespace BraroRen.TypograFix.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Common;
    using Microsoft.SqlServer.MessageBox;

    public partial class MathjaxEditor : UserControl
    {
        /// <summary>
        /// The page holds only the MathJax setup. The body is filled in later by OnTextChanged.
        /// </summary>
        public string BuildInitialPage()
        {
            return "<html>{0}<body></body></html>".ƒ(mathjax);
        }

        /// <summary>
        /// Inline math is delimited by $latex…$ or \(…\). MathJax loads from a remote server, so
        /// rendering needs network access.
        /// </summary>
        private const string mathjax = @"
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
</script>";

        public MathjaxEditor()
        {
            InitializeComponent();
            mathjaxBrowser.NavigateToString(BuildInitialPage());
            // SetSilent acts only if a document is already present.
            BrowserSilencer.SetSilent(mathjaxBrowser, true);
        }

        /// <summary>
        /// Every edit replaces the whole body with the raw text, read as HTML, and then queues a
        /// new typeset pass. Before the initial page has loaded there is no document yet, and the
        /// next edit after it fills the body.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            dynamic document = mathjaxBrowser.Document as mshtml.HTMLDocument;
            if (document == null)
                return;
            document.body.innerHTML = tbIn.Text;

            mathjaxBrowser.InvokeScript("updateMath");
        }
    }
}
