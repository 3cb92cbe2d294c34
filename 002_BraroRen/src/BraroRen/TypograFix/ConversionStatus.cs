namespace BraroRen.TypograFix
{
  /// <summary>
  /// Failure is 0, so a default or unset status reads as Failure, never Success.
  /// </summary>
  public enum ConversionStatus
  {
    Failure = 0,
    Malformed = 1,
    Success = 2,
    /// <summary>
    /// Shown before the first conversion has run.
    /// </summary>
    Unknown = 3,
  }
}
