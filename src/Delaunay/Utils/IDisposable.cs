/*
 * Declares a local IDisposable interface with one parameterless Dispose method.
 */
using System;

namespace Delaunay.Utils {
  public interface IDisposable
  {
    void Dispose();
  }
}
