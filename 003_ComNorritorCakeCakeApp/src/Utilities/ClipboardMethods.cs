using System.Drawing.Imaging;

namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// Clipboard helper methods for placing an enhanced metafile on the clipboard.
/// </summary>
public static class ClipboardMethods
{
  /// <summary>
  /// Returns true only when the clipboard takes ownership of the copied handle. The metafile's own
  /// handle is deleted whenever it was obtained.
  /// </summary>
  internal static bool PutEnhMetafileOnClipboard(nint hWnd, Metafile mf)
  {
    // Copies the EMF handle of the metafile and places the copy on the clipboard.

    bool bResult = false;
    // The EMF clipboard is Windows' own; elsewhere gdi32 and user32 do not exist, so nothing is copied.
    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
    {
      return bResult;
    }

    var hemfClipboard = mf.GetHenhmetafile();

    if (!hemfClipboard.Equals(IntPtr.Zero))
    {
      var hemfClipboardNew = NativeMethods.CopyEnhMetaFile(hemfClipboard, IntPtr.Zero);
      if (!hemfClipboardNew.Equals(IntPtr.Zero) && NativeMethods.OpenClipboard(hWnd) && NativeMethods.EmptyClipboard())
      {
        // Clipboard format 14 is CF_ENHMETAFILE.
        bResult = NativeMethods.SetClipboardData(14U, hemfClipboardNew).Equals(hemfClipboardNew);

        NativeMethods.CloseClipboard();
      }

      // The handle from GetHenhmetafile is released here, while the copy belongs to the clipboard.
      NativeMethods.DeleteEnhMetaFile(hemfClipboard);
    }

    return bResult;
  }
}
