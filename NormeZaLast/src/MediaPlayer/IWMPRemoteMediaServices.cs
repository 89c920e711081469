using System.Runtime.InteropServices;

namespace NormeZa.Last.MediaPlayer
{
  /// <summary>
  /// The player asks its remote host through this interface how it is hosted.
  /// </summary>
  [ComImport, Guid("CBB92747-741F-44FE-AB5B-F1A48F3B2A59"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IWMPRemoteMediaServices
  {
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetServiceType();

    [return: MarshalAs(UnmanagedType.BStr)]
    string GetApplicationName();

    [PreserveSig]
    HResults GetScriptableObject([MarshalAs(UnmanagedType.BStr)] out string name, [MarshalAs(UnmanagedType.IDispatch)] out object dispatch);

    [PreserveSig]
    HResults GetCustomUIMode([MarshalAs(UnmanagedType.BStr)] out string file);
  }
}
