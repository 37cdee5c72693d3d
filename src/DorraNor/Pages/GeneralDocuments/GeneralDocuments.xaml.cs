/*
 * Code-behind for a documents page: it creates its view model, reloads it on every appearance
 * after the first skipped one, filters the shown list by the search text, and offers per-document
 * actions in an action sheet that pass the document name to view model commands.
 */
using DorraNor.Resources.Fonts;
using DorraNor.ViewModels.GeneralDocuments;

namespace DorraNor.Pages.GeneralDocuments;

public partial class GeneralDocuments : ContentPage
{
    public GeneralDocuments()
    {
        InitializeComponent();
        BindingContext = new GeneralDocumentsViewModel();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        var viewModel = BindingContext as GeneralDocumentsViewModel;

        // While the flag is false, this appearance skips OnLoad and only sets the flag, so each
        // later appearance reloads.
        if (viewModel.LoadOnAppearing)
        {
            viewModel.OnLoad();
        }
        else
        {
            viewModel.LoadOnAppearing = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private void sbDocument_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (e.OldTextValue != e.NewTextValue)
        {
            var viewModel = BindingContext as GeneralDocumentsViewModel;

            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                // An empty search restores the full source list.
                viewModel.Documents.ReplaceRange(viewModel.SourceDocuments);
            }
            else
            {
                var searchText = e.NewTextValue.ToLower();
                // Case-insensitive substring match on Name that leaves out documents with null or
                // empty names, e.g. "rep" matches "Report.pdf".
                var searchResult = viewModel.SourceDocuments.Where(d => !string.IsNullOrEmpty(d.Name) && d.Name.ToLower().Contains(searchText));

                viewModel.Documents.ReplaceRange(searchResult);
            }
        }
    }

    private async void btnDocumentAction_Clicked(object sender, EventArgs e)
    {
        var btnDocumentAction = (sender as Button);
        var document = btnDocumentAction.CommandParameter as RennoNia.Models.Core.DocumentItem;

        if (document != null)
        {
            var vm = BindingContext as GeneralDocumentsViewModel;

            var result = await Shell.Current.DisplayActionSheet(document.Name ?? "", "Cancel", null,
                "View", "View in external app", "Download");

            // Choosing Cancel matches no case, so no command runs.
            switch (result)
            {
                case "View":
                    vm.ViewDocumentCommand?.Execute(document.Name);
                    break;
                case "View in external app":
                    vm.OpenDocumentInAppCommand?.Execute(document.Name);
                    break;
                case "Download":
                    vm.SaveDocumentCommand?.Execute(document.Name);
                    break;
            }
        }
    }
}
