using Microsoft.Maui.Controls.Xaml;
using DorraNor.Helpers.ManGsm;
using DorraNor.Models.Shift;
using DorraNor.Services.Shared;
using DorraNor.ViewModels;
using DorraNor.ViewModels.Shared;
using Document = Syncfusion.Pdf.PdfDocument;
using DorraNor.ViewModels.Shift;
using DorraNor.Services;
using DorraNor.Views;
using DorraNor.Attributes;
using DorraNor.Helpers;
using Syncfusion.Pdf;
using IAsyncResult = System.IAsyncResult;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    /// <summary>
    /// Shell navigation applies the "shiftDocketId" and "iic" query values after construction, so
    /// this constructor cannot rely on either property being set.
    /// </summary>
    public ShiftDocket()
    {
        // Builds the XAML controls; named elements stay null until this runs.
        InitializeComponent();
    }
}
