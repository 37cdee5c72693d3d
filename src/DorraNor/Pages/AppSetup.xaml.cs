using DorraNor.Providers;
using DorraNor.Services;

namespace DorraNor.Pages
{
    public partial class AppSetup : ContentPage
    {
        public AppSetup()
        {
            InitializeComponent();

            // Hide the nav bar
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Perform initial set-up and then display the main page.
        /// Runs after the page has appeared so that the UI stays smooth.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await InitializeAppSetup();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        async Task<bool> InitializeAppSetup()
        {
            // On failure AppSetupError may hold extra detail, which is added to the message shown.
            var appSetupInitialized = await AppSetupProvider.Initialize();

            if (appSetupInitialized)
            {
                var appSetup = AppSetupProvider.AppSetupModel;

                // Main display colours
                SetAppTheme(appSetup.AppThemeColour);

                // The indicator is stopped before leaving the page in both branches.
                aiAppSetup.IsRunning = false;

                NavigationService.SetMainPage();
            }
            else
            {
                aiAppSetup.IsRunning = false;

                // Show an error if we couldn't set up
                string error = "We could not complete the initial setup. Please close the app and try again. If the problem persists, contact support.";

                if (!String.IsNullOrEmpty(AppSetupProvider.AppSetupError))
                {
                    error = error + System.Environment.NewLine + AppSetupProvider.AppSetupError;
                }

                await DisplayAlert("App Setup Error", error, "OK");
                // The main page opens even after a failure, so it must cope with settings that
                // were not loaded.
                NavigationService.SetMainPage();
            }

            return appSetupInitialized;
        }

        private void SetAppTheme(string hexColourCode)
        {
            try
            {
                // FromArgb takes a hex string, so a value with an alpha part such as "#FF2196F3"
                // sets full opacity; any failure leaves the existing theme colour in place.
                Microsoft.Maui.Graphics.Color colour = Microsoft.Maui.Graphics.Color.FromArgb(hexColourCode);
                string key = Constants.AppThemePrimaryColourKey;

                // Resources are replaced or added at application level so pages created after this
                // pick up the colour through the shared key.
                if (Application.Current.Resources.ContainsKey(key))
                    Application.Current.Resources[key] = colour;
                else
                    Application.Current.Resources.Add(key, colour);

            }
            catch (Exception)
            {
            }
        }
    }
}
