/*
 * Picks how references appear; None, at zero, is the default value.
 */
namespace BraroRen.TypograFix
{
  public enum ReferenceStyle
  {
    None = 0,
    Numbered = 1,
    Superscript = 2,
  }
}
