/*
 * Shows a shift docket for approval, receiving its id, a read-only flag and a checklist flag as
 * strings through Shell query parameters. On appearing it loads the view model, converts those
 * strings and then asks the view model to load the docket; on disappearing it unloads the view
 * model. The view model gets a delegate that turns the drawn signature into image bytes. Returning
 * to shifts pops back down to the root of the navigation stack.
 */
#region

using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Views;
using DorraNor.Providers;
using DorraNor.Services;
using DorraNor.ViewModels.Shift.Docket;
using CommunityToolkit.Maui.Core;

#endregion

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocketApproval : ContentPage
{
    /// <summary>
    /// Raw query value; it is parsed only in OnAppearing.
    /// </summary>
    string shiftDocketId;

    public string ShiftDocketId
    {
        get
        {
            return shiftDocketId;
        }

        set
        {
            // Ordinal comparison means property change is raised only when the text actually
            // differs.
            if (string.Equals(shiftDocketId, value, StringComparison.Ordinal))
                return;

            shiftDocketId = value;
            OnPropertyChanged();
        }
    }

    string readOnly;

    public string ReadOnly
    {
        get
        {
            return readOnly;
        }

        set
        {
            if (string.Equals(readOnly, value, StringComparison.Ordinal))
                return;

            readOnly = value;
            OnPropertyChanged();
        }
    }

    string ignoreIncompleteChecklists;

    public string IgnoreIncompleteChecklists
    {
        get
        {
            return ignoreIncompleteChecklists;
        }

        set
        {
            if (string.Equals(ignoreIncompleteChecklists, value, StringComparison.Ordinal))
                return;

            ignoreIncompleteChecklists = value;
            OnPropertyChanged();
        }
    }

    private readonly ShiftDocketViewModel shiftDocketViewModel;
    /// <summary>
    /// Fallback label, replaced in the constructor by the configured display label.
    /// </summary>
    private readonly string docketSystemLabel = "Docket";

    public ShiftDocketApproval()
    {
        InitializeComponent();
        BuildShiftDocketLayout();
        shiftDocketViewModel = new ShiftDocketViewModel();
        BindingContext = shiftDocketViewModel;
        docketSystemLabel = AppSetupProvider.GetDisplayLabel("Docket", "Docket", false);
        RegisterActions();
        Shell.SetNavBarIsVisible(this, false);
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        shiftDocketViewModel.OnLoad();
        RegisterSubscription();

        // Null or empty leaves the view model's default; any other text must be "true" or "false"
        // (case-insensitive), or Convert.ToBoolean throws FormatException.
        if (!string.IsNullOrEmpty(ReadOnly))
        {
            shiftDocketViewModel.ReadOnly = Convert.ToBoolean(ReadOnly);

            // The title switches to the docket label only in read-only mode.
            if(shiftDocketViewModel.ReadOnly)
            {
                Title = docketSystemLabel;
                lblPageTitle.Text = docketSystemLabel;
            }
        }

        if (!string.IsNullOrEmpty(IgnoreIncompleteChecklists))
        {
            shiftDocketViewModel.IgnoreIncompleteChecklists = Convert.ToBoolean(IgnoreIncompleteChecklists);
        }

        // Loaded last so the read-only and checklist flags are already set on the view model;
        // non-numeric text makes Convert.ToInt32 throw.
        if (!string.IsNullOrEmpty(ShiftDocketId))
        {
            await shiftDocketViewModel.SetShiftDocket(Convert.ToInt32(ShiftDocketId));
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        shiftDocketViewModel.OnUnload();
        DisposeSubscription();
    }

    public void OnClearSignatureImageTapped(object sender, EventArgs args)
    {
        svDocketSignature.Lines?.Clear();
    }

    public async void btnReturnToShifts_Clicked(object sender, EventArgs args)
    {
        await NavigateToShiftList();
    }

    private async void btnBack_Clicked(object sender, EventArgs e)
    {
        await NavigationService.NavigateTo("..");
    }

    private void RegisterActions()
    {
        // The signature view is read when the delegate is called, not when it is registered. With
        // no lines drawn the delegate returns null; otherwise the lines are rendered at 300x300 on
        // a transparent background and copied into a byte array.
        shiftDocketViewModel.GetSignature = async () =>
        {
            if (svDocketSignature.Lines is not null && svDocketSignature.Lines.Any())
            {
                using var image = await DrawingViewService.GetImageStream(ImageLineOptions.JustLines(svDocketSignature.Lines, new Microsoft.Maui.Graphics.Size(300, 300), Brush.Transparent), CancellationToken.None);
                
                using MemoryStream memoryStream = new MemoryStream();
                
                image.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }

            return null;
        };
    }

    private void RegisterSubscription()
    {
    }

    private void DisposeSubscription()
    {
    }

    private async Task NavigateToShiftList()
    {
        // Goes up one level per page above the root, for example a stack of 3 gives i = 1, 2 and
        // "../..".
        int navigateBackTo = Navigation.NavigationStack.Count;
        string returnTo = string.Empty;

        for (int i = 1; i < navigateBackTo; i++)
        {
            returnTo = (string.IsNullOrEmpty(returnTo)) ? ".." : returnTo + "/..";
        }

        if (!string.IsNullOrEmpty(returnTo))
        {
            await NavigationService.NavigateTo(returnTo);
        }
        else
        {
            // A stack of one or none leaves returnTo empty, so a single ".." is used.
            await NavigationService.NavigateTo("..");
        }
    }
}
