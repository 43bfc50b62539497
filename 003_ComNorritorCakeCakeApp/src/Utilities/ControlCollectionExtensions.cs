using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// A utility class that provides C# extension methods for <see cref="Control.ControlCollection"/>.
/// </summary>
public static class ControlCollectionExtensions
{
  /// <summary>
  /// Disposes children and clears the <see cref="Control.ControlCollection"/>.
  /// </summary>
  /// <param name="controls">The <see cref="Control.ControlCollection"/> to clear.</param>
  /// <param name="dispose"><see langword="true"/> if children should also be disposed, otherwise <see langword="false"/>.</param>
  public static void Clear(this Control.ControlCollection controls, bool dispose)
  {
    // Without dispose, the children are only removed. With dispose, disposing each child removes
    // it from the collection, and going in reverse keeps the indices valid.
    if (!dispose)
    {
      controls.Clear();
      return;
    }

    for (int i = controls.Count - 1; i >= 0; --i)
    {
      controls[i].Dispose();
    }
  }
}
