/*
 * Declares the option and status enums used by conversion settings. Some members carry a
 * System.ComponentModel Description attribute that holds readable text. The other members have
 * only their names to show.
 */
using System.ComponentModel;

namespace BraroRen.TypograFix
{
  /// <summary>
  /// Declared in the outer namespace, unlike the enums below in the Common namespace.
  /// </summary>
  public enum HeadingNumberingOptions
  {
    None,
    Numbered
  }
}

namespace BraroRen.TypograFix.Common
{
  public enum DiactricsOptions
  {
    None,
    Swedish,
  }

  public enum ImageSubstitutionOption
  {
    None,
    Image,
    BackgroundImage
  }

  public enum CodeBlockNumberingOptions
  {
    None,
    [Description("Right-hand side")]
    RightHandSide
  }

  public enum PostprocessingOptions
  {
    None,
    HtmlToConfluence
  }

  /// <summary>
  /// None gets the implicit value 0, so a zero value means the backquote is left as-is.
  /// </summary>
  public enum BackquoteTransformationOptions
  {
    [Description("Leave as-is")]
    None,
    [Description("Use <code>")]
    Code,
    [Description("Use <font>")]
    Font,
    [Description("Use <pre>")]
    Pre,
    [Description("Use <strong>")]
    Strong,
  };

  /// <summary>
  /// Implicit values are 0, 1 and 2, so a default-initialized status reads as Failure.
  /// </summary>
  public enum ConversionStatus
  {
    Failure,
    Malformed,
    Success
  };

  /// <summary>
  /// Values are set explicitly, so reordering the members keeps stored or cast numbers stable.
  /// </summary>
  public enum BackReferenceLocationOptions
  {
    Before = 0,
    After = 1
  }

  public enum ReferenceLocationOptions
  {
    [Description("End of document")]
    EndOfDocument = 0,
    [Description("After paragraph")]
    AfterParagraph = 1
  }

  public enum ReferenceStyleOptions
  {
    None = 0,
    Numbered = 1,
    Superscript = 2,
  };

  /// <summary>
  /// Values follow declaration order, from Default at 0 to Inherit at 22, and inserting a member
  /// shifts every later value. None is 17, so a zero value means Default, not None.
  /// </summary>
  public enum ListStyleOptions
  {
    Default,

    Armenian,

    Circle,

    [Description("CJK Ideographic")]
    CJK_Ideographic,

    Decimal,

    [Description("Decimal (leading zero)")]
    Decimal_Leading_Zero,

    Disc,

    Georgian,

    Hebrew,

    Hiragana,

    [Description("Hiragana (i-ro-ha)")]
    Hiragana_Iroha,

    Katakana,

    [Description("Katakana (i-ro-ha)")]
    Katakana_Iroha,

    [Description("Lowercase alpha")]
    Lower_Alpha,

    [Description("Lowercase Greek")]
    Lower_Greek,

    [Description("Lowercase Latin")]
    Lower_Latin,

    [Description("Lowercase Roman")]
    Lower_Roman,

    None,

    Square,

    [Description("Uppercase Alpha")]
    Upper_Alpha,

    [Description("Uppercase Latin")]
    Upper_Latin,

    [Description("Uppercase Roman")]
    Upper_Roman,

    Inherit
  }

  public enum QTableOptions
  {
    PlusesAndMinuses,
    SingleLine
  }

  public enum SyntaxMarkupOptions
  {
    BlockquoteCode,
    Twitter
  }
}
