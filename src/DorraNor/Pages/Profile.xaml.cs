/*
 * Shows the user's profile page, using its own view model as the binding context, and reloads the
 * profile each time the page appears. While visible, it listens for push-notification registration
 * results and passes them to the view model; it stops listening when the page disappears. Logging
 * out asks for confirmation first.
 */
using CommunityToolkit.Mvvm.Messaging;
using DorraNor.ViewModels.Account;
using DorraNorCore.Messages;

namespace DorraNor.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Profile
{
    private readonly UserProfileViewModel userProfileViewModel;
    public Profile()
    {
        InitializeComponent();

        userProfileViewModel = new UserProfileViewModel();
        BindingContext = userProfileViewModel;

        NavigationPage.SetHasNavigationBar(this, false);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Registers before the profile load is awaited, so a result that arrives during the load
        // is still handled.
        RegisterSubscriptions();

        await userProfileViewModel.GetUserProfile();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        DisposeSubscriptions();
    }

    private void RegisterSubscriptions()
    {
        WeakReferenceMessenger.Default.Register<PushNotificationRegistrationCompletedMessage>(this, (r, m) =>
        {
            // Handlers may run off the UI thread, so view model changes are sent to the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Clears the old message first, so an empty result shows no message.
                userProfileViewModel.ClearMessage();

                if (!string.IsNullOrEmpty(m.Value))
                {
                    userProfileViewModel.SetMessage(m.Value, true);
                }

                userProfileViewModel.SetPushNotificationRegistration();
            });
        });
    }

    private void DisposeSubscriptions()
    {
        // Pairs with RegisterSubscriptions; registering the same recipient twice makes the
        // messenger throw.
        WeakReferenceMessenger.Default.Unregister<PushNotificationRegistrationCompletedMessage>(this);
    }

    private async void btnLogOut_Clicked(object sender, EventArgs e)
    {
        if (await DisplayAlert("Log Out", "Please confirm that you want to log out.  Once you have logged out you will not be able to use the app again until you log in with your Username, Password and Company identifier.", "Log Out", "Cancel"))
        {
            // Runs only when the user picks "Log Out"; "Cancel" returns false.
            userProfileViewModel.LogOut();
        }
    }
}
