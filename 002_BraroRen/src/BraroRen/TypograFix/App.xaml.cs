/*
 * WPF application entry point that keeps the program's user settings in static properties, which
 * other code reads and changes while the program runs. At startup it hooks both
 * unhandled-exception events, fills each property with a default, and then replaces the defaults
 * with stored settings. Two of the stored settings are JSON strings that ServiceStack
 * deserialises; the other three are read directly. Only after every read succeeds does it mark the
 * settings as loaded. It then resolves the main window from a Unity container and shows it
 * modally. On exit, or when an unhandled exception reaches the AppDomain, it writes the values
 * back.
 */
namespace BraroRen.TypograFix
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using Common;
    using Unity;
    using Microsoft.SqlServer.MessageBox;
    using ServiceStack.Text;
    using Properties = BraroRen.TypograFix.Properties;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public sealed partial class App : Application
    {
        /// <summary>
        /// Creates MainWindow at startup, so the window's constructor dependencies are filled in by
        /// Unity rather than built by hand.
        /// </summary>
        private readonly IUnityContainer container;
        /// <summary>
        /// Stays empty unless the stored "EntryText" setting holds a non-empty string.
        /// </summary>
        internal static string EntryText = string.Empty;

        internal static ConversionOptions ConversionOptions { get; set; }
        internal static Dictionary<string, ConversionOptions> OptionPresets { get; set; }
        internal static StoredEntries StoredEntries2 { get; set; }
        /// <summary>
        /// Gets no default at startup, so it stays null when nothing usable is stored under
        /// "PrintOptions".
        /// </summary>
        internal static PrintOptions PrintOptions { get; set; }

        /// <summary>
        /// Set once every stored setting has been read, so that a failed load is not overwritten
        /// with defaults on exit.
        /// </summary>
        private static bool settingsLoaded;

        public App()
        {
            this.container = new UnityContainer();
        }

        private static void OnUnhandledException(object sender,
                                                 DispatcherUnhandledExceptionEventArgs e)
        {
            // Keeps the original exception as the inner exception so the message box can show its
            // details under the question.
            var exception = new Exception("Something bad happened while running program.\n"
                                          + "Should the program try to continue?", e.Exception);

            var messageBox = new ExceptionMessageBox(exception,
                                                     ExceptionMessageBoxButtons.OK,
                                                     ExceptionMessageBoxSymbol.Error)
            {
                Buttons = ExceptionMessageBoxButtons.YesNo
            };

            // Marking the exception handled stops WPF from ending the process; the user's answer
            // below decides whether the program keeps running.
            e.Handled = true;

            // Yes leaves the application running; any other result shuts it down with exit code 1.
            if (messageBox.Show(null) != System.Windows.Forms.DialogResult.Yes)
            {
                Current.Shutdown(1);
            }
        }

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // Exceptions on the UI dispatcher go to the prompting handler; exceptions that reach
            // the AppDomain go to the overload that only saves settings.
            DispatcherUnhandledException += OnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            // Defaults are created first, so a setting that is absent, of the wrong type or empty
            // leaves its default in place.
            ConversionOptions = new ConversionOptions();
            StoredEntries2 = new StoredEntries();
            OptionPresets = new Dictionary<string, ConversionOptions>();

            if (global::BraroRen.TypograFix.Properties.Settings.Default != null)
            {
                if (global::BraroRen.TypograFix.Properties.Settings.Default["EntryText"] != null)
                {
                    // The as-cast yields null for a value of any other type, and IsNullOrEmpty
                    // then treats that value the same as a missing one.
                    var t = global::BraroRen.TypograFix.Properties.Settings.Default["EntryText"] as string;

                    if (!string.IsNullOrEmpty(t))
                    {
                        EntryText = t;
                    }
                }

                if (global::BraroRen.TypograFix.Properties.Settings.Default["ConversionOptions"] != null)
                {
                    var o = global::BraroRen.TypograFix.Properties.Settings.Default["ConversionOptions"]
                            as ConversionOptions;

                    if (o != null)
                    {
                        ConversionOptions = o;
                    }
                }

                if (global::BraroRen.TypograFix.Properties.Settings.Default["StoredEntries2"] != null)
                {
                    var s = global::BraroRen.TypograFix.Properties.Settings.Default["StoredEntries2"] as string;

                    if (!string.IsNullOrEmpty(s))
                    {
                        try
                        {
                            // The stored string must match the shape SaveSettings writes. If it
                            // does not, the rethrow below leaves Startup before settingsLoaded is
                            // set, so the unreadable value is not overwritten when the program
                            // exits.
                            StoredEntries2 = (StoredEntries)JsonSerializer.DeserializeFromString(s,
                                                                                                 typeof(
                                                                                                     StoredEntries))
                                ;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Could not deserialize options presets from string '{0}'".ƒ(s),
                                                ex);
                        }
                    }
                }

                if (global::BraroRen.TypograFix.Properties.Settings.Default["PrintOptions"] != null)
                {
                    var o = global::BraroRen.TypograFix.Properties.Settings.Default["PrintOptions"] as PrintOptions;

                    if (o != null)
                    {
                        PrintOptions = o;
                    }
                }

                if (global::BraroRen.TypograFix.Properties.Settings.Default["OptionPresets"] != null)
                {
                    var presets = global::BraroRen.TypograFix.Properties.Settings.Default["OptionPresets"] as string;

                    if (!string.IsNullOrEmpty(presets))
                    {
                        try
                        {
                            OptionPresets = (Dictionary<string, ConversionOptions>)
                                            JsonSerializer.DeserializeFromString(presets,
                                                                                 typeof(
                                                                                     Dictionary
                                                                                         <string, ConversionOptions>));
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Could not deserialize options presets from string '{0}'".ƒ(presets),
                                                ex);
                        }
                    }
                }
            }

            // Reached only when none of the reads above threw; SaveSettings depends on this flag.
            settingsLoaded = true;

            // ShowDialog blocks until the main window closes, so this handler does not return
            // while the window is open.
            var w = this.container.Resolve<MainWindow>();
            w.ShowDialog();
        }


        /// <summary>
        /// Writes all five values back, serialising the two collections to JSON in the same shape
        /// that startup reads, unless startup failed to read them, in which case the stored values
        /// stay as they are. Any failure is shown to the user and not rethrown, so the exit and
        /// crash paths that call this do not throw again.
        /// </summary>
        public static void SaveSettings()
        {
            if (!settingsLoaded)
                return;
            try
            {
                global::BraroRen.TypograFix.Properties.Settings.Default["EntryText"] = EntryText;
                global::BraroRen.TypograFix.Properties.Settings.Default["ConversionOptions"] = ConversionOptions;
                global::BraroRen.TypograFix.Properties.Settings.Default["StoredEntries2"] =
                    JsonSerializer.SerializeToString(StoredEntries2, typeof(StoredEntries));
                global::BraroRen.TypograFix.Properties.Settings.Default["PrintOptions"] = PrintOptions;
                global::BraroRen.TypograFix.Properties.Settings.Default["OptionPresets"]
                    = JsonSerializer.SerializeToString(OptionPresets,
                                                       typeof(
                                                           Dictionary<string, ConversionOptions>));
                // Until Save runs, the indexer assignments above change only the values held in
                // memory.
                global::BraroRen.TypograFix.Properties.Settings.Default.Save();
            }
            catch (Exception e)
            {
                // The Text set here replaces the box's main message; the exception is still passed
                // in so its details can be shown.
                new ExceptionMessageBox(e)
                {
                    Text = "Tried to save settings but couldn't because, apparently..."
                }.Show(null);
            }
        }

        /// <summary>
        /// Handles the AppDomain event. It saves and does nothing else, because this event cannot
        /// keep the process alive.
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Runs on normal shutdown, including the Shutdown(1) path from the prompting handler.
        /// </summary>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            SaveSettings();
        }
    }
}
