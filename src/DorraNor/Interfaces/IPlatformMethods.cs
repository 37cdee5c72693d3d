namespace DorraNor.Interfaces;

/// <summary>
/// Calls whose work differs by platform.
/// </summary>
public interface IPlatformMethods
{
    string StampSystemVersion(string appVersion);
    void Debug_Windows(string message);
    void EnableProxySupport();
    bool ValidateProxySettings();
    bool ProxyAutoConfigUrlDetectionEnabled();
    Uri? GetProxyAutoConfigUrl();
}
