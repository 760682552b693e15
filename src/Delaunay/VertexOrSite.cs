/*
 * Two-value tag saying whether something is a VERTEX or a SITE.
 */
namespace Delaunay {
  public enum VertexOrSite
  {
    VERTEX,
    SITE
  }
}
