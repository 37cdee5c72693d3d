namespace DorraNor.Pages.Shift;

using CommunityToolkit.Maui.ApplicationModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices;
using NodaTime;
using NodaTime.Text;
using Pages.PopUps;
using DorraNor.API.Communicator;
using DorraNor.API.Communicator.Payload.Account;
using DorraNor.API.Communicator.Payload.Area;
using DorraNor.API.Communicator.Payload.Employee;
using DorraNor.API.Communicator.Payload.Shift;
using DorraNor.Domain;

/// <summary>
/// Xaml to show details about a specific shift
/// </summary>
[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
}
