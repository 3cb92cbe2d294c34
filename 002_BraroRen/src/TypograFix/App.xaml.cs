/*
 * Holds app-wide state for MainWindow: startup creates the shared ConversionOptions and restores
 * the last non-empty input text from user settings, and exit writes EntryText back and saves it.
 */
using System.Windows;
using TypograFix.Properties;

namespace TypograFix
{
	public sealed partial class App
	{
		internal static ConversionOptions ConversionOptions { get; set; }
		internal static string EntryText = string.Empty;

		private void OnUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			MessageBox.Show("Unhandled exception: " + e, "Unhandled exception", MessageBoxButton.OK);
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			// MainWindow's constructor subscribes to this object, so it must exist before the
			// window is built.
			ConversionOptions = new ConversionOptions();

			if (Settings.Default != null && Settings.Default["EntryText"] != null)
			{
				string settingsText = Settings.Default["EntryText"] as string;
				if (!string.IsNullOrEmpty(settingsText))
					EntryText = settingsText;
			}
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			Settings.Default["EntryText"] = EntryText;
			Settings.Default.Save();
		}

	}
}
