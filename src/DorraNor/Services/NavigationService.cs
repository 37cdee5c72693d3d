/*
 * Swaps the root page of the application's first window for the login, setup or main shell page,
 * and forwards route and page navigation to the current Shell.
 */
using System.Threading.Tasks;
using DorraNor.Pages;

namespace DorraNor.Services
{
    public static class NavigationService
    {
        public static void Login()
        {
            // Each root swap is skipped when there is no current Application, so calling it too
            // early does nothing.
            if (Application.Current is not null)
                Application.Current.Windows[0].Page = new Login();
        }

        public static void AppSetupPage()
        {
            if (Application.Current is not null)
                Application.Current.Windows[0].Page = new AppSetup();
        }

        public static void SetMainPage()
        {
            if (Application.Current is not null)
                Application.Current.Windows[0].Page = new AppShell();
        }

        public static async Task NavigateTo(string route) => await Shell.Current.GoToAsync(route);

        public static async Task NavigateTo(string route, Dictionary<string, object> queryParameters) => await Shell.Current.GoToAsync(route, queryParameters);

        public static async Task PushAsync(Page page) => await Shell.Current.Navigation.PushAsync(page);
    }
}
