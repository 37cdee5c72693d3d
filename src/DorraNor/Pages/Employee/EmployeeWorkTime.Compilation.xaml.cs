using CommunityToolkit.Maui.Alerts;
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EmployeeWorkTime : ContentPage
{
}
