using System;

namespace NormeZa.Last.KeyHook
{
  /// <summary>
  /// Describes an arrow key-down on the remote. The value is fixed at construction.
  /// </summary>
  class ArrowKeyEventArgs : EventArgs
  {
    readonly bool left;

    /// <summary>
    /// True means the left arrow and false means the right arrow.
    /// </summary>
    public ArrowKeyEventArgs(bool left)
    {
      this.left = left;
    }
    public bool Left
    {
      get { return left; }
    }
  }
}
