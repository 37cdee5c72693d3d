/*
 * Backs a page that lists documents from its own view model, filters them by name as search text
 * changes, and offers actions per document through an action sheet. Each handler casts
 * BindingContext back to the view model created in the constructor.
 */
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

public partial class DocumentWallet : ContentPage
{
	public DocumentWallet()
	{
		InitializeComponent();

		BindingContext = new DocumentWalletViewModel();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		DocumentWalletViewModel vm = (BindingContext as DocumentWalletViewModel)!;

		// When the flag is false, this appearance skips loading and only sets it, so the next
		// appearance reloads.
		if (vm.LoadOnAppearing)
			vm.OnLoad();
		else
			vm.LoadOnAppearing = true;
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();

	}

	private void sbDocument_TextChanged(object sender, TextChangedEventArgs e)
	{
		if (e.OldTextValue != e.NewTextValue)
		{
			DocumentWalletViewModel vm = (BindingContext as DocumentWalletViewModel)!;

			// Empty search text restores the full source list.
			if (string.IsNullOrEmpty(e.NewTextValue))
				vm.Documents.ReplaceRange(vm.SourceDocuments);
			else
			{
				// Both sides are lowercased for a case-insensitive match, and unnamed documents
				// never match.
				var searchText = e.NewTextValue.ToLower();
				var filtered = vm.SourceDocuments.Where(d =>
					!string.IsNullOrEmpty(d.Name) &&
					d.Name.ToLower().Contains(searchText));

				vm.Documents.ReplaceRange(filtered);
			}
		}
	}

	private async void btnDocumentAction_Clicked(object sender, EventArgs e)
	{
		var document = (sender as Button)!.CommandParameter as RennoNia.Models.Core.DocumentItem;
		if (document != null)
		{
			var vm = BindingContext as DocumentWalletViewModel;
			// The switch below matches these captions literally, so they must stay identical;
			// Cancel or dismissal falls to default.
			var r = await Shell.Current.DisplayActionSheet(document.Name ?? "", "Cancel", null, "View", "View in external app", "Download");
			switch (r)
			{
				case "View":
					// Each command receives the document's name, not the item itself.
					vm!.ViewDocumentCommand?.Execute(document.Name);
					break;

				case "View in external app":
					vm!.OpenDocumentInAppCommand?.Execute(document.Name);
					break;

				case "Download":
					vm!.SaveDocumentCommand?.Execute(document.Name);
					break;

				default:
					break;
			}
		}
	}
}
