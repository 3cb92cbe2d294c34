namespace BraroRen.TypograFix
{
  /// <summary>
  /// What the Freeform tab draws its markup as.
  /// </summary>
  public enum RenderMode
  {
    FreeformText,
    DirectedGraph
  }
}
