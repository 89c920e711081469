/*
 * Answers a Windows Media Player control's host queries, naming the current process as the
 * application and declining the optional script and custom UI requests.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace NormeZa.Last.MediaPlayer
{
  [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
  public class RemoteHostInfo : IWMPRemoteMediaServices
  {
    public string GetServiceType()
    {
      return "Remote";
    }

    public string GetApplicationName()
    {
      return Process.GetCurrentProcess().ProcessName;
    }


    public HResults GetScriptableObject(out string name, out object dispatch)
    {
      name = null;
      dispatch = null;
      // E_NOTIMPL tells the caller that this optional feature is not offered.
      return HResults.E_NOTIMPL;
    }

    public HResults GetCustomUIMode(out string file)
    {
      file = null;
      return HResults.E_NOTIMPL;
    }
  }
}
