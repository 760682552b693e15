namespace Delaunay.Geo {
  /// <summary>
  /// Polygon orientation. NONE means neither direction applies.
  /// </summary>
  public enum Winding
  {
    NONE,
    CLOCKWISE,
    COUNTERCLOCKWISE
  }
}
