/*
 * Shows a PDF file from disk in a Syncfusion viewer with its toolbars hidden, and frees the
 * document and its file stream when the page disappears.
 */
using Syncfusion.Maui.PdfViewer;
using DorraNor.Services;


namespace DorraNor.Pages.Core;
public partial class PDFViewer
{
    /// <summary>
    /// Holds the open file stream while the viewer shows it; the setter raises a change
    /// notification only when a different stream is assigned.
    /// </summary>
    FileStream PDFDocumentStream
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    } = null!;
    public PDFViewer()
    {
        InitializeComponent();
        Shell.SetNavBarIsVisible(this, false);

        sfPdfViewer.ShowToolbars = false;
    }
    public void LoadPDF(string filePath)
    {
        try
        {
            // Releases the previously loaded file before opening a new one, ignoring any disposal
            // error.
            PDFDocumentStream?.Dispose();
        }
        catch
        {
        }
        PDFDocumentStream = null!;
        try
        {
            PDFDocumentStream = File.OpenRead(filePath);
            PDFDocumentStream.Seek(0, SeekOrigin.Begin);
            sfPdfViewer.LoadDocument(PDFDocumentStream, null, FlattenOptions.None);
        }
        catch (Exception ex)
        {
            // Any failure to open or load the file is shown as text in the page label instead of
            // being thrown.
            lblMessage.Text = "Failed to load file, Please try again. " + ex.Message;
            lblMessage.IsVisible = true;
        }
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        try
        {
            sfPdfViewer?.UnloadDocument();
            sfPdfViewer = null!;
            PDFDocumentStream?.Dispose();
            PDFDocumentStream = null!;
        }
        catch
        {
        }
    }
    async void btnClose_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Navigation errors are swallowed so the async void handler never throws.
            await NavigationService.NavigateTo("..");
        }
        catch
        {
        }
    }
}
