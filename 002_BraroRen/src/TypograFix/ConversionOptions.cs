/*
 * Holds the switches that TypografixTransform in MainWindow reads, shown in the options property
 * grid through the Category, DisplayName and Description attributes. Each setter stores its field
 * and then raises PropertyChanged with the property's name, even when the value is unchanged, and
 * MainWindow re-runs the conversion on every such event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Clipboard = System.Windows.Clipboard;
using System.Windows.Media.Converters;
using TypograFix.Properties;

namespace TypograFix
{
	[Serializable]
	public sealed class ConversionOptions : INotifyPropertyChanged
	{
		/// <summary>
		/// These three default to false, so ±, superscripts and ligatures stay off until switched
		/// on; the three later fields start as true.
		/// </summary>
		private bool convertPM;
		private bool convertSuper;
		private bool convertFiAndFl;

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		/// <summary>
		/// Read by the '+' branch: "+-" becomes &amp;plusmn; and both characters are consumed.
		/// </summary>
		[Category("Substitution")]
		[DisplayName("Convert +- to ±")]
		[Description("When chosen, will convert + followed by - to ±")]
		public bool ConvertPM
		{
			get { return convertPM; }
			set
			{
				convertPM = value;
				NotifyPropertyChanged("ConvertPM");
			}
		}

		/// <summary>
		/// Only the digits 1, 2 and 3 qualify, so "^2" becomes &amp;sup2; while "^4" is left as
		/// typed.
		/// </summary>
		[Description("Converts ^ followed by a 1..3 digit to a superscript")]
		[Category("Substitution")]
		[DisplayName("Convert ^123")]
		public bool ConvertSuper
		{
			get { return convertSuper; }
			set
			{
				convertSuper = value;
				NotifyPropertyChanged("ConvertSuper");
			}
		}

		[Description("Converts fi and fl to ligatures. Not recommended unless you know what you're doing.")]
		[DisplayName("fl and fl to liga")]
		[Category("Substitution")]
		public bool ConvertFiAndFl
		{
			get { return convertFiAndFl; }
			set
			{
				// The field changes before listeners are notified, so a handler that reads
				// ConvertFiAndFl during the event sees the new value.
				convertFiAndFl = value;
				NotifyPropertyChanged("ConvertFiAndFl");
			}
		}

		private bool escapeLessGreaterInCode = true;
		[Description("Escape < and > characters with &lt; and &gt; in <code> and <pre> blocks.")]
		[DisplayName("Escape <> in code/pre")]
		[Category("Substitution")]
		public bool EscapeLessGreaterInCode
		{
			get { return escapeLessGreaterInCode; }
			set
			{
				escapeLessGreaterInCode = value;
				NotifyPropertyChanged("EscapeLessGreaterInCode");
			}
		}

		/// <summary>
		/// When true, each @ outside code, pre, script and backquote spans is replaced by a fixed
		/// entity string.
		/// </summary>
		private bool obfuscateAt = true;
		[DisplayName("Obfuscate @")]
		[Description("Obfuscates the @ character, preventing email scaping.")]
		[Category("Substitution")]
		public bool ObfuscateAt
		{
			get { return obfuscateAt; }
			set
			{
				obfuscateAt = value;
				NotifyPropertyChanged("ObfuscateAt");
			}
		}

		private bool backquoteToCode = true;
		[Description("Allows backquote (`) usage instead of <code> blocks")]
		[Category("Substitution")]
		[DisplayName("Replace ` with <code>")]
		public bool BackquoteToCode
		{
			get { return backquoteToCode; }
			set
			{
				backquoteToCode = value;
				NotifyPropertyChanged("BackquoteToCode");
			}
		}

		public void NotifyPropertyChanged(string propertyName)
		{
			// With no subscribers the event is null and nothing happens.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
