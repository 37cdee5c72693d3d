/*
 * Code-behind for a .NET MAUI shift details page. It takes a shift id, shift employee id and
 * read-only flag from Shell query strings, hands them to a view model it creates and binds itself,
 * and loads on appearing. While the page is visible it listens on the default weak-reference
 * messenger for docket, docket-approval and checklist-created messages and turns each into a Shell
 * navigation, then unregisters on disappearing. Button handlers put permit and mandatory-checklist
 * prompts in front of docket actions, confirm permit changes and deletes, filter documents by file
 * name, and offer view, open or download choices.
 */
using CommunityToolkit.Mvvm.Messaging;
using DorraNorCore.Messages;
using DorraNor.Providers;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;
using RennoNia.Models.Checklist;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using DorraNor.ViewModels.Checklist;
using Microsoft.Maui.Controls;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails
{
    /// <summary>
    /// Raw query text. The setter skips ordinal-equal values, so assigning the same string raises
    /// no change notification.
    /// </summary>
    string? shiftId;

    /// <summary>
    /// Filled from the "shiftId" query key. It stays a string until OnAppearing runs
    /// Convert.ToInt32 on it, so it must hold numeric text.
    /// </summary>
    public string? ShiftId
    {
        get => shiftId;
        set
        {
            if (string.Equals(shiftId, value, StringComparison.Ordinal))
                return;

            shiftId = value;
            OnPropertyChanged();
        }
    }

    string? shiftEmployeeId;

    public string? ShiftEmployeeId
    {
        get => shiftEmployeeId;
        set
        {
            if (string.Equals(shiftEmployeeId, value, StringComparison.Ordinal))
                return;

            shiftEmployeeId = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Parsed with Convert.ToBoolean, which accepts "true" or "false" in any letter case. Null or
    /// empty leaves the view model's ReadOnly as it was.
    /// </summary>
    string? readOnly;

    public string? ReadOnly
    {
        get => readOnly;
        set
        {
            if (string.Equals(readOnly, value, StringComparison.Ordinal))
                return;

            readOnly = value;
            OnPropertyChanged();
        }
    }

    private readonly ShiftDetailsViewModel shiftDetailsViewModel;

    /// <summary>
    /// The initializer is overwritten in the constructor with the configured label. Alerts use it
    /// as is, or lowercased inside sentences.
    /// </summary>
    private readonly string docketSystemLabel = "Docket";

    public ShiftDetails()
	{
		InitializeComponent();

        // The team list's rows are built in code.
        lvTrafficControllers.ItemTemplate = new DataTemplate(LoadTrafficControllerTemplate);

        // Each page instance builds its own view model here rather than receiving one, and every
        // handler below works through it.
        shiftDetailsViewModel = new ShiftDetailsViewModel();

        BindingContext = shiftDetailsViewModel;

        docketSystemLabel = AppSetupProvider.GetDisplayLabel("Docket", "Docket", false);

        // The Shell navigation bar is hidden, so btnBack_Clicked is the page's own way back
        // ("..").
        Microsoft.Maui.Controls.Shell.SetNavBarIsVisible(this, false);
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // When LoadOnAppearing is false, this appearance skips loading and only resets the flag,
        // so the next appearance reloads.
        if (shiftDetailsViewModel.LoadOnAppearing)
        {
            if (!string.IsNullOrEmpty(ReadOnly))
            {
                shiftDetailsViewModel.ReadOnly = Convert.ToBoolean(ReadOnly);
            }

            // Both ids must be present or nothing loads. SetShift has to run before OnLoad so the
            // load uses the new ids.
            if (!string.IsNullOrEmpty(ShiftId) && !string.IsNullOrEmpty(ShiftEmployeeId))
            {
                shiftDetailsViewModel.SetShift(Convert.ToInt32(ShiftId), Convert.ToInt32(ShiftEmployeeId));

                shiftDetailsViewModel.OnLoad();
            }
        }
        else
        {
            shiftDetailsViewModel.LoadOnAppearing = true;
        }

        // Registration runs on every appearance, even when loading was skipped.
        // WeakReferenceMessenger throws if the same recipient registers a message type twice, so
        // the unregister in OnDisappearing must stay paired with this call.
        RegisterSubscription();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        DisposeSubscription();
    }

    private void RegisterSubscription()
    {
        // Does nothing when no docket id is set. The "iic" flag sent to the docket page is the
        // view model's DocketPerEmployee value.
        WeakReferenceMessenger.Default.Register<LoadDocketMessage>(this, async (r, m) =>
        {
            if (shiftDetailsViewModel.ShiftDocketId.HasValue)
            {
                shiftDetailsViewModel.Busy = true;

                bool ignoreIncompleteChecklists = shiftDetailsViewModel.DocketPerEmployee;

                await NavigationService.NavigateTo("ShiftDocket" + $"?shiftDocketId={shiftDetailsViewModel.ShiftDocketId.Value}&iic={ignoreIncompleteChecklists}");

                shiftDetailsViewModel.Busy = false;
            }
        });

        // Unlike the docket handler, this one reads ShiftDocketId.Value without a check, so it
        // expects a docket id to already exist.
        WeakReferenceMessenger.Default.Register<LoadDocketApprovalMessage>(this, async (r, m) =>
        {
            shiftDetailsViewModel.Busy = true;

            await NavigationService.NavigateTo("ShiftDocketApproval" + $"?shiftDocketId={shiftDetailsViewModel.ShiftDocketId!.Value}");

            shiftDetailsViewModel.Busy = false;
        });

        // The message value is the new checklist's id. Supervisor or team-leader edit rights are
        // worked out when the message arrives, not when the checklist was created.
        WeakReferenceMessenger.Default.Register<OnChecklistCreatedMessage>(this, async (r, m) =>
        {
            shiftDetailsViewModel.Busy = true;

            int checklistId = m.Value;
            bool supervisorTeamLeaderEdit = shiftDetailsViewModel.GetCanEditShiftChecklistAsSupervisorOrTeamleader();

            await NavigationService.NavigateTo("Checklist" + $"?checklistId={checklistId}&supervisorTeamLeaderEdit={supervisorTeamLeaderEdit}");

            shiftDetailsViewModel.Busy = false;
        });
    }

    private void DisposeSubscription()
    {
        WeakReferenceMessenger.Default.Unregister<LoadDocketMessage>(this);
        WeakReferenceMessenger.Default.Unregister<LoadDocketApprovalMessage>(this);
        WeakReferenceMessenger.Default.Unregister<OnChecklistCreatedMessage>(this);
    }

    /// <summary>
    /// Checks run in order. The permit blocks only when it is shown, mandatory and has no
    /// activation time. Mandatory checklists only warn.
    /// </summary>
    private async void btnAddDocket_Clicked(object sender, EventArgs e)
    {
        if (shiftDetailsViewModel.ShowShiftPermitActivation && shiftDetailsViewModel.IsPermitActivationMandatory
            && string.IsNullOrEmpty(shiftDetailsViewModel.PermitActivatedDateTime))
        {
            var msg = $"{shiftDetailsViewModel.ShiftPermitName} must be activated before adding shift {docketSystemLabel.ToLower()}.";
            await DisplayAlert(shiftDetailsViewModel.ShiftPermitName, msg, "Ok");
            return;
        }

        List<string> missingRequiredTemplates = shiftDetailsViewModel.GetMissingRequiredChecklistTemplates();

        if (missingRequiredTemplates.Any())
        {
            // The missing template names are joined with a blank-line separator between a heading
            // and a closing note. For example, two missing templates appear as two blocks under
            // "The following Checklists are mandatory:".
            var message = $@"The following Checklists are mandatory:{Environment.NewLine}{Environment.NewLine}{StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, missingRequiredTemplates.ToArray())}{Environment.NewLine}{Environment.NewLine}You can create and save the {docketSystemLabel.ToLower()} without these Checklists but you will not be able to approve it.";

            // DisplayAlert returns true for the accept button ("Continue to …") and false for "Go
            // to Checklists", which switches tabs instead.
            if (await DisplayAlert($"Add {docketSystemLabel}", message,
                    $"Continue to {docketSystemLabel}", "Go to Checklists"))
            {
                await AddShiftDocket();
            }
            else
            {
                await shiftDetailsViewModel.ActivateTab("Checklists");
            }
        }
        else
        {
           await AddShiftDocket();
        }
    }

    /// <summary>
    /// Editing repeats the mandatory-checklist warning but has no permit-activation check. The
    /// label is not lowercased in this message.
    /// </summary>
    private async void btnEditDocket_Clicked(object sender, EventArgs e)
    {
        List<string> missingRequiredTemplates = shiftDetailsViewModel.GetMissingRequiredChecklistTemplates();

        if (missingRequiredTemplates.Any())
        {
            var message = $@"The following Checklists are mandatory:{Environment.NewLine}{Environment.NewLine}{StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, missingRequiredTemplates.ToArray())}{Environment.NewLine}{Environment.NewLine}You can create and save the {docketSystemLabel} without these Checklists but you will not be able to approve it.";

            if (await DisplayAlert($"Edit {docketSystemLabel}", message,
                    $"Continue to {docketSystemLabel}", "Go to Checklists"))
            {
                shiftDetailsViewModel.EditShiftDocket(null);
            }
            else
            {
                await shiftDetailsViewModel.ActivateTab("Checklists");
            }
        }
        else
        {
            shiftDetailsViewModel.EditShiftDocket(null);
        }
    }

    /// <summary>
    /// When take-over is not allowed, the click does nothing and shows no message.
    /// </summary>
    private async void btnTakeOverLinkedShiftDocket_Clicked(object sender, EventArgs e)
    {
        if (shiftDetailsViewModel.CanTakeOverLinkedShiftDocket)
        {
            var confirmMessage = $@"Are you sure that you want to take over editing this {docketSystemLabel.ToLower()} that was created by {shiftDetailsViewModel.DocketCreatedByEmployeeName}? {Environment.NewLine}{Environment.NewLine}Please note that after you take over editing, you cannot then hand it back to {shiftDetailsViewModel.DocketCreatedByEmployeeName}.";
            if (await DisplayAlert($"Confirm", confirmMessage, "Yes", "No"))
            {
                await shiftDetailsViewModel.TakeOverLinkedShiftDocket();
            }
        }
    }

    private async void EditChecklistItem_Clicked(object sender, EventArgs e)
    {
        // The button's CommandParameter carries the checklist id, read through the GetValue<int>
        // extension.
        int checklistId = (sender as Button).CommandParameter.GetValue<int>();

        shiftDetailsViewModel.Busy = true;

        bool supervisorTeamLeaderEdit = shiftDetailsViewModel.GetCanEditShiftChecklistAsSupervisorOrTeamleader();

        await NavigationService.NavigateTo("Checklist" + $"?checklistId={checklistId}&supervisorTeamLeaderEdit={supervisorTeamLeaderEdit}");

        shiftDetailsViewModel.Busy = false;
    }

    private async void DeleteChecklistItem_Clicked(object sender, EventArgs e)
    {
        // The id is read only after the user confirms, so cancelling touches nothing.
        if (await DisplayAlert("Delete", "Are you sure you want to delete this checklist?", "Yes", "No"))
        {
            int checklistId = (sender as Button).CommandParameter.GetValue<int>();
            await shiftDetailsViewModel.DeleteChecklist(checklistId);
        }
    }

    private async void btnActivatePermit_Clicked(object sender, EventArgs e)
    {
        string confirmMessage = $@"Are you sure you want to record the {shiftDetailsViewModel.ShiftPermitName} as having been activated?";
        if (await DisplayAlert($"Permit Activated", confirmMessage, "Yes", "No"))
        {
            await shiftDetailsViewModel.ActivateShiftPermit();
        }
    }

    private async void btnDeactivatePermit_Clicked(object sender, EventArgs e)
    {
        string confirmMessage = $@"Are you sure you want to record the {shiftDetailsViewModel.ShiftPermitName} as having been deactivated?";
        if (await DisplayAlert($"Deactivate Permit", confirmMessage, "Yes", "No"))
        {
            await shiftDetailsViewModel.DeactivateShiftPermit();
        }
    }

    /// <summary>
    /// Opens the same approval page as the approval message, with readOnly=true added.
    /// </summary>
    private async void btnViewDocket_Clicked(object sender, EventArgs e)
    {
        shiftDetailsViewModel.Busy = true;

        await NavigationService.NavigateTo("ShiftDocketApproval" + $"?shiftDocketId={shiftDetailsViewModel.ShiftDocketId!.Value}&readOnly=true");

        shiftDetailsViewModel.Busy = false;
    }

    private async void btnBack_Clicked(object sender, EventArgs e)
    {
        await NavigationService.NavigateTo("..");
    }

    /// <summary>
    /// After the alert, shift details are fetched again so the page shows the docket the other
    /// member created.
    /// </summary>
    private async Task OnDocketAlreadyCreated()
    {
        await DisplayAlert(string.Empty, $"{docketSystemLabel} has already been created by another team member.", "Ok");
        // Refresh the shift details.
        await shiftDetailsViewModel.GetShiftDetails();
    }

    /// <summary>
    /// Only linked shifts ask for confirmation. Any other shift goes ahead as if "Yes" was chosen.
    /// </summary>
    private async Task<bool> ConfirmAddDocket()
    {
        if (shiftDetailsViewModel.LinkedShift)
        {
            // Returning False if confirm no and True if confirm yes.
            var confirmMessage = $@"Are you sure you want to add the {docketSystemLabel.ToLower()} for this shift?{Environment.NewLine}{Environment.NewLine}Please note that normally the Team Leader will add the {docketSystemLabel.ToLower()} for this shift.{Environment.NewLine}{Environment.NewLine}If you add the {docketSystemLabel.ToLower()}, then the Team Leader will not be able to edit it.";
            return await DisplayAlert($"Confirm", confirmMessage, "Yes", "No");
        }

        return true;
    }

    /// <summary>
    /// A true result from the view model's AddShiftDocket is handled here as the
    /// docket-already-exists case.
    /// </summary>
    private async Task AddShiftDocket()
    {
        if (await ConfirmAddDocket())
        {
            if (await shiftDetailsViewModel.AddShiftDocket())
            {
                await OnDocketAlreadyCreated();
            }
        }
    }

    private void sbDocument_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Null and empty count as the same text, so a change from null to "" does not refilter.
        if ((e.OldTextValue ?? string.Empty) != (e.NewTextValue ?? string.Empty))
        {
            var vm = BindingContext as ShiftDetailsViewModel;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                // Clearing the search restores the full unfiltered source list.
                vm.ShiftDocuments.ReplaceRange(vm.ShiftDocumentsSource);
            }
            else
            {
                // Matching ignores case by lowercasing both sides. For example, "rep" matches
                // "Monthly Report.pdf". Documents with no file name never match a non-empty
                // search.
                string searchText = e.NewTextValue.ToLower();
                var filteredItems = vm.ShiftDocumentsSource.Where(d => !string.IsNullOrEmpty(d.FileName) && d.FileName.ToLower().Contains(searchText));
                vm.ShiftDocuments.ReplaceRange(filteredItems);
            }
        }        
    }

    private async void btnDocumentAction_Clicked(object sender, EventArgs e)
    {
        ShiftDocumentItemModel? document = (sender as Button).CommandParameter as ShiftDocumentItemModel;

        // Acts only when the parameter is a ShiftDocumentItemModel whose Document passes the
        // HasValue extension.
        if (document?.Document.HasValue() ?? false)
        {
            var vm = BindingContext as ShiftDetailsViewModel;

            // The sheet returns the chosen button's text. "Cancel", or null when dismissed,
            // matches no case, so nothing runs.
            string? action = await Shell.Current.DisplayActionSheet(document.Document!.Name ?? "", "Cancel", null, "View",
                "View in external app", "Download");

            switch (action)
            {
                case "View":
                    // Each choice sends the document URL to a view model command. The
                    // null-conditional skips a command that is not set.
                    vm.LoadShiftDocumentCommand?.Execute(document.DocumentUrl);
                    break;
                case "View in external app":
                    vm.OpenShiftDocumentInAppCommand?.Execute(document.DocumentUrl);
                    break;
                case "Download":
                    vm.SaveShiftDocumentCommand?.Execute(document.DocumentUrl);
                    break;
            }
        }
    }

    private async void btnChecklistDocumentAction_Clicked(object sender, EventArgs e)
    {
        // A null id (the parameter converts to int?) skips everything.
        int? checklistId = (sender as Button).CommandParameter.GetValue<int?>();
        if (checklistId.HasValue)
        {
            var vm = BindingContext as ShiftDetailsViewModel;
            // SingleOrDefault throws if two items share the id, so checklist ids in ChecklistItems
            // must be unique. No match gives null and the sheet is not shown.
            var item = vm.ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);

            if (item != null)
            {
                // The report file name is the sheet title, or an empty title when it is null.
                string? action = await Shell.Current.DisplayActionSheet(item.ChecklistReportFileName ?? "", "Cancel", null, "View",
                "View in external app", "Download");

                switch (action)
                {
                    case "View":
                        // Unlike document actions, report commands receive the checklist id rather
                        // than a URL.
                        vm.ViewChecklistReportCommand?.Execute(checklistId);
                        break;
                    case "View in external app":
                        vm.OpenChecklistReportInAppCommand?.Execute(checklistId);
                        break;
                    case "Download":
                        vm.SaveChecklistReportCommand?.Execute(checklistId);
                        break;
                }
            }
        }
    }    
}
