using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.PdfViewer;
using System;
using System.Threading.Tasks;
using DorraNor.Enums;
using DorraNor.Models;
using DorraNor.Models.Api;
using DorraNor.Pages;
using DorraNor.Pages.ApplicationForms;
using DorraNor.Pages.ApplicationForms.SWMS;
using DorraNor.Pages.Blank;
using DorraNor.Services;
using DorraNor.Services.Api;
using DorraNor.ViewModels;
using DorraNor.ViewModels.ApplicationForms;
using DorraNor.ViewModels.ApplicationForms.SWMS;
using DorraNor.ViewModels.Crm;
using DorraNor.ViewModels.Shift;
using DorraNor.ViewModels.Status;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
    [QueryProperty(nameof(ReadOnly), "readOnly")]
    [QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
    public partial class ShiftDocketApproval : ContentPage
    {
        public ShiftDocketApproval()
        {
            try
            {
                InitializeComponent();
                // InitializeComponent must run first, because the XAML sets the BindingContext
                // that this cast reads. If the BindingContext is not a
                // ShiftDocketApprovalViewModel, the cast throws and the catch below handles it.
                vm = (ShiftDocketApprovalViewModel)BindingContext;

                // Init runs on a background thread and is not awaited, so the constructor returns
                // before loading finishes. Exceptions thrown inside Init are not caught by this
                // try block.
                Task.Run(async () =>
                {
                    await vm.Init();
                });

                vm.PageAlertRequested += async (message) => await DisplayAlert("Alert", message, "Ok");
            }
            catch (System.Exception ex)
            {
                // Constructor failures are reported to Sentry instead of being rethrown.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
    }
}
