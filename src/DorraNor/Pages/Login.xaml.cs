/*
 * Shows the login screen bound to its own view model and, while visible, reacts to the
 * push-notification registration result. Subscribing on appearing and unsubscribing on
 * disappearing means results that arrive while the page is hidden are not shown.
 */
using System.Linq;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;
using DorraNor.ViewModels.Account;
using DorraNorCore.Messages;
using CommunityToolkit.Maui.Behaviors;

namespace DorraNor.Pages
{
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared by the bindings and the message handler.
        /// </summary>
        private readonly LoginViewModel loginViewModel;

        public Login()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);//Hides Navigation Bar

            //Bindable Content for MVM
            loginViewModel = new LoginViewModel();
            this.BindingContext = loginViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            RegisterSubscriptions();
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
                // The message may arrive off the UI thread, so view-model updates that drive
                // bindings are marshalled to the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    loginViewModel.ClearMessage();

                    // A non-empty Value is treated as error text; null or empty means registration
                    // succeeded.
                    if (!string.IsNullOrEmpty(m.Value))
                    {
                        // Registration of push notification error; thus, notify user on login page
                        var msg = "Push Notification Registration Failed." +
                                  "You can continue to log in and use the app, but you will NOT receive push notifications." +
                                  "You can attempt registration again from the Profile page." +
                                  "Please contact your office for support contact details.";

                        loginViewModel.SetMessage(msg, isError: true);
                    }

                    // Login is enabled whether registration succeeded or failed.
                    loginViewModel.SetCanLogin(true);
                });
            });
        }

        private void DisposeSubscriptions()
        {
            // Needed before the next appearing, because registering the same recipient twice for
            // one message type throws.
            WeakReferenceMessenger.Default.Unregister<PushNotificationRegistrationCompletedMessage>(this);
        }
    }
}
