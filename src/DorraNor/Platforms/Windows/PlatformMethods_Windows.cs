using DorraNor.Interfaces;

namespace DorraNor.Platforms.Windows;

public class PlatformMethods_Windows : IPlatformMethods
{
    /// <summary>
    /// The suffix marks the version string as coming from the Windows build.
    /// </summary>
    public string StampSystemVersion(string appVersion) => appVersion + ".Windows";
    public void Debug_Windows(string message) => System.Diagnostics.Debug.WriteLine(message);

    public void EnableProxySupport()
    {
        // None required
    }
    public bool ValidateProxySettings()
    {
        // As no proxies are supported, it won't have any configured ones.
        return false;
    }

    public bool ProxyAutoConfigUrlDetectionEnabled()
    {
        return false;
    }
    /// <summary>
    /// With auto-config detection reported off, there is never a PAC address to return.
    /// </summary>
    public Uri? GetProxyAutoConfigUrl()
    {
        return null;
    }

}
