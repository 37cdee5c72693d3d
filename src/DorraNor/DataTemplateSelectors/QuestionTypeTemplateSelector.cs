using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.ViewModels.Checklist;

namespace DorraNor.DataTemplateSelectors;

/// <summary>
/// Template selector.
/// </summary>
public class QuestionTypeTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Gets or sets the default template.
    /// </summary>
    public DataTemplate DefaultTemplate { get; set; }

    /// <summary>
    /// Gets or sets the text template.
    /// </summary>
    public DataTemplate TextTemplate { get; set; }

    /// <summary>
    /// Gets or sets the editor template.
    /// </summary>
    public DataTemplate EditorTemplate { get; set; }

    /// <summary>
    /// Gets or sets the number template.
    /// </summary>
    public DataTemplate NumberTemplate { get; set; }

    /// <summary>
    /// Gets or sets the date template.
    /// </summary>
    public DataTemplate DateTemplate { get; set; }

    /// <summary>
    /// Gets or sets the time template.
    /// </summary>
    public DataTemplate TimeTemplate { get; set; }

    /// <summary>
    /// Gets or sets the tick template.
    /// </summary>
    public DataTemplate TickTemplate { get; set; }

    /// <summary>
    /// Gets or sets the tick boxes template.
    /// </summary>
    public DataTemplate TickBoxesTemplate { get; set; }

    /// <summary>
    /// Gets or sets the option buttons template.
    /// </summary>
    public DataTemplate OptionButtonsTemplate { get; set; }

    /// <summary>
    /// Gets or sets the drop down list template.
    /// </summary>
    public DataTemplate DropDownListTemplate { get; set; }

    /// <summary>
    /// Gets or sets the signature template.
    /// </summary>
    public DataTemplate SignatureTemplate { get; set; }

    /// <summary>
    /// Gets or sets the drawing template.
    /// </summary>
    public DataTemplate DrawingTemplate { get; set; }

    /// <summary>
    /// Gets or sets the unique id template.
    /// </summary>
    public DataTemplate UniqueIdTemplate { get; set; }

    /// <summary>
    /// Gets or sets the document template.
    /// </summary>
    public DataTemplate DocumentTemplate { get; set; }

    /// <inheritdoc/>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Types with no case in the switch below keep DefaultTemplate, so adding a DataTypes
        // member needs a new case here.
        DataTemplate selectedTemplate = this.DefaultTemplate;

        // Only ChecklistAnswerViewModel items are accepted; any other item type makes the cast
        // throw.
        ChecklistAnswerViewModel answerViewModel = (ChecklistAnswerViewModel)item;

        // ChecklistAnswerTypeId must be set before the item is shown; a null value throws at the
        // forced access.
        DataTypes dataTypes = EnumExtensions.ToEnumValue<DataTypes>(answerViewModel.ChecklistAnswerTypeId!.Value);

        switch (dataTypes)
        {
            case DataTypes.Text:
                selectedTemplate = this.TextTemplate;
                break;
            // Multi-line text uses an editor instead of the single-line text template.
            case DataTypes.TextMultiLine:
                selectedTemplate = this.EditorTemplate;
                break;
            case DataTypes.Number:
                selectedTemplate = this.NumberTemplate;
                break;
            case DataTypes.Date:
                selectedTemplate = this.DateTemplate;
                break;
            case DataTypes.Time:
                selectedTemplate = this.TimeTemplate;
                break;
            // A single tick box and multi-select tick boxes are different types with different
            // templates.
            case DataTypes.Tickbox:
                selectedTemplate = this.TickTemplate;
                break;
            case DataTypes.MultiSelectTickBoxes:
                selectedTemplate = this.TickBoxesTemplate;
                break;
            case DataTypes.OptionButtons:
                selectedTemplate = this.OptionButtonsTemplate;
                break;
            case DataTypes.DropDownList:
                selectedTemplate = this.DropDownListTemplate;
                break;
            case DataTypes.Signature:
                selectedTemplate = this.SignatureTemplate;
                break;
            case DataTypes.Drawing:
                selectedTemplate = this.DrawingTemplate;
                break;
            case DataTypes.UniqueId:
                selectedTemplate = this.UniqueIdTemplate;
                break;
            case DataTypes.Document:
                selectedTemplate = this.DocumentTemplate;
                break;
        }

        return selectedTemplate;
    }
}
