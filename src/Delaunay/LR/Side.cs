/*
 * Two-value enum in the LR namespace that tells LEFT from RIGHT.
 */
namespace Delaunay.LR {
  public enum Side
  {
    LEFT,
    RIGHT
  }
}
