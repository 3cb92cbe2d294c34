using System;
using System.Windows;

namespace TypograFixStandalone
{
	// I somehow did not get rid of these default comments Microsoft puts in the
	// XAML code-behind classes of new projects.
	public class App : Application
	{
		/// <summary>
		///     InitializeComponent
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public void InitializeComponent()
		{
			this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
		}


		/// <summary>
		///     Application Entry Point.
		/// </summary>
		[global::System.STAThreadAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public static void Main()
		{
			// WPF requires the STA apartment set on Main; InitializeComponent must run before Run
			// so StartupUri is set when the application starts.
			TypograFixStandalone.App app = new TypograFixStandalone.App();
			app.InitializeComponent();
			app.Run();
		}
	}
}
