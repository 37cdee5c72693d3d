using CommunityToolkit.Maui.Alerts;
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EmployeeWorkTime : ContentPage
{
    /// <summary>
    /// Code-behind only loads XAML; page behavior lives elsewhere.
    /// </summary>
    public EmployeeWorkTime()
    {
        // Must run first so named XAML elements exist before use.
        InitializeComponent();
    }
}
