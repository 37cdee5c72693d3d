/*
 * Holds the state of one checklist answer for data binding. Update loads it from a
 * ChecklistAnswerModel, and GetData writes it back. One Validatable wrapper exists per answer
 * kind, and the answer type decides which wrapper receives and supplies the stored value. When a
 * hooked value changes, AnswerValueChanged asks dependent answers and other sections to re-run
 * SetVisibility, which compares the controlling answer's GetAnswerValueAsString with an expected
 * value and then rebuilds validation rules. Photos are captured or picked, shrunk, uploaded and
 * then added to AnswerPhotos, while question documents are downloaded to the cache before they are
 * opened.
 */
using CommunityToolkit.Maui.Core;
using MvvmHelpers;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using DorraNor.Services;
using DorraNor.Validations;

namespace DorraNor.ViewModels.Checklist;

/// <summary>
/// View model for one answer on a checklist. It belongs to the section passed to the constructor
/// and reads that section's answers, visibility and edit state. Initialise must run before Update,
/// because Update writes into the Validatable wrappers and collections that Initialise creates.
/// </summary>
public class ChecklistAnswerViewModel : ViewModelBase
{
    /// <summary>
    /// The owning section. The answer reads its Answers list, IsVisible, CanEdit, ChecklistId,
    /// SetBusy and the entry's section list through this reference, so it cannot work without one.
    /// </summary>
    readonly ChecklistSectionViewModel section;
    /// <summary>
    /// Created once per instance in the constructor and used only for the photo upload and document
    /// download controller calls.
    /// </summary>
    readonly ApplicationContext applicationContext;

    public ChecklistAnswerViewModel(ChecklistSectionViewModel section)
    {
        applicationContext = new ApplicationContext();
        this.section = section;
        // Initialise runs here, so every instance already has its wrappers, collections and
        // commands before a caller can reach Update.
        Initialise();
    }

    /// <summary>
    /// These auto-properties are copied from the model in Update and back in GetData and raise no
    /// change notification, so a bound view will not see later assignments to them.
    /// </summary>
    public int? ChecklistAnswerId { get; set; }
    public int? ChecklistSectionId { get; set; }
    public short? SortOrder { get; set; }
    public int? ChecklistTemplateSectionId { get; set; }
    /// <summary>
    /// Identifies this question within the section. SetVisibility and AnswerValueChanged match
    /// other answers' and sections' VisibleQuestionId against it.
    /// </summary>
    public int ChecklistQuestionId { get; set; }
    /// <summary>
    /// Passed as the DocumentRecord when the question's document is downloaded.
    /// </summary>
    public LinkedItem ChecklistQuestion { get; set; }
    public string QuestionText { get; set; }
    public string AdditionalLabel { get; set; }
    public byte? TextLines { get; set; }

    int editorHeight;
    /// <summary>
    /// Set in Update as (TextLines times 25, or 50 when TextLines is null) plus 20. For example, 3
    /// lines give 95 and no value gives 70.
    /// </summary>
    public int EditorHeight
    {
        get => editorHeight;
        set
        {
            if (editorHeight == value)
                return;

            editorHeight = value;
            OnPropertyChanged(nameof(EditorHeight));
        }
    }

    byte? answerTypeId;
    /// <summary>
    /// Converted to DataTypes wherever a branch depends on the answer type. Several methods read
    /// .Value, so Update must set it before UpdateAnswerChoices with items, GetData,
    /// GetAnswerValueAsString, SetValidationRules or ClearValue run, otherwise reading .Value
    /// throws.
    /// </summary>
    public byte? ChecklistAnswerTypeId
    {
        get => answerTypeId;
        set
        {
            if (answerTypeId == value)
                return;

            answerTypeId = value;
            OnPropertyChanged(nameof(ChecklistAnswerTypeId));
        }
    }

    int? multiChoiceId;
    public int? ChecklistMultiChoiceId
    {
        get => multiChoiceId;
        set
        {
            if (multiChoiceId == value)
                return;

            multiChoiceId = value;
            OnPropertyChanged(nameof(ChecklistMultiChoiceId));
        }
    }

    /// <summary>
    /// When VisibleQuestionId is set, this answer is shown only while the section's answer to that
    /// question yields exactly VisibleAnswerValue from GetAnswerValueAsString. When it is null,
    /// SetVisibility shows the answer.
    /// </summary>
    public int? VisibleQuestionId { get; set; }
    public string VisibleAnswerValue { get; set; }
    
    bool isRequired;
    /// <summary>
    /// Read by SetValidationRules to decide whether a required rule is added. Assigning it alone
    /// does not rebuild the rules.
    /// </summary>
    public bool IsRequired
    {
        get => isRequired;
        set
        {
            if (isRequired == value)
                return;

            isRequired = value;
            OnPropertyChanged(nameof(IsRequired));
        }
    }

    /// <summary>
    /// These range settings feed the NumberValidationRule built for Number answers, and
    /// RangeWarning becomes that rule's range error text.
    /// </summary>
    public bool IsRangeRequired { get; set; }
    public decimal? MinimumValue { get; set; }
    public decimal? MaximumValue { get; set; }
    public string RangeWarning { get; set; }
    public bool AllowDecimal { get; set; }
    public bool AllowPhotos { get; set; }
    public bool AllowChecklistCameraRoll { get; set; }
    /// <summary>
    /// RequiredPhotos is the minimum photo count that Validate enforces when AllowPhotos is true.
    /// HasRequiredPhotos in Update is true only for a count above zero, so both null and 0 give
    /// false.
    /// </summary>
    public short? RequiredPhotos { get; set; }
    public bool HasRequiredPhotos { get; set; }
    public string DefaultValue { get; set; }

    bool isVisible;
    /// <summary>
    /// Starts false, so an answer counts as hidden until SetVisibility first runs. While it is
    /// hidden, GetData stores no answer value and clears every choice's Selected flag.
    /// </summary>
    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (isVisible == value)
                return;

            isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    /// <summary>
    /// Each answer kind has its own wrapper. Only the one matching ChecklistAnswerTypeId receives
    /// the loaded value, the change callback and validation rules.
    /// </summary>
    Validatable<string> textValue;
    public Validatable<string> TextValue
    {
        get => textValue;
        set
        {
            if (Equals(textValue, value))
                return;

            textValue = value;
            OnPropertyChanged(nameof(TextValue));
        }
    }

    Validatable<bool> booleanValue;
    public Validatable<bool> BooleanValue
    {
        get => booleanValue;
        set
        {
            if (Equals(booleanValue, value))
                return;

            booleanValue = value;
            OnPropertyChanged(nameof(BooleanValue));
        }
    }

    Validatable<decimal?> numberValue;
    public Validatable<decimal?> NumberValue
    {
        get => numberValue;
        set
        {
            if (Equals(numberValue, value))
                return;

            numberValue = value;
            OnPropertyChanged(nameof(NumberValue));
        }
    }

    Validatable<DateTime?> dateValue;
    public Validatable<DateTime?> DateValue
    {
        get => dateValue;
        set
        {
            if (Equals(dateValue, value))
                return;

            dateValue = value;
            OnPropertyChanged(nameof(DateValue));
        }
    }

    Validatable<TimeSpan?> timeValue;
    public Validatable<TimeSpan?> TimeValue
    {
        get => timeValue;
        set
        {
            if (Equals(timeValue, value))
                return;

            timeValue = value;
            OnPropertyChanged(nameof(TimeValue));
        }
    }

    Validatable<byte[]> signature;
    public Validatable<byte[]> Signature
    {
        get => signature;
        set
        {
            if (Equals(signature, value))
                return;

            signature = value;
            OnPropertyChanged(nameof(Signature));
        }
    }

    ObservableRangeCollection<IDrawingLine> signatureLines;
    public ObservableRangeCollection<IDrawingLine> SignatureLines
    {
        get => signatureLines;
        set
        {
            if (Equals(signatureLines, value))
                return;

            signatureLines = value;
            OnPropertyChanged(nameof(SignatureLines));
        }
    }

    /// <summary>
    /// Stored in the model's Answer text for signature answers, next to the image bytes in
    /// AnswerBinary.
    /// </summary>
    string signatoryName;
    public string SignatoryName
    {
        get => signatoryName;
        set
        {
            if (string.Equals(signatoryName, value))
                return;

            signatoryName = value;
            OnPropertyChanged(nameof(SignatoryName));
        }
    }

    string drawingStorageUrl;
    /// <summary>
    /// This setter has no equality check, so every assignment, including the one in each Update,
    /// raises notifications for both this property and DrawingDisplayUrl.
    /// </summary>
    public string DrawingStorageUrl
    {
        get => drawingStorageUrl;
        set
        {
            drawingStorageUrl = value;
            OnPropertyChanged(nameof(DrawingDisplayUrl));
            OnPropertyChanged(nameof(DrawingStorageUrl));
        }
    }

    string questionDrawingStorageUrl;
    public string QuestionDrawingStorageUrl
    {
        get => questionDrawingStorageUrl;
        set
        {
            if (string.Equals(questionDrawingStorageUrl, value))
                return;

            questionDrawingStorageUrl = value;
            // DrawingDisplayUrl is derived from both stored URLs, so a change to either one must
            // notify it as well.
            OnPropertyChanged(nameof(DrawingDisplayUrl));
            OnPropertyChanged(nameof(QuestionDrawingStorageUrl));
        }
    }

    string drawingColor;
    public string DrawingColor
    {
        get => drawingColor;
        set
        {
            if (string.Equals(drawingColor, value))
                return;

            drawingColor = value;
            OnPropertyChanged(nameof(DrawingColor));
        }
    }

    /// <summary>
    /// Prefers the answer's own drawing and falls back to the question's drawing. A non-empty URL
    /// gets a bust query parameter holding the current local time, so the returned string changes
    /// as time passes and a binding sees a new URL. A null or empty URL is returned as it is.
    /// </summary>
    public string DrawingDisplayUrl
    {
        get
        {
            string url = DrawingStorageUrl ?? QuestionDrawingStorageUrl;
            if (!string.IsNullOrEmpty(url))
                url = $"{url}?bust={DateTime.Now}";

            return url;
        }
    }

    string documentFileName;
    public string DocumentFileName
    {
        get => documentFileName;
        set
        {
            if (string.Equals(documentFileName, value))
                return;

            documentFileName = value;
            OnPropertyChanged(nameof(DocumentFileName));
        }
    }

    string descriptionImageUrl;
    public string DescriptionImageUrl
    {
        get => descriptionImageUrl;
        set
        {
            if (string.Equals(descriptionImageUrl, value))
                return;

            descriptionImageUrl = value;
            OnPropertyChanged(nameof(DescriptionImageUrl));
        }
    }

    /// <summary>
    /// Holds the chosen item for DropDownList answers. SetValue takes it from AnswerChoices by
    /// matching Id, so it refers to one of those items.
    /// </summary>
    Validatable<PhraseItemViewModel> selectedChoice;
    public Validatable<PhraseItemViewModel> SelectedChoice
    {
        get => selectedChoice;
        set 
        {
            if (Equals(selectedChoice, value))
                return;

            selectedChoice = value;
            OnPropertyChanged(nameof(SelectedChoice));
        }
    }

    /// <summary>
    /// Wraps one collection created in Initialise. UpdateAnswerChoices replaces its contents
    /// instead of the collection itself, so bindings to AnswerChoices.Value stay attached. Its
    /// items carry the Selected flags for tick-box and option-button answers.
    /// </summary>
    Validatable<ObservableRangeCollection<PhraseItemViewModel>> answerChoices;
    public Validatable<ObservableRangeCollection<PhraseItemViewModel>> AnswerChoices
    {
        get => answerChoices;
        set
        {
            if (Equals(answerChoices, value))
                return;

            answerChoices = value;
            OnPropertyChanged(nameof(AnswerChoices));
        }
    }

    /// <summary>
    /// The CollectionChanged handler attached in Initialise keeps PhotosCount and HasPhotos in
    /// step. Assigning a new collection here would not carry that handler over, so Update refills
    /// the existing one with ReplaceRange.
    /// </summary>
    ObservableRangeCollection<ChecklistAnswerPhotoViewModel> answerPhotos;
    public ObservableRangeCollection<ChecklistAnswerPhotoViewModel> AnswerPhotos
    {
        get => answerPhotos;
        set
        {
            if (Equals(answerPhotos, value))
                return;

            answerPhotos = value;
            OnPropertyChanged(nameof(AnswerPhotos));
        }
    }

    bool hasPhotos;
    public bool HasPhotos
    {
        get => hasPhotos;
        set
        {
            if (hasPhotos == value)
                return;

            hasPhotos = value;
            OnPropertyChanged(nameof(HasPhotos));
        }
    }

    /// <summary>
    /// Set only by AnswerPhotosChanged, from AnswerPhotos.Count.
    /// </summary>
    int photosCount;
    public int PhotosCount
    {
        get => photosCount;
        set
        {
            if (photosCount == value)
                return;

            photosCount = value;
            OnPropertyChanged(nameof(PhotosCount));
        }
    }

    /// <summary>
    /// True only while Update runs. AnswerValueChanged returns early while it is set, so loading
    /// values does not re-evaluate the visibility of other answers and sections.
    /// </summary>
    public bool Updating { get; set; }

    bool canEdit;
    /// <summary>
    /// Copied from the section at the end of each Update; nothing in this class reads the section's
    /// value again afterwards.
    /// </summary>
    public bool CanEdit
    {
        get => canEdit;
        set
        {
            if (canEdit == value)
                return;

            canEdit = value;
            OnPropertyChanged(nameof(CanEdit));
        }
    }

    ICommand startCameraCommand;
    public ICommand StartCameraCommand
    {
        get => startCameraCommand;
        set
        {
            if (Equals(startCameraCommand, value))
                return;

            startCameraCommand = value;
            OnPropertyChanged(nameof(StartCameraCommand));
        }
    }

    ICommand pickPictureCommand;
    public ICommand PickPictureCommand
    {
        get => pickPictureCommand;
        set
        {
            if (Equals(pickPictureCommand, value))
                return;

            pickPictureCommand = value;
            OnPropertyChanged(nameof(PickPictureCommand));
        }
    }

    ICommand clearAnswerValueCommand;
    public ICommand ClearAnswerValueCommand
    {
        get => clearAnswerValueCommand;
        set
        {
            if (Equals(clearAnswerValueCommand, value))
                return;

            clearAnswerValueCommand = value;
            OnPropertyChanged(nameof(ClearAnswerValueCommand));
        }
    }

    ICommand loadChecklistQuestionDocumentCommand;
    public ICommand LoadChecklistQuestionDocumentCommand
    {
        get => loadChecklistQuestionDocumentCommand;
        set
        {
            if (Equals(loadChecklistQuestionDocumentCommand, value))
                return;

            loadChecklistQuestionDocumentCommand = value;
            OnPropertyChanged(nameof(LoadChecklistQuestionDocumentCommand));
        }
    }

    ICommand openChecklistQuestionDocumentCommand;
    public ICommand OpenChecklistQuestionDocumentCommand
    {
        get => openChecklistQuestionDocumentCommand;
        set
        {
            if (Equals(openChecklistQuestionDocumentCommand, value))
                return;

            openChecklistQuestionDocumentCommand = value;
            OnPropertyChanged(nameof(OpenChecklistQuestionDocumentCommand));
        }
    }

    #region CRUD

    /// <summary>
    /// The order of steps matters here. ChecklistAnswerTypeId is set before UpdateAnswerChoices,
    /// which reads it. The choices are loaded before SetValue, which picks the drop-down selection
    /// out of them. Every step runs inside the Updating flag, so the value callbacks stay silent
    /// throughout.
    /// </summary>
    public void Update(ChecklistAnswerModel model)
    {
        Updating = true;

        ChecklistAnswerId = model.ChecklistAnswerId;
        ChecklistSectionId = model.ChecklistSectionId;
        SortOrder = model.SortOrder;
        ChecklistTemplateSectionId = model.ChecklistTemplateSectionId;
        ChecklistQuestionId = model.ChecklistQuestionId;

        ChecklistQuestion = model.ChecklistQuestion;
        QuestionText = model.QuestionText;
        AdditionalLabel = model.AdditionalLabel;
        TextLines = model.TextLines;
        DrawingStorageUrl = model.DrawingStorageUrl;
        DocumentFileName = model.DocumentFileName;
        // Example: TextLines 4 gives 4 * 25 + 20 = 120; a null TextLines gives 50 + 20 = 70.
        EditorHeight = (model.TextLines == null ? 50 : model.TextLines.Value * 25) + 20;

        ChecklistAnswerTypeId = model.ChecklistAnswerTypeId;
        ChecklistMultiChoiceId = model.ChecklistMultiChoiceId;
        VisibleQuestionId = model.VisibleQuestionId;
        VisibleAnswerValue = model.VisibleAnswerValue;
        IsRequired = model.IsRequired;
        IsRangeRequired = model.IsRangeRequired;
        MinimumValue = model.MinimumValue;
        MaximumValue = model.MaximumValue;
        RangeWarning = model.RangeWarning;
        AllowDecimal = model.AllowDecimal;
        AllowPhotos = model.AllowPhotos;
        AllowChecklistCameraRoll = model.AllowChecklistCameraRoll;
        RequiredPhotos = model.RequiredPhotos;
        // RequiredPhotos null gives 0, so false; 2 gives true.
        HasRequiredPhotos = (model.RequiredPhotos ?? 0) > 0;
        DefaultValue = model.DefaultValue;
        QuestionDrawingStorageUrl = model.QuestionDrawingStorageUrl;
        DrawingColor = model.DrawingColor;
        DescriptionImageUrl = model.DescriptionImageUrl;

        UpdateAnswerChoices(model.AnswerChoices);
        UpdateAnswerPhotos(model.Photos);
        SetValue(model);
        // Edit state is taken from the section at load time.
        CanEdit = section.CanEdit;

        Updating = false;
    }

    /// <summary>
    /// Builds a fresh PhraseItemViewModel for each model and swaps them all in with one
    /// ReplaceRange on the existing collection. A null list empties the choices. Only tick-box and
    /// option-button choices get AnswerValueChanged as their selection callback, because those
    /// types are read from the choices' Selected flags. A drop-down reports its selection through
    /// SelectedChoice instead.
    /// </summary>
    public void UpdateAnswerChoices(List<PhraseItemModel> models)
    {
        var answerChoices = new List<PhraseItemViewModel>();
        if (models != null)
        {
            // Read only when models exist, so a null ChecklistAnswerTypeId throws here only when
            // there is at least a list to load.
            int answerType = ChecklistAnswerTypeId.Value;
            foreach (var model in models)
            {
                var answerChoiceViewModel = new PhraseItemViewModel();
                answerChoiceViewModel.Update(model);
                answerChoices.Add(answerChoiceViewModel);

                switch (answerType.ToEnumValue<DataTypes>())
                {
                    case DataTypes.MultiSelectTickBoxes:
                    case DataTypes.OptionButtons:
                        answerChoiceViewModel.OnSelectionChanged = AnswerValueChanged;
                        break;
                }
            }
        }

        // One ReplaceRange means one collection notification for the whole new list.
        AnswerChoices.Value.ReplaceRange(answerChoices);
    }

    /// <summary>
    /// Same pattern as the choices. ReplaceRange raises CollectionChanged, so AnswerPhotosChanged
    /// recomputes PhotosCount and HasPhotos once the new photos are in; a null list leaves zero
    /// photos.
    /// </summary>
    public void UpdateAnswerPhotos(List<ChecklistAnswerPhotoModel> models)
    {
        var answerPhotos = new List<ChecklistAnswerPhotoViewModel>();
        if(models != null)
        {
            foreach(var photoModel in models)
            {
                var photoViewModel = new ChecklistAnswerPhotoViewModel();
                photoViewModel.Update(photoModel);
                answerPhotos.Add(photoViewModel);
            }
        }
        AnswerPhotos.ReplaceRange(answerPhotos);
    }


    /// <summary>
    /// Builds a new model from the current state. Depending on the answer type, the answer goes
    /// into Answer as text or into ChecklistMultiChoiceAnswerId as a choice id. It is written only
    /// when the answer is visible, so a hidden answer is saved with neither field set.
    /// </summary>
    public ChecklistAnswerModel GetData()
    {
        var model = new ChecklistAnswerModel();

        model.ChecklistAnswerId = ChecklistAnswerId;
        model.ChecklistSectionId = ChecklistSectionId;
        model.SortOrder = SortOrder;
        model.ChecklistTemplateSectionId = ChecklistTemplateSectionId;
        model.ChecklistQuestionId = ChecklistQuestionId;
        model.QuestionText = QuestionText;
        model.AdditionalLabel = AdditionalLabel;
        model.TextLines = TextLines;
        model.DrawingStorageUrl = DrawingStorageUrl;
        model.QuestionDrawingStorageUrl = QuestionDrawingStorageUrl;
        model.DrawingColor = DrawingColor;
        model.ChecklistAnswerTypeId = ChecklistAnswerTypeId;
        model.ChecklistMultiChoiceId = ChecklistMultiChoiceId;
        model.VisibleQuestionId = VisibleQuestionId;
        model.VisibleAnswerValue = VisibleAnswerValue;
        model.IsRequired = IsRequired;
        model.IsRangeRequired = IsRangeRequired;
        model.MinimumValue = MinimumValue;
        model.MaximumValue = MaximumValue;
        model.RangeWarning = RangeWarning;
        model.AllowDecimal = AllowDecimal;
        model.AllowPhotos = AllowPhotos;
        model.AllowChecklistCameraRoll = AllowChecklistCameraRoll;
        model.RequiredPhotos = RequiredPhotos;
        model.DefaultValue = DefaultValue;
        model.DocumentFileName = DocumentFileName;

        // Read before the visibility check, so GetData throws on a null ChecklistAnswerTypeId even
        // for a hidden answer.
        int answerType = ChecklistAnswerTypeId.Value;
        if (IsVisible)
        {
            switch (answerType.ToEnumValue<DataTypes>())
            {
                case DataTypes.Text:
                case DataTypes.TextMultiLine:
                case DataTypes.UniqueId:
                    // UniqueId shares the text wrapper; SetValue loads it there without a change
                    // callback.
                    model.Answer = TextValue.Value;
                    break;
                // For Number, Date and Time, a null value leaves Answer unset instead of writing
                // an empty string. The formatting matches GetAnswerValueAsString.
                case DataTypes.Number:
                    if (NumberValue.Value != null)
                        model.Answer = NumberValue.Value.ToString();
                    break;
                case DataTypes.Date:
                    if (DateValue.Value != null)
                        model.Answer = DateValue.Value.ToDateString();
                    break;
                case DataTypes.Time:
                    if (TimeValue.Value != null)
                        model.Answer = TimeValue.Value.ToTimeString(RennoNia.Models.Constants.TimeSpanFormatHHmm);
                    break;
                case DataTypes.Tickbox:
                    // GetAnswerValueAsString produces the same string, so a VisibleAnswerValue
                    // that depends on a tick box must be written in this numeric form.
                    model.Answer = BooleanValue.Value.ToNumericStringValue();
                    break;
                // Only the first selected choice's Id is stored. Multi-select tick boxes have no
                // case here; their answer travels in the Selected flags of model.AnswerChoices
                // below.
                case DataTypes.OptionButtons:
                    var optionChoice = AnswerChoices.Value.FirstOrDefault(c => c.Selected == true);
                    if (optionChoice != null)
                        model.ChecklistMultiChoiceAnswerId = optionChoice.Id;
                    break;
                case DataTypes.DropDownList:
                    if (SelectedChoice.Value != null)
                        model.ChecklistMultiChoiceAnswerId = SelectedChoice.Value.Id;
                    break;
                // Name goes to Answer and image bytes to AnswerBinary, the same split that
                // SetValue reads back.
                case DataTypes.Signature:
                    model.Answer = SignatoryName;
                    model.AnswerBinary = Signature.Value;
                    break;
            }
        }

        //important all choices are saved in db.
        //so that if the answer type is changed the choices are not removed from database.
        model.AnswerChoices = new();
        // Every choice is written whatever the type or visibility. For a hidden answer each
        // Selected flag is cleared, so no selection is stored for it.
        foreach (var item in AnswerChoices.Value)
        {
            var choice = item.GetData();
            if (IsVisible == false)
                choice.Selected = false;

            model.AnswerChoices.Add(choice);
        }

        // Photos are copied whether or not the answer is visible.
        model.Photos = new();
        foreach (var item in AnswerPhotos)
        {
            model.Photos.Add(item.GetData());
        }

        return model;
    }

    #endregion CRUD

    /// <summary>
    /// Shows the answer unless VisibleQuestionId names an answer in this section whose current text
    /// differs from VisibleAnswerValue. The match is exact and case-sensitive: a multi-select
    /// controller with "A" and "B" selected gives "A,B", which matches only "A,B". If no answer in
    /// the section has that question id, the result is visible.
    /// </summary>
    public void SetVisibility()
    {
        bool visible = true;
        if (VisibleQuestionId != null)
        {
            // SingleOrDefault throws if two answers in the section share the controlling question
            // id.
            var answer = section.Answers.SingleOrDefault(a => a.ChecklistQuestionId == VisibleQuestionId);
            if (answer != null)
                visible = answer.GetAnswerValueAsString() == VisibleAnswerValue;
        }

        // Rules are rebuilt only on a real change. A newly hidden answer drops its required rules
        // and a newly shown one gets them back, while an unchanged state leaves the rules as they
        // were.
        if (visible != IsVisible)
        {
            IsVisible = visible;
            SetValidationRules();
        }
    }

    /// <summary>
    /// Runs the base validation first. It adds the photo minimum only if that passed, both the
    /// answer and its section are visible, photos are allowed and RequiredPhotos is set. With
    /// RequiredPhotos 2 and one photo, it sets "Minimum 2 photos are required." and returns false.
    /// A RequiredPhotos of 0 cannot fail, because Count is never below zero.
    /// </summary>
    public override bool Validate()
    {
        bool validate = base.Validate();
        if (validate && IsVisible && section.IsVisible && AllowPhotos)
        {
            if (RequiredPhotos != null)
            {
                if (AnswerPhotos == null || AnswerPhotos.Count < RequiredPhotos.Value)
                {
                    SetMessage($"Minimum {RequiredPhotos.Value} photos are required.", true);
                    validate = false;
                }
            }
        }

        return validate;
    }

    /// <summary>
    /// Produces the text that SetVisibility compares. Text types return the raw value, and number,
    /// date and time use the same formatting as GetData. Choice-based types return choice Values
    /// rather than the Ids that GetData stores. No selection, an empty choice Value, and the
    /// Signature, Drawing, UniqueId and Document types all give null.
    /// </summary>
    public string GetAnswerValueAsString()
    {
        string answerValue = null;
        switch (((int)ChecklistAnswerTypeId.Value).ToEnumValue<DataTypes>())
        {
            case DataTypes.Text:
            case DataTypes.TextMultiLine:
                answerValue = TextValue.Value;
                break;
            case DataTypes.Number:
                if (NumberValue.Value != null)
                    answerValue = NumberValue.Value.ToString();
                break;
            case DataTypes.Date:
                if (DateValue.Value != null)
                    answerValue = DateValue.Value.ToDateString();
                break;
            case DataTypes.Time:
                if (TimeValue.Value != null)
                    answerValue = TimeValue.Value.ToTimeString(RennoNia.Models.Constants.TimeSpanFormatHHmm);
                break;
            case DataTypes.Tickbox:
                answerValue = BooleanValue.Value.ToNumericStringValue();
                break;
            case DataTypes.MultiSelectTickBoxes:
                // Joins the Value of each selected choice with commas, in collection order. For
                // example, A selected, B not and C selected give "A,C".
                foreach (var choice in AnswerChoices.Value)
                {
                    if (choice.Selected)
                    {
                        if (string.IsNullOrEmpty(answerValue))
                            answerValue = choice.Value;
                        else
                            answerValue = $"{answerValue},{choice.Value}";
                    }
                }

                break;
            case DataTypes.OptionButtons:
                var optionChoice = AnswerChoices.Value.FirstOrDefault(c => c.Selected == true);
                // The first selected option is used; an empty Value is treated the same as no
                // selection.
                if (optionChoice != null && !string.IsNullOrEmpty(optionChoice.Value))
                    answerValue = optionChoice.Value;

                break;
            case DataTypes.DropDownList:
                if (SelectedChoice.Value != null && !string.IsNullOrEmpty(SelectedChoice.Value.Value))
                    answerValue = SelectedChoice.Value.Value;

                break;
            case DataTypes.Signature:
                break;
            case DataTypes.Drawing:
                break;
            case DataTypes.UniqueId:
                break;
            case DataTypes.Document:
                break;
        }
        return answerValue;
    }

    /// <summary>
    /// Clears the rules of all eight wrappers first, so repeated calls never stack duplicates. It
    /// then adds rules only to the wrapper for the answer type, and only while both the answer and
    /// its section are visible, so hidden answers carry no rules at all.
    /// </summary>
    public void SetValidationRules()
    {
        TextValue.ClearValidationRules();
        BooleanValue.ClearValidationRules();
        NumberValue.ClearValidationRules();
        DateValue.ClearValidationRules();
        TimeValue.ClearValidationRules();
        Signature.ClearValidationRules();
        SelectedChoice.ClearValidationRules();
        AnswerChoices.ClearValidationRules();

        if (IsVisible && section.IsVisible)
        {
            switch (((int)ChecklistAnswerTypeId.Value).ToEnumValue<DataTypes>())
            {
                // A Validatable<bool> always holds true or false, so a tick box gets no rule.
                case DataTypes.Tickbox:
                    break;
                case DataTypes.Text:
                case DataTypes.TextMultiLine:
                    if (IsRequired)
                        TextValue.ValidationRules.Add(new RequiredValidationRule<string>
                        {
                            DataType = DataTypes.Text,
                            Error = "Answer is required.",
                        });
                    break;
                case DataTypes.Number:
                    if (IsRequired)
                        NumberValue.ValidationRules.Add(new RequiredValidationRule<decimal?>
                        {
                            DataType = DataTypes.Number,
                            Error = "Answer is required.",
                        });

                    // Number answers get this rule whether or not they are required, so an entered
                    // value must still be a valid number. Range checking inside the rule follows
                    // IsRangeRequired, MinimumValue and MaximumValue, with RangeWarning as its
                    // message.
                    NumberValue.ValidationRules.Add(new NumberValidationRule<decimal?>
                    {
                        DataType = DataTypes.Number,
                        AllowDecimal = AllowDecimal,
                        ValidateRange = IsRangeRequired,
                        MinValue = MinimumValue,
                        MaxValue = MaximumValue,
                        RangeError = RangeWarning,
                        Error = "Invalid number value.",
                    });
                    break;
                case DataTypes.Date:
                    if (IsRequired)
                        DateValue.ValidationRules.Add(new RequiredValidationRule<DateTime?>
                        {
                            DataType = DataTypes.Date,
                            Error = "Answer is required.",
                        });
                    break;
                case DataTypes.Time:
                    if (IsRequired)
                        TimeValue.ValidationRules.Add(new RequiredValidationRule<TimeSpan?>
                        {
                            DataType = DataTypes.Time,
                            Error = "Answer is required.",
                        });
                    break;
                // Multi-select and option buttons both validate the whole choice collection; the
                // two rules differ in their DataType and message.
                case DataTypes.MultiSelectTickBoxes:
                    if (IsRequired)
                        AnswerChoices.ValidationRules.Add(new RequiredValidationRule<ObservableRangeCollection<PhraseItemViewModel>>
                        {
                            DataType = DataTypes.MultiSelectTickBoxes,
                            Error = "Selection of at least one option is required.",
                        });
                    break;
                case DataTypes.OptionButtons:
                    if (IsRequired)
                        AnswerChoices.ValidationRules.Add(new RequiredValidationRule<ObservableRangeCollection<PhraseItemViewModel>>
                        {
                            DataType = DataTypes.OptionButtons,
                            Error = "Option selection is required.",
                        });
                    break;
                case DataTypes.DropDownList:
                    if (IsRequired)
                        SelectedChoice.ValidationRules.Add(new RequiredValidationRule<PhraseItemViewModel>
                        {
                            DataType = DataTypes.DropDownList,
                            Error = "Item selection is required.",
                        });
                    break;
                // The rule checks the signature bytes; SignatoryName is not validated.
                case DataTypes.Signature:
                    if (IsRequired)
                        Signature.ValidationRules.Add(new RequiredValidationRule<byte[]>
                        {
                            DataType = DataTypes.Signature,
                            Error = "Signature is required.",
                        });
                    break;
            }
        }
    }

    #region Private

    /// <summary>
    /// Creates the wrappers and registers the eight validatable ones in the inherited Validatables
    /// list. AnswerChoices starts with an empty collection, so later code uses AnswerChoices.Value
    /// without null checks. The photo handler is attached before any photo is added, so the count
    /// is correct from the first change.
    /// </summary>
    void Initialise()
    {
        TextValue = new();
        BooleanValue = new();
        NumberValue = new();
        DateValue = new();
        TimeValue = new();
        Signature = new();
        SelectedChoice = new();
        AnswerChoices = new() { Value = new() };
        SignatureLines = new();
        Validatables.Add(TextValue);
        Validatables.Add(BooleanValue);
        Validatables.Add(NumberValue);
        Validatables.Add(DateValue);
        Validatables.Add(TimeValue);
        Validatables.Add(Signature);
        Validatables.Add(SelectedChoice);
        Validatables.Add(AnswerChoices);
        AnswerPhotos = new();
        AnswerPhotos.CollectionChanged += AnswerPhotosChanged;
        RegisterCommands();
    }

    /// <summary>
    /// Recomputes from Count for every kind of change. Three photos give PhotosCount 3 and
    /// HasPhotos true, and clearing them gives 0 and false.
    /// </summary>
    void AnswerPhotosChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        int count = AnswerPhotos.Count;
        PhotosCount = count;
        HasPhotos = count > 0;
    }

    /// <summary>
    /// Loads the stored answer into the wrapper for the answer type and attaches AnswerValueChanged
    /// as that wrapper's change callback. Update's Updating flag keeps the callback silent during
    /// loading. UniqueId gets no callback, so editing it does not re-evaluate visibility. It reads
    /// the type from the model, which Update has already copied to the property.
    /// </summary>
    void SetValue(ChecklistAnswerModel model)
    {
        switch (((int)model.ChecklistAnswerTypeId.Value).ToEnumValue<DataTypes>())
        {
            
            case DataTypes.Text:
            case DataTypes.TextMultiLine:
                TextValue.Value = model.Answer;
                TextValue.OnValueChanged = AnswerValueChanged;
                break;
            case DataTypes.UniqueId:
                TextValue.Value = model.Answer;
                break;
            case DataTypes.Number:
                // A null or unparsable answer leaves NumberValue as it was. TryParse uses the
                // current culture.
                if (decimal.TryParse(model.Answer, out decimal number))
                {
                    NumberValue.Value = number;
                }
                NumberValue.OnValueChanged = AnswerValueChanged;
                break;
            case DataTypes.Date:
                // Date and time text is converted by the shared extension methods, which GetData
                // mirrors when writing back.
                DateValue.Value = model.Answer.ToDateTime();
                DateValue.OnValueChanged = AnswerValueChanged;
                break;
            case DataTypes.Time:
                TimeValue.Value = model.Answer.ToTimeSpan();
                TimeValue.OnValueChanged = AnswerValueChanged;
                break;
            case DataTypes.Tickbox:
                BooleanValue.Value = model.Answer.ToBooleanValue();
                BooleanValue.OnValueChanged = AnswerValueChanged;
                break;
            // These types keep their state in the choices, whose OnSelectionChanged callbacks were
            // set in UpdateAnswerChoices. The collection wrapper's callback is attached as well.
            case DataTypes.MultiSelectTickBoxes:
            case DataTypes.OptionButtons:
                AnswerChoices.OnValueChanged = AnswerValueChanged;
                break;
            case DataTypes.DropDownList:
                // Matched by Id against ChecklistMultiChoiceAnswerId. If no item matches, the
                // selection is null.
                SelectedChoice.Value = AnswerChoices.Value.FirstOrDefault(c => c.Id == model.ChecklistMultiChoiceAnswerId);
                SelectedChoice.OnValueChanged = AnswerValueChanged;
                break;
            case DataTypes.Signature:
                SignatoryName = model.Answer;
                Signature.Value = model.AnswerBinary;
                Signature.OnValueChanged = AnswerValueChanged;
                break;
        }
    }

    /// <summary>
    /// Backs the clear command. Only Date and Time answers are reset to null; any other type is
    /// left untouched.
    /// </summary>
    void ClearValue()
    {
        switch (((int)ChecklistAnswerTypeId.Value).ToEnumValue<DataTypes>())
        {
            case DataTypes.Date:
                DateValue.Value = null;
                break;
            case DataTypes.Time:
                TimeValue.Value = null;
                break;
        }
    }

    /// <summary>
    /// Only direct dependents are re-evaluated: answers in this section that name this question,
    /// then sections that name it. SetVisibility does not call back into this method. Each query is
    /// copied with ToList before any SetVisibility call runs.
    /// </summary>
    void AnswerValueChanged()
    {
        if (Updating)
            return;

        //answer updated
        //update visibility of the questions depending on this answer
        {
            foreach (var item in section.Answers
                .Where(a => a.VisibleQuestionId == ChecklistQuestionId)
                .ToList())
            {
                item.SetVisibility();
            }
        }

        //answer updated
        //update visibility of the sections - except current section
        {
            // Sections are compared by ChecklistSectionId, so the section holding this answer is
            // skipped.
            foreach (var item in section.checklistEntryViewModel.CheckListSections
                .Where(c => c.VisibleQuestionId == ChecklistQuestionId && c.ChecklistSectionId != ChecklistSectionId)
                .ToList())
            {
                item.SetVisibility();
            }
        }
    }

    /// <summary>
    /// Clears any earlier message and then requires a network connection, because the photo is
    /// uploaded straight away. On a device without capture support it returns with no message. A
    /// cancelled capture, or a result without a path, shows "Failed to capture photo.". Any
    /// exception from capture, resizing or upload becomes the message text.
    /// </summary>
    async Task StartCamera()
    {
        try
        {
            ClearMessage();
            if (IsConnected)
            {
                if (MediaPicker.IsCaptureSupported)
                {
                    FileResult result = await MediaPicker.CapturePhotoAsync();
                    if (result != null && !string.IsNullOrEmpty(result.FullPath))
                    {
                        var stream = await GetFileResultStream(result);
                        if (stream != null)
                        {
                            // Rewinds so the upload reads the image from its first byte.
                            stream.Seek(0, SeekOrigin.Begin);
                            await UploadChecklistPhoto(stream);
                        }
                    }
                    else
                    {
                        SetMessage("Failed to capture photo.", true);
                    }
                }
            }
            else
            {
                SetMessage("Network connection required to store photo.", true);
            }
        }
        catch (Exception ex)
        {
            SetMessage(ex.Message, true);
        }
    }

    /// <summary>
    /// Same flow as StartCamera, but from the photo library. Cancelling the picker also shows the
    /// capture failure message.
    /// </summary>
    async Task PickPicture()
    {
        try
        {
            ClearMessage();
            if (IsConnected)
            {
                // Picking from the library needs no camera.
                FileResult result = await MediaPicker.PickPhotoAsync();
                if (result != null && !string.IsNullOrEmpty(result.FullPath))
                {
                    var stream = await GetFileResultStream(result);
                    if (stream != null)
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        await UploadChecklistPhoto(stream);
                    }
                }
                else
                {
                    SetMessage("Failed to capture photo.", true);
                }
            }
            else
            {
                SetMessage("Network connection required to store photo.", true);
            }
        }
        catch (Exception ex)
        {
            SetMessage(ex.Message, true);
        }
    }

    /// <summary>
    /// Returns a new stream holding a smaller image, or null when the result is null or has no
    /// path. The resizer is tried first. If it returns no bytes, the source stream is rewound,
    /// decoded and scaled to fit within 20% of its width and height, so 4000 by 3000 becomes at
    /// most 800 by 600. The source stream is disposed when the method ends, and the caller owns
    /// only the returned stream.
    /// </summary>
    async Task<Stream> GetFileResultStream(FileResult fileResult)
    {
        Stream resultStream = null;
        if (fileResult != null && !string.IsNullOrEmpty(fileResult.FullPath))
        {
            using var stream = await fileResult.OpenReadAsync();
            var bytes = DorraNor.Services.ImageResizer.ResizeImage(fileResult.FullPath, stream);
            if (bytes != null)
            {
                resultStream = new MemoryStream(bytes);
            }
            else
            {
                stream.Seek(0, SeekOrigin.Begin);
                using var image = Microsoft.Maui.Graphics.Platform.PlatformImage.FromStream(stream);
                // The true argument lets Downsize dispose the decoded original once the smaller
                // image exists.
                resultStream = image.Downsize(image.Width * 0.2f, image.Height * 0.2f, true).AsStream();
            }
        }
        return resultStream;
    }

    /// <summary>
    /// Uploads one photo under a random .jpg name, tagged with the checklist id. Only a confirmed
    /// upload adds a photo entry. The busy flag wraps the call, and the stream is disposed
    /// afterwards, also when the call or its handling throws.
    /// </summary>
    async Task UploadChecklistPhoto(Stream stream)
    {
        // Busy is set before the request is built and outside the try; the finally block clears
        // it.
        section.SetBusy(true);
        var request = new FileUploadRequest
        {
            FileUploadItems = new List<FileUploadItem>
            {
                new FileUploadItem
                {
                    // A fresh Guid for each upload keeps file names from colliding.
                    FileName = $"{Guid.NewGuid().ToString()}.jpg",
                    FileStream = stream,
                }
            },
            Parameters = new Dictionary<string, string>
            {
                { "ChecklistId", section.ChecklistId.ToString() }
            }
        };
        try
        {
            var response = await applicationContext.checklistController.UploadChecklistPhoto(request);
            // A failed call goes to HandleAPIError, and a call that succeeded without storing the
            // file shows the server's UploadError. In both cases no photo entry is added.
            if (response.IsSuccess)
            {
                var result = response.Model;
                if (result.Uploaded)
                {
                    var photoViewModel = new ChecklistAnswerPhotoViewModel();
                    // The new entry links this answer's checklist, section and answer ids to the
                    // returned file name, URL and size, and records the local upload time.
                    photoViewModel.Update(new ChecklistAnswerPhotoModel
                    {
                        ChecklistId = section.ChecklistId,
                        ChecklistSectionId = ChecklistSectionId,
                        ChecklistAnswerId = ChecklistAnswerId,
                        FileName = result.FileName,
                        AzureStorageLink = result.FileUrl,
                        FileSize = Convert.ToInt32(result.FileSize),
                        DateTimeUploaded = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat),
                    });
                    // Adding raises CollectionChanged, so PhotosCount and HasPhotos update at
                    // once.
                    AnswerPhotos.Add(photoViewModel);
                }
                else
                {
                    SetMessage(result.UploadError, true);
                }
            }
            else
            {
                HandleAPIError(response.ScriptException);
            }
        }
        finally
        {
            stream.Dispose();
            section.SetBusy(false);
        }
    }

    /// <summary>
    /// Returns a local path to the question's document, or an empty string when download or saving
    /// fails; the commands open it only when the result is non-empty. Files are cached in the app
    /// cache directory under DocumentFileName, so an existing file of that name is returned without
    /// contacting the server. Busy is cleared before each return.
    /// </summary>
    async Task<string> DownloadChecklistQuestionDocument()
    {
        section.SetBusy(true);
        string filePath = System.IO.Path.Combine(FileSystem.CacheDirectory, DocumentFileName);
        if (System.IO.File.Exists(filePath))
        {
            section.SetBusy(false);
            return filePath;
        }

        // Stays empty unless the bytes are written, so every failure branch below returns an empty
        // path.
        string downloadedFilePath = string.Empty;
        var request = new DownloadDocumentRequest
        {
            DocumentRecord = ChecklistQuestion,
            DocumentName = DocumentFileName,
        };
        var response = await applicationContext.checklistController.DownloadChecklistQuestionDocument(request);
        if (response.IsSuccess)
        {
            if (response.Model != null)
            {
                try
                {
                    // The path is returned only after the whole write has finished.
                    System.IO.File.WriteAllBytes(filePath, response.Model);
                    downloadedFilePath = filePath;
                }
                catch (Exception ex)
                {
                    // A partly written file is not left to be reused as the document.
                    if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                    SetMessage($"Failed to save file. {ex.Message}", true);
                }
            }
            else
            {
                SetMessage("Invalid document. Document does not exist.", true);
            }
        }
        else
        {
            HandleAPIError(response.ScriptException);
        }
        section.SetBusy(false);
        return downloadedFilePath;
    }

    /// <summary>
    /// Called once from Initialise. The two document commands share the download step and differ
    /// only in how the file is opened. Both do nothing when the question has no document name, and
    /// both clear any earlier message first.
    /// </summary>
    void RegisterCommands()
    {
        // Both photo commands wrap tasks that catch their own exceptions and report them through
        // SetMessage.
        StartCameraCommand = new Command(async () => await StartCamera());
        PickPictureCommand = new Command(async () => await PickPicture());
        // The clear command runs synchronously and affects only Date and Time answers.
        ClearAnswerValueCommand = new Command(ClearValue);
        LoadChecklistQuestionDocumentCommand = new Command(async () =>
        {
            ClearMessage();
            if (!string.IsNullOrEmpty(DocumentFileName))
            {
                string filePath = await DownloadChecklistQuestionDocument();
                if (!string.IsNullOrEmpty(filePath))
                    await OpenDocument(filePath);
            }
        });
        OpenChecklistQuestionDocumentCommand = new Command(async () =>
        {
            ClearMessage();
            if (!string.IsNullOrEmpty(DocumentFileName))
            {
                string filePath = await DownloadChecklistQuestionDocument();
                if (!string.IsNullOrEmpty(filePath))
                    await OpenDocumentInApp(filePath);
            }
        });
    }

    #endregion Private
}
