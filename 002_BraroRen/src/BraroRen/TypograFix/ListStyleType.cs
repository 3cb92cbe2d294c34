namespace BraroRen.TypograFix
{
  /// <summary>
  /// Names mirror CSS list-style-type keywords with hyphens as underscores; Default is 0, so an
  /// unset value means Default rather than None.
  /// </summary>
  public enum ListStyleType
  {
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
    Hiragana_Iroha = 10, // 0x0000000A
    Katakana = 11, // 0x0000000B
    Katakana_Iroha = 12, // 0x0000000C
    Lower_Alpha = 13, // 0x0000000D
    Lower_Greek = 14, // 0x0000000E
    Lower_Latin = 15, // 0x0000000F
    Lower_Roman = 16, // 0x00000010
    None = 17, // 0x00000011
    Square = 18, // 0x00000012
    Upper_Alpha = 19, // 0x00000013
    Upper_Latin = 20, // 0x00000014
    Upper_Roman = 21, // 0x00000015
    /// <summary>
    /// Inherit is last at 22; the hex comments track the decimal values.
    /// </summary>
    Inherit = 22, // 0x00000016
  }
}
