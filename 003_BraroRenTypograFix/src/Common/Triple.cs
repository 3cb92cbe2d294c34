namespace BraroRen.TypograFix.Common
{
  /// <summary>
  /// Three values carried together, each settable.
  /// </summary>
  public class Triple<T1, T2, T3>
  {
    public T1 First { get; set; }
    public T2 Second { get; set; }
    public T3 Third { get; set; }
  }
}
