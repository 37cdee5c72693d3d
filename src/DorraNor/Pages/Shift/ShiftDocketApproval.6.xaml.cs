using DorraNor.ViewModels.Shift;
namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocketApproval : ContentPage
{
	public ShiftDocketApproval()
	{
		// Must run first: it builds the XAML tree and sets BindingContext to pageViewModel.
		InitializeComponent();
	}
}
