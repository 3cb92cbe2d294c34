/*
 * Holds the settings for converting marked-up text into HTML in one serializable object that
 * editors can bind to. The constructor sets defaults through the public properties. Each setter
 * stores into a private field and raises PropertyChanged with its own property name, so a bound
 * editor refreshes. The System.ComponentModel attributes on each property supply a category, a
 * display label and help text for a property-grid style editor. CopyFrom overwrites this instance
 * field by field without raising events. Equals, GetHashCode and the two operators compare
 * instances by the fields they list. The WPF Color and Thickness fields and the event are left out
 * of serialization.
 */
namespace BraroRen.TypograFix.Common
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media;
    using System.Windows;
    using JetBrains.Annotations;

    /// <summary>
    /// Marks the object for runtime serialization. Fields tagged NonSerialized are skipped. The
    /// formatter does not run the constructor, so those fields come back as their type's default: a
    /// Color with all four channels zero and a Thickness of zero on every side. The values set in
    /// the constructor do not come back.
    /// </summary>
    [Serializable]
    public sealed class ConversionOptions 
        : IEquatable<ConversionOptions>, INotifyPropertyChanged
    {
        /// <summary>
        /// These are the backing fields for the public properties. The setters, CopyFrom, Equals
        /// and GetHashCode all work on them directly. A new option therefore needs a field, a
        /// property, a line in CopyFrom, and entries in the comparison and hash. It also needs a
        /// constructor assignment if it must not start at its CLR default.
        /// </summary>
        private bool codeblockannotations;
        /// <summary>
        /// No default is set in the constructor, so this enum starts at its zero value.
        /// </summary>
        private CodeBlockNumberingOptions codeblocknumbering;
        private string codeblocklabel;
        private string codeblockfontfamily;
        private int codeblockmajorfontsize;
        private int codeblockminorfontsize;
        /// <summary>
        /// These twelve strings back the F1 to F12 properties. The constructor sets none of them,
        /// so each starts as null. GetHashCode maps null to 0, and the static object.Equals treats
        /// null as equal only to another null.
        /// </summary>
        private string f1keybinding;
        private string f2keybinding;
        private string f3keybinding;
        private string f4keybinding;
        private string f5keybinding;
        private string f6keybinding;
        private string f7keybinding;
        private string f8keybinding;
        private string f9keybinding;
        private string f10keybinding;
        private string f11keybinding;
        private string f12keybinding;
        private string externalimagebaseline;
        private string tocaftertoken;
        /// <summary>
        /// Freeform line spacing, baseline and font size are floats, while the maximum width and
        /// height below are ints. No setter checks the relation between spacing and baseline.
        /// </summary>
        private float freeformlinespacing;
        private float freeformbaseline;
        private string freeformprefix;
        private string freeformfontfamily;
        private float freeformfontsize;
        private int freeformmaxwidth;
        private int freeformmaxheight;
        private bool freeformsmallcaps;
        private bool freeformitalic;
        private bool freeformcontextualligatures;
        private bool freeformstandardligatures;
        private bool freeformswash;
        private int freeformstylisticset;
        /// <summary>
        /// This is the image-comment group. The font size is a float, and the colours and
        /// thicknesses are WPF value types marked NonSerialized.
        /// </summary>
        private bool useimagecomments;
        private string imagecommentsprefix;
        private string imagecommentfont;
        private float imagecommentfontsize;
        /// <summary>
        /// Like the other NonSerialized Color and Thickness fields below, this one is still copied
        /// by CopyFrom and compared by Equals. It is only skipped when the object is serialized.
        /// </summary>
        [NonSerialized]
        private Color imagecommentsbackgroundcolor;
        [NonSerialized]
        private Color imagecommentsforegroundcolor;
        [NonSerialized]
        private Thickness imagecommentsmargin;
        [NonSerialized]
        private Thickness imagecommentspadding;
        /// <summary>
        /// This is a GDI+ enum from System.Drawing, unlike the WPF types around it. It is
        /// serialized normally. The constructor does not set it, so it starts at SystemDefault, the
        /// enum's zero value.
        /// </summary>
        private System.Drawing.Text.TextRenderingHint imagecommentsrendering;
        private ImageSubstitutionOption imagesubstitutionoption;
        private string imageheadingprefix;
        private string imageheadingfontfamily;
        /// <summary>
        /// The three heading sizes are doubles. The constructor sets only the primary size, so the
        /// secondary and tertiary sizes start at 0.
        /// </summary>
        private double imageheadingfontsizeprimary;
        private double imageheadingfontsizesecondary;
        private double imageheadingfontsizetertiary;
        [NonSerialized]
        private Color imageheadingforegroundcolor;
        private bool imageheadingitalic;
        private bool blanklinebeforeheadings;
        private bool codetrim;
        private bool italicizecomments;
        private int fontsize;
        /// <summary>
        /// This field backs the ProgrammingLanguage property, not a property of its own name. Its
        /// value travels under that property's name in change events.
        /// </summary>
        private ProgrammingLanguage syntaxhighlightingoptions;
        private bool prettyampersand;
        private bool alternate;
        private bool nobreaksaftercomments;
        [NonSerialized]
        private Color keywordcolor;
        private bool rasterizecode;
        [NonSerialized]
        private Color preproccolor;
        [NonSerialized]
        private Color stringcolor;
        [NonSerialized]
        private Color commentcolor;
        private bool linenumbers;
        private string backreferencetext;
        private ReferenceLocationOptions referencelocation;
        private BackReferenceLocationOptions backreferencelocation;
        private bool convertapprox;
        /// <summary>
        /// This field backs the SyntaxMarkupOptions property. The constructor sets it to
        /// BlockquoteCode.
        /// </summary>
        private SyntaxMarkupOptions doublecurlyoptions;
        private bool convertpm;
        private bool wikiheadings;
        private bool blanklineafterclosingparagraph;
        private bool doubleatincode;
        private bool convertsuper;
        private bool convertfiandfl;
        private bool escapelessgreaterincode;
        private bool obfuscateat;
        private BackquoteTransformationOptions backquotetocode;
        private bool generatetoc;
        private string toclabel;
        private string reflabel;
        private bool autoparagraphs;
        private bool forcepinsideli;
        private DiactricsOptions diactricsoptions;
        private bool angleddoublequotes;
        private bool verticalellipsis;
        private ListStyleOptions orderedliststyletype;
        private int preindent;
        private ListStyleOptions unorderedliststyletype;
        /// <summary>
        /// This field backs the ReferenceStyleOptions property. The constructor does not set it, so
        /// it starts at the enum's zero value.
        /// </summary>
        private ReferenceStyleOptions referencestyle;
        private int spacespertab;
        private QTableOptions qtableoptions;
        /// <summary>
        /// This string lives with the conversion options. It is not marked NonSerialized, so it is
        /// serialized with them, and it also takes part in the comparison and hash.
        /// </summary>
        private string imageUploadApiKey;
        private bool autoTwitter;
        private bool forceUtf8;
        private string rasterizationFont;
        private string emphasisFontOverride;
        private PostprocessingOptions postprocessingOptions;
        private bool obfuscateText;
        private bool emitAmpersandClass;
        private bool tocRightAlign;
        private HeadingNumberingOptions headingNumberingOptions;
        private bool colorHeadings;

        /// <summary>
        /// Defaults go through the property setters, so each line calls OnPropertyChanged. No
        /// handler can be attached yet, so the event is null and nothing is raised. Options not
        /// assigned here keep their CLR defaults: false for bools, 0 for numbers, null for strings
        /// and the zero value for enums.
        /// </summary>
        public ConversionOptions()
        {
            ConvertApprox = true;
            ForcePInsideLI = true;
            // Backquote conversion starts on, in its Code form.
            BackquoteToCode = BackquoteTransformationOptions.Code;
            ObfuscateAt = true;
            EscapeLessGreaterInCode = true;
            // The table-of-contents and references headings start as plain English labels. Callers
            // may set either to blank to drop the heading, as the property help explains.
            TocLabel = "Contents";
            // This starts as an empty string, not null. String comparison and hashing treat the
            // two differently.
            TocAfterToken = string.Empty;
            RefLabel = "References";
            SyntaxMarkupOptions = SyntaxMarkupOptions.BlockquoteCode;
            // A tab starts out as a single space. No setter enforces a minimum.
            SpacesPerTab = 1;
            // This is the HTML character entity for an upward arrow. It is stored already encoded
            // and used as link text for back references.
            BackReferenceText = "&uarr;";
            VerticalEllipsis = true;
            CodeTrim = true;
            RasterizationFont = "ProggyTinyTTSZ";
            // This int starts at 2. It is a size for the font tag, not a point size.
            FontSize = 2;
            ExternalImageBaseline = string.Empty;
            ImageCommentsPrefix = "ic";
            ImageCommentFont = "Verdana";
            ImageCommentFontSize = 7;
            ImageCommentsBackgroundColor = Colors.White;
            ImageCommentsForegroundColor = Colors.Black;
            // A single-argument Thickness applies the same value to all four sides, so the margin
            // is 3 on left, top, right and bottom. The padding below is 0 on every side.
            ImageCommentsMargin = new Thickness(3);
            ImageCommentsPadding= new Thickness(0);
            EmphasisFontOverride = string.Empty;
            ImageHeadingFontFamily = "Octava";
            ImageHeadingPrefix = "hd";
            // Only the primary heading size is given; the secondary and tertiary sizes stay at
            // 0.0.
            ImageHeadingFontSizePrimary = 20;
            ImageHeadingForegroundColor = Colors.Black;
            // The three image prefixes start as distinct short strings: "ff" for freeform, "ic"
            // for comments and "hd" for headings.
            FreeformPrefix = "ff";
            FreeformFontFamily = "CodeFont";
            FreeformFontSize = 20;
            // The freeform image size limits start at 512 wide by 256 high. These are ints, and
            // negative values are not rejected.
            FreeformMaxWidth = 512;
            FreeformMaxHeight = 256;
            // Contextual ligatures are set to false explicitly, although that is already the bool
            // default. Standard ligatures are switched on.
            FreeformContextualLigatures = false;
            FreeformStandardLigatures = true;
            FreeformStylisticSet = 0;
            // The baseline sits at 80 percent of the line spacing, as its description advises.
            FreeformLineSpacing = 25;
            FreeformBaseline = 20;
            // Syntax colours start as named WPF Colors. They are NonSerialized, so they revert to
            // all-zero colours after deserialization.
            StringColor = Colors.Brown;
            CommentColor = Colors.DarkGreen;
            KeywordColor = Colors.DarkBlue;
            PreprocColor = Colors.DarkGray;
            CodeBlockFontFamily = "Constantia";
            CodeBlockMajorFontSize = 15;
            CodeBlockMinorFontSize = 13;
            // With the index filling {0}, this default yields "(3)" for index 3. Text outside the
            // braces is copied as written.
            CodeBlockLabel = "({0})";
        }

        /// <summary>
        /// Copies the backing fields of other into this instance by assigning fields directly. No
        /// setter runs, so PropertyChanged is never raised and a bound editor is not told about the
        /// change. Strings and enums are shared values, and Color and Thickness are structs copied
        /// by value. This instance keeps its own PropertyChanged subscribers; none are taken from
        /// other. A null argument throws NullReferenceException on the first field read.
        /// </summary>
        public void CopyFrom(ConversionOptions other)
        {
            // The first dereference of other happens here, so a null argument fails before any
            // field of this instance changes.
            codeblockannotations = other.codeblockannotations;
            codeblocknumbering = other.codeblocknumbering;
            codeblocklabel = other.codeblocklabel;
            codeblockfontfamily = other.codeblockfontfamily;
            codeblockmajorfontsize = other.codeblockmajorfontsize;
            codeblockminorfontsize = other.codeblockminorfontsize;
            f1keybinding = other.f1keybinding;
            f2keybinding = other.f2keybinding;
            f3keybinding = other.f3keybinding;
            f4keybinding = other.f4keybinding;
            f5keybinding = other.f5keybinding;
            f6keybinding = other.f6keybinding;
            f7keybinding = other.f7keybinding;
            f8keybinding = other.f8keybinding;
            f9keybinding = other.f9keybinding;
            f10keybinding = other.f10keybinding;
            f11keybinding = other.f11keybinding;
            f12keybinding = other.f12keybinding;
            externalimagebaseline = other.externalimagebaseline;
            tocaftertoken = other.tocaftertoken;
            freeformlinespacing = other.freeformlinespacing;
            freeformbaseline = other.freeformbaseline;
            freeformprefix = other.freeformprefix;
            freeformfontfamily = other.freeformfontfamily;
            freeformfontsize = other.freeformfontsize;
            freeformmaxwidth = other.freeformmaxwidth;
            freeformmaxheight = other.freeformmaxheight;
            freeformsmallcaps = other.freeformsmallcaps;
            freeformitalic = other.freeformitalic;
            freeformcontextualligatures = other.freeformcontextualligatures;
            freeformstandardligatures = other.freeformstandardligatures;
            freeformswash = other.freeformswash;
            freeformstylisticset = other.freeformstylisticset;
            // Image-comment settings, including the WPF colours and thicknesses, are copied even
            // though serialization would drop them.
            useimagecomments = other.useimagecomments;
            imagecommentsprefix = other.imagecommentsprefix;
            imagecommentfont = other.imagecommentfont;
            imagecommentfontsize = other.imagecommentfontsize;
            imagecommentsbackgroundcolor = other.imagecommentsbackgroundcolor;
            imagecommentsforegroundcolor = other.imagecommentsforegroundcolor;
            imagecommentsmargin = other.imagecommentsmargin;
            imagecommentspadding = other.imagecommentspadding;
            imagecommentsrendering = other.imagecommentsrendering;
            imagesubstitutionoption = other.imagesubstitutionoption;
            imageheadingprefix = other.imageheadingprefix;
            imageheadingfontfamily = other.imageheadingfontfamily;
            imageheadingfontsizeprimary = other.imageheadingfontsizeprimary;
            imageheadingfontsizesecondary = other.imageheadingfontsizesecondary;
            imageheadingfontsizetertiary = other.imageheadingfontsizetertiary;
            imageheadingforegroundcolor = other.imageheadingforegroundcolor;
            imageheadingitalic = other.imageheadingitalic;
            blanklinebeforeheadings = other.blanklinebeforeheadings;
            codetrim = other.codetrim;
            italicizecomments = other.italicizecomments;
            fontsize = other.fontsize;
            syntaxhighlightingoptions = other.syntaxhighlightingoptions;
            prettyampersand = other.prettyampersand;
            alternate = other.alternate;
            nobreaksaftercomments = other.nobreaksaftercomments;
            // The syntax colours are copied along with the code rendering flags.
            keywordcolor = other.keywordcolor;
            rasterizecode = other.rasterizecode;
            preproccolor = other.preproccolor;
            stringcolor = other.stringcolor;
            commentcolor = other.commentcolor;
            linenumbers = other.linenumbers;
            backreferencetext = other.backreferencetext;
            referencelocation = other.referencelocation;
            backreferencelocation = other.backreferencelocation;
            convertapprox = other.convertapprox;
            doublecurlyoptions = other.doublecurlyoptions;
            convertpm = other.convertpm;
            wikiheadings = other.wikiheadings;
            blanklineafterclosingparagraph = other.blanklineafterclosingparagraph;
            doubleatincode = other.doubleatincode;
            convertsuper = other.convertsuper;
            convertfiandfl = other.convertfiandfl;
            escapelessgreaterincode = other.escapelessgreaterincode;
            obfuscateat = other.obfuscateat;
            backquotetocode = other.backquotetocode;
            generatetoc = other.generatetoc;
            toclabel = other.toclabel;
            reflabel = other.reflabel;
            autoparagraphs = other.autoparagraphs;
            forcepinsideli = other.forcepinsideli;
            diactricsoptions = other.diactricsoptions;
            angleddoublequotes = other.angleddoublequotes;
            verticalellipsis = other.verticalellipsis;
            orderedliststyletype = other.orderedliststyletype;
            preindent = other.preindent;
            unorderedliststyletype = other.unorderedliststyletype;
            referencestyle = other.referencestyle;
            spacespertab = other.spacespertab;
            qtableoptions = other.qtableoptions;
            // The API key is copied along with the rest.
            imageUploadApiKey = other.imageUploadApiKey;
            autoTwitter = other.autoTwitter;
            forceUtf8 = other.forceUtf8;
            rasterizationFont = other.rasterizationFont;
            emphasisFontOverride = other.emphasisFontOverride;
            postprocessingOptions = other.postprocessingOptions;
            obfuscateText = other.obfuscateText;
            emitAmpersandClass = other.emitAmpersandClass;
            tocRightAlign = other.tocRightAlign;
            headingNumberingOptions = other.headingNumberingOptions;
            colorHeadings = other.colorHeadings;
        }

        /// <summary>
        /// This is one of the few setters that skips both the store and the event when the value is
        /// unchanged. Assigning the current value raises nothing.
        /// </summary>
        [Description("When set, takes rasterization FG color and applies it to headings. YMMV.")]
        [Category("Headings")]
        [DisplayName("Color headings")]
        public bool ColorHeadings
        {
            get { return colorHeadings; }
            set
            {
                // This two-argument Equals resolves to the static object.Equals, because the
                // instance overloads take one argument. Both bools are boxed and compared by
                // value.
                if (Equals(colorHeadings, value)) return;
                colorHeadings = value;
                OnPropertyChanged("ColorHeadings");
            }
        }

        /// <summary>
        /// The setter compares with ==, which compares string contents, so assigning an equal
        /// string raises no event. The constructor starts this at an empty string. Setting null
        /// then counts as a change and raises the event.
        /// </summary>
        [DisplayName("Em font override")]
        [Category("Substitution")]
        [Description("If set, star-delimeted emphasis gets a <font> tag.")]
        public string EmphasisFontOverride
        {
            get { return emphasisFontOverride; }
            set
            {
                if (emphasisFontOverride == value) 
                    return;

                emphasisFontOverride = value;
                OnPropertyChanged("EmphasisFontOverride");
            }
        }

        /// <summary>
        /// Uses bool.Equals, so it notifies only when the flag actually flips.
        /// </summary>
        [DisplayName("Obfuscate text")]
        [Category("Substitution")]
        public bool ObfuscateText
        {
            get { return obfuscateText; }
            set
            {
                if (value.Equals(obfuscateText)) return;
                obfuscateText = value;
                OnPropertyChanged("ObfuscateText");
            }
        }

        /// <summary>
        /// The enum value is boxed for the static Equals. An unchanged value raises nothing.
        /// </summary>
        [DisplayName("Headings")]
        [Category("Auto-numbering")]
        [Description("Determines whether headings get automatic numbering.")]
        public HeadingNumberingOptions HeadingNumberingOptions
        {
            get { return headingNumberingOptions; }
            set
            {
                // Two equal enum values box to equal objects, so the early return works for enums
                // as it does for bools.
                if (Equals(headingNumberingOptions, value)) return;
                headingNumberingOptions = value;
                OnPropertyChanged("HeadingNumberingOptions");
            }
        }

        /// <summary>
        /// From here to the end of the properties, each setter stores and raises PropertyChanged on
        /// every assignment, even when the new value equals the old. Listeners must tolerate
        /// repeated notices for the same value.
        /// </summary>
        [Description("Wraps every ampersand instance in a SPAN tag with the class of 'amp'.")]
        [Category("Substitution")]
        [DisplayName("& class")]
        public bool EmitAmpersandClass
        {
            get { return emitAmpersandClass; }
            set
            {
                emitAmpersandClass = value;
                OnPropertyChanged("EmitAmpersandClass");
            }
        }

        /// <summary>
        /// The setter stores the flag whatever the numbering setting is. Nothing here links it to
        /// CodeBlockNumbering.
        /// </summary>
        [Category("Auto-numbering")]
        [Description("When selected, the line immediately following the {{ tag is treated as a listing annotation, " +
                     "and is rendered appropriately. This only applies of code block numbering has been turned on.")]
        [DisplayName("Annotations")]
        public bool CodeBlockAnnotations
        {
            get { return codeblockannotations; }
            set
            {
                codeblockannotations = value;
                OnPropertyChanged("CodeBlockAnnotations");
            }
        }

        /// <summary>
        /// The enum starts at its zero value. The constructor does not touch it.
        /// </summary>
        [DisplayName("Code block numbering")]
        [Category("Auto-numbering")]
        public CodeBlockNumberingOptions CodeBlockNumbering
        {
            get { return codeblocknumbering; }
            set
            {
                codeblocknumbering = value;
                OnPropertyChanged("CodeBlockNumbering");
            }
        }

        /// <summary>
        /// The setter does not check that the text contains {0}, or that its braces are balanced.
        /// Any string, including null, is stored.
        /// </summary>
        [DisplayName("Label")]
        [Category("Auto-numbering")]
        [Description("Specify emitted text. Use {0} to refer to the index.")]
        public string CodeBlockLabel
        {
            get { return codeblocklabel; }
            set
            {
                codeblocklabel = value;
                OnPropertyChanged("CodeBlockLabel");
            }
        }

        /// <summary>
        /// The code-block label font starts as Constantia, at major size 15 and minor size 13. Both
        /// sizes are ints, so fractional sizes cannot be stored.
        /// </summary>
        [Category("Auto-numbering")]
        [DisplayName("Font family")]
        public string CodeBlockFontFamily
        {
            get { return codeblockfontfamily; }
            set
            {
                codeblockfontfamily = value;
                OnPropertyChanged("CodeBlockFontFamily");
            }
        }

        [DisplayName("Major font size")]
        [Category("Auto-numbering")]
        public int CodeBlockMajorFontSize
        {
            get { return codeblockmajorfontsize; }
            set
            {
                codeblockmajorfontsize = value;
                OnPropertyChanged("CodeBlockMajorFontSize");
            }
        }

        [DisplayName("Minor font size")]
        [Category("Auto-numbering")]
        public int CodeBlockMinorFontSize
        {
            get { return codeblockminorfontsize; }
            set
            {
                codeblockminorfontsize = value;
                OnPropertyChanged("CodeBlockMinorFontSize");
            }
        }

        /// <summary>
        /// The twelve function-key properties share one category and differ only in field and event
        /// name. Each event string must match its property name exactly, or a binding to that
        /// property will not refresh.
        /// </summary>
        [DisplayName("F01")]
        [Category("Key Bindings")]
        public string F1KeyBinding
        {
            get { return f1keybinding; }
            set
            {
                f1keybinding = value;
                OnPropertyChanged("F1KeyBinding");
            }
        }

        [DisplayName("F02")]
        [Category("Key Bindings")]
        public string F2KeyBinding
        {
            get { return f2keybinding; }
            set
            {
                f2keybinding = value;
                OnPropertyChanged("F2KeyBinding");
            }
        }

        [DisplayName("F03")]
        [Category("Key Bindings")]
        public string F3KeyBinding
        {
            get { return f3keybinding; }
            set
            {
                f3keybinding = value;
                OnPropertyChanged("F3KeyBinding");
            }
        }

        [DisplayName("F04")]
        [Category("Key Bindings")]
        public string F4KeyBinding
        {
            get { return f4keybinding; }
            set
            {
                f4keybinding = value;
                OnPropertyChanged("F4KeyBinding");
            }
        }

        [DisplayName("F05")]
        [Category("Key Bindings")]
        public string F5KeyBinding
        {
            get { return f5keybinding; }
            set
            {
                f5keybinding = value;
                OnPropertyChanged("F5KeyBinding");
            }
        }

        [DisplayName("F06")]
        [Category("Key Bindings")]
        public string F6KeyBinding
        {
            get { return f6keybinding; }
            set
            {
                f6keybinding = value;
                OnPropertyChanged("F6KeyBinding");
            }
        }

        [DisplayName("F07")]
        [Category("Key Bindings")]
        public string F7KeyBinding
        {
            get { return f7keybinding; }
            set
            {
                f7keybinding = value;
                OnPropertyChanged("F7KeyBinding");
            }
        }

        [DisplayName("F08")]
        [Category("Key Bindings")]
        public string F8KeyBinding
        {
            get { return f8keybinding; }
            set
            {
                f8keybinding = value;
                OnPropertyChanged("F8KeyBinding");
            }
        }

        [DisplayName("F09")]
        [Category("Key Bindings")]
        public string F9KeyBinding
        {
            get { return f9keybinding; }
            set
            {
                f9keybinding = value;
                OnPropertyChanged("F9KeyBinding");
            }
        }

        [DisplayName("F10")]
        [Category("Key Bindings")]
        public string F10KeyBinding
        {
            // F10 to F12 use two-digit display names like the rest, so they sort after F09 in a
            // name-sorted grid.
            get { return f10keybinding; }
            set
            {
                f10keybinding = value;
                OnPropertyChanged("F10KeyBinding");
            }
        }

        [DisplayName("F11")]
        [Category("Key Bindings")]
        public string F11KeyBinding
        {
            get { return f11keybinding; }
            set
            {
                f11keybinding = value;
                OnPropertyChanged("F11KeyBinding");
            }
        }

        [DisplayName("F12")]
        [Category("Key Bindings")]
        public string F12KeyBinding
        {
            get { return f12keybinding; }
            set
            {
                f12keybinding = value;
                OnPropertyChanged("F12KeyBinding");
            }
        }
        
        /// <summary>
        /// This enum is not set by the constructor, so it starts at the zero value.
        /// </summary>
        [Description("Select the postprocessing options.")]
        [Category("Substitution")]
        [DisplayName("Postprocessing")]
        public PostprocessingOptions PostprocessingOptions
        {
            get { return postprocessingOptions; }
            set
            {
                postprocessingOptions = value;
                OnPropertyChanged("PostprocessingOptions");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Substitution")]
        [Description("Html entities are not used; instead, everything is encoded in UTF-8.")]
        [DisplayName("Force UTF-8")]
        public bool ForceUtf8
        {
            get { return forceUtf8; }
            set
            {
                forceUtf8 = value;
                OnPropertyChanged("ForceUtf8");
            }
        }

        /// <summary>
        /// This flag starts false, so the conversion does not produce these links unless a caller
        /// turns it on.
        /// </summary>
        [Category("Substitution")]
        [Description("Replaces twitter # and @ tags with hyperlinks")]
        [DisplayName("AutoTwitter")]
        public bool AutoTwitter
        {
            get { return autoTwitter; }
            set
            {
                autoTwitter = value;
                OnPropertyChanged("AutoTwitter");
            }
        }

        /// <summary>
        /// Unlike the other options, this sits in the Application Settings category. Being a plain
        /// string property, it also shows in any grid bound to this object.
        /// </summary>
        [Category("Application Settings")]
        [DisplayName("Image upload API key")]
        [Description("Enter the API key for image upload")]
        public string ImageUploadApiKey
        {
            get { return imageUploadApiKey; }
            set
            {
                imageUploadApiKey = value;
                OnPropertyChanged("ImageUploadApiKey");
            }
        }

        /// <summary>
        /// The constructor sets this to an empty string, not null. The setter accepts any text and
        /// does not check its form.
        /// </summary>
        [Category("Substitution")]
        [DisplayName("Baseline URI")]
        [Description("The web folder which will contain generated images.")]
        public string ExternalImageBaseline
        {
            get { return externalimagebaseline; }
            set
            {
                externalimagebaseline = value;
                OnPropertyChanged("ExternalImageBaseline");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Table of Contents")]
        [DisplayName("Right-align")]
        [Description("When set, TOC will be right-aligned")]
        public bool TocRightAlign
        {
            get { return tocRightAlign; }
            set
            {
                tocRightAlign = value;
                OnPropertyChanged("TocRightAlign");
            }
        }

        /// <summary>
        /// The constructor starts this at empty, which the help text ties to placing the TOC at the
        /// front. Setting null is a separate value as far as Equals and the hash are concerned.
        /// </summary>
        [Description("Choose a token to place the TOC after. If blank, TOC will be added to the front of the document.")]
        [DisplayName("TOC after token")]
        [Category("Table of Contents")]
        public string TocAfterToken
        {
            get { return tocaftertoken; }
            set
            {
                tocaftertoken = value;
                OnPropertyChanged("TocAfterToken");
            }
        }

        /// <summary>
        /// This float starts at 25 and is not validated, so zero or negative values are stored as
        /// given.
        /// </summary>
        [Description("The line height, or distance between one baseline to another.")]
        [Category("Freeform Text")]
        [DisplayName("Line spacing")]
        public float FreeformLineSpacing
        {
            get { return freeformlinespacing; }
            set
            {
                freeformlinespacing = value;
                OnPropertyChanged("FreeformLineSpacing");
            }
        }

        /// <summary>
        /// The setter accepts any float, including values larger than FreeformLineSpacing. The
        /// ratio in the help text is advice, not a rule.
        /// </summary>
        [Category("Freeform Text")]
        [DisplayName("Baseline")]
        [Description("The distance from top of line to baseline. A reasonable ratio to lineSpacing is 80 percent.")]
        public float FreeformBaseline
        {
            get { return freeformbaseline; }
            set
            {
                freeformbaseline = value;
                OnPropertyChanged("FreeformBaseline");
            }
        }

        /// <summary>
        /// This starts as "ff". Nothing stops it from matching the comment or heading prefix.
        /// </summary>
        [Description("Prefix for freeform-delimited [{ }] text images")]
        [Category("Freeform Text")]
        [DisplayName("Prefix")]
        public string FreeformPrefix
        {
            get { return freeformprefix; }
            set
            {
                freeformprefix = value;
                OnPropertyChanged("FreeformPrefix");
            }
        }

        /// <summary>
        /// The default family is "CodeFont". The setter takes any name without checking it.
        /// </summary>
        [DisplayName("Font family")]
        [Category("Freeform Text")]
        public string FreeformFontFamily
        {
            get { return freeformfontfamily; }
            set
            {
                freeformfontfamily = value;
                OnPropertyChanged("FreeformFontFamily");
            }
        }

        /// <summary>
        /// This float starts at 20.
        /// </summary>
        [DisplayName("Font size")]
        [Category("Freeform Text")]
        public float FreeformFontSize
        {
            get { return freeformfontsize; }
            set
            {
                freeformfontsize = value;
                OnPropertyChanged("FreeformFontSize");
            }
        }

        /// <summary>
        /// This int starts at 512.
        /// </summary>
        [Category("Freeform Text")]
        [DisplayName("Max. width")]
        public int FreeformMaxWidth
        {
            get { return freeformmaxwidth; }
            set
            {
                freeformmaxwidth = value;
                OnPropertyChanged("FreeformMaxWidth");
            }
        }

        /// <summary>
        /// This int starts at 256.
        /// </summary>
        [Category("Freeform Text")]
        [DisplayName("Max. height")]
        public int FreeformMaxHeight
        {
            get { return freeformmaxheight; }
            set
            {
                freeformmaxheight = value;
                OnPropertyChanged("FreeformMaxHeight");
            }
        }

        /// <summary>
        /// Small caps and italic both start false.
        /// </summary>
        [DisplayName("Small caps")]
        [Category("Freeform Text")]
        public bool FreeformSmallCaps
        {
            get { return freeformsmallcaps; }
            set
            {
                freeformsmallcaps = value;
                OnPropertyChanged("FreeformSmallCaps");
            }
        }

        [DisplayName("Italic")]
        [Category("Freeform Text")]
        public bool FreeformItalic
        {
            get { return freeformitalic; }
            set
            {
                freeformitalic = value;
                OnPropertyChanged("FreeformItalic");
            }
        }

        /// <summary>
        /// Contextual ligatures start false, set explicitly by the constructor.
        /// </summary>
        [Category("Freeform Text")]
        [DisplayName("Ctx. ligatures")]
        public bool FreeformContextualLigatures
        {
            get { return freeformcontextualligatures; }
            set
            {
                freeformcontextualligatures = value;
                OnPropertyChanged("FreeformContextualLigatures");
            }
        }

        /// <summary>
        /// Standard ligatures start true, the only freeform typography flag that starts on.
        /// </summary>
        [Category("Freeform Text")]
        [DisplayName("Ligatures")]
        public bool FreeformStandardLigatures
        {
            get { return freeformstandardligatures; }
            set
            {
                freeformstandardligatures = value;
                OnPropertyChanged("FreeformStandardLigatures");
            }
        }

        /// <summary>
        /// Swash starts false.
        /// </summary>
        [DisplayName("Swash")]
        [Category("Freeform Text")]
        public bool FreeformSwash
        {
            get { return freeformswash; }
            set
            {
                freeformswash = value;
                OnPropertyChanged("FreeformSwash");
            }
        }

        /// <summary>
        /// This int starts at 0, and no range is enforced.
        /// </summary>
        [Category("Freeform Text")]
        [DisplayName("Stylistic set")]
        public int FreeformStylisticSet
        {
            get { return freeformstylisticset; }
            set
            {
                freeformstylisticset = value;
                OnPropertyChanged("FreeformStylisticSet");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [DisplayName("Use image comments")]
        [Description("Multiline comments get replaced with image-based ones.")]
        [Category("Image Comments")]
        public bool UseImageComments
        {
            get { return useimagecomments; }
            set
            {
                useimagecomments = value;
                OnPropertyChanged("UseImageComments");
            }
        }

        /// <summary>
        /// This starts as "ic".
        /// </summary>
        [DisplayName("Image prefix")]
        [Description("Text prefix for generated images")]
        [Category("Image Comments")]
        public string ImageCommentsPrefix
        {
            get { return imagecommentsprefix; }
            set
            {
                imagecommentsprefix = value;
                OnPropertyChanged("ImageCommentsPrefix");
            }
        }

        /// <summary>
        /// The constructor sets this to Verdana.
        /// </summary>
        [Description("The font used to render comments.")]
        [Category("Image Comments")]
        [DisplayName("Font")]
        public string ImageCommentFont
        {
            get { return imagecommentfont; }
            set
            {
                imagecommentfont = value;
                OnPropertyChanged("ImageCommentFont");
            }
        }

        /// <summary>
        /// This float starts at 7.
        /// </summary>
        [Category("Image Comments")]
        [DisplayName("Font size")]
        [Description("The size of font used to render comments.")]
        public float ImageCommentFontSize
        {
            get { return imagecommentfontsize; }
            set
            {
                imagecommentfontsize = value;
                OnPropertyChanged("ImageCommentFontSize");
            }
        }

        /// <summary>
        /// This starts as White. The backing field is NonSerialized, so after deserialization it
        /// holds a colour with every channel zero instead.
        /// </summary>
        [Description("The background color for comments")]
        [DisplayName("Background")]
        [Category("Image Comments")]
        public Color ImageCommentsBackgroundColor
        {
            get { return imagecommentsbackgroundcolor; }
            set
            {
                imagecommentsbackgroundcolor = value;
                OnPropertyChanged("ImageCommentsBackgroundColor");
            }
        }

        /// <summary>
        /// This starts as Black. After deserialization it is all-zero, like the background colour.
        /// </summary>
        [DisplayName("Foreground")] 
        [Category("Image Comments")]
        [Description("The foreground color for comments")]
        public Color ImageCommentsForegroundColor
        {
            get { return imagecommentsforegroundcolor; }
            set
            {
                imagecommentsforegroundcolor = value;
                OnPropertyChanged("ImageCommentsForegroundColor");
            }
        }

        /// <summary>
        /// This starts as a uniform 3. After deserialization it is zero on every side.
        /// </summary>
        [Category("Image Comments")]
        [DisplayName("Margin")]
        [Description("The margin around the comment text")]
        public Thickness ImageCommentsMargin
        {
            get { return imagecommentsmargin; }
            set
            {
                imagecommentsmargin = value;
                OnPropertyChanged("ImageCommentsMargin");
            }
        }

        /// <summary>
        /// This starts as Thickness(0), which already matches what deserialization leaves behind.
        /// </summary>
        [DisplayName("Padding")]
        [Category("Image Comments")]
        [Description("Space around text.")]
        public Thickness ImageCommentsPadding
        {
            get { return imagecommentspadding; }
            set
            {
                imagecommentspadding = value;
                OnPropertyChanged("ImageCommentsPadding");
            }
        }

        /// <summary>
        /// This enum starts at SystemDefault. Any TextRenderingHint value is accepted.
        /// </summary>
        [Description("Allows you to fine-tune comment rendering.")]
        [DisplayName("Rendering hint")]
        [Category("Image Comments")]
        public System.Drawing.Text.TextRenderingHint ImageCommentsRendering
        {
            get { return imagecommentsrendering; }
            set
            {
                imagecommentsrendering = value;
                OnPropertyChanged("ImageCommentsRendering");
            }
        }

        /// <summary>
        /// This enum is not set by the constructor, so it starts at its zero value.
        /// </summary>
        [DisplayName("Usage type")]
        [Category("Image Headings")]
        [Description("Choose whether to replace headings with images")]
        public ImageSubstitutionOption ImageSubstitutionOption
        {
            get { return imagesubstitutionoption; }
            set
            {
                imagesubstitutionoption = value;
                OnPropertyChanged("ImageSubstitutionOption");
            }
        }

        /// <summary>
        /// This starts as "hd".
        /// </summary>
        [Category("Image Headings")]
        [DisplayName("Image prefix")]
        public string ImageHeadingPrefix
        {
            get { return imageheadingprefix; }
            set
            {
                imageheadingprefix = value;
                OnPropertyChanged("ImageHeadingPrefix");
            }
        }

        /// <summary>
        /// The constructor sets this to "Octava". The setter does not check whether the name is
        /// installed.
        /// </summary>
        [DisplayName("Font family")]
        [Category("Image Headings")]
        public string ImageHeadingFontFamily
        {
            get { return imageheadingfontfamily; }
            set
            {
                imageheadingfontfamily = value;
                OnPropertyChanged("ImageHeadingFontFamily");
            }
        }

        /// <summary>
        /// This double starts at 20. It is the only heading size set by the constructor.
        /// </summary>
        [Category("Image Headings")]
        [DisplayName("Font size (primary)")]
        public double ImageHeadingFontSizePrimary
        {
            get { return imageheadingfontsizeprimary; }
            set
            {
                imageheadingfontsizeprimary = value;
                OnPropertyChanged("ImageHeadingFontSizePrimary");
            }
        }

        /// <summary>
        /// This double starts at 0.0.
        /// </summary>
        [DisplayName("Font size (secondary)")]
        [Category("Image Headings")]
        public double ImageHeadingFontSizeSecondary
        {
            get { return imageheadingfontsizesecondary; }
            set
            {
                imageheadingfontsizesecondary = value;
                OnPropertyChanged("ImageHeadingFontSizeSecondary");
            }
        }

        /// <summary>
        /// This double starts at 0.0.
        /// </summary>
        [Category("Image Headings")]
        [DisplayName("Font size (tertiary)")]
        public double ImageHeadingFontSizeTertiary
        {
            get { return imageheadingfontsizetertiary; }
            set
            {
                imageheadingfontsizetertiary = value;
                OnPropertyChanged("ImageHeadingFontSizeTertiary");
            }
        }

        /// <summary>
        /// This starts as Black. Its field is NonSerialized, so it is all-zero after
        /// deserialization.
        /// </summary>
        [Category("Image Headings")]
        [DisplayName("Foreground color")]
        public Color ImageHeadingForegroundColor
        {
            get { return imageheadingforegroundcolor; }
            set
            {
                imageheadingforegroundcolor = value;
                OnPropertyChanged("ImageHeadingForegroundColor");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [DisplayName("Italic")]
        [Category("Image Headings")]
        public bool ImageHeadingItalic
        {
            get { return imageheadingitalic; }
            set
            {
                imageheadingitalic = value;
                OnPropertyChanged("ImageHeadingItalic");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Generate")]
        [Description("When chosen, generates a line break before headings")]
        [DisplayName("Break before <h?>")]
        public bool BlankLineBeforeHeadings
        {
            get { return blanklinebeforeheadings; }
            set
            {
                blanklinebeforeheadings = value;
                OnPropertyChanged("BlankLineBeforeHeadings");
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [Category("Substitution")]
        [DisplayName("Code trim")]
        [Description("Trim leading space from code snippets")]
        public bool CodeTrim
        {
            get { return codetrim; }
            set
            {
                codetrim = value;
                OnPropertyChanged("CodeTrim");
            }
        }

        /// <summary>
        /// This enum is not set by the constructor, so it starts at the zero value.
        /// </summary>
        [DisplayName("Qtable option")]
        [Category("Substitution")]
        public QTableOptions QTableOptions
        {
            get { return qtableoptions; }
            set
            {
                qtableoptions = value;
                OnPropertyChanged("QTableOptions");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Description("When chosen, italicize the comments. Uses <em> tags.")]
        [DisplayName("Italic comments")]
        [Category("Syntax Highlighting")]
        public bool ItalicizeComments
        {
            get { return italicizecomments; }
            set
            {
                italicizecomments = value;
                OnPropertyChanged("ItalicizeComments");
            }
        }

        /// <summary>
        /// This int starts at 2. No range is checked, so values outside what the font tag accepts
        /// are stored as given.
        /// </summary>
        [DisplayName("Font size")]
        [Category("Syntax Highlighting")]
        [Description("Size of the font for the <font> tag. Typically 2 is best, 3 for better readability.")]
        public int FontSize
        {
            get { return fontsize; }
            set
            {
                fontsize = value;
                OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// The property shares its name with its enum type, and the event string
        /// "ProgrammingLanguage" matches the property. The backing field,
        /// syntaxhighlightingoptions, has a different name.
        /// </summary>
        [DisplayName("Default Language")]
        [Description("Choose the default language for markup processing. To mix languages, use appropriate markup (e.g., {{+ for C++, {{# for C#, etc.)")]
        [Category("Syntax Highlighting")]
        public ProgrammingLanguage ProgrammingLanguage
        {
            get { return syntaxhighlightingoptions; }
            set
            {
                syntaxhighlightingoptions = value;
                OnPropertyChanged("ProgrammingLanguage");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Substitution")]
        [Description("Uses the Wingdings ampersand instead of an ordinary one.")]
        [DisplayName("Pretty &")]
        public bool PrettyAmpersand
        {
            get { return prettyampersand; }
            set
            {
                prettyampersand = value;
                OnPropertyChanged("PrettyAmpersand");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Syntax Highlighting")]
        [DisplayName("Alternate lines")]
        [Description("Choose to alternate lines in code markup.")]
        public bool Alternate
        {
            get { return alternate; }
            set
            {
                alternate = value;
                OnPropertyChanged("Alternate");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Description("Choose this option to omit breaks after comments. The output will look weird, but will be compatible with some publishing programs.")]
        [DisplayName("No breaks after //")]
        [Category("Syntax Highlighting")]
        public bool NoBreaksAfterComments
        {
            get { return nobreaksaftercomments; }
            set
            {
                nobreaksaftercomments = value;
                OnPropertyChanged("NoBreaksAfterComments");
            }
        }

        /// <summary>
        /// This starts as DarkBlue. The field is NonSerialized, so it is all-zero after
        /// deserialization.
        /// </summary>
        [Category("Syntax Highlighting")]
        [DisplayName("Keyword color")]
        [Description("Choose the color of keywords")]
        public Color KeywordColor
        {
            get { return keywordcolor; }
            set
            {
                keywordcolor = value;
                OnPropertyChanged("KeywordColor");
            }
        }

        /// <summary>
        /// This flag starts false, so code is not rendered as images by default.
        /// </summary>
        [Description("When chosen, code will be rendered as raster images")]
        [Category("Syntax Highlighting")]
        [DisplayName("Rasterize")]
        public bool RasterizeCode
        {
            get { return rasterizecode; }
            set
            {
                rasterizecode = value;
                OnPropertyChanged("RasterizeCode");
            }
        }

        /// <summary>
        /// The constructor sets the name "ProggyTinyTTSZ". The setter takes any string, including
        /// null.
        /// </summary>
        [Description("Name of font to rasterize code with")]
        [Category("Syntax Highlighting")]
        [DisplayName("Rasterization font")]
        public string RasterizationFont
        {
            get { return rasterizationFont; }
            set
            {
                rasterizationFont = value;
                OnPropertyChanged("RasterizationFont");
            }
        }

        /// <summary>
        /// This starts as DarkGray. The field is NonSerialized.
        /// </summary>
        [Category("Syntax Highlighting")]
        [DisplayName("Preproc. color")]
        [Description("Choose the color of preprocessor directives")]
        public Color PreprocColor
        {
            get { return preproccolor; }
            set
            {
                preproccolor = value;
                OnPropertyChanged("PreprocColor");
            }
        }

        /// <summary>
        /// This starts as Brown. The field is NonSerialized.
        /// </summary>
        [DisplayName("String color")]
        [Category("Syntax Highlighting")]
        [Description("Choose the color of strings")]
        public Color StringColor
        {
            get { return stringcolor; }
            set
            {
                stringcolor = value;
                OnPropertyChanged("StringColor");
            }
        }

        /// <summary>
        /// This starts as DarkGreen. The field is NonSerialized.
        /// </summary>
        [Description("Choose the color of comments")]
        [Category("Syntax Highlighting")]
        [DisplayName("Comment color")]
        public Color CommentColor
        {
            get { return commentcolor; }
            set
            {
                commentcolor = value;
                OnPropertyChanged("CommentColor");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Syntax Highlighting")]
        [Description("Shows line numbers.")]
        [DisplayName("Line numbers")]
        public bool LineNumbers
        {
            get { return linenumbers; }
            set
            {
                linenumbers = value;
                OnPropertyChanged("LineNumbers");
            }
        }

        /// <summary>
        /// This starts as "&amp;uarr;", already in HTML entity form.
        /// </summary>
        [Description("If you define this text, each reference item will have this text as hyperlink back to the point referencing it.")]
        [Category("Generate")]
        [DisplayName("Back ref. text")]
        public string BackReferenceText
        {
            get { return backreferencetext; }
            set
            {
                backreferencetext = value;
                OnPropertyChanged("BackReferenceText");
            }
        }

        /// <summary>
        /// This enum is not set by the constructor, so it starts at the zero value.
        /// </summary>
        [DisplayName("Reference location")]
        [Category("Generate")]
        [Description("Choose where to place the reference. Current options are:\r\n\r\n" +
                     "- End of document: places references in a separate block (with heading) at the end of the document.\r\n" +
                     "- After paragraph: places references at the end of the current paragraph or list block.")]
        public ReferenceLocationOptions ReferenceLocation
        {
            get { return referencelocation; }
            set
            {
                referencelocation = value;
                OnPropertyChanged("ReferenceLocation");
            }
        }

        /// <summary>
        /// This enum is not set by the constructor, so it starts at the zero value.
        /// </summary>
        [Description("Choose whether the back reference appears before or after the body of the reference.")]
        [DisplayName("Back ref. pos")]
        [Category("Generate")]
        public BackReferenceLocationOptions BackReferenceLocation
        {
            get { return backreferencelocation; }
            set
            {
                backreferencelocation = value;
                OnPropertyChanged("BackReferenceLocation");
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [DisplayName("Convert ~= to ≈")]
        [Description("When chosen, will convert ~ followed by = to ≈")]
        [Category("Substitution")]
        public bool ConvertApprox
        {
            get { return convertapprox; }
            set
            {
                convertapprox = value;
                OnPropertyChanged("ConvertApprox");
            }
        }

        /// <summary>
        /// The backing field is doublecurlyoptions. The constructor sets it to BlockquoteCode.
        /// </summary>
        [Category("Substitution")]
        [Description("Specifies how double curly quotes are handled.")]
        [DisplayName("{{ options")]
        public SyntaxMarkupOptions SyntaxMarkupOptions
        {
            get { return doublecurlyoptions; }
            set
            {
                doublecurlyoptions = value;
                OnPropertyChanged("SyntaxMarkupOptions");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Description("When chosen, will convert + followed by - to ±")]
        [Category("Substitution")]
        [DisplayName("Convert +- to ±")]
        public bool ConvertPM
        {
            get { return convertpm; }
            set
            {
                convertpm = value;
                OnPropertyChanged("ConvertPM");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Substitution")] 
        [Description("Use the = notation for headings.")]
        [DisplayName("Wiki headings")]
        public bool WikiHeadings
        {
            get { return wikiheadings; }
            set
            {
                wikiheadings = value;
                OnPropertyChanged("WikiHeadings");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Generate")]
        [DisplayName("Blank line after </p>")]
        [Description("Adds a blank line after every </p> element.")]
        public bool BlankLineAfterClosingParagraph
        {
            get { return blanklineafterclosingparagraph; }
            set
            {
                blanklineafterclosingparagraph = value;
                OnPropertyChanged("BlankLineAfterClosingParagraph");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Description("Use @@ as bolding markup in {{ }} blocks.")]
        [Category("Substitution")]
        [DisplayName("@@ bolding in code")]
        public bool DoubleAtInCode
        {
            get { return doubleatincode; }
            set
            {
                doubleatincode = value;
                OnPropertyChanged("DoubleAtInCode");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Substitution")]
        [DisplayName("Convert ^123")]
        [Description("Converts ^ followed by a 1..3 digit to a superscript")]
        public bool ConvertSuper
        {
            get { return convertsuper; }
            set
            {
                convertsuper = value;
                OnPropertyChanged("ConvertSuper");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Substitution")]
        [DisplayName("fl and fl to liga")]
        [Description("Converts fi and fl to ligatures. Not recommended unless you know what you're doing.")]
        public bool ConvertFiAndFl
        {
            get { return convertfiandfl; }
            set
            {
                convertfiandfl = value;
                OnPropertyChanged("ConvertFiAndFl");
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [DisplayName("Escape <> in code")]
        [Description("Escape < and > characters with &lt; and &gt; in <code> and <pre> blocks.")]
        [Category("Substitution")]
        public bool EscapeLessGreaterInCode
        {
            get { return escapelessgreaterincode; }
            set
            {
                escapelessgreaterincode = value;
                OnPropertyChanged("EscapeLessGreaterInCode");
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [Description("Obfuscates the @ character, preventing email scraping.")]
        [Category("Substitution")]
        [DisplayName("Obfuscate @")]
        public bool ObfuscateAt
        {
            get { return obfuscateat; }
            set
            {
                obfuscateat = value;
                OnPropertyChanged("ObfuscateAt");
            }
        }

        /// <summary>
        /// The constructor sets this to BackquoteTransformationOptions.Code.
        /// </summary>
        [Category("Substitution")]
        [DisplayName("` to code")]
        [Description("Allows backquote (`) usage instead of <code> blocks. Also, there is " +
            "an option to use <font> tags for publishing systems that render <code> on a separate line.")]
        public BackquoteTransformationOptions BackquoteToCode
        {
            get { return backquotetocode; }
            set
            {
                backquotetocode = value;
                OnPropertyChanged("BackquoteToCode");
            }
        }

        /// <summary>
        /// This flag starts false. TocLabel, TocAfterToken and TocRightAlign hold the related TOC
        /// settings.
        /// </summary>
        [Description("When selected, generates a table of contents. Each <h*> tag gets a name attribute.")]
        [Category("Table of Contents")]
        [DisplayName("Generate")]
        public bool GenerateToc
        {
            get { return generatetoc; }
            set
            {
                generatetoc = value;
                OnPropertyChanged("GenerateToc");
            }
        }

        /// <summary>
        /// This starts as "Contents".
        /// </summary>
        [DisplayName("TOC Heading")]
        [Description("The heading for the table of contents. Leave blank to omit.")]
        [Category("Table of Contents")]
        public string TocLabel
        {
            get { return toclabel; }
            set
            {
                toclabel = value;
                OnPropertyChanged("TocLabel");
            }
        }

        /// <summary>
        /// This starts as "References".
        /// </summary>
        [DisplayName("Ref Heading")]
        [Category("Generate")]
        [Description("The heading for the References/Endnodes section. Leave blank to omit.")]
        public string RefLabel
        {
            get { return reflabel; }
            set
            {
                reflabel = value;
                OnPropertyChanged("RefLabel");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Description("Automatically adds P tags on line breaks.")]
        [DisplayName("Auto paragraphs")]
        [Category("Generate")]
        public bool AutoParagraphs
        {
            get { return autoparagraphs; }
            set
            {
                autoparagraphs = value;
                OnPropertyChanged("AutoParagraphs");
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [Description("Wrap contents of LI elements in P.")]
        [Category("Generate")]
        [DisplayName("Wrap LI contents in P")]
        public bool ForcePInsideLI
        {
            get { return forcepinsideli; }
            set
            {
                forcepinsideli = value;
                OnPropertyChanged("ForcePInsideLI");
            }
        }

        /// <summary>
        /// This enum is not set by the constructor, so it starts at the zero value.
        /// </summary>
        [Description("Substitutes diactrics, umlauts, etc., based on the chosen set")]
        [Category("Substitution")]
        [DisplayName("Diactrics etc.")]
        public DiactricsOptions DiactricsOptions
        {
            get { return diactricsoptions; }
            set
            {
                diactricsoptions = value;
                OnPropertyChanged("DiactricsOptions");
            }
        }

        /// <summary>
        /// This flag starts false.
        /// </summary>
        [Category("Substitution")]
        [Description("Uses angled quotes in lieu of double quotes.")]
        [DisplayName("Angled quotes")]
        public bool AngledDoubleQuotes
        {
            get { return angleddoublequotes; }
            set
            {
                angleddoublequotes = value;
                OnPropertyChanged("AngledDoubleQuotes");
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [Category("Substitution")]
        [Description("Replaces ... on a separate line with a vertical ellipsis.")]
        [DisplayName("Vert. ellipsis")]
        public bool VerticalEllipsis
        {
            get { return verticalellipsis; }
            set
            {
                verticalellipsis = value;
                OnPropertyChanged("VerticalEllipsis");
            }
        }

        /// <summary>
        /// The ordered and unordered list styles share one enum type but keep separate fields, so
        /// each can be set on its own. Both start at the zero value.
        /// </summary>
        [Description("Force a specific ordered list style.")]
        [Category("Styling")]
        [DisplayName("Ordered list style")]
        public ListStyleOptions OrderedListStyleType
        {
            get { return orderedliststyletype; }
            set
            {
                orderedliststyletype = value;
                OnPropertyChanged("OrderedListStyleType");
            }
        }

        /// <summary>
        /// This int starts at 0. Negative values are not rejected.
        /// </summary>
        [DisplayName("<pre> indentation")]
        [Description("Number of non-breakable spaces by which <pre> blocks should be indented.")]
        [Category("Styling")]
        public int PreIndent
        {
            get { return preindent; }
            set
            {
                preindent = value;
                OnPropertyChanged("PreIndent");
            }
        }

        [Category("Styling")]
        [Description("Force a specific unordered list style.")]
        [DisplayName("Unordered list style")]
        public ListStyleOptions UnorderedListStyleType
        {
            get { return unorderedliststyletype; }
            set
            {
                unorderedliststyletype = value;
                OnPropertyChanged("UnorderedListStyleType");
            }
        }

        /// <summary>
        /// The property is named after its enum type, but the backing field is referencestyle. The
        /// event string matches the property name.
        /// </summary>
        [Description("Interpret text in square brackets as references and collate them at the end of the document.\r\n" +
                     "The styles are defined as follows:\r\n" +
                     "  - None: no references are made; text between square brackets is output as-is.\r\n" +
                     "  - Numbered: makes a refernce with a hyperlink number (e.g., [1])\r\n" +
                     "    pointing to a References section at the end of the document.")]
        [Category("Generate")]
        [DisplayName("References")]
        public ReferenceStyleOptions ReferenceStyleOptions
        {
            get { return referencestyle; }
            set
            {
                referencestyle = value;
                OnPropertyChanged("ReferenceStyleOptions");
            }
        }

        /// <summary>
        /// This starts at 1. The setter stores 0 or negative counts unchanged.
        /// </summary>
        [DisplayName("Spaces per tab")]
        [Category("Substitution")]
        [Description("Number of spaces with which to replace a tab character.")]
        public int SpacesPerTab
        {
            get { return spacespertab; }
            set
            {
                spacespertab = value;
                OnPropertyChanged("SpacesPerTab");
            }
        }

        /// <summary>
        /// Compares two instances field by field and returns false at the first difference. Bools
        /// and floats use their instance Equals. The float Equals treats NaN as equal to NaN, which
        /// keeps it consistent with the float hash codes. Strings, enums and the rendering hint go
        /// through the static object.Equals, which compares string contents ordinally and boxed
        /// enums by value. Ints use ==, and WPF Color and Thickness use their struct Equals.
        /// </summary>
        public bool Equals(ConversionOptions other)
        {
            // A null argument is never equal, which also keeps the member reads below from
            // dereferencing null.
            if (ReferenceEquals(null, other)) return false;
            // The same reference is equal without reading the fields.
            if (ReferenceEquals(this, other)) return true;
            // The order of the checks only affects how soon a mismatch ends the chain, not the
            // result. Putting frequently differing fields earlier would only speed up unequal
            // comparisons.
            return other.codeblockannotations.Equals(codeblockannotations) && Equals(other.codeblocknumbering, codeblocknumbering) && Equals(other.codeblocklabel, codeblocklabel) && Equals(other.codeblockfontfamily, codeblockfontfamily) && other.codeblockmajorfontsize == codeblockmajorfontsize && other.codeblockminorfontsize == codeblockminorfontsize && Equals(other.f1keybinding, f1keybinding) && Equals(other.f2keybinding, f2keybinding) && Equals(other.f3keybinding, f3keybinding) && Equals(other.f4keybinding, f4keybinding) && Equals(other.f5keybinding, f5keybinding) && Equals(other.f6keybinding, f6keybinding) && Equals(other.f7keybinding, f7keybinding) && Equals(other.f8keybinding, f8keybinding) && Equals(other.f9keybinding, f9keybinding) && Equals(other.f10keybinding, f10keybinding) && Equals(other.f11keybinding, f11keybinding) && Equals(other.f12keybinding, f12keybinding) && Equals(other.externalimagebaseline, externalimagebaseline) && Equals(other.tocaftertoken, tocaftertoken) && other.freeformlinespacing.Equals(freeformlinespacing) && other.freeformbaseline.Equals(freeformbaseline) && Equals(other.freeformprefix, freeformprefix) && Equals(other.freeformfontfamily, freeformfontfamily) && other.freeformfontsize.Equals(freeformfontsize) && other.freeformmaxwidth == freeformmaxwidth && other.freeformmaxheight == freeformmaxheight && other.freeformsmallcaps.Equals(freeformsmallcaps) && other.freeformitalic.Equals(freeformitalic) && other.freeformcontextualligatures.Equals(freeformcontextualligatures) && other.freeformstandardligatures.Equals(freeformstandardligatures) && other.freeformswash.Equals(freeformswash) && other.freeformstylisticset == freeformstylisticset && other.useimagecomments.Equals(useimagecomments) && Equals(other.imagecommentsprefix, imagecommentsprefix) && Equals(other.imagecommentfont, imagecommentfont) && other.imagecommentfontsize.Equals(imagecommentfontsize) && other.imagecommentsbackgroundcolor.Equals(imagecommentsbackgroundcolor) && other.imagecommentsforegroundcolor.Equals(imagecommentsforegroundcolor) && other.imagecommentsmargin.Equals(imagecommentsmargin) && other.imagecommentspadding.Equals(imagecommentspadding) && Equals(other.imagecommentsrendering, imagecommentsrendering) && Equals(other.imagesubstitutionoption, imagesubstitutionoption) && Equals(other.imageheadingprefix, imageheadingprefix) && Equals(other.imageheadingfontfamily, imageheadingfontfamily) && other.imageheadingfontsizeprimary.Equals(imageheadingfontsizeprimary) && other.imageheadingfontsizesecondary.Equals(imageheadingfontsizesecondary) && other.imageheadingfontsizetertiary.Equals(imageheadingfontsizetertiary) && other.imageheadingforegroundcolor.Equals(imageheadingforegroundcolor) && other.imageheadingitalic.Equals(imageheadingitalic) && other.blanklinebeforeheadings.Equals(blanklinebeforeheadings) && other.codetrim.Equals(codetrim) && other.italicizecomments.Equals(italicizecomments) && other.fontsize == fontsize && Equals(other.syntaxhighlightingoptions, syntaxhighlightingoptions) && other.prettyampersand.Equals(prettyampersand) && other.alternate.Equals(alternate) && other.nobreaksaftercomments.Equals(nobreaksaftercomments) && other.keywordcolor.Equals(keywordcolor) && other.rasterizecode.Equals(rasterizecode) && other.preproccolor.Equals(preproccolor) && other.stringcolor.Equals(stringcolor) && other.commentcolor.Equals(commentcolor) && other.linenumbers.Equals(linenumbers) && Equals(other.backreferencetext, backreferencetext) && Equals(other.referencelocation, referencelocation) && Equals(other.backreferencelocation, backreferencelocation) && other.convertapprox.Equals(convertapprox) && Equals(other.doublecurlyoptions, doublecurlyoptions) && other.convertpm.Equals(convertpm) && other.wikiheadings.Equals(wikiheadings) && other.blanklineafterclosingparagraph.Equals(blanklineafterclosingparagraph) && other.doubleatincode.Equals(doubleatincode) && other.convertsuper.Equals(convertsuper) && other.convertfiandfl.Equals(convertfiandfl) && other.escapelessgreaterincode.Equals(escapelessgreaterincode) && other.obfuscateat.Equals(obfuscateat) && Equals(other.backquotetocode, backquotetocode) && other.generatetoc.Equals(generatetoc) && Equals(other.toclabel, toclabel) && Equals(other.reflabel, reflabel) && other.autoparagraphs.Equals(autoparagraphs) && other.forcepinsideli.Equals(forcepinsideli) && Equals(other.diactricsoptions, diactricsoptions) && other.angleddoublequotes.Equals(angleddoublequotes) && other.verticalellipsis.Equals(verticalellipsis) && Equals(other.orderedliststyletype, orderedliststyletype) && other.preindent == preindent && Equals(other.unorderedliststyletype, unorderedliststyletype) && Equals(other.referencestyle, referencestyle) && other.spacespertab == spacespertab && Equals(other.qtableoptions, qtableoptions) && Equals(other.imageUploadApiKey, imageUploadApiKey) && other.autoTwitter.Equals(autoTwitter) && other.forceUtf8.Equals(forceUtf8) && Equals(other.rasterizationFont, rasterizationFont) && Equals(other.emphasisFontOverride, emphasisFontOverride) && Equals(other.postprocessingOptions, postprocessingOptions) && other.emitAmpersandClass.Equals(emitAmpersandClass) && other.tocRightAlign.Equals(tocRightAlign) && Equals(other.headingNumberingOptions, headingNumberingOptions);
        }

        /// <summary>
        /// The object overload used by collections and the static object.Equals. It narrows the
        /// argument and hands it to the typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The check requires an exact type match. Since the class is sealed, this is the same
            // as an is check, but it also rejects a boxed value of any other type before the cast.
            if (obj.GetType() != typeof (ConversionOptions)) return false;
            return Equals((ConversionOptions) obj);
        }

        /// <summary>
        /// Builds the hash by folding each field into a running value: multiply by 397, then XOR in
        /// the field's hash. Example: with CodeBlockAnnotations true the seed is 1. With
        /// codeblocknumbering at enum value 2, the next step gives 1 * 397 = 397, and 397 ^ 2 =
        /// 399. Null strings add 0. Equal objects must hash alike, so any field added to Equals
        /// needs a matching line here.
        /// </summary>
        public override int GetHashCode()
        {
            // Unchecked lets the repeated multiply by 397 wrap around on overflow. Otherwise a
            // build with overflow checking would throw.
            unchecked
            {
                // This is the seed. A bool hash is 1 for true and 0 for false, so a default
                // instance starts at 0.
                var c = codeblockannotations.GetHashCode();
                // Multiplication binds tighter than XOR, so this reads (c * 397) ^ hash. Without
                // that order the previous value would not be spread before mixing.
                c = c * 397 ^ (codeblocknumbering.GetHashCode());
                // Strings hash by content, and null contributes 0. An empty string does not hash
                // like null, which agrees with Equals treating the two as different.
                c = c * 397 ^ (codeblocklabel != null ? codeblocklabel.GetHashCode() : 0);
                c = c * 397 ^ (codeblockfontfamily != null ? codeblockfontfamily.GetHashCode() : 0);
                c = c * 397 ^ codeblockmajorfontsize;
                c = c * 397 ^ codeblockminorfontsize;
                c = c * 397 ^ (f1keybinding != null ? f1keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f2keybinding != null ? f2keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f3keybinding != null ? f3keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f4keybinding != null ? f4keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f5keybinding != null ? f5keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f6keybinding != null ? f6keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f7keybinding != null ? f7keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f8keybinding != null ? f8keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f9keybinding != null ? f9keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f10keybinding != null ? f10keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f11keybinding != null ? f11keybinding.GetHashCode() : 0);
                c = c * 397 ^ (f12keybinding != null ? f12keybinding.GetHashCode() : 0);
                c = c * 397 ^ (externalimagebaseline != null ? externalimagebaseline.GetHashCode() : 0);
                c = c * 397 ^ (tocaftertoken != null ? tocaftertoken.GetHashCode() : 0);
                // Float and double hashes come from their bits. 0.0 and -0.0 compare equal and
                // still hash alike, because the framework normalises them.
                c = c * 397 ^ freeformlinespacing.GetHashCode();
                c = c * 397 ^ freeformbaseline.GetHashCode();
                c = c * 397 ^ (freeformprefix != null ? freeformprefix.GetHashCode() : 0);
                c = c * 397 ^ (freeformfontfamily != null ? freeformfontfamily.GetHashCode() : 0);
                c = c * 397 ^ freeformfontsize.GetHashCode();
                c = c * 397 ^ freeformmaxwidth;
                c = c * 397 ^ freeformmaxheight;
                c = c * 397 ^ freeformsmallcaps.GetHashCode();
                c = c * 397 ^ freeformitalic.GetHashCode();
                c = c * 397 ^ freeformcontextualligatures.GetHashCode();
                c = c * 397 ^ freeformstandardligatures.GetHashCode();
                c = c * 397 ^ freeformswash.GetHashCode();
                c = c * 397 ^ freeformstylisticset;
                c = c * 397 ^ useimagecomments.GetHashCode();
                c = c * 397 ^ (imagecommentsprefix != null ? imagecommentsprefix.GetHashCode() : 0);
                c = c * 397 ^ (imagecommentfont != null ? imagecommentfont.GetHashCode() : 0);
                c = c * 397 ^ imagecommentfontsize.GetHashCode();
                // WPF Color and Thickness are hashed from their struct values, matching the struct
                // Equals used above.
                c = c * 397 ^ imagecommentsbackgroundcolor.GetHashCode();
                c = c * 397 ^ imagecommentsforegroundcolor.GetHashCode();
                c = c * 397 ^ imagecommentsmargin.GetHashCode();
                c = c * 397 ^ imagecommentspadding.GetHashCode();
                c = c * 397 ^ (imagecommentsrendering.GetHashCode());
                c = c * 397 ^ (imagesubstitutionoption.GetHashCode());
                c = c * 397 ^ (imageheadingprefix != null ? imageheadingprefix.GetHashCode() : 0);
                c = c * 397 ^ (imageheadingfontfamily != null ? imageheadingfontfamily.GetHashCode() : 0);
                c = c * 397 ^ imageheadingfontsizeprimary.GetHashCode();
                c = c * 397 ^ imageheadingfontsizesecondary.GetHashCode();
                c = c * 397 ^ imageheadingfontsizetertiary.GetHashCode();
                c = c * 397 ^ imageheadingforegroundcolor.GetHashCode();
                c = c * 397 ^ imageheadingitalic.GetHashCode();
                c = c * 397 ^ blanklinebeforeheadings.GetHashCode();
                c = c * 397 ^ codetrim.GetHashCode();
                c = c * 397 ^ italicizecomments.GetHashCode();
                c = c * 397 ^ fontsize;
                c = c * 397 ^ (syntaxhighlightingoptions.GetHashCode());
                c = c * 397 ^ prettyampersand.GetHashCode();
                c = c * 397 ^ alternate.GetHashCode();
                c = c * 397 ^ nobreaksaftercomments.GetHashCode();
                c = c * 397 ^ keywordcolor.GetHashCode();
                c = c * 397 ^ rasterizecode.GetHashCode();
                c = c * 397 ^ preproccolor.GetHashCode();
                c = c * 397 ^ stringcolor.GetHashCode();
                c = c * 397 ^ commentcolor.GetHashCode();
                c = c * 397 ^ linenumbers.GetHashCode();
                c = c * 397 ^ (backreferencetext != null ? backreferencetext.GetHashCode() : 0);
                c = c * 397 ^ (referencelocation.GetHashCode());
                c = c * 397 ^ (backreferencelocation.GetHashCode());
                c = c * 397 ^ convertapprox.GetHashCode();
                c = c * 397 ^ (doublecurlyoptions.GetHashCode());
                c = c * 397 ^ convertpm.GetHashCode();
                c = c * 397 ^ wikiheadings.GetHashCode();
                c = c * 397 ^ blanklineafterclosingparagraph.GetHashCode();
                c = c * 397 ^ doubleatincode.GetHashCode();
                c = c * 397 ^ convertsuper.GetHashCode();
                c = c * 397 ^ convertfiandfl.GetHashCode();
                c = c * 397 ^ escapelessgreaterincode.GetHashCode();
                c = c * 397 ^ obfuscateat.GetHashCode();
                c = c * 397 ^ (backquotetocode.GetHashCode());
                c = c * 397 ^ generatetoc.GetHashCode();
                c = c * 397 ^ (toclabel != null ? toclabel.GetHashCode() : 0);
                c = c * 397 ^ (reflabel != null ? reflabel.GetHashCode() : 0);
                c = c * 397 ^ autoparagraphs.GetHashCode();
                c = c * 397 ^ forcepinsideli.GetHashCode();
                c = c * 397 ^ (diactricsoptions.GetHashCode());
                c = c * 397 ^ angleddoublequotes.GetHashCode();
                c = c * 397 ^ verticalellipsis.GetHashCode();
                c = c * 397 ^ (orderedliststyletype.GetHashCode());
                c = c * 397 ^ preindent;
                c = c * 397 ^ (unorderedliststyletype.GetHashCode());
                c = c * 397 ^ (referencestyle.GetHashCode());
                c = c * 397 ^ spacespertab;
                c = c * 397 ^ (qtableoptions.GetHashCode());
                c = c * 397 ^ (imageUploadApiKey != null ? imageUploadApiKey.GetHashCode() : 0);
                c = c * 397 ^ autoTwitter.GetHashCode();
                c = c * 397 ^ forceUtf8.GetHashCode();
                c = c * 397 ^ (rasterizationFont != null ? rasterizationFont.GetHashCode() : 0);
                c = c * 397 ^ (emphasisFontOverride != null ? emphasisFontOverride.GetHashCode() : 0);
                c = c * 397 ^ (postprocessingOptions.GetHashCode());
                c = c * 397 ^ emitAmpersandClass.GetHashCode();
                c = c * 397 ^ tocRightAlign.GetHashCode();
                c = c * 397 ^ (headingNumberingOptions.GetHashCode());
                // The result depends on the order of the lines above. Reordering changes every
                // hash but not equality.
                return c;
            }
        }

        /// <summary>
        /// Delegates to the static object.Equals. That returns true for two nulls and false when
        /// only one side is null, and otherwise calls the Equals(object) override. Writing left ==
        /// right here would call this operator again and recurse forever.
        /// </summary>
        public static bool operator ==(ConversionOptions left, ConversionOptions right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// This is the exact negation of the == operator, so the two always agree, including when
        /// either side is null.
        /// </summary>
        public static bool operator !=(ConversionOptions left, ConversionOptions right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// The JetBrains attribute tells the IDE that the string argument names a property, so it
        /// can check it and update it on rename. The method is public, so other code can raise a
        /// notice for any name, for example after CopyFrom.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            // The handler is read into a local once, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The field: target applies NonSerialized to the delegate field the compiler generates for
        /// this event. Without it, serialization would try to serialize every subscriber. A
        /// deserialized instance starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
