// Stands in for Syncfusion.Licensing.SyncfusionLicenseProvider. The licence check stays in force: this stand-in
// cannot validate a key, so it accepts none and the components stay unlicensed.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    internal const string UnlicensedNotice =
        "This application was built using an unlicensed Syncfusion component. A valid Syncfusion license key is required to remove this message.";

    public static void RegisterLicense(string licenseKey)
    {
    }
}
