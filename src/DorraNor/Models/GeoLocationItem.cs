/*
 * Holds one location lookup: optional coordinates, an address, flags for availability, denied
 * permission and a disabled location feature, and an error message.
 */
namespace DorraNor.Models;

public class GeoLocationItem
{
    public decimal? Latitude { get; set; }

    public decimal? Longitude { get; set; }

    public string Address { get; set; }

    public bool LocationAvailable { get; set; }

    public bool PermissionDenied { get; set; }

    public bool LocationFeatureDisabled { get; set; }

    public string ErrorMessage { get; set; }
}
