using DorraNor.Resources.Strings;
using DorraNor.Services;
using DorraNor.Services.Exceptions;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.PdfViewer;
using DorraNor.Services.Converter;
using DorraNor.Messages;
using DorraNor.Services.Navigation;
using DorraNor.Resources;
using Syncfusion.Pdf;
using DorraNor.Services.ChangeTracker;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using DorraNor.ViewModels.Shift.Docket;
using DorraNor.Resources.Styles.Colors;
using DorraNor.Controls.Animation;
using DorraNor.Services.Shift.Pdfs;


#if ANDROID
using DorraNor.Triton.Droid;
using Microsoft.Maui.ApplicationModel;
using DorraNor.Services.Auth;
using DorraNor.ViewModels.Shift;
#endif

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocketApproval : ContentPage
{
    public string ReadOnly { get; set; }
}
