/*
 * Names list marker styles with explicit integers; a stored number keeps its meaning only while
 * each member keeps its value.
 */
namespace BraroRen.TypograFix
{
  public enum ListStyleType
  {
    /// <summary>
    /// Zero, so an uninitialized field of this type reads as Default.
    /// </summary>
    Default = 0,
    Armenian = 1,
    Circle = 2,
    CJK_Ideographic = 3,
    Decimal = 4,
    Decimal_Leading_Zero = 5,
    Disc = 6,
    Georgian = 7,
    Hebrew = 8,
    Hiragana = 9,
    Hiragana_Iroha = 10,
    Katakana = 11,
    Katakana_Iroha = 12,
    Lower_Alpha = 13,
    Lower_Greek = 14,
    Lower_Latin = 15,
    Lower_Roman = 16,
    None = 17,
    Square = 18,
    Upper_Alpha = 19,
    Upper_Latin = 20,
    Upper_Roman = 21,
    /// <summary>
    /// Inherit is last at 22.
    /// </summary>
    Inherit = 22,
  }
}
