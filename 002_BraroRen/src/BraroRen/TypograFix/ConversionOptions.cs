/*
 * Holds the user's text-conversion settings as plain properties, each backed by a private field,
 * with the System.ComponentModel attributes that a PropertyGrid reads to show a display name,
 * description and category. Categories split the settings into Substitution, Generate and Styling
 * groups. The class is marked Serializable, so its private fields are what gets saved and
 * restored. The constructor turns on several options and fills in both heading labels.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PostSharp.Laos;
using BraroRen.TypograFix.AOP;

namespace BraroRen.TypograFix
{
	[Serializable]
	[NotifyPropertyChanged]
	public sealed class ConversionOptions
	{
		public ConversionOptions()
		{
			ForcePInsideLI = true;
			BackquoteToCode = true;
			ObfuscateAt = true;
			EscapeLessGreaterInCode = true;
			TocLabel = "Contents";
			RefLabel = "References";
		}

		/// <summary>
		/// The explicit false here is also the default a bool field would have anyway; it only
		/// lasts when the constructor does not assign this property.
		/// </summary>
		bool convert_pm = false;
		[DisplayName("Convert +- to ±"),Description("When chosen, will convert + followed by - to ±"), Category("Substitution")]
		public bool ConvertPM
		{
			get { return convert_pm; }
			set { convert_pm = value; }
		}

		bool convert_super = false;
		[Category("Substitution"), Description("Converts ^ followed by a 1..3 digit to a superscript"), DisplayName("Convert ^123")]
		public bool ConvertSuper
		{
			get { return convert_super; }
			set { convert_super = value; }
		}

		bool convert_filfl = false;
		[DisplayName("fl and fl to liga"), Description("Converts fi and fl to ligatures. Not recommended unless you know what you're doing."), Category("Substitution")]
		public bool ConvertFiAndFl
		{
			get { return convert_filfl; }
			set { convert_filfl = value; }
		}

		/// <summary>
		/// This field has no initializer and would start false, but the constructor sets it to
		/// true.
		/// </summary>
		bool escape_in_pre;
		[DisplayName("Escape <> in code"), Description("Escape < and > characters with &lt; and &gt; in <code> and <pre> blocks."), Category("Substitution")]
		public bool EscapeLessGreaterInCode
		{
			get { return escape_in_pre; }
			set { escape_in_pre = value; }
		}

		bool obfuscate_at = false;
		[Category("Substitution"), DisplayName("Obfuscate @"), Description("Obfuscates the @ character, preventing email scraping.")]
		public bool ObfuscateAt
		{
			get { return obfuscate_at; }
			set { obfuscate_at = value; }
		}
		bool back2code = false;
		[DisplayName("Replace ` with <code>"), Description("Allows backquote (`) usage instead of <code> blocks"), Category("Substitution")]
		public bool BackquoteToCode
		{
			get { return back2code; }
			set { back2code = value; }
		}

		bool toc = false;
		[Category("Generate"), DisplayName("Table of Contents"), Description("Generates a table of contents. Each <h*> tag gets a name attribute.")]
		public bool GenerateToc
		{
			get { return toc; }
			set { toc = value; }
		}
		/// <summary>
		/// The constructor sets this to "Contents" and RefLabel to "References". The setters store
		/// any string unchanged, including empty or null.
		/// </summary>
		string tocLabel ;
		[DisplayName("TOC Heading"), Description("The heading for the table of contents. Leave blank to omit."), Category("Generate")]
		public string TocLabel
		{
			get { return tocLabel; }
			set { tocLabel = value; }
		}
		string refLabel;
		[Category("Generate"), Description("The heading for the References/Endnodes section. Leave blank to omit."), DisplayName("Ref Heading")]
		public string RefLabel {
			get { return refLabel; }
			set { refLabel = value; }
		}
		bool forcepli = false;
		[Category("Generate"),DisplayName("Wrap LI contents in P"),Description("Wrap contents of LI elements in P.")]
		public bool ForcePInsideLI
		{
			get { return forcepli; }
			set { forcepli = value; }
		}
		
		bool angled = false;
		
		[DisplayName("Angled quotes"), Description("Uses angled quotes in lieu of double quotes."), Category("Substitution")]
		public bool AngledDoubleQuotes
		{
			get { return angled; }
			set { angled = value; }
		}
		
		/// <summary>
		/// This field is never assigned in the class, so it starts at the zero value of
		/// ListStyleType; the same holds for uo_style and ref_style.
		/// </summary>
		ListStyleType ordered_style;
		
		[Category("Styling"), DisplayName("Ordered list style"), Description("Force a specific ordered list style.")]
		public ListStyleType OrderedListStyleType
		{
			get { return ordered_style; }
			set { ordered_style = value; }
		}
		
		/// <summary>
		/// The setter has no range check, so zero, which is the start value, and negative counts
		/// are stored as given.
		/// </summary>
		int pre_indent;
		
		[DisplayName("<pre> indentation"), Category("Styling"), Description("Number of non-breakable spaces by which <pre> blocks should be indented.")]
		public int PreIndent
		{
			get { return pre_indent; }
			set { pre_indent = value; }
		}
		ListStyleType uo_style;
		[Category("Styling"), DisplayName("Unordered list style"), Description("Force a specific unordered list style.")]
		public ListStyleType UnorderedListStyleType
		{
			get { return uo_style; }
			set { uo_style = value; }
		}
		
		ReferenceStyle ref_style;
		/// <summary>
		/// The verbatim string keeps its line breaks and leading spaces, so the description shows
		/// up on several indented lines.
		/// </summary>
		[Category("Generate"), DisplayName("References"), Description(@"Interpret text in square brackets as references and collate them at the end of the document.
The styles are defined as follows:
  - None: no references are made; text between square brackets is output as-is.
  - Numbered: makes a refernce with a hyperlink number (e.g., [1])
    pointing to a References section at the end of the document.")]
		public ReferenceStyle ReferenceStyle
		{
			get { return ref_style; }
			set { ref_style = value; }
		}
	}	
}
