// Stand-in for SQL Server's Microsoft.SqlServer.MessageBox.ExceptionMessageBox, which no registry
// serves: it shows its text, or the messages of its exception, with System.Windows.Forms.MessageBox
// and returns the user's answer.
namespace Microsoft.SqlServer.MessageBox
{
    using System;
    using System.Text;
    using System.Windows.Forms;

    public enum ExceptionMessageBoxButtons
    {
        OK,
        YesNo
    }

    public enum ExceptionMessageBoxSymbol
    {
        None,
        Question,
        Error
    }

    public enum ExceptionMessageBoxDefaultButton
    {
        Button1
    }

    public class ExceptionMessageBox
    {
        private readonly Exception exception;
        private readonly ExceptionMessageBoxSymbol symbol;

        public ExceptionMessageBox(Exception exception)
            : this(exception, ExceptionMessageBoxButtons.OK, ExceptionMessageBoxSymbol.Error)
        {
        }

        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
        {
            this.exception = exception;
            this.symbol = symbol;
            Buttons = buttons;
            Caption = "Error";
        }

        public ExceptionMessageBox(string text)
            : this(text, string.Empty, ExceptionMessageBoxButtons.OK, ExceptionMessageBoxSymbol.None)
        {
        }

        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
            : this(text, caption, buttons, symbol, ExceptionMessageBoxDefaultButton.Button1)
        {
        }

        /// <summary>
        /// Button1, the only default button the program asks for, is MessageBox's default too.
        /// </summary>
        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons,
                                   ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton)
        {
            Text = text;
            Caption = caption;
            Buttons = buttons;
            this.symbol = symbol;
        }

        public ExceptionMessageBoxButtons Buttons { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// The top message; with an exception, its messages follow, outermost first.
        /// </summary>
        public string Text { get; set; }

        public DialogResult Show(IWin32Window owner)
        {
            var message = new StringBuilder();
            if (!string.IsNullOrEmpty(Text))
                message.AppendLine(Text);
            for (var e = exception; e != null; e = e.InnerException)
                message.AppendLine(e.Message);

            var buttons = Buttons == ExceptionMessageBoxButtons.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            var icon = symbol == ExceptionMessageBoxSymbol.Error ? MessageBoxIcon.Error
                       : symbol == ExceptionMessageBoxSymbol.Question ? MessageBoxIcon.Question
                       : MessageBoxIcon.None;
            // The real ExceptionMessageBox shows a dialog of its own, with buttons to copy the
            // message and show technical details. This stub puts the text and every exception
            // message, one per line, into a plain MessageBox.
            return MessageBox.Show(owner, message.ToString(), Caption, buttons, icon);
        }
    }
}
