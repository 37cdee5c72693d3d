namespace RennoNia.Models
{
    /// <summary>
    /// App-wide settings fixed at start-up.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Bootstrap server that tells each company's API address; DORRANOR_BASE_URL overrides the
        /// default.
        /// </summary>
        public static string baseUrl = Environment.GetEnvironmentVariable("DORRANOR_BASE_URL") ?? "http://127.0.0.1:5080";

        public static string AppBuildVersion = typeof(Configuration).Assembly.GetName().Version?.ToString();
    }
}
