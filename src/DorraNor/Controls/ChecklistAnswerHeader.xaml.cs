/*
 * When the description image is tapped, passes the bound view model's description image URL to its
 * OpenDocument method.
 */
using Microsoft.Extensions.Primitives;
using Syncfusion.Maui.PdfViewer;

namespace DorraNor.Controls;

public partial class ChecklistAnswerHeader : ContentView
{
    public ChecklistAnswerHeader()
	{
		InitializeComponent();
	}

	async void imgDescriptionImage_Tapped(object sender, TappedEventArgs e)
	{
		// The BindingContext must be a ChecklistAnswerViewModel; any other context makes vm null
		// and the next call throws.
		var vm = (BindingContext as ViewModels.Checklist.ChecklistAnswerViewModel)!;
		await vm.OpenDocument(vm.DescriptionImageUrl);
	}
}
