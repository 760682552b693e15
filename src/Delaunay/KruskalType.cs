/*
 * Two-value choice, MINIMUM or MAXIMUM, named for Kruskal's spanning-tree algorithm.
 */
namespace Delaunay {
  public enum KruskalType
  {
    MINIMUM,
    MAXIMUM
  }
}
