/*
 * P/Invoke declarations for Windows DLLs. The class holds no state, and callers must use the
 * clipboard functions in the Win32 order: OpenClipboard, EmptyClipboard, SetClipboardData, then
 * CloseClipboard.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// Win32 functions: EMF clipboard copy, INI-file reading, re-parenting a window and forwarding
/// mouse moves to disabled controls. They exist on Windows only.
/// </summary>
internal static class NativeMethods
{
  public const int WM_MOUSEMOVE = 0x0200;

  [StructLayout(LayoutKind.Sequential)]
  public struct NativePoint
  {
    public int x;
    public int y;
  }

  /// <summary>
  /// Copies the value into retVal, at most size characters including the terminator, and falls back
  /// to def when the key is absent; it returns the number of characters copied.
  /// </summary>
  [DllImport("kernel32", CharSet = CharSet.Unicode)]
  public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

  [DllImport("user32")]
  public static extern nint SetParent(nint hWndChild, nint hWndNewParent);

  [DllImport("user32", EntryPoint = "SendMessageW")]
  public static extern nint SendMessageWithPointLParam(nint hWnd, int msg, nint wParam, NativePoint lParam);

  [DllImport("gdi32")]
  public static extern nint CopyEnhMetaFile(nint hemfSrc, nint hNull);

  [DllImport("gdi32")]
  [return: MarshalAs(UnmanagedType.Bool)]
  public static extern bool DeleteEnhMetaFile(nint hemf);

  [DllImport("user32")]
  [return: MarshalAs(UnmanagedType.Bool)]
  public static extern bool OpenClipboard(nint hWndNewOwner);

  [DllImport("user32")]
  [return: MarshalAs(UnmanagedType.Bool)]
  public static extern bool EmptyClipboard();

  /// <summary>
  /// On success the clipboard takes ownership of hMem, so the caller must not free or delete it
  /// afterwards.
  /// </summary>
  [DllImport("user32")]
  public static extern nint SetClipboardData(uint uFormat, nint hMem);

  [DllImport("user32")]
  [return: MarshalAs(UnmanagedType.Bool)]
  public static extern bool CloseClipboard();
}
