using DorraNor.Utils;
using DorraNor.Utils.ControlHelpers;
using CommunityToolkit.Maui.Views;
using DorraNor.ViewModels.ChatPage;
using DorraNor.ViewModels.Equipment;
using DorraNor.ViewModels.Shift;
using PopupForEquipment = DorraNor.Pages.Shift.PopupViews.AddEditEquipment;
using PopupForEquipmentView = DorraNor.Pages.Shift.PopupViews.EquipmentDetail;
using PopupForShiftEmployeeDetail = DorraNor.Pages.Shift.PopupViews.ShiftEmployeeDetail;
using PopupForArrowboard = DorraNor.Pages.Shift.PopupViews.AddEditArrowBoard;
using ContextMenuHelper = DorraNor.Utils.ControlHelpers.ContextMenuHelper;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Extensions;
using System.Numerics;
using DorraNor.ViewModels.Shared;
using DorraNor.Models.Shift;
using DorraNor.Pages.ChatPages.ChatPopupViews;
using DorraNor.Models.Media;
using DorraNor.Pages.Documents;
using DorraNor.ViewModels.Document;
using DorraNor.Pages.Shift.PopupViews;
using DorraNor.Utils.ControlHelpers.Swipeview;

namespace DorraNor.Pages.Shift;

[QueryProperty("ShiftId", "shiftId")]
[QueryProperty("ShiftEmployeeId", "shiftEmployeeId")]
[QueryProperty("ReadOnly", "readOnly")]
public partial class ShiftDetails : ContentPage
{
}
