/*
 * Declares an options class that has no members or behavior.
 */
namespace BraroRen.TypograFix.Common
{
  public class PrintOptions
  {
  }
}
