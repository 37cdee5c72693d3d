/*
 * Builds the MAUI app: registers App, compatibility, Community Toolkit, SkiaSharp and Syncfusion,
 * one font, two control handlers and Sentry, then registers two push notification types with
 * DependencyService before building.
 */
using CommunityToolkit.Maui;
using DorraNor.Bindings;
using DorraNor.Handlers;
using DorraNor.Notifications;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Controls.Hosting;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.PdfViewer;
using SkiaSharp.Views.Maui.Controls.Hosting;
using DorraNor;

namespace VelreTec
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCompatibility()
                .UseMauiCommunityToolkit()
                .UseSkiaSharp()
                .ConfigureSyncfusionCore()
                .ConfigureFonts(fonts =>
                {
                    // The font file is registered under the alias MIF, which XAML and code use as
                    // a FontFamily.
                    fonts.AddFont("materialdesignicons-webfont.ttf", "MIF");
                }).ConfigureMauiHandlers(handlers =>
                {
                    // Maps each Extended picker to its custom handler, so those controls render
                    // through these handlers.
                    handlers.AddHandler(typeof(ExtendedDatePicker), typeof(ExtendedDatePickerHandler));
                    handlers.AddHandler(typeof(ExtendedTimePicker), typeof(ExtendedTimePickerHandler));
                }).UseSentry(options =>
                {
                    // The DSN is the only required setting.
                    options.Dsn = "<SENTRY_DSN>";
                    // A rate of 1.0 sends every transaction trace to Sentry.
                    options.TracesSampleRate = 1.0;
                });
            
            // Register service for Xamarin Forms DependencyService
            DependencyService.Register<IPushNotificationChecker, PushNotificationChecker>();
            // DependencyService is static, so these registrations are separate from the builder
            // and hold once this method runs.
            DependencyService.Register<IPushNotificationService, PushNotificationService>();
            return builder.Build();
        }
    }
}
