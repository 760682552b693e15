/*
 * Interface for anything exposing a read-only Vector2 position through Coord.
 */
using UnityEngine;
namespace Delaunay {
  public interface ICoord
  {
    Vector2 Coord { get; }
  }
}
