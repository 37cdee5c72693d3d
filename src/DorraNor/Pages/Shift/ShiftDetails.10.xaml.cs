using System.ComponentModel;
using CommunityToolkit.Maui.Views;
using DorraNor.Controls;
using DorraNor.Extensions;
using DorraNor.ExtraControls;
using DorraNor.Helpers;
using DorraNor.Services;
using DorraNor.Utility;
using DorraNor.ViewModels;
using DorraNor.ViewModels.Shift;
using DorraNor.ViewModels.Shift.Vehicles;

namespace DorraNor.Pages.Shift
{
    [QueryProperty("ShiftId", "shiftId")]
    [QueryProperty("ShiftEmployeeId", "shiftEmployeeId")]
    [QueryProperty("ReadOnly", "readOnly")]
    public partial class ShiftDetails : ContentPage
    {
        #region Constructors and related

        public ShiftDetails()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            App.BackgroundModeSuppressed = true;
        }

        #endregion

        #region Processing
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // A non-null handler means the page is being attached, so cleanup runs only when the
            // handler is removed. Clearing _isDataLoaded makes a later attach load data again
            // instead of using the disposed view model.
            if (Handler is not null) return;

            ViewModel?.Dispose();
            ViewModel = null;
            _isDataLoaded = false;
        }

        bool OnCanSaveChanges() => SaveState is Save;
        void OnSaveChanges() => ViewModel!.PerformSaveProcedure();

        private async void OnExit()
        {
            try
            {
                App.ShowActivityIndicator();

                // Unsaved edits and a save still running both need the user's confirmation before
                // leaving.
                if (SaveState is Save or Saving)
                {
                    if (!await App.ShowQuestion("Confirm Exit", "Entered data is not saved.\nDo you want to exit?", "Exit", "Stay"))
                        return;
                }

                // After confirmation, a running save blocks navigation. A cancel procedure that
                // reports true means it is still in progress, so the page stays open.
                if (SaveState is Saving)
                    await App.ShowError("Saving in progress", "Saving in progress. Please wait.");
                else if (ViewModel?.PerformCancelProcedure() == true)
                    await App.ShowError(Title, "Exit procedure is in progress. Please wait.");
                else
                    await NavToPrevPage();
            }
            finally
            {
                // Runs on every path, including the "Stay" return, so the indicator is never left
                // showing.
                App.HideActivityIndicator();
            }
        }
        #endregion
    }
}
