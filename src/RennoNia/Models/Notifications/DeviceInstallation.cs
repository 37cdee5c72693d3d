using System.Collections.Generic;

namespace RennoNia.Models.Notifications
{
    /// <summary>
    /// A device's registration with the notification hub; Tags choose which pushes it receives.
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public List<string> Tags { get; set; }
        public Dictionary<string, PushTemplate> Templates { get; set; }
    }

    public class PushTemplate
    {
    }
}
