using System;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using DorraNor.Models;
using DorraNor.Services;
using DorraNor.ViewModels.Shift.Docket;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using DorraNor.Pages.Shift.Partials.Docket;
using DorraNor.Pages.Shift.Partials;
using DorraNor.Utils;

namespace DorraNor.Pages.Shift;

public partial class ShiftDocketApproval : ContentPage
{

    public void RevalidateVehicleRego()
    {
        // Assigning the current text back to itself re-raises the entry's change handling so its
        // validation runs again without altering the value.
        rego_entry.Text = rego_entry.Text;
    }

    public void RevalidateVehicleDriver()
    {
        driver_entry.Text = driver_entry.Text;
    }
    void ToolbarItem_Clicked(object? sender, System.EventArgs e)
    {
        if (!_navigating)
        {
            _navigating = true;
            // The first flag is true when the docket is not yet signed, and the second is true
            // only when a local signature file path exists.
            this.ShowPopup(new DocketSignoffPopup(_viewModel.IsSigned() == false, _viewModel.LocalSignPath != null, _viewModel.VehicleDocketModels, (docketIndex) =>
            {
                if (_viewModel.SignedOrSiteContact == true)
                {
                    PickDocketTypeDialog();
                }
                else
                {
                    SignClicked();
                }
            },
            (enteringSite) =>
            {
                RecaptureGPS(enteringSite);
            },
            (signInOutRegister) =>
            {
                ShowSignInOutRegister();
            }
            ));
            // The flag is reset as soon as the popup has been shown, not when it closes, so the
            // popup itself is not guarded against a second tap.
            _navigating = false;
        }
    }

    async void PickDocketTypeDialog()
    {
        var options = new string[2] {
            "09 - Sign on-site contact",
            "05 - Driver record"
        };

        string shiftDocketType = "";


        string action = await DisplayActionSheet("Select Shift docket type:", "Cancel", null, options);

        // This slices the first two characters, so the choice must be at least two characters
        // long. Cancel yields a code matching no case, which leaves the type empty.
        switch (action[0..2])
        {
            case ("09"):
                shiftDocketType = "09";
                break;
            case ("05"):
                shiftDocketType = "05";
                break;
        }

        _viewModel.ShiftDocketType = shiftDocketType;
        _viewModel.OnPropertyChanged(nameof(_viewModel.ShiftDocketType));
        _viewModel.OnPropertyChanged(nameof(_viewModel.ShowConstructionData));

        // This gives 1 only when the in-memory docket exists and has a roof-mounted arrow board,
        // otherwise 0; the value is passed to the arrow-board page as a query parameter.
        int roofMountedArrowBoarduInt = this._viewModel.PostDocketToMemory() != null && this._viewModel.PostDocketToMemory()?.RoofMountedArrowBoard == true ? 1 : 0;

        this.Disappearing += ShiftDocketApproval_Disappearing;
        this._viewModel.OnPropertyChanged();
        await GotoPageAsync(new Uri($"{nameof(ArrowBoardUsage)}?roofMountedArrowBoarduInt={roofMountedArrowBoarduInt}", UriKind.Relative));
    }

    void Statistics_Tapped(object? sender, System.EventArgs e)
    {
        if (!_navigating)
        {
            _navigating = true;
            _viewModel.QueryStatisticsPage();
            _navigating = false;
        }
    }
    void ClosePopup_Tapped(object? sender, System.EventArgs e)
    {
        if (!_navigating)
        {
            _navigating = true;
            _viewModel.SuspendedLeft = 0;
            _viewModel.SuspendedRight = 0;
            _viewModel.SuspendedForward = 0;
            _viewModel.QueryShiftDocketToDelete();
            _navigating = false;
        }
    }

    CancellationTokenSource? ShowAlertCancel;

    /// <summary>
    /// Any earlier timer is cancelled first, so only the latest alert hides itself after five
    /// seconds.
    /// </summary>
    async void Show_Alert()
    {
        if (ShowAlertCancel != null)
        {
            ShowAlertCancel.Cancel();
        }

        ShowAlertCancel = new CancellationTokenSource();
        var token = ShowAlertCancel.Token;

        if (_viewModel.ShowAlert == true)
        {
            try
            {
                await Task.Delay(5000, token);
            }
            catch (TaskCanceledException)
            {
                return;
            }
            // This check covers a cancellation that arrives after the delay has already completed.
            if (!token.IsCancellationRequested)
            {
                _viewModel.ShowAlert = false;
            }
        }
    }

    void DocketStart_Tapped(object? sender, System.EventArgs e)
    {
        if (!_navigating)
        {
            _navigating = true;
            try
            {
                _viewModel.OpenDocketStartPage();
                // The flag stays set until the start page reports a change, so repeated taps
                // cannot open the page twice. It is cleared right away only on failure.
                _viewModel.CommonDocketParameters.StartedChanged += CommonDocketParameters_StartedChanged;
            }
            catch (Exception ex)
            {
                Utils.LogExtension.RegisterException(ex);
                this.ShowMessage(ex.Message, errorLevel: (int)TCService.ErrorSeverity.Error);
                _navigating = false;
            }
        }
    }

    private void CommonDocketParameters_StartedChanged(object? sender, EventArgs e)
    {
        _navigating = false;
    }

    void CloseAlert()
    {
        if (ShowAlertCancel != null)
        {
            ShowAlertCancel.Cancel();
        }
        this._viewModel.ShowAlert = false;
    }

    void Submit_Tapped(object? sender, System.EventArgs e)
    {
        if (!_navigating)
        {
            _navigating = true;
            CloseAlert();
            // Submission is skipped when the storage check fails, and the flag is still reset.
            if (this.TestStorageSpace())
            {
                this._viewModel.Submit();
            }
            _navigating = false;
        }
    }


    void SignClicked()
    {
        this._viewModel.TrySignOff();
    }

    async void RecaptureGPS(string enteringSite)
    {
        this._viewModel.RecordGPSLocation(enteringSite);
        // The location is recorded before the on-site check, so that check sees the new position.
        await this._viewModel.CheckOnSite();
    }
}
