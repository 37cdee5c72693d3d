/*
 * Drives a checklist entry screen. OnLoad fetches the checklist by ChecklistId, and Update turns
 * the returned model into ChecklistSectionViewModel items in CheckListSections. It then selects a
 * visible section through OnSectionSelected, which works out the edit, add-copy and delete
 * permissions for that section. The three commands save the checklist, save and broadcast
 * OnChecklistSavedMessage, or validate, save and then submit with the device location. Section
 * view models receive this instance, and the shared Busy flag stops a new load or photo delete
 * from starting while one is running.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;
using DorraNorCore.Messages;
using DorraNorCore.Providers;

namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// ChecklistId and SupervisorTeamLeaderEdit are read by the load request and the permission
    /// checks, so they must be set before OnLoad runs.
    /// </summary>
    public class ChecklistEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once in the constructor; every controller call below goes through it.
        /// </summary>
        private readonly ApplicationModule.ApplicationContext applicationContext;

        /// <summary>
        /// Sent in the load request, then overwritten by Update with the id from the server model.
        /// </summary>
        public int ChecklistId { get; set; }
        /// <summary>
        /// Grants submit rights in Update and, in OnSectionSelected, lets sections not marked
        /// EditableByTC be deleted regardless of who created them.
        /// </summary>
        public bool SupervisorTeamLeaderEdit { get; set; }
        /// <summary>
        /// Filled in Initialise from the stored employee setting; stays null when that setting is
        /// empty.
        /// </summary>
        public int? CurrentEmployeeId { get; set; }
        public int? ShiftId { get; set; }
        public int ChecklistTemplateId { get; set; }
        /// <summary>
        /// Position of the selected section in CheckListSections. It does not raise change
        /// notifications, and it survives a reload, so UpdateChecklistSections tries to reselect
        /// the same position after a save.
        /// </summary>
        public int SelectedSectionIndex { get; set; }

        private string? checklistTemplateTitle;
        public string? ChecklistTemplateTitle
        {
            get => checklistTemplateTitle;
            set
            {
                // Each setter returns early on an equal value so no change notification is raised
                // for a no-op assignment.
                if (string.Equals(checklistTemplateTitle, value))
                    return;

                checklistTemplateTitle = value;
                OnPropertyChanged(nameof(ChecklistTemplateTitle));
            }
        }

        private DateTime? startDateTime;
        public DateTime? StartDateTime
        {
            get => startDateTime;
            set
            {
                if (startDateTime.Equals(value))
                    return;

                startDateTime = value;
                OnPropertyChanged(nameof(StartDateTime));
            }
        }

        public int? CreatedByEmployeeID { get; set; }

        private string? createdByEmployeeName;
        public string? CreatedByEmployeeName
        {
            get => createdByEmployeeName;
            set
            {
                if (string.Equals(createdByEmployeeName, value))
                    return;

                createdByEmployeeName = value;
                OnPropertyChanged(nameof(CreatedByEmployeeName));
            }
        }

        private string? selectedSectionTitle;
        public string? SelectedSectionTitle
        {
            get => selectedSectionTitle;
            set
            {
                if (string.Equals(selectedSectionTitle, value))
                    return;

                selectedSectionTitle = value;
                OnPropertyChanged(nameof(SelectedSectionTitle));
            }
        }

        private bool canEditSelectedSection;
        public bool CanEditSelectedSection
        {
            get => canEditSelectedSection;
            set
            {
                if (canEditSelectedSection == value)
                    return;

                canEditSelectedSection = value;
                OnPropertyChanged(nameof(CanEditSelectedSection));
            }
        }

        private bool allowMultiple;
        public bool AllowMultiple
        {
            get => allowMultiple;
            set
            {
                if (allowMultiple == value)
                    return;

                allowMultiple = value;
                OnPropertyChanged(nameof(AllowMultiple));
            }
        }

        private bool canDeleteSection;
        public bool CanDeleteSection
        {
            get => canDeleteSection;
            set
            {
                if (canDeleteSection == value)
                    return;

                canDeleteSection = value;
                OnPropertyChanged(nameof(CanDeleteSection));
            }
        }

        private bool showDrawingArea;
        public bool ShowDrawingArea
        {
            get => showDrawingArea;
            set
            {
                if (showDrawingArea == value)
                    return;

                showDrawingArea = value;
                OnPropertyChanged(nameof(ShowDrawingArea));
            }
        }

        private bool showSignaturePad;
        public bool ShowSignaturePad
        {
            get => showSignaturePad;
            set
            {
                if (showSignaturePad == value)
                    return;

                showSignaturePad = value;
                OnPropertyChanged(nameof(ShowSignaturePad));
            }
        }

        private bool showChecklistPhotos;
        public bool ShowChecklistPhotos
        {
            get => showChecklistPhotos;
            set
            {
                if (showChecklistPhotos == value)
                    return;

                showChecklistPhotos = value;
                OnPropertyChanged(nameof(ShowChecklistPhotos));
            }
        }

        private bool canSubmitChecklist;
        public bool CanSubmitChecklist
        {
            get => canSubmitChecklist;
            set
            {
                if (canSubmitChecklist == value)
                    return;

                canSubmitChecklist = value;
                OnPropertyChanged(nameof(CanSubmitChecklist));
            }
        }

        private MvvmHelpers.ObservableRangeCollection<PhraseItemModel>? skColors;
        /// <summary>
        /// Built once in Initialise from the Skia color list plus a "-Color (None)-" caption entry.
        /// </summary>
        public MvvmHelpers.ObservableRangeCollection<PhraseItemModel>? SKColors
        {
            get => skColors;
            set
            {
                if (Equals(skColors, value))
                    return;

                skColors = value;
                OnPropertyChanged(nameof(SKColors));
            }
        }

        private PhraseItemModel selectedSKColor;
        public PhraseItemModel SelectedSKColor
        {
            get => selectedSKColor;
            set
            {
                if (Equals(selectedSKColor, value))
                    return;

                selectedSKColor = value;
                OnPropertyChanged(nameof(SelectedSKColor));
            }
        }

        /// <summary>
        /// Created in Initialise; UpdateChecklistSections refills it with ReplaceRange rather than
        /// assigning a new collection, so bindings keep the same instance.
        /// </summary>
        private MvvmHelpers.ObservableRangeCollection<ChecklistSectionViewModel>? checkListSections;
        public MvvmHelpers.ObservableRangeCollection<ChecklistSectionViewModel>? CheckListSections
        {
            get => checkListSections;
            set
            {
                if (Equals(checkListSections, value))
                    return;

                checkListSections = value;
                OnPropertyChanged(nameof(CheckListSections));
            }
        }
        private ChecklistSectionViewModel? selectedSection;
        /// <summary>
        /// Set only by SetCurrentAnswers from SelectedSectionIndex; the per-section Selected flag
        /// is tracked separately in OnSectionSelected.
        /// </summary>
        public ChecklistSectionViewModel? SelectedSection
        {
            get => selectedSection;
            set
            {
                if (Equals(selectedSection, value))
                    return;

                selectedSection = value;
                OnPropertyChanged(nameof(SelectedSection));
            }
        }

        private MvvmHelpers.ObservableRangeCollection<ChecklistAnswerPhotoViewModel>? currentChecklistPhotos;
        /// <summary>
        /// Starts empty in Initialise.
        /// </summary>
        public MvvmHelpers.ObservableRangeCollection<ChecklistAnswerPhotoViewModel>? CurrentChecklistPhotos
        {
            get => currentChecklistPhotos;
            set
            {
                if (Equals(currentChecklistPhotos, value))
                    return;

                currentChecklistPhotos = value;
                OnPropertyChanged(nameof(CurrentChecklistPhotos));
            }
        }

        private ICommand? saveChecklistCommand;
        /// <summary>
        /// The three command properties are assigned once in RegisterCommands.
        /// </summary>
        public ICommand? SaveChecklistCommand
        {
            get => saveChecklistCommand;
            set
            {
                if (Equals(saveChecklistCommand, value))
                    return;

                saveChecklistCommand = value;
                OnPropertyChanged(nameof(SaveChecklistCommand));
            }
        }

        private ICommand? saveAndCloseChecklistCommand;
        public ICommand? SaveAndCloseChecklistCommand
        {
            get => saveAndCloseChecklistCommand;
            set
            {
                if (Equals(saveAndCloseChecklistCommand, value))
                    return;

                saveAndCloseChecklistCommand = value;
                OnPropertyChanged(nameof(SaveAndCloseChecklistCommand));
            }
        }

        private ICommand? submitChecklistCommand;
        public ICommand? SubmitChecklistCommand
        {
            get => submitChecklistCommand;
            set
            {
                if (Equals(submitChecklistCommand, value))
                    return;

                submitChecklistCommand = value;
                OnPropertyChanged(nameof(SubmitChecklistCommand));
            }
        }

        /// <summary>
        /// Collections, colors, employee id and commands are prepared here, but no checklist data
        /// exists until OnLoad runs.
        /// </summary>
        public ChecklistEntryViewModel() : base()
        {
            applicationContext = new ApplicationModule.ApplicationContext();
            Initialise();
        }

        /// <summary>
        /// base.OnLoad runs first; the load then continues asynchronously, so this returns before
        /// any sections exist.
        /// </summary>
        public override async void OnLoad()
        {
            base.OnLoad();

            await LoadChecklist();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Every section is validated, with no short-circuit, so each one can flag its own errors.
        /// For results true, false, true the outcome is false and the message is shown; an empty
        /// section list passes.
        /// </summary>
        public override bool Validate()
        {
            ClearMessage();

            var result = new List<bool>();

            foreach (var section in CheckListSections)
            {
                result.Add(section.Validate());
            }

            var returnValue = result.Any(r => r == false) == false;

            if (!returnValue)
                SetMessage("Validation failed. Correct invalid data entry before saving checklist.", true);

            return returnValue;
        }

        /// <summary>
        /// Acts on the section whose Selected flag is set. An unsaved section (no
        /// ChecklistSectionId) is removed locally; a saved one is removed only after the server
        /// delete succeeds. Busy is cleared on every path.
        /// </summary>
        async public Task DeleteSection()
        {
            ClearMessage();
            Busy = true;

            var selectedSection = CheckListSections.FirstOrDefault(s => s.Selected == true);
            if (selectedSection != null)
            {
                // Captured before removal so the remaining copies of the same template section can
                // be renumbered.
                var templateSectionId = selectedSection.ChecklistTemplateSectionId;

                if (selectedSection.ChecklistSectionId == null)
                {
                    CheckListSections.Remove(selectedSection);
                    OnSectionDeleted(templateSectionId);
                    Busy = false;
                }
                else
                {

                    var request = new DeleteChecklistSectionRequest();
                    request.ChecklistSectionId = selectedSection.ChecklistSectionId.Value;

                    var result = await this.applicationContext.checklistController.DeleteChecklistSection(request);

                    Busy = false;

                    if (result.IsSuccess)
                    {
                        CheckListSections.Remove(selectedSection);
                        OnSectionDeleted(templateSectionId);
                    }
                    else
                        HandleAPIError(result.ScriptException);
                }
            }
            else
            {
                Busy = false;
            }
        }

        public void SetBusy(bool busy)
        {
            Busy = busy;
        }

        /// <summary>
        /// Returns the image bytes only when connected and the call succeeds; otherwise it reports
        /// the problem and returns null. Busy is not changed here.
        /// </summary>
        async public Task<byte[]?> GetDrawingImage(DrawingImageRequest request)
        {
            if (IsConnected)
            {
                var result = await this.applicationContext.checklistController.GetChecklistDrawingImage(request);

                byte[]? returnValue = null;

                if (result.IsSuccess)
                {
                    returnValue = result.Model;
                }
                else
                    HandleAPIError(result.ScriptException);

                return returnValue;
            }
            else
                SetMessage(Constants.NoNetworkMessage, true);

            return null;
        }
        /// <summary>
        /// Wraps the single file in an upload request. There is no connectivity check here, and the
        /// result can be non-null with Uploaded false, so callers must check Uploaded rather than
        /// only null.
        /// </summary>
        async public Task<FileUploadResult?> UploadDrawingImage(string fileName, Stream stream)
        {
            FileUploadResult? returnValue = null;

            Busy = true;

            var request = new FileUploadRequest()
            {
                FileUploadItems = new List<FileUploadItem>() {
                    new FileUploadItem()
                    {
                        FileName = fileName,
                        FileStream = stream
                    }
                }
            };

            var result = await this.applicationContext.checklistController.UploadChecklistAnswerDrawingImage(request);

            if (result.IsSuccess)
            {
                returnValue = result.Model;

                // A successful call can still carry a failed upload; its error text is shown, but
                // the result is still returned.
                if (!returnValue.Uploaded)
                    SetMessage(returnValue.UploadError, true);
            }
            else
                HandleAPIError(result.ScriptException);

            Busy = false;
            return returnValue;
        }

        /// <summary>
        /// Renumbers the remaining copies of the deleted section's template in their old
        /// MultiNumber order. For example, deleting copy 2 of copies 1, 2 and 3 leaves 1 and 3,
        /// which become 1 and 2; if only one copy remains, its MultiNumber becomes null.
        /// </summary>
        private void OnSectionDeleted(int checklistTemplateSectionId)
        {
            var remainingSectionsForTemplate = CheckListSections
                .Where(cs => cs.ChecklistTemplateSectionId == checklistTemplateSectionId)
                .OrderBy(s => s.MultiNumber)
                .ToList();

            short counter = 1;
            var remainingCount = remainingSectionsForTemplate.Count;

            foreach (var section in remainingSectionsForTemplate)
            {
                if (remainingCount > 1)
                {
                    section.MultiNumber = counter;
                    counter++;
                }
                else
                    section.MultiNumber = null;
            }

            // Section numbers and visibility are recomputed for the whole list before a new
            // selection is chosen.
            ResetSections();

            var totalSections = CheckListSections.Count;

            // Clamps the index after removal: with 5 sections and index 4, deleting the last one
            // leaves 4 sections and index 3. An empty list gives -1 and nothing is selected.
            if (SelectedSectionIndex >= totalSections)
                SelectedSectionIndex = totalSections - 1;

            if (SelectedSectionIndex >= 0)
            {
                ChecklistSectionViewModel? section = null;

                // Walks backwards from the clamped index to the nearest visible section, then
                // falls back to the first visible one anywhere in the list.
                for (int s = SelectedSectionIndex; s >= 0; s--)
                {
                    var vs = CheckListSections[s];

                    if (vs.IsVisible)
                    {
                        section = vs;
                        break;
                    }
                }

                if (section == null)
                    section = CheckListSections.FirstOrDefault(s => s.IsVisible);

                if (section != null)
                    OnSectionSelected(section);
            }
        }

        /// <summary>
        /// Returns silently if another operation holds Busy. Without a network only a message is
        /// set and Loaded stays unchanged; after a failed API call Loaded is still set to true.
        /// </summary>
        async private Task LoadChecklist()
        {
            ClearMessage();

            if (Busy)
                return;

            if (IsConnected)
            {
                Busy = true;

                var request = new ChecklistEntryRequest();
                request.ChecklistId = ChecklistId;

                var result = await this.applicationContext.checklistController.GetChecklist(request);

                if (result.IsSuccess)
                {
                    Update(result.Model);
                }
                else
                    HandleAPIError(result.ScriptException);

                Loaded = true;
                Busy = false;
            }
            else
                SetMessage("Network connection required.", true);
        }

        /// <summary>
        /// Does nothing when the section is already selected. Otherwise it moves the Selected flag,
        /// records the index and title, and recomputes the add and delete permissions for the new
        /// selection.
        /// </summary>
        public void OnSectionSelected(ChecklistSectionViewModel? section)
        {
            if (section.Selected == false)
            {
                var selectedSection = CheckListSections.FirstOrDefault(s => s.Selected == true);

                if (selectedSection != null)
                    selectedSection.Selected = false;

                section.Selected = true;
                SelectedSectionIndex = CheckListSections.IndexOf(section);
                SelectedSectionTitle = section.SectionTitle;
                CanEditSelectedSection = section.CanEdit;
                var multiple = section.AllowMultiple;

                // For a section the TC can edit that allows only one copy per TC, adding is
                // permitted only while the current employee has no copy. For example, if template
                // section 7 already has a copy created by the current employee, AllowMultiple
                // becomes false.
                if (multiple && section.EditableByTC && !section.AllowMultiplePerTC)
                {
                    multiple = CheckListSections.Any(s => s.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId && s.CreatedByEmployeeID == CurrentEmployeeId) == false;
                }

                AllowMultiple = multiple;

                var createdByCurrentEmployee = section.CreatedByEmployeeID == CurrentEmployeeId;
                var unsavedSection = section.ChecklistSectionId == null;

                // Deleting needs a template that allows multiples and more than one copy, so the
                // last copy can never be deleted. It also needs the copy to be unsaved, created by
                // the current employee, or a non-TC section being edited by a supervisor.
                CanDeleteSection = section.AllowMultiple && CheckListSections.Count(s => s.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId) > 1 && (unsavedSection || createdByCurrentEmployee || (SupervisorTeamLeaderEdit && !section.EditableByTC));

                // Must run after SelectedSectionIndex is updated above, because it reads that
                // index.
                SetCurrentAnswers();
            }
        }

        /// <summary>
        /// Returns true only when the server delete succeeds; no collection is changed here, so the
        /// caller removes the photo. It returns false with no message while Busy is set.
        /// </summary>
        async public Task<bool> DeletePhoto(ChecklistAnswerPhotoViewModel photo)
        {
            ClearMessage();

            if (Busy)
                return false;

            if (IsConnected)
            {
                Busy = true;

                var request = new DeleteChecklistPhotoRequest();
                request.CheckListId = photo.ChecklistId.Value;
                request.ChecklistPhotoId = photo.ChecklistPhotoId;
                request.FileName = photo.FileName;

                var result = await this.applicationContext.checklistController.DeleteChecklistPhoto(request);

                var returnValue = false;

                if (result.IsSuccess)
                {
                    returnValue = true;
                }
                else
                    HandleAPIError(result.ScriptException);

                Busy = false;

                return returnValue;
            }
            else
                SetMessage("Network connection required.", true);

            return false;
        }

        /// <summary>
        /// Adds another copy of the selected section's template after its last existing copy. If
        /// that copy had no MultiNumber it becomes 1 and the new one 2; existing copies 1 and 2
        /// give a new copy 3.
        /// </summary>
        public void AddNewSection()
        {
            var selectedSection = CheckListSections.FirstOrDefault(s => s.Selected == true);

            if (selectedSection != null)
            {
                var templateSectionId = selectedSection.ChecklistTemplateSectionId;

                var lastSection = CheckListSections.LastOrDefault(s => s.ChecklistTemplateSectionId == templateSectionId);

                if (lastSection != null)
                {
                    if (lastSection.MultiNumber == null)
                    {
                        lastSection.MultiNumber = 1;
                    }

                    // The new model is produced by the last copy, with StartDateTime passed in.
                    var sectionModel = lastSection.GetNewChecklistSectionModel(StartDateTime);
                    sectionModel.MultiNumber = Convert.ToInt16(lastSection.MultiNumber.Value + 1);

                    var section = new ChecklistSectionViewModel(this);
                    section.Update(sectionModel);

                    var lastSectionIndex = CheckListSections.IndexOf(lastSection);

                    // When the last copy is the final item in the list, the new copy is appended;
                    // otherwise it is inserted directly after it.
                    if (CheckListSections.Count == lastSectionIndex + 1)
                        CheckListSections.Add(section);
                    else
                        CheckListSections.Insert(lastSectionIndex + 1, section);

                    ResetSections();

                    // Selecting the new copy recomputes AllowMultiple and CanDeleteSection, since
                    // the copy count has changed.
                    OnSectionSelected(section);
                }
            }
        }

        /// <summary>
        /// Replaces the header fields and all sections from a server model. Submitting is allowed
        /// for supervisors or the employee who created the checklist.
        /// </summary>
        private void Update(ChecklistEntryModel model)
        {
            ChecklistId = model.ChecklistId;
            ShiftId = model.ShiftId;
            this.ChecklistTemplateId = model.ChecklistTemplateId;
            this.ChecklistTemplateTitle = model.ChecklistTemplateTitle;
            // The server start time arrives as text and is parsed with the default date-time
            // format.
            this.StartDateTime = model.StartDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            this.CreatedByEmployeeName = model.CreatedByEmployeeName;
            this.CanSubmitChecklist = SupervisorTeamLeaderEdit == true || model.CreatedByEmployeeID == CurrentEmployeeId;

            this.UpdateChecklistSections(model.CheckListSections);
        }

        /// <summary>
        /// Builds fresh section view models and remembers the one at SelectedSectionIndex. If that
        /// one is hidden or missing, the first visible section is selected, and if none are visible
        /// nothing is selected.
        /// </summary>
        private void UpdateChecklistSections(List<ChecklistSectionModel>? models)
        {
            var sections = new List<ChecklistSectionViewModel>();

            ChecklistSectionViewModel? selectedSection = null;

            if (models != null)
            {
                var indexCount = 0;

                foreach (var model in models)
                {
                    var section = new ChecklistSectionViewModel(this);
                    section.Update(model);

                    if (indexCount == SelectedSectionIndex)
                        selectedSection = section;

                    sections.Add(section);

                    ++indexCount;
                }
            }

            // Visibility is set only after ReplaceRange, so the collection is already filled when
            // each section works it out.
            this.CheckListSections.ReplaceRange(sections);

            foreach (var section in sections)
            {
                // Only sections that depend on a question have their visibility recalculated here.
                if (section.VisibleQuestionId != null)
                {
                    section.SetVisibility();
                }
            }

            if (selectedSection != null && selectedSection.IsVisible == true)
            {
                this.OnSectionSelected(selectedSection);
            }
            else
            {
                selectedSection = sections.FirstOrDefault(s => s.IsVisible == true);

                if(selectedSection != null)
                    this.OnSectionSelected(selectedSection);
            }
        }

        /// <summary>
        /// Relies on SelectedSectionIndex being a valid index, which OnSectionSelected sets just
        /// before calling this.
        /// </summary>
        private void SetCurrentAnswers()
        {
            SelectedSection = CheckListSections[SelectedSectionIndex];
        }

        /// <summary>
        /// Only sections the user can edit are sent; read-only sections are left out, so the list
        /// can be empty.
        /// </summary>
        private SaveChecklistRequest GetData()
        {
            SaveChecklistRequest request = new SaveChecklistRequest();
            request.ChecklistId = ChecklistId;
            request.CheckListSections = new List<ChecklistSectionModel>();

            foreach (var section in CheckListSections)
            {
                if (section.CanEdit)
                    request.CheckListSections.Add(section.GetData());
            }

            return request;
        }

        /// <summary>
        /// Validation runs only when submitting, so a plain save can store incomplete data. Saved
        /// stays false after a validation, network or API failure. Callers manage Busy.
        /// </summary>
        async private Task<SaveChecklistResult> SaveChecklist(bool submit)
        {
            ClearMessage();
            var returnValue = new SaveChecklistResult();

            var success = true;

            if (submit)
            {
                success = Validate();
            }

            if (success)
            {
                if (IsConnected)
                {
                    var request = GetData();

                    var result = await this.applicationContext.checklistController.SaveCheckList(request);

                    if (result.IsSuccess)
                    {
                        returnValue.Saved = true;
                        returnValue.Model = result.Model;
                    }
                    else
                    {
                        HandleAPIError(result.ScriptException);
                    }
                }
                else
                    SetMessage("Network connection required.", true);
            }

            return returnValue;
        }

        /// <summary>
        /// Runs only after a successful save and stamps the finish time with the current local
        /// time. Location fields are filled only when a location is available.
        /// </summary>
        async private Task SubmitChecklist(ChecklistEntryModel model)
        {
            ClearMessage();
            Busy = true;

            if (IsConnected)
            {
                var request = new SubmitChecklistRequest();
                request.ChecklistId = model.ChecklistId;
                request.FinishDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat);

                var location = await this.GetCurrentLocation();

                if (location.LocationAvailable)
                {
                    request.Latitude = location.Latitude;
                    request.Longitude = location.Longitude;
                    request.Address = location.Address;
                }

                var result = await this.applicationContext.checklistController.SubmitCheckList(request);

                // Busy is cleared before either outcome is handled.
                Busy = false;

                if (result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new OnChecklistSavedMessage(string.Empty));
                }
                else
                {
                    // On failure the screen is rebuilt from the saved model, so it reflects what
                    // was stored before the submit attempt.
                    Update(model);
                    HandleAPIError(result.ScriptException);
                }
            }
            else
            {
                Update(model);
                SetMessage("Network connection required.", true);
                Busy = false;
            }
        }

        /// <summary>
        /// Numbers sections 1, 2, 3 and so on in collection order and refreshes each section's
        /// visibility, so it must follow any add, insert or remove.
        /// </summary>
        private void ResetSections()
        {
            var sectionNumber = 1;

            foreach (var section in CheckListSections)
            {
                section.SectionNumber = (short)sectionNumber;
                sectionNumber++;

                section.SetVisibility();
            }
        }

        /// <summary>
        /// Creates the collections before anything can bind to them. The stored employee id string
        /// is converted to an int only when it is not empty.
        /// </summary>
        private void Initialise()
        {
            CheckListSections = new MvvmHelpers.ObservableRangeCollection<ChecklistSectionViewModel>();
            CurrentChecklistPhotos = new MvvmHelpers.ObservableRangeCollection<ChecklistAnswerPhotoViewModel>();

            var colors = SkiaSharpExtensions.GetSkiaColors().ToCaptionedList("-Color (None)-");
            SKColors = new MvvmHelpers.ObservableRangeCollection<PhraseItemModel>(colors);

            SelectedSectionIndex = 0;
            AllowMultiple = false;
            CanDeleteSection = false;

            var employeeId = SettingProvider.EmployeeID;

            if (!string.IsNullOrEmpty(employeeId))
                CurrentEmployeeId = Convert.ToInt32(employeeId);

            RegisterCommands();
        }

        /// <summary>
        /// Save keeps the screen open and refreshes from the returned model. Save and close
        /// broadcasts the saved message. Submit validates, saves and then submits.
        /// </summary>
        private void RegisterCommands()
        {
            SaveChecklistCommand = new Command(async () =>
            {
                Busy = true;

                var result = await SaveChecklist(false);

                if(result.Saved && result.Model != null)
                {
                    Update(result.Model);
                }

                Busy = false;
            });

            SaveAndCloseChecklistCommand = new Command(async () =>
            {
                Busy = true;

                var result = await SaveChecklist(false);

                // Cleared before the message is sent, so the screen is not left busy.
                Busy = false;

                if (result.Saved)
                {
                    WeakReferenceMessenger.Default.Send(new OnChecklistSavedMessage(string.Empty));
                }
            });

            SubmitChecklistCommand = new Command(async () =>
            {
                Busy = true;

                var result = await SaveChecklist(true);

                // Cleared here because SubmitChecklist sets Busy again itself.
                Busy = false;

                if (result.Saved)
                {
                    await SubmitChecklist(result.Model);
                }
            });
        }
    }
}
