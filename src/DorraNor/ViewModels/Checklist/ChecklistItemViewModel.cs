/*
 * Holds one row of a checklist list for display. Update copies a ChecklistItemModel into
 * change-notifying properties, then works out from the row's state and the caller's two flags
 * whether the row may be edited, deleted, or have its report downloaded or requested. Each
 * notifying setter returns early when the value is unchanged, so calling Update again with the
 * same model raises no events. Checklist, ChecklistTemplateId and CreatedByEmployeeId are plain
 * properties, so bindings to them do not refresh when Update changes them.
 */
using RennoNia.Models.Core;
using RennoNia.Models.Checklist;
using RennoNia.Models.Extensions;

namespace DorraNor.ViewModels.Checklist
{
	public class ChecklistItemViewModel : ViewModelBase
	{

        #region Properties

        public LinkedItem Checklist { get; set; }

        private int? _checkListId;
        public int? ChecklistId
        {
            get { return _checkListId; }
            set
            {
                if (_checkListId == value) return;
                _checkListId = value;
                OnPropertyChanged(nameof(ChecklistId));
            }
        }

        public int ChecklistTemplateId { get; set; }

        private string _checklistTemplateTitle;
        public string ChecklistTemplateTitle
        {
            get { return _checklistTemplateTitle; }
            set
            {
                if (_checklistTemplateTitle == value) return;
                _checklistTemplateTitle = value;
                OnPropertyChanged(nameof(ChecklistTemplateTitle));
            }
        }

        private string _startDateTime;
        public string StartDateTime
        {
            get { return _startDateTime; }
            set
            {
                if (_startDateTime == value) return;
                _startDateTime = value;
                OnPropertyChanged(nameof(StartDateTime));
            }
        }

        private string _startTime;
        /// <summary>
        /// Time-of-day text that Update derives from StartDateTime; it is not copied from a model
        /// field.
        /// </summary>
        public string StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime == value) return;
                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        private string _checklistReportFileName;
        public string ChecklistReportFileName
        {
            get { return _checklistReportFileName; }
            set
            {
                if (_checklistReportFileName == value) return;
                _checklistReportFileName = value;
                OnPropertyChanged(nameof(ChecklistReportFileName));
            }
        }

        private string _checklistReportURL;
        public string ChecklistReportURL
        {
            get { return _checklistReportURL; }
            set
            {
                if (_checklistReportURL == value) return;
                _checklistReportURL = value;
                OnPropertyChanged(nameof(ChecklistReportURL));
            }
        }

        /// <summary>
        /// Kept without change notification; CreatedByMe, not this id, drives the permission flags.
        /// </summary>
        public int? CreatedByEmployeeId { get; set; }

        private string _createdByEmployeeName;
        public string CreatedByEmployeeName
        {
            get { return _createdByEmployeeName; }
            set
            {
                if (_createdByEmployeeName == value) return;
                _createdByEmployeeName = value;
                OnPropertyChanged(nameof(CreatedByEmployeeName));
            }
        }

        private bool _createdByMe;
        public bool CreatedByMe
        {
            get { return _createdByMe; }
            set
            {
                if (_createdByMe == value) return;
                _createdByMe = value;
                OnPropertyChanged(nameof(CreatedByMe));
            }
        }

        private bool _submitted;
        /// <summary>
        /// True once the model has a finish time; Update derives it rather than copying a model
        /// field.
        /// </summary>
        public bool Submitted
        {
            get { return _submitted; }
            set
            {
                if (_submitted == value) return;
                _submitted = value;
                OnPropertyChanged(nameof(Submitted));
            }
        }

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

        private bool _canDelete;
        public bool CanDelete
        {
            get { return _canDelete; }
            set
            {
                if (_canDelete == value) return;
                _canDelete = value;
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        private bool _canDownloadChecklistReport;
        /// <summary>
        /// This flag and CanLoadMissingChecklistReport split submitted rows by whether a report URL
        /// exists, so at most one of them is true for a row.
        /// </summary>
        public bool CanDownloadChecklistReport
        {
            get { return _canDownloadChecklistReport; }
            set
            {
                if (_canDownloadChecklistReport == value) return;
                _canDownloadChecklistReport = value;
                OnPropertyChanged(nameof(CanDownloadChecklistReport));
            }
        }

        private bool _canLoadMissingChecklistReport;
        public bool CanLoadMissingChecklistReport
        {
            get { return _canLoadMissingChecklistReport; }
            set
            {
                if (_canLoadMissingChecklistReport == value) return;
                _canLoadMissingChecklistReport = value;
                OnPropertyChanged(nameof(CanLoadMissingChecklistReport));
            }
        }

        private bool _approvalRequired;
        public bool ApprovalRequired
        {
            get { return _approvalRequired; }
            set
            {
                if (_approvalRequired == value) return;
                _approvalRequired = value;
                OnPropertyChanged(nameof(ApprovalRequired));
            }
        }

        private bool _approved;
        public bool Approved
        {
            get { return _approved; }
            set
            {
                if (_approved == value) return;
                _approved = value;
                OnPropertyChanged(nameof(Approved));
            }
        }

        #endregion

        #region Constructor

        public ChecklistItemViewModel()
		{
            Initialize();
        }

        /// <summary>
        /// Call after construction and again whenever the row's model changes; readOnly blocks
        /// editing and deleting but not the two report flags.
        /// </summary>
        public void Update(ChecklistItemModel model, bool supervisorTeamLeaderEdit, bool readOnly)
        {
            Checklist = model.Checklist;
            ChecklistId = model.ChecklistId;
            ChecklistTemplateId = model.ChecklistTemplateId;
            ChecklistTemplateTitle = model.ChecklistTemplateTitle;
            StartDateTime = model.StartDateTime;
            // The stored start text is parsed with the shared default date-time format and written
            // back with the shared time format, so StartTime holds only the time part.
            StartTime = model.StartDateTime.ToDateTime(Constants.DefaultDateTimeFormat).ToDateString(Constants.DefaultTimeFormat);
            ChecklistReportFileName = model.ChecklistReportFileName;
            ChecklistReportURL = model.ChecklistReportURL;
            CreatedByEmployeeId = model.CreatedByEmployeeId;
            CreatedByEmployeeName = model.CreatedByEmployeeName;
            CreatedByMe = model.CreatedByMe;
            ApprovalRequired = model.ApprovalRequired;
            Approved = model.Approved;

            // A null or empty FinishDateTime means the checklist is still open; any text there
            // counts as submitted.
            var submitted = !string.IsNullOrEmpty(model.FinishDateTime);
            Submitted = submitted;
            // Editing needs the row to be writable and open, plus one of these: the current
            // employee created it, the caller passed supervisor or team leader rights, or the
            // model has sections such an employee may edit. For example, readOnly false,
            // FinishDateTime empty, CreatedByMe false, supervisorTeamLeaderEdit false and
            // HasTCEditableSections true gives CanEdit true but CanDelete false.
            CanEdit = !readOnly && !submitted && ((model.CreatedByMe || supervisorTeamLeaderEdit) || model.HasTCEditableSections);
            // Deleting ignores who created the checklist and its editable sections; only the
            // supervisor or team leader flag grants it.
            CanDelete = !readOnly && !submitted && supervisorTeamLeaderEdit;
            // Uses the same access test as editing but requires the checklist to be submitted;
            // readOnly is not checked here.
            CanDownloadChecklistReport = submitted && !string.IsNullOrEmpty(model.ChecklistReportURL) && ((model.CreatedByMe || supervisorTeamLeaderEdit) || model.HasTCEditableSections);
            // A submitted checklist whose report URL is null or empty offers loading the report
            // instead of downloading it.
            CanLoadMissingChecklistReport = submitted && string.IsNullOrEmpty(model.ChecklistReportURL) && ((model.CreatedByMe || supervisorTeamLeaderEdit) || model.HasTCEditableSections);
        }

        #endregion

        #region Methods

        private void Initialize()
		{
		}

        #endregion

    }
}
