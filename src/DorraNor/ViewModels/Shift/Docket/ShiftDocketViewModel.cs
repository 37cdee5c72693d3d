/*
 * Runs a single shift docket screen. It loads a docket by id from the shift controller, copies it
 * into bindable fields and into child view models for employees, vehicles, arrow boards and after
 * cares, and then either saves edits or records a supervisor sign-off. Update sets Updating while
 * it copies fields, so the sign-off required-field rules are switched once at the end rather than
 * on every property. After cares are kept twice: AfterCares holds every entry, including ones
 * flagged Deleted, and VisibleAfterCares is rebuilt from it on each change. Save and approval
 * outcomes are broadcast through WeakReferenceMessenger so other pages can reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using DorraNor.ApplicationModule;
using DorraNor.Extensions;
using DorraNor.Models;
using DorraNor.Providers;
using DorraNor.Services;
using DorraNor.Validations;
using DorraNorCore.Messages;
using RennoNia.Models;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift.Docket;
using CommunityToolkit.Mvvm.Messaging;

namespace DorraNor.ViewModels.Shift.Docket
{
    /// <summary>
    /// Creates its own child view models and passes itself into the employee, arrow board and after
    /// care constructors. The child collections are created once in Initialize and afterwards
    /// refilled in place, so bindings keep pointing at the same instances.
    /// </summary>
    public class ShiftDocketViewModel : ViewModelBase
    {
        public bool ReadOnly
        {
            get { return readOnly; }
            set { if (readOnly == value) return; readOnly = value; NotifyPropertyChanged(nameof(ReadOnly)); }
        }
        private bool readOnly;

        /// <summary>
        /// Read only by Validate when approving. When true, only the HasIncompleteChecklists gate
        /// is skipped; the permit, missing mandatory checklist and pending approval gates still
        /// apply.
        /// </summary>
        public bool IgnoreIncompleteChecklists
        {
            get { return ignoreIncompleteChecklists; }
            set { if (ignoreIncompleteChecklists == value) return; ignoreIncompleteChecklists = value; NotifyPropertyChanged(nameof(IgnoreIncompleteChecklists)); }
        }
        private bool ignoreIncompleteChecklists;

        private string shiftDate;
        public string ShiftDate
        {
            get { return shiftDate; }
            // ShiftDateType is computed from this value, so its change notice is raised here as
            // well; without it a bound label would keep showing the old date.
            set { if (string.Equals(shiftDate, value, StringComparison.Ordinal)) return; shiftDate = value; NotifyPropertyChanged(nameof(ShiftDateType)); NotifyPropertyChanged(nameof(ShiftDate)); }
        }

        private string shiftType;
        public string ShiftType
        {
            get { return shiftType; }
            set { if (string.Equals(shiftType, value, StringComparison.Ordinal)) return; shiftType = value; NotifyPropertyChanged(nameof(ShiftDateType)); NotifyPropertyChanged(nameof(ShiftType)); }
        }

        private string closureStartDateTime;
        public string ClosureStartDateTime
        {
            get { return closureStartDateTime; }
            set { if (string.Equals(closureStartDateTime, value, StringComparison.Ordinal)) return; closureStartDateTime = value; NotifyPropertyChanged(nameof(ClosureStartDateTime)); }
        }

        private string closureFinishDateTime;
        public string ClosureFinishDateTime
        {
            get { return closureFinishDateTime; }
            set { if (string.Equals(closureFinishDateTime, value, StringComparison.Ordinal)) return; closureFinishDateTime = value; NotifyPropertyChanged(nameof(ClosureFinishDateTime)); }
        }

        private string mOANumber;
        public string MOANumber
        {
            get { return mOANumber; }
            set { if (string.Equals(mOANumber, value, StringComparison.Ordinal)) return; mOANumber = value; NotifyPropertyChanged(nameof(MOANumber)); }
        }

        /// <summary>
        /// Has no backing field and is rebuilt on each read. It changes only through the ShiftDate
        /// and ShiftType setters, which raise its notice. For example, a ShiftType of "Night" gives
        /// "&lt;display date&gt; - Night".
        /// </summary>
        public string ShiftDateType => string.Format("{0} - {1}", ShiftDate.GetDisplayDate(), ShiftType);

        private string client;
        public string Client
        {
            get { return client; }
            set { if (string.Equals(client, value, StringComparison.Ordinal)) return; client = value; NotifyPropertyChanged(nameof(ClientLocation)); NotifyPropertyChanged(nameof(Client)); }
        }

        private string jobTitle;
        public string JobTitle
        {
            get { return jobTitle; }
            set { if (string.Equals(jobTitle, value, StringComparison.Ordinal)) return; jobTitle = value; NotifyPropertyChanged(nameof(JobTitle)); }
        }

        private string location;
        public string Location
        {
            get { return location; }
            set { if (string.Equals(location, value, StringComparison.Ordinal)) return; location = value; NotifyPropertyChanged(nameof(ClientLocation)); NotifyPropertyChanged(nameof(Location)); }
        }

        /// <summary>
        /// Computed like ShiftDateType, and refreshed by the Client and Location setters. Client is
        /// filled from the model's CompanyName, so Client "A" and Location "Yard 3" give "A - Yard
        /// 3".
        /// </summary>
        public string ClientLocation => string.Format("{0} - {1}", Client, Location);

        private string siteForeman;
        public string SiteForeman
        {
            get { return siteForeman; }
            set { if (string.Equals(siteForeman, value, StringComparison.Ordinal)) return; siteForeman = value; NotifyPropertyChanged(nameof(SiteForeman)); }
        }

        private string docketNumber;
        public string DocketNumber
        {
            get { return docketNumber; }
            set { if (string.Equals(docketNumber, value, StringComparison.Ordinal)) return; docketNumber = value; NotifyPropertyChanged(nameof(DocketNumber)); }
        }

        private string contactEmail;
        public string ContactEmail
        {
            get { return contactEmail; }
            set { if (string.Equals(contactEmail, value, StringComparison.Ordinal)) return; contactEmail = value; NotifyPropertyChanged(nameof(ContactEmail)); }
        }

        /// <summary>
        /// Created in Initialize with an e-mail rule that is enabled from the start, unlike the
        /// other sign-off fields, whose rules start disabled. Update writes only its Value, so the
        /// instance must already exist before a model is loaded.
        /// </summary>
        private Validatable<string> supervisorEmail;
        public Validatable<string> SupervisorEmail
        {
            get { return supervisorEmail; }
            set { if (object.Equals(supervisorEmail, value)) return; supervisorEmail = value; NotifyPropertyChanged(nameof(SupervisorEmail)); }
        }

        private string purchaseOrderNumber;
        public string PurchaseOrderNumber
        {
            get { return purchaseOrderNumber; }
            set { if (string.Equals(purchaseOrderNumber, value, StringComparison.Ordinal)) return; purchaseOrderNumber = value; NotifyPropertyChanged(nameof(PurchaseOrderNumber)); }
        }

        private string comment;
        public string Comment
        {
            get { return comment; }
            set { if (string.Equals(comment, value, StringComparison.Ordinal)) return; comment = value; NotifyPropertyChanged(nameof(Comment)); }
        }

        /// <summary>
        /// Plain auto-properties without change notices. Update fills them and Validate reads them;
        /// they are not bound for live display.
        /// </summary>
        public bool HasIncompleteChecklists { get; set; }
        public bool DocketStartNotEarlierThanSchedule { get; set; }

        private bool showAppDocketNumberEntry;
        public bool ShowAppDocketNumberEntry
        {
            get { return showAppDocketNumberEntry; }
            set { if (showAppDocketNumberEntry == value) return; showAppDocketNumberEntry = value; NotifyPropertyChanged(nameof(ShowAppDocketNumberEntry)); }
        }

        /// <summary>
        /// These lists may be null; Validate checks each one for null and for emptiness before
        /// reading it. Driver entries are later filtered so that no-show employees are not
        /// reported.
        /// </summary>
        public List<string> MissingRequiredChecklists { get; set; }
        public List<DriverChecklistItem> MissingRequiredDriverChecklists { get; set; }
        public bool HasPendingApprovalChecklists { get; set; }
        public List<string> PendingApprovalChecklists { get; set; }

        public string ShiftPermitName { get; set; }
        /// <summary>
        /// When the pending flag is set, it is the first approval gate to block. An empty
        /// ShiftPermitName makes the alert say "permit" instead.
        /// </summary>
        public bool ShiftPermitDeactivationPending { get; set; }

        /// <summary>
        /// This is the single approver name, used when DocketApprovalNameRequired is false; the
        /// first and last name fields replace it when that flag is true. After a successful
        /// sign-off it also holds the approver text shown on screen.
        /// </summary>
        private Validatable<string> approvedBy;
        public Validatable<string> ApprovedBy
        {
            get { return approvedBy; }
            set { if (object.Equals(approvedBy, value)) return; approvedBy = value; NotifyPropertyChanged(nameof(ApprovedBy)); }
        }

        private Validatable<string> approvedByFirstName;
        public Validatable<string> ApprovedByFirstName
        {
            get { return approvedByFirstName; }
            set { if (object.Equals(approvedByFirstName, value)) return; approvedByFirstName = value; NotifyPropertyChanged(nameof(ApprovedByFirstName)); }
        }

        private Validatable<string> approvedByLastName;
        public Validatable<string> ApprovedByLastName
        {
            get { return approvedByLastName; }
            set { if (object.Equals(approvedByLastName, value)) return; approvedByLastName = value; NotifyPropertyChanged(nameof(ApprovedByLastName)); }
        }

        private string approvedDateTimeText;
        /// <summary>
        /// Starts as the placeholder set in Initialize. Update replaces it only when the model
        /// carries an ApprovedDate, and SignOffDocket sets it to the local time when approval
        /// succeeds.
        /// </summary>
        public string ApprovedDateTimeText
        {
            get { return approvedDateTimeText; }
            set { if (string.Equals(approvedDateTimeText, value, StringComparison.Ordinal)) return; approvedDateTimeText = value; NotifyPropertyChanged(nameof(ApprovedDateTimeText)); }
        }

        private bool approved;
        public bool Approved
        {
            get { return approved; }
            set { if (approved == value) return; approved = value; NotifyPropertyChanged(nameof(Approved)); }
        }

        private bool supervisorNotAvailable;
        public bool SupervisorNotAvailable
        {
            get { return supervisorNotAvailable; }
            // Switching availability changes which sign-off fields are required, so the rules are
            // recomputed at once. While Update is running the call does nothing, and Update
            // reapplies the rules when it finishes.
            set { if (supervisorNotAvailable == value) return; supervisorNotAvailable = value; NotifyPropertyChanged(nameof(SupervisorNotAvailable)); SetDocketSignoffValidations(); }
        }

        private byte? rating;
        /// <summary>
        /// This value and RatingComments are sent only when ShiftDocketRating is on and the
        /// supervisor is available.
        /// </summary>
        public byte? Rating
        {
            get { return rating; }
            set { if (Equals(rating, value)) return; rating = value; NotifyPropertyChanged(nameof(Rating)); }
        }

        private string ratingComments;
        public string RatingComments
        {
            get { return ratingComments; }
            set { if (string.Equals(ratingComments, value, StringComparison.Ordinal)) return; ratingComments = value; NotifyPropertyChanged(nameof(RatingComments)); }
        }

        /// <summary>
        /// Copied from the loaded model and returned unchanged by GetData with each save. A save
        /// response can report a concurrency error, which SaveShiftDocket broadcasts.
        /// </summary>
        public byte[] RowVersion { get; set; }

        private Validatable<string> approvalCode;
        /// <summary>
        /// ApprovalCode and NotAvailableReason are used only on the supervisor-not-available path.
        /// Both become required only when DocketSupervisorNotAvailableReasonCode is set.
        /// </summary>
        public Validatable<string> ApprovalCode
        {
            get { return approvalCode; }
            set { if (object.Equals(approvalCode, value)) return; approvalCode = value; NotifyPropertyChanged(nameof(ApprovalCode)); }
        }

        private Validatable<string> notAvailableReason;
        public Validatable<string> NotAvailableReason
        {
            get { return notAvailableReason; }
            set { if (object.Equals(notAvailableReason, value)) return; notAvailableReason = value; NotifyPropertyChanged(nameof(NotAvailableReason)); }
        }

        private bool verbalApproval;
        public bool VerbalApproval
        {
            get { return verbalApproval; }
            // Verbal approval replaces the drawn signature with a typed reason, so the
            // required-field rules are recomputed, just as they are for SupervisorNotAvailable.
            set { if (verbalApproval == value) return; verbalApproval = value; NotifyPropertyChanged(nameof(VerbalApproval)); SetDocketSignoffValidations(); }
        }

        private Validatable<string> signatureNotAvailableReason;
        /// <summary>
        /// Required only when the supervisor is available, verbal approval is offered for this
        /// docket and VerbalApproval is checked. In that case it is sent in place of the signature
        /// bytes.
        /// </summary>
        public Validatable<string> SignatureNotAvailableReason
        {
            get { return signatureNotAvailableReason; }
            set { if (object.Equals(signatureNotAvailableReason, value)) return; signatureNotAvailableReason = value; NotifyPropertyChanged(nameof(SignatureNotAvailableReason)); }
        }


        private bool breakStartRequired;
        public bool BreakStartRequired
        {
            get { return breakStartRequired; }
            set { if (breakStartRequired == value) return; breakStartRequired = value; NotifyPropertyChanged(nameof(BreakStartRequired)); }
        }

        private bool breakStartCopyDown;
        public bool BreakStartCopyDown
        {
            get { return breakStartCopyDown; }
            set { if (breakStartCopyDown == value) return; breakStartCopyDown = value; NotifyPropertyChanged(nameof(BreakStartCopyDown)); }
        }

        private bool breakMinsCopyDown;
        public bool BreakMinsCopyDown
        {
            get { return breakMinsCopyDown; }
            set { if (breakMinsCopyDown == value) return; breakMinsCopyDown = value; NotifyPropertyChanged(nameof(BreakMinsCopyDown)); }
        }

        private ObservableRangeCollection<ShiftDocketEmployeeViewModel> employees;
        /// <summary>
        /// Filled in place by ReplaceRange in Update. CopyWorkTimes relies on the list order,
        /// copying times from one employee to every employee after it.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketEmployeeViewModel> Employees
        {
            get { return employees; }
            set { if (object.Equals(employees, value)) return; employees = value; NotifyPropertyChanged(nameof(Employees)); }
        }

        private ObservableRangeCollection<ShiftDocketVehicleViewModel> vehicles;
        public ObservableRangeCollection<ShiftDocketVehicleViewModel> Vehicles
        {
            get { return vehicles; }
            set { if (object.Equals(vehicles, value)) return; vehicles = value; NotifyPropertyChanged(nameof(Vehicles)); }
        }

        private ObservableRangeCollection<ShiftDocketArrowBoardViewModel> arrowBoards;
        public ObservableRangeCollection<ShiftDocketArrowBoardViewModel> ArrowBoards
        {
            get { return arrowBoards; }
            set { if (object.Equals(arrowBoards, value)) return; arrowBoards = value; NotifyPropertyChanged(nameof(ArrowBoards)); }
        }

        private ObservableRangeCollection<ShiftDocketAfterCareViewModel> afterCares;
        /// <summary>
        /// Holds every after care, including those marked Deleted. GetData sends this full list,
        /// while the screen and validation use VisibleAfterCares.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketAfterCareViewModel> AfterCares
        {
            get { return afterCares; }
            set { if (object.Equals(afterCares, value)) return; afterCares = value; NotifyPropertyChanged(nameof(AfterCares)); }
        }

        private ObservableRangeCollection<ShiftDocketAfterCareViewModel> visibleAfterCares;
        /// <summary>
        /// Rebuilt only by RefreshAfterCares, from the AfterCares entries that are not Deleted.
        /// Validate checks these entries only.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketAfterCareViewModel> VisibleAfterCares
        {
            get { return visibleAfterCares; }
            set { if (object.Equals(visibleAfterCares, value)) return; visibleAfterCares = value; NotifyPropertyChanged(nameof(VisibleAfterCares)); }
        }

        private bool showShiftDocketDetails;
        /// <summary>
        /// ActivateTab sets these six flags so that at most one is true. Details starts true in
        /// Initialize.
        /// </summary>
        public bool ShowShiftDocketDetails
        {
            get { return showShiftDocketDetails; }
            set { if (showShiftDocketDetails == value) return; showShiftDocketDetails = value; NotifyPropertyChanged(nameof(ShowShiftDocketDetails)); }
        }

        private bool showEmployees;
        public bool ShowEmployees
        {
            get { return showEmployees; }
            set { if (showEmployees == value) return; showEmployees = value; NotifyPropertyChanged(nameof(ShowEmployees)); }
        }

        private bool showVehicles;
        public bool ShowVehicles
        {
            get { return showVehicles; }
            set { if (showVehicles == value) return; showVehicles = value; NotifyPropertyChanged(nameof(ShowVehicles)); }
        }

        private bool showArrowBoards;
        public bool ShowArrowBoards
        {
            get { return showArrowBoards; }
            set { if (showArrowBoards == value) return; showArrowBoards = value; NotifyPropertyChanged(nameof(ShowArrowBoards)); }
        }

        private bool showAfterCares;
        public bool ShowAfterCares
        {
            get { return showAfterCares; }
            set { if (showAfterCares == value) return; showAfterCares = value; NotifyPropertyChanged(nameof(ShowAfterCares)); }
        }

        private bool showSignOff;
        public bool ShowSignOff
        {
            get { return showSignOff; }
            set { if (showSignOff == value) return; showSignOff = value; NotifyPropertyChanged(nameof(ShowSignOff)); }
        }

        private bool shiftDocketRating;
        public bool ShiftDocketRating
        {
            get { return shiftDocketRating; }
            set { if (shiftDocketRating == value) return; shiftDocketRating = value; NotifyPropertyChanged(nameof(ShiftDocketRating)); }
        }

        private string shiftDocketRatingQuestion;
        public string ShiftDocketRatingQuestion
        {
            get { return shiftDocketRatingQuestion; }
            set { if (string.Equals(shiftDocketRatingQuestion, value, StringComparison.Ordinal)) return; shiftDocketRatingQuestion = value; NotifyPropertyChanged(nameof(ShiftDocketRatingQuestion)); }
        }

        private string shiftDocketRatingAdditionalText;
        public string ShiftDocketRatingAdditionalText
        {
            get { return shiftDocketRatingAdditionalText; }
            set { if (string.Equals(shiftDocketRatingAdditionalText, value, StringComparison.Ordinal)) return; shiftDocketRatingAdditionalText = value; NotifyPropertyChanged(nameof(ShiftDocketRatingAdditionalText)); }
        }

        private byte shiftDocketMaxRating;
        public byte ShiftDocketMaxRating
        {
            get { return shiftDocketMaxRating; }
            set { if (shiftDocketMaxRating == value) return; shiftDocketMaxRating = value; NotifyPropertyChanged(nameof(ShiftDocketMaxRating)); }
        }

        private bool docketApprovalNameRequired;
        /// <summary>
        /// Chooses between the single ApprovedBy field and the separate first and last name fields.
        /// SetDocketSignoffValidations and SignOffDocket both read it.
        /// </summary>
        public bool DocketApprovalNameRequired
        {
            get { return docketApprovalNameRequired; }
            set { if (docketApprovalNameRequired == value) return; docketApprovalNameRequired = value; NotifyPropertyChanged(nameof(DocketApprovalNameRequired)); }
        }

        private bool docketSupervisorNotAvailableReasonCode;
        public bool DocketSupervisorNotAvailableReasonCode
        {
            get { return docketSupervisorNotAvailableReasonCode; }
            set { if (docketSupervisorNotAvailableReasonCode == value) return; docketSupervisorNotAvailableReasonCode = value; NotifyPropertyChanged(nameof(DocketSupervisorNotAvailableReasonCode)); }
        }

        private bool docketSupervisorVerbalApproval;
        public bool DocketSupervisorVerbalApproval
        {
            get { return docketSupervisorVerbalApproval; }
            set { if (docketSupervisorVerbalApproval == value) return; docketSupervisorVerbalApproval = value; NotifyPropertyChanged(nameof(DocketSupervisorVerbalApproval)); }
        }

        private bool appDocketStartDateLocked;
        public bool AppDocketStartDateLocked
        {
            get { return appDocketStartDateLocked; }
            set { if (appDocketStartDateLocked == value) return; appDocketStartDateLocked = value; NotifyPropertyChanged(nameof(AppDocketStartDateLocked)); }
        }

        private bool appShowScheduledStart;
        public bool AppShowScheduledStart
        {
            get { return appShowScheduledStart; }
            set { if (appShowScheduledStart == value) return; appShowScheduledStart = value; NotifyPropertyChanged(nameof(AppShowScheduledStart)); }
        }

        private bool appAllowWorkTypeEdit;
        public bool AppAllowWorkTypeEdit
        {
            get { return appAllowWorkTypeEdit; }
            set { if (appAllowWorkTypeEdit == value) return; appAllowWorkTypeEdit = value; NotifyPropertyChanged(nameof(AppAllowWorkTypeEdit)); }
        }

        private byte appDocketMinuteStep;
        public byte AppDocketMinuteStep
        {
            get { return appDocketMinuteStep; }
            set { if (appDocketMinuteStep == value) return; appDocketMinuteStep = value; NotifyPropertyChanged(nameof(AppDocketMinuteStep)); }
        }

        private bool validSignature;
        /// <summary>
        /// Starts true, so no signature error shows before the first attempt. It is set only by
        /// ValidateDocketApproval, when the sign-off needs a drawn signature.
        /// </summary>
        public bool ValidSignature
        {
            get { return validSignature; }
            set { if (validSignature == value) return; validSignature = value; NotifyPropertyChanged(nameof(ValidSignature)); }
        }

        private bool docketCreatedByChanged;
        /// <summary>
        /// Copied from a save response that was not accepted; a successful save leaves it
        /// unchanged.
        /// </summary>
        public bool DocketCreatedByChanged
        {
            get { return docketCreatedByChanged; }
            set { if (docketCreatedByChanged == value) return; docketCreatedByChanged = value; NotifyPropertyChanged(nameof(DocketCreatedByChanged)); }
        }

        /// <summary>
        /// True only while Update copies a model, and used to stop the sign-off rules being
        /// switched on each setter during the copy.
        /// </summary>
        public bool Updating { get; set; }
        /// <summary>
        /// Assigned from outside and called by ValidateDocketApproval and SignOffDocket whenever a
        /// drawn signature is needed; a null result counts as no signature. It must be set before
        /// sign-off on that path, because calling an unassigned delegate throws.
        /// </summary>
        public Func<Task<byte[]>> GetSignature;

        private List<PhraseItemModel> workTypes;
        public List<PhraseItemModel> WorkTypes
        {
            get { return workTypes; }
            set { if (object.Equals(workTypes, value)) return; workTypes = value; NotifyPropertyChanged(nameof(WorkTypes)); }
        }

        private List<PhraseItemModel> equipments;
        public List<PhraseItemModel> Equipments
        {
            get { return equipments; }
            set { if (object.Equals(equipments, value)) return; equipments = value; NotifyPropertyChanged(nameof(Equipments)); }
        }

        private List<PhraseItemModel> shiftDocketVehicleItems;
        /// <summary>
        /// A pick list built in Update with one entry per vehicle. Id and Value both come from
        /// ShiftDocketVehicleId, and Text comes from Rego.
        /// </summary>
        public List<PhraseItemModel> ShiftDocketVehicleItems
        {
            get { return shiftDocketVehicleItems; }
            set { if (object.Equals(shiftDocketVehicleItems, value)) return; shiftDocketVehicleItems = value; NotifyPropertyChanged(nameof(ShiftDocketVehicleItems)); }
        }

        /// <summary>
        /// Set by SetShiftDocket before loading and overwritten by Update from the model. It is
        /// sent back in both save and approval requests.
        /// </summary>
        public int shiftDocketId;

        private ICommand showTabCommand;
        private ICommand saveShiftDocketCommand;
        private ICommand approveDocketCommand;
        private ICommand addAfterCareCommand;
        private ICommand signOffDocketCommand;
        private readonly ApplicationContext applicationContext;
        /// <summary>
        /// Starts as "Docket" and is replaced in Initialize by the configured display label. It is
        /// used in alert titles and messages, and lower-cased inside some sentences.
        /// </summary>
        private string docketSystemLabel = "Docket";

        /// <summary>
        /// Initialize builds the validatables, collections and commands. The AfterCares change
        /// handler is not attached until OnLoad.
        /// </summary>
        public ShiftDocketViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialize();
        }

        /// <summary>
        /// Attaches the AfterCares handler. OnUnload removes it through Dispose, and each OnLoad
        /// needs a matching unload, because += attaches one more handler on every call.
        /// </summary>
        public override void OnLoad()
        {
            base.OnLoad();
            RegisterSubscriptions();
        }

        public override void OnUnload()
        {
            base.OnUnload();
            Dispose();
        }

        /// <summary>
        /// Detaches the handler added in RegisterSubscriptions, so the after care collection no
        /// longer calls into this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            AfterCares.CollectionChanged -= AfterCaresCollectionChanged;
        }

        /// <summary>
        /// The id must be stored first, because GetShiftDocket reads the field rather than taking a
        /// parameter.
        /// </summary>
        public async Task SetShiftDocket(int shiftDocketId)
        {
            this.shiftDocketId = shiftDocketId;
            await GetShiftDocket();
        }

        /// <summary>
        /// Messages are cleared even when the load is skipped. While Busy, a second load returns at
        /// once instead of running in parallel. Loaded is set only on success; a failure goes to
        /// HandleAPIError and leaves the current fields untouched.
        /// </summary>
        public async Task GetShiftDocket()
        {
            ClearMessage();

            if (Busy) return;

            if (IsConnected)
            {
                Busy = true;

                var request = new ShiftDocketRequest();
                request.ShiftDocketId = shiftDocketId;

                var response = await applicationContext.shiftController.GetShiftDocket(request);
                if (response.IsSuccess)
                {
                    Update(response.Model);
                    Loaded = true;
                }
                else
                    HandleAPIError(response.ScriptException);

                Busy = false;
            }
            else
                SetMessage("Network connection required.", true);
        }

        /// <summary>
        /// Copies a loaded model into the view model. Updating stays true for the whole copy, so
        /// the SupervisorNotAvailable setter does not switch rules part way through. A null model
        /// changes no fields but still reapplies the sign-off rules. Fields such as VerbalApproval
        /// and ApprovalCode are not taken from the model and keep their current values.
        /// </summary>
        public void Update(ShiftDocketModel model)
        {
            Updating = true;

            if (model != null)
            {
                shiftDocketId = model.ShiftDocketId;
                ShiftDate = model.ShiftDate;
                ShiftType = model.ShiftType;
                ClosureStartDateTime = model.ClosureStartDateTime;
                ClosureFinishDateTime = model.ClosureFinishDateTime;
                MOANumber = model.MOANumber;
                Client = model.CompanyName;
                JobTitle = model.JobTitle;
                Location = model.Location;
                SiteForeman = model.SiteForeman;
                DocketNumber = model.DocketNumber;
                ContactEmail = model.ContactEmail;
                // Only the Value of the existing validatable is written, so the validation rules
                // attached in Initialize are kept.
                SupervisorEmail.Value = model.SupervisorEmail;
                PurchaseOrderNumber = model.PurchaseOrderNumber;
                Comment = model.Comment;
                HasIncompleteChecklists = model.HasIncompleteChecklists;
                MissingRequiredChecklists = model.MissingRequiredChecklists;
                MissingRequiredDriverChecklists = model.MissingRequiredDriverChecklists;
                ShiftPermitName = model.ShiftPermitName;
                ShiftPermitDeactivationPending = model.ShiftPermitDeactivationPending;
                DocketStartNotEarlierThanSchedule = model.DocketStartNotEarlierThanSchedule;
                ShowAppDocketNumberEntry = model.ShowAppDocketNumberEntry;

                HasPendingApprovalChecklists = model.HasPendingApprovalChecklists;
                PendingApprovalChecklists = model.PendingApprovalChecklists;
                
                WorkTypes = model.WorkTypes;
                Equipments = model.Equipments;
                Approved = model.Approved;
                ApprovedBy.Value = model.ApprovedBy;
                SupervisorNotAvailable = model.SupervisorNotAvailable;
                Rating = model.Rating;
                RatingComments = model.RatingComments;
                ShiftDocketRating = model.ShiftDocketRating;
                ShiftDocketRatingQuestion = model.ShiftDocketRatingQuestion;
                ShiftDocketRatingAdditionalText = model.ShiftDocketRatingAdditionalText;
                ShiftDocketMaxRating = model.ShiftDocketMaxRating;
                DocketApprovalNameRequired = model.DocketApprovalNameRequired;
                DocketSupervisorNotAvailableReasonCode = model.DocketSupervisorNotAvailableReasonCode;
                DocketSupervisorVerbalApproval = model.DocketSupervisorVerbalApproval;
                AppDocketStartDateLocked = model.AppDocketStartDateLocked;
                AppShowScheduledStart = model.AppShowScheduledStart;
                AppAllowWorkTypeEdit = model.AppAllowWorkTypeEdit;
                AppDocketMinuteStep = model.AppDocketMinuteStep;
                BreakStartRequired = model.BreakStartRequired;
                BreakStartCopyDown = model.BreakStartCopyDown;
                BreakMinsCopyDown = model.BreakMinsCopyDown;

                // Without an approval date the earlier text, at first the placeholder, stays in
                // place.
                if (model.ApprovedDate.HasValue)
                    ApprovedDateTimeText = model.ApprovedDate.GetDisplayDateTimeFromDate();

                RowVersion = model.RowVersion;
                
                //Employees
                var employeeVMs = new List<ShiftDocketEmployeeViewModel>(model.Employees.Count);
                // Every employee except the last gets CanCopyTimes, since the last has no one
                // after it to copy to. With three employees, indices 1 and 2 pass the test (both
                // below 3) and index 3 does not.
                var modelEmployeeCount = model.Employees.Count;
                int employeeIndex = 1;
                foreach (var modelEmployee in model.Employees)
                {
                    var employeeVM = new ShiftDocketEmployeeViewModel(this);
                    employeeVM.Update(modelEmployee);
                    employeeVMs.Add(employeeVM);

                    if (employeeIndex < modelEmployeeCount)
                    {
                        employeeVM.CanCopyTimes = true;
                    }
                    employeeIndex++;
                }
                // ReplaceRange refills the existing collection rather than assigning a new one, so
                // the Employees setter raises no notice and bindings keep the same instance.
                Employees.ReplaceRange(employeeVMs);

                //Vehicles
                var vehicleVMs = new List<ShiftDocketVehicleViewModel>(model.Vehicles.Count);
                var vehicleItems = new List<PhraseItemModel>(model.Vehicles.Count);
                foreach (var modelVehicle in model.Vehicles)
                {
                    var vehicleVM = new ShiftDocketVehicleViewModel();
                    vehicleVM.Update(modelVehicle);
                    vehicleVMs.Add(vehicleVM);

                    // The pick list entries are built in the same pass as the vehicle view models,
                    // so the two lists stay in the same order.
                    vehicleItems.Add(new PhraseItemModel { Id = modelVehicle.ShiftDocketVehicleId, Text = modelVehicle.Rego, Value = modelVehicle.ShiftDocketVehicleId.ToString() });
                }
                Vehicles.ReplaceRange(vehicleVMs);
                ShiftDocketVehicleItems = vehicleItems;

                //ArrowBoards
                var arrowBoardVMs = new List<ShiftDocketArrowBoardViewModel>(model.Boards.Count);
                foreach (var modelArrowBoard in model.Boards)
                {
                    var arrowBoardVM = new ShiftDocketArrowBoardViewModel(this);
                    arrowBoardVM.Update(modelArrowBoard);
                    arrowBoardVMs.Add(arrowBoardVM);
                }
                ArrowBoards.ReplaceRange(arrowBoardVMs);

                //AfterCare
                var afterCareVMs = new List<ShiftDocketAfterCareViewModel>(model.AfterCares.Count);
                foreach (var modelAfterCare in model.AfterCares)
                {
                    var afterCareVM = new ShiftDocketAfterCareViewModel(this);
                    afterCareVM.Update(modelAfterCare);
                    afterCareVMs.Add(afterCareVM);
                }
                // When OnLoad has attached the handler, this replacement raises CollectionChanged,
                // and RefreshAfterCares then rebuilds VisibleAfterCares and the arrow board flags.
                AfterCares.ReplaceRange(afterCareVMs);
            }

            // Updating must be cleared before the rules are reapplied; otherwise
            // SetDocketSignoffValidations would see the flag and do nothing.
            Updating = false;
            SetDocketSignoffValidations();
        }

        /// <summary>
        /// Builds the save payload from the editable header fields plus each child's own GetData.
        /// After cares come from AfterCares rather than VisibleAfterCares, so entries flagged
        /// Deleted are included with that flag in the payload.
        /// </summary>
        public ShiftDocketModel GetData()
        {
            ShiftDocketModel returnValue = new ShiftDocketModel();
            returnValue.ShiftDocketId = shiftDocketId;
            returnValue.DocketNumber = DocketNumber;
            returnValue.PurchaseOrderNumber = PurchaseOrderNumber;
            returnValue.Comment = Comment;
            returnValue.RowVersion = RowVersion;
            returnValue.Employees = new List<ShiftDocketEmployeeModel>();
            foreach (var employeeVM in Employees)
                returnValue.Employees.Add(employeeVM.GetData());

            returnValue.AfterCares = new List<ShiftDocketAfterCareModel>();
            foreach (var afterCareVM in AfterCares)
                returnValue.AfterCares.Add(afterCareVM.GetData());

            returnValue.Vehicles = new List<ShiftDocketVehicleModel>();
            foreach (var vehicleVM in Vehicles)
                returnValue.Vehicles.Add(vehicleVM.GetData());

            return returnValue;
        }

        /// <summary>
        /// Adding to AfterCares raises CollectionChanged, which refreshes the visible list and the
        /// arrow board flags once OnLoad has run.
        /// </summary>
        public void AddToAfterCare(ShiftDocketAfterCareModel model)
        {
            var shiftDocketAfterCareViewModel = new ShiftDocketAfterCareViewModel(this);
            shiftDocketAfterCareViewModel.Update(model);
            AfterCares.Add(shiftDocketAfterCareViewModel);
        }

        /// <summary>
        /// An after care without an id has never been saved, so it is simply removed from the list.
        /// A saved one is only flagged Deleted so that the next save carries the flag. A flag
        /// change raises no collection event, so the visible list is refreshed by hand here.
        /// </summary>
        public void RemoveAfterCare(ShiftDocketAfterCareViewModel shiftDocketAfterCareViewModel)
        {
            if (!shiftDocketAfterCareViewModel.ShiftDocketAfterCareId.HasValue)
            {
                AfterCares.Remove(shiftDocketAfterCareViewModel);
                return;
            }

            shiftDocketAfterCareViewModel.Deleted = true;
            RefreshAfterCares();
        }

        /// <summary>
        /// Copies the given employee's times to every employee after it in list order. With four
        /// employees and the source at index 1, employees 2 and 3 receive the times. If the
        /// employee is not in the list, IndexOf gives -1 and the loop starts at 0, so every
        /// employee is copied to.
        /// </summary>
        public void CopyWorkTimes(ShiftDocketEmployeeViewModel employee)
        {
            int employeeIndex = Employees.IndexOf(employee);

            var count = Employees.Count();
            for (int i = employeeIndex + 1; i < count; i++)
                Employees[i].CopyWorkTimes(employee);
        }

        /// <summary>
        /// Validation runs before Busy is set, so the signature and field checks can prompt the
        /// user without locking the page. The request is filled according to which approval path
        /// the rules allowed.
        /// </summary>
        public async Task SignOffDocket()
        {
            ClearMessage();

            if (Busy) return;
            
            if (IsConnected)
            {
                var isValid = await ValidateDocketApproval();

                if (isValid)
                {
                    Busy = true;

                    var approvalRequest = new ShiftDocketApprovalRequest();
                    approvalRequest.ShiftDocketId = shiftDocketId;
                    approvalRequest.SupervisorNotAvailable = SupervisorNotAvailable;

                    if (!SupervisorNotAvailable)
                    {
                        // With DocketApprovalNameRequired set, the first and last names are joined
                        // with a space into the single ApprovedBy value; otherwise the one
                        // ApprovedBy field is sent.
                        if (DocketApprovalNameRequired)
                        {
                            approvalRequest.ApprovedBy = RennoNia.Models.Extensions.StringExtensions.Concat(" ", true, new string[]{ApprovedByFirstName.Value, ApprovedByLastName.Value});
                        }
                        else
                        {
                            approvalRequest.ApprovedBy = ApprovedBy.Value;
                        }

                        approvalRequest.SupervisorEmail = SupervisorEmail.Value;
                        approvalRequest.VerbalApproval = VerbalApproval;
                        if (VerbalApproval)
                        {
                            approvalRequest.SignatureNotAvailableReason = SignatureNotAvailableReason.Value;
                        }
                        else
                        {
                            // The signature is fetched a second time here. ValidateDocketApproval
                            // already checked that this path returns non-null.
                            approvalRequest.Signature = await GetSignature();
                        }

                        if (ShiftDocketRating)
                        {
                            approvalRequest.Rating = Rating;
                            approvalRequest.RatingComments = RatingComments;
                        }
                    }
                    else
                    {
                        // On the not-available path no signature, name, e-mail or rating is sent,
                        // only the code and the reason.
                        approvalRequest.ApprovalCode = ApprovalCode.Value;
                        approvalRequest.NotAvailableReason = NotAvailableReason.Value;
                    }

                    // The local time is taken only for the on-screen text. The request carries
                    // UTC, so the stored value does not depend on the device's time zone.
                    DateTime approvedDateTimeLocal = DateTime.Now;
                    
                    approvalRequest.ApprovedDateTime = DateTime.UtcNow;

                    // Location is optional; when it is not available the coordinates and address
                    // are left unset and the approval still goes ahead.
                    var locationResponse = await GetCurrentLocation();
                    if (locationResponse.LocationAvailable)
                    {
                        approvalRequest.Latitude = locationResponse.Latitude;
                        approvalRequest.Longitude = locationResponse.Longitude;
                        approvalRequest.Address = locationResponse.Address;
                    }

                    var response = await applicationContext.shiftController.ApproveShiftDocket(approvalRequest);
                    if (response.IsSuccess)
                    {
                        Approved = true;
                        // Shows a fixed sentence when the supervisor was not available, and
                        // otherwise the name that was sent, so the page reflects what the server
                        // recorded.
                        ApprovedBy.Value = approvalRequest.SupervisorNotAvailable ? "Supervisor was not available." : approvalRequest.ApprovedBy;
                        ApprovedDateTimeText = approvedDateTimeLocal.GetDisplayDateTimeFromDate();
                    }
                    else
                        HandleAPIError(response.ScriptException);

                    Busy = false;
                }
            }
            else
                SetMessage("Network connection required.", true);
        }

        #region Private Methods
        /// <summary>
        /// Sets up everything the rest of the class needs before any load. Validatables must exist
        /// before Update writes their Value, and the collections must exist before ReplaceRange or
        /// the CollectionChanged subscription.
        /// </summary>
        private void Initialize()
        {
            docketSystemLabel = AppSetupProvider.GetDisplayLabel("Docket", "Docket", false);

            SupervisorEmail = new Validatable<string>();
            SupervisorEmail.ValidationRules.Add(new EmailValidationRule<string> { Error = "Invalid E-mail Address." });

            ApprovedBy = new Validatable<string>();
            // The required rules start disabled; SetDocketSignoffValidations enables only the ones
            // that the current approval path needs.
            ApprovedBy.ValidationRules.Add(new RequiredValidationRule<string>() { DataType = DataTypes.Text, Error = "Approved By is required.", Enabled = false });

            ApprovedByFirstName = new Validatable<string>();
            ApprovedByFirstName.ValidationRules.Add(new RequiredValidationRule<string>() { DataType = DataTypes.Text, Error = "First Name is required.", Enabled = false });

            ApprovedByLastName = new Validatable<string>();
            ApprovedByLastName.ValidationRules.Add(new RequiredValidationRule<string>() { DataType = DataTypes.Text, Error = "Last Name is required.", Enabled = false });

            ApprovalCode = new Validatable<string>();
            ApprovalCode.ValidationRules.Add(new RequiredValidationRule<string>() { DataType = DataTypes.Text, Error = "Approval Code is required.", Enabled = false });

            NotAvailableReason = new Validatable<string>();
            NotAvailableReason.ValidationRules.Add(new RequiredValidationRule<string>() { DataType = DataTypes.Text, Error = "Not available reason is required.", Enabled = false });

            SignatureNotAvailableReason = new Validatable<string>();
            SignatureNotAvailableReason.ValidationRules.Add(new RequiredValidationRule<string>() { DataType = DataTypes.Text, Error = "Signature not available reason is required.", Enabled = false });

            // Registering these with the base list is what lets base.Validate in
            // ValidateDocketApproval include the sign-off fields.
            Validatables.Add(SupervisorEmail);
            Validatables.Add(ApprovedBy);
            Validatables.Add(ApprovedByFirstName);
            Validatables.Add(ApprovedByLastName);
            Validatables.Add(ApprovalCode);
            Validatables.Add(NotAvailableReason);
            Validatables.Add(SignatureNotAvailableReason);

            ShowShiftDocketDetails = true;

            WorkTypes = new List<PhraseItemModel>();
            Equipments = new List<PhraseItemModel>();
            ShiftDocketVehicleItems = new List<PhraseItemModel>();
            
            Employees = new ObservableRangeCollection<ShiftDocketEmployeeViewModel>();
            Vehicles = new ObservableRangeCollection<ShiftDocketVehicleViewModel>();
            ArrowBoards = new ObservableRangeCollection<ShiftDocketArrowBoardViewModel>();
            AfterCares = new ObservableRangeCollection<ShiftDocketAfterCareViewModel>();
            VisibleAfterCares = new ObservableRangeCollection<ShiftDocketAfterCareViewModel>();
            // This placeholder stays until a model with an ApprovedDate is loaded or a sign-off
            // succeeds.
            ApprovedDateTimeText = "{approved data and time will be set when signature is saved}";

            ValidSignature = true;
            RegisterCommands();
        }

        /// <summary>
        /// The empty string is passed as the message argument; receiving the message is what makes
        /// the shift list reload.
        /// </summary>
        private void OnShiftDocketSaved()
        {
            // Tell Shift List to refresh
            WeakReferenceMessenger.Default.Send(new LoadShiftsMessage(string.Empty));
        }

        private void RegisterCommands()
        {
            SaveShiftDocketCommand = new Command(async () =>
            {
                // Only a saved docket returns to the shift list; a refused or invalid save stays
                // on the page with its messages (and the concurrency reload).
                if (await SaveShiftDocket(false))
                    OnShiftDocketSaved();
            });

            SignOffDocketCommand = new Command(async () =>
            {
                // The title and question use the configured docket label. Choosing "No" skips
                // sign-off without clearing any messages.
                var proceed = await AlertService.Confirm("Shift " + docketSystemLabel + " Approval", "Are you sure you want to approve this " + docketSystemLabel + "?", "Yes", "No");
                if (proceed)
                    await SignOffDocket();
            });

            ShowTabCommand = new Command<string>((string tab) =>
            {
                ActivateTab(tab);
            });

            // Approval reuses the save path with the extra approval gates; it does not call
            // SignOffDocket.
            ApproveDocketCommand = new Command(async () =>
            {
                await ApproveDocket();
            });

            AddAfterCareCommand = new Command(AddAfterCare);
        }

        /// <summary>
        /// Returns true only when the call succeeded and the server reports Saved. While Busy it
        /// returns false without doing anything, so callers do not send their follow-up messages.
        /// Validation runs before Busy is set, for the same reason as in sign-off.
        /// </summary>
        private async Task<bool> SaveShiftDocket(bool approveDocket)
        {
            ClearMessage();

            if (Busy) return false;

            var returnValue = false;
            if (IsConnected)
            {
                var isValid = await Validate(approveDocket);
                if (isValid)
                {
                    Busy = true;

                    ShiftDocketModel model = GetData();

                    var response = await applicationContext.shiftController.SaveShiftDocket(model);

                    // Busy is cleared as soon as the response arrives, before results are handled,
                    // so the page unlocks even on the not-saved path.
                    Busy = false;

                    if (response.IsSuccess)
                    {
                        var saveResponse = response.Model;
                        if (saveResponse.Saved)
                        {
                            returnValue = true;
                        }
                        else
                        {
                            SetMessage(saveResponse.Error, true);

                            // Set only on the not-saved path. The concurrency broadcast carries
                            // the server's error text so that the shift page can react.
                            DocketCreatedByChanged = saveResponse.DocketCreatedByChanged;
                            if (saveResponse.ConcurrencyError)
                            {
                                // Notify shift page that shift docket details have been changed by another user
                                WeakReferenceMessenger.Default.Send(new DocketConcurrencyErrorMessage(saveResponse.Error));
                            }
                        }
                    }
                    else
                    {
                        HandleAPIError(response.ScriptException);
                    }
                }
            }
            else
                SetMessage("Network connection required.", true);

            return returnValue;
        }

        /// <summary>
        /// Sends LoadDocketApprovalMessage rather than LoadShiftsMessage, and only when the save
        /// with approval gates succeeded.
        /// </summary>
        private async Task ApproveDocket()
        {
            var result = await SaveShiftDocket(true);
            if (result)
                WeakReferenceMessenger.Default.Send(new LoadDocketApprovalMessage(string.Empty));
        }

        /// <summary>
        /// Checks every child, then for approval runs the docket-level gates in a fixed order:
        /// permit deactivation, then incomplete checklists, then missing mandatory checklists, then
        /// checklists pending office approval. The first three form an else-if chain, so at most
        /// one of them raises an alert.
        /// </summary>
        private async Task<bool> Validate(bool approveDocket)
        {
            var returnValue = true;

            bool isEmployeesValid = true;
            bool isAfterCaresValid = true;
            bool isVehiclesValid = true;

            // The loop keeps going after a failure, so every invalid child runs its own Validate
            // rather than only the first one found.
            foreach (var employeeVM in Employees)
            {
                if (!employeeVM.Validate(approveDocket))
                {
                    isEmployeesValid = false;
                    returnValue = false;
                }
            }

            // Uses the visible list, so after cares flagged Deleted are not validated.
            foreach (var afterCareVM in VisibleAfterCares)
            {
                if (!afterCareVM.Validate())
                {
                    isAfterCaresValid = false;
                    returnValue = false;
                }
            }

            foreach (var vehicleVM in Vehicles)
            {
                if (!vehicleVM.Validate(approveDocket))
                {
                    isVehiclesValid = false;
                    returnValue = false;
                }
            }

            if (!returnValue)
            {
                var messageLines = new List<string>();
                if (!isEmployeesValid)
                    messageLines.Add("Please correct invalid employee details.");
                if (!isAfterCaresValid)
                    messageLines.Add("Please correct invalid after care details.");
                if (!isVehiclesValid)
                    messageLines.Add("Please correct invalid vehicle details.");

                // One line per failing group. If only vehicles fail, the alert holds just the
                // vehicle line.
                await AlertService.Alert("Invalid Data", StringExtensions.Concat(Environment.NewLine, true, messageLines.ToArray()), "Ok");
            }

            // Docket-level gates run only after the children pass, so the user never sees a
            // checklist alert while child data is still invalid.
            if (returnValue && approveDocket)
            {
                //Permit Deactivation Pending ?
                if (ShiftPermitDeactivationPending)
                {
                    var permitDescriptor = string.IsNullOrEmpty(ShiftPermitName) ? "permit" : ShiftPermitName;
                    await AlertService.Alert(permitDescriptor, docketSystemLabel + " Approval cannot start until the " + permitDescriptor + " has been Deactivated.", "Ok");
                    returnValue = false;
                }

                //Incomplete Checklists ?
                else if (HasIncompleteChecklists && !IgnoreIncompleteChecklists)
                {
                    await AlertService.Alert("Incomplete Checklists", docketSystemLabel + " can't be approved. Please complete all checklists on the shift before approving " + docketSystemLabel + ".", "Ok");
                    returnValue = false;
                }
                //Mandatory Checklists pending ?
                else if ((MissingRequiredChecklists != null && MissingRequiredChecklists.Any()) || (MissingRequiredDriverChecklists != null && MissingRequiredDriverChecklists.Any()))
                {
                    var messageList = new List<string>();

                    //Missing Required Non-driver checklists
                    if (MissingRequiredChecklists != null && MissingRequiredChecklists.Any())
                        messageList.AddRange(MissingRequiredChecklists);

                    //Missing Required Driver checklists
                    if (MissingRequiredDriverChecklists != null && MissingRequiredDriverChecklists.Any())
                    {
                        //don't report mandatory app driver checklists of no-show employees
                        var noShowShiftEmployees = Employees.Where(e => e.NoShow).Select(e => e.ShiftEmployeeId).ToList();
                        // Keeps only the driver checklists whose DriverShiftEmployeeId is not a
                        // no-show employee. With employees 5 (no-show) and 7, a missing checklist
                        // for driver 5 is dropped and one for driver 7 is reported.
                        var driverChecklistMessages = MissingRequiredDriverChecklists.Where(c => !noShowShiftEmployees.Contains(c.DriverShiftEmployeeId)).Select(c => c.FormattedDriverChecklistTemplateName).ToList();

                        messageList.AddRange(driverChecklistMessages);
                    }

                    // When every missing entry is filtered out, this branch ends without blocking,
                    // and the pending-approval check below still runs.
                    if (messageList.Any())
                    {
                        var message = StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, docketSystemLabel + " can’t be approved.  Please create and submit all mandatory Checklists before approving " + docketSystemLabel.ToLower() + ".", StringExtensions.Concat(Environment.NewLine, true, messageList.ToArray()));
                        await AlertService.Alert("Missing Mandatory Checklists", message, "Ok");
                        returnValue = false;
                    }
                }
                // Still runs after the else-if chain above, but only when nothing has blocked so
                // far, so at most one checklist alert is shown per attempt.
                if (returnValue && PendingApprovalChecklists != null && PendingApprovalChecklists.Any())
                {
                    var message = StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, docketSystemLabel + " can’t be approved. Following checklist(s) needs to be approved by office before approving " + docketSystemLabel.ToLower() + ".",
                        StringExtensions.Concat(Environment.NewLine, true, PendingApprovalChecklists.ToArray()),
                        "Please contact office to get checklist(s) approved.");

                    await AlertService.Alert("Checklist Approval Pending", message, "Ok");
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Combines the base validation of the registered sign-off fields with a signature check.
        /// The signature is fetched only when the supervisor is available and the approval is not
        /// verbal, and only that path updates ValidSignature.
        /// </summary>
        private async Task<bool> ValidateDocketApproval()
        {
            var isValid = base.Validate();

            var signatureValid = true;

            if (!SupervisorNotAvailable && !VerbalApproval)
            {
                var signature = await GetSignature();
                signatureValid = signature != null;
                ValidSignature = signatureValid;
            }

            // The non-short-circuit & is used because both parts have already been evaluated; the
            // result is true only when both pass.
            return isValid & signatureValid;
        }

        /// <summary>
        /// Every flag is cleared first, so exactly one tab shows. An unknown tab name leaves all
        /// six hidden.
        /// </summary>
        private void ActivateTab(string tab)
        {
            ShowShiftDocketDetails = false;
            ShowEmployees = false;
            ShowVehicles = false;
            ShowArrowBoards = false;
            ShowAfterCares = false;
            ShowSignOff = false;

            switch (tab)
            {
                case "Details":
                    ShowShiftDocketDetails = true;
                    break;
                case "Employees":
                    ShowEmployees = true;
                    break;
                case "Vehicles":
                    ShowVehicles = true;
                    break;
                case "ArrowBoards":
                    ShowArrowBoards = true;
                    break;
                case "AfterCares":
                    ShowAfterCares = true;
                    break;
                case "SignOff":
                    ShowSignOff = true;
                    break;
            }
        }

        private void AddAfterCare()
        {
            var shiftDocketAfterCareViewModel = new ShiftDocketAfterCareViewModel(this);
            shiftDocketAfterCareViewModel.Update(new ShiftDocketAfterCareModel
            {
                EnableQuantity = true
            });
            AfterCares.Add(shiftDocketAfterCareViewModel);
        }

        private void RegisterSubscriptions()
        {
            AfterCares.CollectionChanged += AfterCaresCollectionChanged;
        }

        private void AfterCaresCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshAfterCares();
        }

        /// <summary>
        /// Arrow boards that a non-deleted after care already refers to can't be added again. If
        /// after cares point at boards 3 and 8, those two boards get false and all the others get
        /// true. The filtered query runs twice, once for the id list and once to refill
        /// VisibleAfterCares.
        /// </summary>
        private void RefreshAfterCares()
        {
            var afterCares = AfterCares.Where(ac => !ac.Deleted);
            var arrowBoardInAfterCares =
                afterCares.Where(ac => ac.ShiftDocketArrowBoardId.HasValue).Select(ac => ac.ShiftDocketArrowBoardId.Value).ToList();

            foreach (var arrowBoard in ArrowBoards)
            {
                var canAdd = !arrowBoardInAfterCares.Contains(arrowBoard.ShiftDocketArrowBoardId);
                arrowBoard.SetCanAddToAfterCare(canAdd);
            }

            VisibleAfterCares.ReplaceRange(afterCares);
        }

        /// <summary>
        /// Enables only the rules for the active approval path. With the supervisor available,
        /// either ApprovedBy or both name fields are required, plus the signature reason when
        /// verbal approval is offered and chosen. With the supervisor unavailable and reason codes
        /// on, only ApprovalCode and NotAvailableReason are required, and all other sign-off rules
        /// are turned off.
        /// </summary>
        private void SetDocketSignoffValidations()
        {
            if (!Updating)
            {
                var useSupervisorValue = !SupervisorNotAvailable;
                var approveNameRequired = DocketApprovalNameRequired;
                var approvalCodeRequired = DocketSupervisorNotAvailableReasonCode;
                var verbalApprovalAvailable = DocketSupervisorVerbalApproval;
                var isVerbalApproval = VerbalApproval;

                ApprovedBy.SetRequired(useSupervisorValue && !DocketApprovalNameRequired);
                ApprovedByFirstName.SetRequired(useSupervisorValue && approveNameRequired);
                ApprovedByLastName.SetRequired(useSupervisorValue && approveNameRequired);
                SignatureNotAvailableReason.SetRequired(useSupervisorValue && verbalApprovalAvailable && isVerbalApproval);

                ApprovalCode.SetRequired(!useSupervisorValue && approvalCodeRequired);
                NotAvailableReason.SetRequired(!useSupervisorValue && approvalCodeRequired);
            }
        }
        #endregion

        #region Command Properties

        /// <summary>
        /// The command properties are assigned once, in RegisterCommands, during construction.
        /// </summary>
        public ICommand ShowTabCommand
        {
            get { return showTabCommand; }
            set { if (object.Equals(showTabCommand, value)) return; showTabCommand = value; NotifyPropertyChanged(nameof(ShowTabCommand)); }
        }

        public ICommand SaveShiftDocketCommand
        {
            get { return saveShiftDocketCommand; }
            set { if (object.Equals(saveShiftDocketCommand, value)) return; saveShiftDocketCommand = value; NotifyPropertyChanged(nameof(SaveShiftDocketCommand)); }
        }

        public ICommand ApproveDocketCommand
        {
            get { return approveDocketCommand; }
            set { if (object.Equals(approveDocketCommand, value)) return; approveDocketCommand = value; NotifyPropertyChanged(nameof(ApproveDocketCommand)); }
        }

        public ICommand AddAfterCareCommand
        {
            get { return addAfterCareCommand; }
            set { if (object.Equals(addAfterCareCommand, value)) return; addAfterCareCommand = value; NotifyPropertyChanged(nameof(AddAfterCareCommand)); }
        }

        public ICommand SignOffDocketCommand
        {
            get { return signOffDocketCommand; }
            set { if (object.Equals(signOffDocketCommand, value)) return; signOffDocketCommand = value; NotifyPropertyChanged(nameof(SignOffDocketCommand)); }
        }
        #endregion
    }
}
