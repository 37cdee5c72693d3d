using CommunityToolkit.Maui.Extensions;
using RennoNia.Models;
using RennoNia.Models.Employee;
using RennoNia.Models.Location;
using DorraNor.Services;
using static RennoNia.Models.Employee.EmployeeWorkTimeItem;
using static RennoNia.Models.Location.LocationItem;

namespace DorraNor.Pages.Employee;

using RennoNia.Services.Employee;

public partial class EmployeeWorkTime : ContentPage
{
}
