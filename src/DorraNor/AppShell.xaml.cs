/*
 * Serves as the app's navigation shell. At construction it registers named routes so pages can be
 * navigated to by name. On the first navigation it reads the app setup model once and uses it to
 * show or hide flyout items and set the title text.
 */
using DorraNor.Pages.Shift;
using DorraNor.Pages.Checklist;
using DorraNor.Providers;
using RennoNia.Models.UI;
using DorraNor.Pages.GeneralDocuments;
using DorraNor.Pages;
using DorraNor.Pages.Employee;
using DorraNor.Pages.SMS;

namespace DorraNor;

public partial class AppShell : Shell
{
    /// <summary>
    /// Guards Initialize so the setup model is applied only on the first OnNavigated call, not on
    /// every later navigation.
    /// </summary>
    bool initialized = false;

    public AppShell()
	{
        InitializeComponent();
        // Routes are registered in the constructor, so navigation by these names works from the
        // first navigation onward.
        RegisterRoutes();
    }
    private void RegisterRoutes()
    {
        Routing.RegisterRoute("Checklist", typeof(Checklist));
        Routing.RegisterRoute("EmployeeLeaveEntry", typeof(EmployeeLeaveEntry));
        Routing.RegisterRoute("ShiftDetails", typeof(ShiftDetails));
        Routing.RegisterRoute("LinkedShifts", typeof(LinkedShifts));
        Routing.RegisterRoute("ShiftDocket", typeof(ShiftDocket));
        Routing.RegisterRoute("ShiftDocketApproval", typeof(ShiftDocketApproval));
    }
	protected override void OnAppearing()
	{
		base.OnAppearing();
    }

    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        if (initialized == false)
        {
            // Initialize runs before the flag is set, and the flag is set whether or not a setup
            // model exists.
            Initialize();
            initialized = true;
        }
    }
    void Initialize()
    {
        AppSetupModel appSetupModel = AppSetupProvider.AppSetupModel;
        // If the model is null, the items keep their XAML visibility and title. Because the flag
        // is already set, they are not updated on later navigations.
        if (appSetupModel != null)
        {
            fiChecklists.IsVisible = appSetupModel.ShowNonShiftChecklistTab;
            fiGeneralDocuments.IsVisible = appSetupModel.GeneralDocuments;
            fiWallet.IsVisible = appSetupModel.DocumentWallet;
            fiAvailability.IsVisible = appSetupModel.EmployeeAvailabilitySetup;
            fiPastShifts.IsVisible = appSetupModel.PastShifts;
            fiWorkTimeHistory.IsVisible = appSetupModel.WorkTimeHistory;
            fiLeaveRequests.IsVisible = appSetupModel.ShowAppLeaveRequest;
            lblAppTitle.Text = appSetupModel.AppTitle;
        }
    }
}
