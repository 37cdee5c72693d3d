// Stands in for Sentry.Maui's UseSentry: hands the options on to the real Sentry SDK.
using Sentry;

namespace Microsoft.Maui.Hosting;

public static class SentryMauiAppBuilderExtensions
{
    /// <summary>
    /// A DSN that is not an address (such as the "&lt;SENTRY_DSN&gt;" placeholder) would make SentrySdk.Init throw, so
    /// Sentry is left disabled and the app starts without it.
    /// </summary>
    public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryOptions> configureOptions)
    {
        var options = new SentryOptions();
        configureOptions(options);
        if (!Uri.TryCreate(options.Dsn, UriKind.Absolute, out _))
        {
            Console.WriteLine($"Sentry disabled: the DSN \"{options.Dsn}\" is not an address.");
            return builder;
        }
        SentrySdk.Init(options);
        return builder;
    }
}
