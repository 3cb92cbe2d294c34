/*
 * Declares a contract that turns one input string into generated output text.
 */
namespace BraroRen.TypograFix.Common
{
  public interface IGenerator
  {
    string Generate(string text);
  }
}
