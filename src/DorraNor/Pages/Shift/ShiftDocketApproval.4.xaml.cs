using CommunityToolkit.Maui.Extensions;
using DorraNor.Extensions;
using System.ComponentModel;
using DorraNor.Interfaces.Azure;
using DorraNor.Interfaces.Location;
using DorraNor.Interfaces.Photo;
using DorraNor.Interfaces.SecureStorage;
using DorraNor.Interfaces.Timesheet;
using DorraNor.Messages.Shift.Docket;
using DorraNor.ViewModels;
using DorraNor.ViewModels.Compliance.ShiftPreparation.ShiftReport;
using DorraNor.ViewModels.Shift.Docket;
using DorraNor.ViewModels.Timesheet;
using Button = Microsoft.Maui.Controls.Button;
using DataTemplate = Microsoft.Maui.Controls.DataTemplate;
using ListView = Microsoft.Maui.Controls.ListView;
using View = Microsoft.Maui.Controls.View;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketApprovalViewModel.ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(ShiftDocketApprovalViewModel.ReadOnly), "readOnly")]
[QueryProperty(nameof(ShiftDocketApprovalViewModel.IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocketApproval : ContentPage
    {
}
