using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Net.Mail;

namespace BraroRen.TypograFix
{
  /// <summary>
  /// Interaction logic for CommentWindow.xaml
  /// </summary>
  public partial class CommentWindow : Window
  {
    public CommentWindow()
    {
      InitializeComponent();
    }

    private void OnSend(object sender, RoutedEventArgs e)
    {
      StringBuilder errors = new StringBuilder();
      // IsNullOrEmpty lets whitespace-only input pass.
      if (string.IsNullOrEmpty(tbName.Text))
        errors.AppendLine(" - Name must not be empty.");

      if (string.IsNullOrEmpty(tbEmail.Text))
        errors.AppendLine(" - Email must not be empty. Don't worry, I won't spam you :)");

      if (string.IsNullOrEmpty(tbComment.Text))
        errors.AppendLine(" - You didn't type in a comment.");

      // All failed checks are collected first, so one message box lists every problem.
      if (errors.ToString().Length > 0)
      {
        MessageBox.Show("Cannot send message due to errors:" + Environment.NewLine + errors,
                        "Cannot send message",
                        MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }

      // SmtpClient speaks STARTTLS only, which the server offers on port 587.
      try
      {
        using (SmtpClient client = new SmtpClient("smtp.googlemail.com", 587))
        {
          client.EnableSsl = true;
          // The user's e-mail text becomes the From address, so text that is not an e-mail
          // address throws FormatException here; it is shown like a failed send.
          client.Send(tbEmail.Text,
                      "author@mail.example",
                      "TypograFix message from " + tbName.Text,
                      tbComment.Text);
        }
      }
      catch (Exception ex) when (ex is FormatException || ex is SmtpException)
      {
        MessageBox.Show("Cannot send message: " + ex.Message, "Cannot send message",
                        MessageBoxButton.OK, MessageBoxImage.Error);
      }


    }
  }
}
