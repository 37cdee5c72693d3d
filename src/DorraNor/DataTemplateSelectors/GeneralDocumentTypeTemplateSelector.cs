using RennoNia.Models.Core;

namespace DorraNor.DataTemplateSelectors;

/// <summary>
/// Document template selector.
/// </summary>
public class GeneralDocumentTypeTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Gets or sets the folder template.
    /// </summary>
    public DataTemplate FolderTemplate { get; set; }

    /// <summary>
    /// Gets or sets the file template.
    /// </summary>
    public DataTemplate FileTemplate { get; set; }

    /// <inheritdoc/>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        DataTemplate documentTemplate;

        // The direct cast throws if the bound item is not a DocumentItem, so only lists of
        // DocumentItem may use this selector.
        DocumentItem documentItem = (DocumentItem)item;

        // Every item is either a folder or a file; there is no third template.
        if (documentItem.IsFolder)
        {
            documentTemplate = this.FolderTemplate;
        }
        else
        {
            documentTemplate = this.FileTemplate;
        }

        return documentTemplate;
    }
}
