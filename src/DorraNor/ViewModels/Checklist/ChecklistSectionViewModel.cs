/*
 * Holds one checklist section for editing. Update copies a ChecklistSectionModel into bindable
 * properties and rebuilds the answer view models, and GetData writes them back out.
 * GetNewChecklistSectionModel builds a fresh copy for another instance of the section: identifiers
 * and answers are cleared and defaults applied. The owning ChecklistEntryViewModel is shared
 * state; it supplies the current employee id, the supervisor edit flag, the busy indicator and the
 * list of all sections that SetVisibility searches. The constructor must run Initialise before
 * Update can work, because UpdateAnswers calls ReplaceRange on Answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraNor.ApplicationModule;
using DorraNor.Services;
using DorraNor.Extensions;
using RennoNia.Models.Core;
using RennoNia.Models.Checklist;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistSectionViewModel : ViewModelBase
    {

        #region Members

        /// <summary>
        /// Owning entry view model, set once in the constructor and read for the employee id, the
        /// edit flag, busy state and cross-section visibility lookups.
        /// </summary>
        public readonly ChecklistEntryViewModel checklistEntryViewModel;

        #endregion

        #region Properties

        public int? ChecklistSectionId { get; set; }

        public int ChecklistId { get; set; }

        public int ChecklistTemplateSectionId { get; set; }

        public short? SectionNumber { get; set; }

        private string _sectionText;
        /// <summary>
        /// The setter also raises SectionTitle, because the title is built from this text.
        /// </summary>
        public string SectionText
        {
            get { return _sectionText; }
            set
            {
                if (string.Equals(_sectionText, value, StringComparison.Ordinal)) return;
                _sectionText = value;
                OnPropertyChanged(nameof(SectionTitle));
                OnPropertyChanged(nameof(SectionText));
            }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value) return;
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public bool AllowMultiple { get; set; }

        private short? _multiNumber;
        /// <summary>
        /// Also raises SectionTitle, because the title appends this number.
        /// </summary>
        public short? MultiNumber
        {
            get { return _multiNumber; }
            set
            {
                if (_multiNumber == value) return;
                _multiNumber = value;
                OnPropertyChanged(nameof(SectionTitle));
                OnPropertyChanged(nameof(MultiNumber));
            }
        }

        /// <summary>
        /// Computed with no backing field. For example, SectionText "Vehicle" with MultiNumber 2
        /// gives "Vehicle 2", and a null MultiNumber gives just "Vehicle".
        /// </summary>
        public string SectionTitle
        {
            get
            {
                return MultiNumber == null ?
                    SectionText :
                    $"{ SectionText} {MultiNumber.Value}";
            }
        }

        private bool _isValid;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid == value) return;
                _isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// Together with VisibleAnswerValue this forms the rule SetVisibility checks against
        /// answers to this question in other sections; null means no rule.
        /// </summary>
        public int? VisibleQuestionId { get; set; }

        public string VisibleAnswerValue { get; set; }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public bool EditableByTC { get; set; }

        public bool AllowMultiplePerTC { get; set; }

        public int? CreatedByEmployeeID { get; set; }

        private bool _canEdit;
        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                if (_canEdit == value) return;
                _canEdit = value;
                OnPropertyChanged(nameof(CanEdit));
            }
        }

        private ObservableRangeCollection<ChecklistAnswerViewModel> _answers;
        public ObservableRangeCollection<ChecklistAnswerViewModel> Answers
        {
            get { return _answers; }
            set
            {
                if (Equals(_answers, value)) return;
                _answers = value;
                OnPropertyChanged(nameof(Answers));
            }
        }

        #endregion

        #region Constructor

        public ChecklistSectionViewModel(ChecklistEntryViewModel checklistEntryViewModel)
        {
            this.checklistEntryViewModel = checklistEntryViewModel;

            // Initialise creates the Answers collection, which Update relies on through
            // UpdateAnswers.
            Initialise();
        }

        /// <summary>
        /// Copies every model field, derives CanEdit, then rebuilds the answers last.
        /// </summary>
        public void Update(ChecklistSectionModel model)
        {
            ChecklistSectionId = model.ChecklistSectionId;
            ChecklistId = model.ChecklistId;
            ChecklistTemplateSectionId = model.ChecklistTemplateSectionId;
            SectionNumber = model.SectionNumber;
            SectionText = model.SectionText;
            AllowMultiple = model.AllowMultiple;
            MultiNumber = model.MultiNumber;
            VisibleQuestionId = model.VisibleQuestionId;
            VisibleAnswerValue = model.VisibleAnswerValue;
            EditableByTC = model.EditableByTC;
            AllowMultiplePerTC = model.AllowMultiplePerTC;
            CreatedByEmployeeID = model.CreatedByEmployeeID;
            // CanEdit is true when the section is new (no id), when the current employee created
            // it, or when supervisor edit is on and the section is not EditableByTC. For example,
            // id 5 created by employee 7, viewed by employee 9 with supervisor edit on:
            // EditableByTC false gives true, EditableByTC true gives false.
            CanEdit = ((model.ChecklistSectionId == null) || (model.CreatedByEmployeeID == checklistEntryViewModel.CurrentEmployeeId)) || ((checklistEntryViewModel.SupervisorTeamLeaderEdit) && (!model.EditableByTC));

            UpdateAnswers(model.Answers);
        }

        /// <summary>
        /// A null list leaves Answers empty; existing answer view models are always replaced, never
        /// merged.
        /// </summary>
        public void UpdateAnswers(List<ChecklistAnswerModel> models)
        {
            var answers = new List<ChecklistAnswerViewModel>();

            if (models != null)
            {
                foreach (var m in models)
                {
                    // Each answer is given this section as its parent.
                    var answer = new ChecklistAnswerViewModel(this);
                    answer.Update(m);
                    answers.Add(answer);
                }
            }

            Answers.ReplaceRange(answers);

            // Visibility is set only after ReplaceRange, so every new answer is already in Answers
            // when its visibility is worked out.
            foreach (var answer in answers)
            {
                answer.SetVisibility();
            }
        }

        /// <summary>
        /// Builds a new model from the current property values. CanEdit, IsValid, IsVisible and
        /// Selected are not carried into it; answers are converted through each answer's own
        /// GetData.
        /// </summary>
        public ChecklistSectionModel GetData()
        {
            var data = new ChecklistSectionModel();
            data.ChecklistSectionId = ChecklistSectionId;
            data.ChecklistId = ChecklistId;
            data.ChecklistTemplateSectionId = ChecklistTemplateSectionId;
            data.SectionNumber = SectionNumber;
            data.SectionText = SectionText;
            data.AllowMultiple = AllowMultiple;
            data.MultiNumber = MultiNumber;
            data.VisibleQuestionId = VisibleQuestionId;
            data.VisibleAnswerValue = VisibleAnswerValue;
            data.EditableByTC = EditableByTC;
            data.AllowMultiplePerTC = AllowMultiplePerTC;
            data.CreatedByEmployeeID = CreatedByEmployeeID;
            data.Answers = new List<ChecklistAnswerModel>();
            foreach (var a in Answers)
            {
                data.Answers.Add(a.GetData());
            }
            return data;
        }

        /// <summary>
        /// Starts from GetData, so the copy keeps the template section, text and numbering. It only
        /// returns the model; nothing is added to this view model or the entry.
        /// </summary>
        public ChecklistSectionModel GetNewChecklistSectionModel(DateTime? checklistStartDateTime)
        {
            var newModel = GetData();
            newModel.ChecklistSectionId = null;
            newModel.CreatedByEmployeeID = checklistEntryViewModel.CurrentEmployeeId;
            if (newModel.Answers != null)
            {
                foreach (var a in newModel.Answers)
                {
                    // .Value throws InvalidOperationException if an answer has no
                    // ChecklistAnswerTypeId.
                    int dataType = a.ChecklistAnswerTypeId.Value;
                    a.ChecklistAnswerId = null;
                    a.ChecklistSectionId = null;
                    // UniqueId answers keep their existing Answer; all other types are cleared.
                    if (!((int)DataTypes.UniqueId == dataType))
                    {
                        a.Answer = null;
                    }
                    a.ChecklistMultiChoiceAnswerId = null;
                    a.AnswerBinary = null;
                    a.SignaturePoints = null;
                    a.DrawingStorageUrl = null;
                    a.Photos = new List<ChecklistAnswerPhotoModel>();
                    // One new GUID per answer, shared by all of that answer's choices, so the
                    // copy's choices are grouped apart from the source's.
                    var itemGroup = Guid.NewGuid().ToString();
                    // AnswerChoices must be non-null here, or this loop throws.
                    foreach (var choice in a.AnswerChoices)
                    {
                        choice.Selected = false;
                        choice.ItemGroup = itemGroup;
                    }
                    // Defaults apply only when DefaultValue is non-empty. For Date and Time its
                    // content is ignored and the checklist start time is used instead.
                    if (!string.IsNullOrEmpty(a.DefaultValue))
                    {
                        switch (dataType.ToEnumValue<DataTypes>())
                        {
                            case DataTypes.Date:
                                {
                                    // A null start time is passed straight to ToDateString.
                                    a.Answer = checklistStartDateTime.ToDateString();
                                    break;
                                }
                            case DataTypes.Time:
                                {
                                    a.Answer = checklistStartDateTime.ToDateString(Constants.DefaultTimeFormat);
                                    break;
                                }
                            // DefaultValue is read as a choice id; non-numeric text leaves the id
                            // null.
                            case DataTypes.OptionButtons:
                            case DataTypes.DropDownList:
                                {
                                    int choiceId;
                                    if (int.TryParse(a.DefaultValue, out choiceId))
                                    {
                                        a.ChecklistMultiChoiceAnswerId = choiceId;
                                    }
                                    break;
                                }
                            // Ticks the one choice whose Id matches; a non-numeric or unmatched id
                            // leaves all choices unticked.
                            case DataTypes.MultiSelectTickBoxes:
                                {
                                    int choiceId;
                                    if (int.TryParse(a.DefaultValue, out choiceId))
                                    {
                                        var choice = a.AnswerChoices.FirstOrDefault(c => c.Id == choiceId);
                                        if (choice != null)
                                        {
                                            choice.Selected = true;
                                        }
                                    }
                                    break;
                                }
                            // Any other type takes DefaultValue as its text; this also overwrites
                            // a kept UniqueId answer.
                            default:
                                {
                                    a.Answer = a.DefaultValue;
                                    break;
                                }
                        }
                    }
                }
            }
            return newModel;
        }

        /// <summary>
        /// Every answer's Validate is called with no early exit, so each answer refreshes its own
        /// state even after one fails. An empty Answers list counts as valid.
        /// </summary>
        public override bool Validate()
        {
            var answerValidation = new List<bool>();
            foreach (var answer in Answers)
            {
                answerValidation.Add(answer.Validate());
            }

            // True only when no answer returned false.
            IsValid = (answerValidation.Any(r => !r)) == false;
            return IsValid;
        }

        /// <summary>
        /// Busy state lives on the entry, so this affects the whole checklist.
        /// </summary>
        public void SetBusy(bool busy)
        {
            checklistEntryViewModel.SetBusy(busy);
        }

        /// <summary>
        /// Visible by default. With a rule, it collects answers to VisibleQuestionId from every
        /// section in the entry, skipping answers whose ChecklistSectionId equals this section's.
        /// When both ids are null, those answers are skipped as well. No matches leaves the section
        /// visible.
        /// </summary>
        public void SetVisibility()
        {
            var isVisible = true;
            if (VisibleQuestionId != null)
            {
                var choiceAnswers = (from cs in checklistEntryViewModel.CheckListSections
                                    from a in cs.Answers
                                    select new { cs, a })
                                   .Where(a => ((a.a.ChecklistQuestionId == VisibleQuestionId) && (a.a.ChecklistSectionId != this.ChecklistSectionId)))
                                   .Select(a => a.a).ToList();

                if (choiceAnswers.Any())
                {
                    foreach (var a in choiceAnswers)
                    {
                        // Every match must equal VisibleAnswerValue, compared as strings. For
                        // example, matches "Yes" and "No" against "Yes" make the section hidden at
                        // the second match.
                        isVisible = (a.GetAnswerValueAsString() == VisibleAnswerValue);
                        if (!isVisible)
                        {
                            break;
                        }
                    }
                }
            }

            // Validation rules are refreshed only when visibility actually changes, so repeated
            // calls with an unchanged result do no extra work.
            if (isVisible != IsVisible)
            {
                IsVisible = isVisible;

                if (Answers.Any())
                {
                    foreach (var a in Answers)
                    {
                        a.SetValidationRules();
                    }
                }
            }
        }

        /// <summary>
        /// Starts visible and valid with an empty collection, before any Update or SetVisibility
        /// call.
        /// </summary>
        private void Initialise()
        {
            IsVisible = true;
            IsValid = true;
            Answers = new ObservableRangeCollection<ChecklistAnswerViewModel>();
        }

        #endregion

    }
}
