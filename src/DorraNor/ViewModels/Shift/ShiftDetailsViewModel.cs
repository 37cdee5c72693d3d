/*
 * Loads one shift for one shift employee through the shift controller, spreads the result over
 * bindable properties and collections, and works out which docket, permit and checklist actions
 * the screen shows. SetShift must run before OnLoad, because GetShiftDetails sends the ids that
 * SetShift stores. The docket and permit flags are computed from stored values on each read, so
 * the setters raise change events for the computed flags that read their values. Commands made in
 * RegisterCommands send tab switches, checklist work and document downloads to the private
 * methods, and most of those methods return early while Busy is set.
 */
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using System.ComponentModel;
using System.Windows.Input;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;
using DorraNorCore.Messages;
using VelreTec;
using DorraNor.ApplicationModule;
using DorraNor.Providers;
using DorraNor.ViewModels.Checklist;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// Holds the state of the shift details screen; Busy, IsConnected, the message calls, OnLoad
    /// and the file helpers it calls come from ViewModelBase.
    /// </summary>
    public class ShiftDetailsViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Update builds a fresh instance for each load and assigns it here, instead of changing
        /// the old one in place.
        /// </summary>
        private ShiftViewModel shiftViewModel;
        /// <summary>
        /// Role groups built in Update, in the order supervisors, team leaders, controllers; a
        /// group is added only when it has members.
        /// </summary>
        private ObservableRangeCollection<GroupViewModel<string, ShiftEmployeeViewModel>> trafficControllerGroups;
        private ObservableRangeCollection<ShiftVehicleViewModel> vehicles;
        private ObservableRangeCollection<ShiftArrowBoardViewModel> arrowBoards;
        private ObservableRangeCollection<ShiftDocumentItemModel> shiftDocuments;
        private string shiftDocumentSearchText;
        /// <summary>
        /// The checklists of the shift, rebuilt by UpdateChecklists and shrunk one item at a time
        /// by DeleteChecklist.
        /// </summary>
        private ObservableRangeCollection<ChecklistItemViewModel> checklistItems;
        private bool readOnly;
        private bool showShiftDetails;
        private bool showTC;
        private bool showVehicles;
        private bool showArrowBoards;
        private bool showDocuments;
        private bool showChecklists;
        /// <summary>
        /// Null while the shift has no docket; HasDocket is only whether this holds a value.
        /// </summary>
        private int? shiftDocketId;
        private DateTime? siteStartDateTime;
        /// <summary>
        /// Holds the last value worked out by GetShiftStarted; the ShiftStarted getter rewrites it
        /// on every read.
        /// </summary>
        private bool shiftStarted;
        private bool restrictDocketEditToCreatedBy;
        private bool docketCreatedByMe;
        private string docketCreatedByEmployeeName;
        private bool docketCreatedByLinkedSupervisor;
        private bool hasApprovedDocket;
        private bool supervisor;
        private bool teamLeader;
        private string smsComments;
        private string depotStartDateText;
        private string depotStartTime;
        private string siteStartDateText;
        private string siteStartTime;
        private string workType;
        private bool preventDocketBeforeShiftStart;
        private bool docketPerEmployee;
        private bool canCreateDocket;
        private bool createOwnDocket;
        private int supervisorCount;
        private bool linkedShift;
        private bool shiftWithTeamDocketEmployees;
        /// <summary>
        /// Starts as "Docket" and is replaced in Initialise by the configured display label, which
        /// is lowercased inside the linked shift and already-created warnings.
        /// </summary>
        private string docketSystemLabel = "Docket";
        private bool showCreateChecklist;
        private string personalProtectionEquipments;
        private bool enableShiftPermit;
        private string shiftPermitName;
        private bool isPermitActivationMandatory;
        private bool appShowPermitActivationIfOptional;
        private string permitActivatedDateTime;
        private string permitDeactivatedDateTime;
        private bool showSiteContactDetails;
        private bool canTakeOverLinkedShiftDocket;
        /// <summary>
        /// Set by UpdateChecklists to whether any checklist item can load a missing checklist
        /// report.
        /// </summary>
        private bool showMissingChecklistReportGuide;
        private string linkedShiftWarning;
        private string docketAlreadyCreatedWarning;
        private ChecklistTemplateItem selectedChecklistTemplate;
        private ObservableRangeCollection<ChecklistTemplateItem> checklistTemplates;
        private ICommand showShiftDetailsCommand;
        private ICommand tcDetailsCommand;
        private ICommand vehicleDetailsCommand;
        private ICommand arrowboardDetailsCommand;
        private ICommand documentDetailsCommand;
        private ICommand checklistDetailsCommand;
        private ICommand viewChecklistReportCommand;
        private ICommand openChecklistReportInAppCommand;
        private ICommand saveChecklistReportCommand;
        private ICommand makeCallCommand;
        private ICommand addChecklistCommand;
        private ICommand startChecklistCommand;
        private ICommand loadMapCommand;
        private ICommand loadShiftDocumentCommand;
        private ICommand openShiftDocumentInAppCommand;
        private ICommand saveShiftDocumentCommand;
        private ICommand refreshChecklistCommand;
        /// <summary>
        /// Set through SetShift and sent in the details, permit, docket and checklist requests; it
        /// stays 0 until SetShift runs.
        /// </summary>
        private int shiftId;
        /// <summary>
        /// Used in Update to pick the current user's row out of the shift's employee list.
        /// </summary>
        private int shiftEmployeeId;
        /// <summary>
        /// Created once in the constructor; it gives the shift and checklist controllers that every
        /// server call here goes through.
        /// </summary>
        private readonly ApplicationContext applicationContext;

        #endregion

        public ShiftViewModel ShiftViewModel
        {
            get { return this.shiftViewModel; }
            set
            {
                if (Equals(this.shiftViewModel, value))
                {
                    return;
                }

                this.shiftViewModel = value;
                OnPropertyChanged(nameof(this.ShiftViewModel));
            }
        }

        public ObservableRangeCollection<GroupViewModel<string, ShiftEmployeeViewModel>> TrafficControllerGroups
        {
            get { return this.trafficControllerGroups; }
            set
            {
                if (Equals(this.trafficControllerGroups, value))
                {
                    return;
                }

                this.trafficControllerGroups = value;
                OnPropertyChanged(nameof(this.TrafficControllerGroups));
            }
        }

        public ObservableRangeCollection<ShiftVehicleViewModel> Vehicles
        {
            get { return this.vehicles; }
            set
            {
                if (Equals(this.vehicles, value))
                {
                    return;
                }

                this.vehicles = value;
                OnPropertyChanged(nameof(this.Vehicles));
            }
        }

        public ObservableRangeCollection<ShiftArrowBoardViewModel> ArrowBoards
        {
            get { return this.arrowBoards; }
            set
            {
                if (Equals(this.arrowBoards, value))
                {
                    return;
                }

                this.arrowBoards = value;
                OnPropertyChanged(nameof(this.ArrowBoards));
            }
        }

        /// <summary>
        /// Plain list kept beside ShiftDocuments; UpdateShiftDocuments stores the server list here
        /// and copies the same items into ShiftDocuments.
        /// </summary>
        public List<ShiftDocumentItemModel> ShiftDocumentsSource { get; set; }
        public ObservableRangeCollection<ShiftDocumentItemModel> ShiftDocuments
        {
            get { return this.shiftDocuments; }
            set
            {
                if (Equals(this.shiftDocuments, value))
                {
                    return;
                }

                this.shiftDocuments = value;
                OnPropertyChanged(nameof(this.ShiftDocuments));
            }
        }

        public string ShiftDocumentSearchText
        {
            get { return this.shiftDocumentSearchText; }
            set
            {
                if (string.Equals(this.shiftDocumentSearchText, value))
                {
                    return;
                }

                this.shiftDocumentSearchText = value;
                OnPropertyChanged(nameof(this.ShiftDocumentSearchText));
            }
        }

        public ObservableRangeCollection<ChecklistItemViewModel> ChecklistItems
        {
            get { return this.checklistItems; }
            set
            {
                if (Equals(this.checklistItems, value))
                {
                    return;
                }

                this.checklistItems = value;
                OnPropertyChanged(nameof(this.ChecklistItems));
            }
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                if (this.readOnly == value)
                {
                    return;
                }

                this.readOnly = value;
                // Each of these computed flags reads ReadOnly, so each one is re-announced.
                // Checklist items that were built before the change keep the ReadOnly value they
                // were given.
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(ShowTakeOverLinkedShiftDocket));
                OnPropertyChanged(nameof(ReadOnly));
            }
        }

        public bool ShowShiftDetails
        {
            get { return this.showShiftDetails; }
            set
            {
                if (this.showShiftDetails == value)
                {
                    return;
                }

                // ShowShiftDetails is true only on the Details tab, and every docket, permit and
                // take-over flag depends on it, so moving to another tab turns all of those
                // buttons off.
                this.showShiftDetails = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.ShowTakeOverLinkedShiftDocket));
                OnPropertyChanged(nameof(this.ShowShiftDetails));
            }
        }

        public bool ShowTC
        {
            get { return this.showTC; }
            set
            {
                if (this.showTC == value)
                {
                    return;
                }

                this.showTC = value;
                OnPropertyChanged(nameof(this.ShowTC));
            }
        }

        public bool ShowVehicles
        {
            get { return this.showVehicles; }
            set
            {
                if (this.showVehicles == value)
                {
                    return;
                }

                this.showVehicles = value;
                OnPropertyChanged(nameof(this.ShowVehicles));
            }
        }

        public bool ShowArrowBoards
        {
            get { return this.showArrowBoards; }
            set
            {
                if (this.showArrowBoards == value)
                {
                    return;
                }

                this.showArrowBoards = value;
                OnPropertyChanged(nameof(this.ShowArrowBoards));
            }
        }

        public bool ShowDocuments
        {
            get { return this.showDocuments; }
            set
            {
                if (this.showDocuments == value)
                {
                    return;
                }

                this.showDocuments = value;
                OnPropertyChanged(nameof(this.ShowDocuments));
            }
        }

        public bool ShowChecklists
        {
            get { return this.showChecklists; }
            set
            {
                if (this.showChecklists == value)
                {
                    return;
                }

                this.showChecklists = value;
                OnPropertyChanged(nameof(ShowChecklists));
            }
        }

        public int? ShiftDocketId
        {
            get { return this.shiftDocketId; }
            set
            {
                if (Equals(this.shiftDocketId, value))
                {
                    return;
                }

                this.shiftDocketId = value;
                // HasDocket reads only this value. When an id is set, the add flags drop and the
                // edit and view flags may rise; clearing it does the reverse.
                OnPropertyChanged(nameof(this.HasDocket));
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.ShiftDocketId));
            }
        }

        public DateTime? SiteStartDateTime
        {
            get { return this.siteStartDateTime; }
            set
            {
                if (Equals(this.siteStartDateTime, value))
                {
                    return;
                }

                this.siteStartDateTime = value;
                OnPropertyChanged(nameof(ShiftStarted));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.SiteStartDateTime));
            }
        }

        /// <summary>
        /// Recomputed from SiteStartDateTime and the device clock on every read, so the value can
        /// turn true while the screen is open. A binding sees it only when one of the setters above
        /// raises its change. The setter compares against the value last read or set.
        /// </summary>
        public bool ShiftStarted
        {
            get
            {
                this.shiftStarted = GetShiftStarted();
                return this.shiftStarted;
            }
            set
            {
                if (this.shiftStarted == value)
                {
                    return;
                }

                this.shiftStarted = value;
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(ShiftStarted));
            }
        }

        public bool RestrictDocketEditToCreatedBy
        {
            get { return this.restrictDocketEditToCreatedBy; }
            set
            {
                if (this.restrictDocketEditToCreatedBy == value)
                {
                    return;
                }

                this.restrictDocketEditToCreatedBy = value;
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.RestrictDocketEditToCreatedBy));
            }
        }

        /// <summary>
        /// Has no backing field; it is true whenever ShiftDocketId is not null.
        /// </summary>
        public bool HasDocket
        {
            get { return ShiftDocketId.HasValue; }
        }

        public bool DocketCreatedByMe
        {
            get { return this.docketCreatedByMe; }
            set
            {
                if (this.docketCreatedByMe == value)
                {
                    return;
                }

                this.docketCreatedByMe = value;
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.DocketCreatedByMe));
            }
        }

        public string DocketCreatedByEmployeeName
        {
            get { return this.docketCreatedByEmployeeName; }
            set
            {
                if (string.Equals(this.docketCreatedByEmployeeName, value))
                {
                    return;
                }

                this.docketCreatedByEmployeeName = value;
                OnPropertyChanged(nameof(this.DocketCreatedByEmployeeName));
            }
        }

        public bool DocketCreatedByLinkedSupervisor
        {
            get { return this.docketCreatedByLinkedSupervisor; }
            set
            {
                if (this.docketCreatedByLinkedSupervisor == value)
                {
                    return;
                }

                this.docketCreatedByLinkedSupervisor = value;
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.DocketCreatedByLinkedSupervisor));
            }
        }

        public bool HasApprovedDocket
        {
            get { return this.hasApprovedDocket; }
            set
            {
                if (this.hasApprovedDocket == value)
                {
                    return;
                }

                this.hasApprovedDocket = value;
                OnPropertyChanged(nameof(this.HasApprovedDocket));
            }
        }

        /// <summary>
        /// Taken from SupervisorShiftEmployee in Update. It feeds the add rule, the edit rule, the
        /// checklist edit rule and the take-over check.
        /// </summary>
        public bool Supervisor
        {
            get { return this.supervisor; }
            set
            {
                if (this.supervisor == value)
                {
                    return;
                }

                this.supervisor = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.Supervisor));
            }
        }

        public bool TeamLeader
        {
            get { return this.teamLeader; }
            set
            {
                if (this.teamLeader == value)
                {
                    return;
                }

                this.teamLeader = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.TeamLeader));
            }
        }

        public string SMSComments
        {
            get { return smsComments; }
            set
            {
                if (string.Equals(this.smsComments, value))
                {
                    return;
                }

                this.smsComments = value;
                OnPropertyChanged(nameof(this.SMSComments));
            }
        }

        public string DepotStartDateText
        {
            get { return this.depotStartDateText; }
            set
            {
                if (string.Equals(this.depotStartDateText, value))
                {
                    return;
                }

                this.depotStartDateText = value;
                OnPropertyChanged(nameof(DepotStartDateText));
            }
        }

        public string DepotStartTime
        {
            get { return this.depotStartTime; }
            set
            {
                if (string.Equals(this.depotStartTime, value))
                {
                    return;
                }

                this.depotStartTime = value;
                OnPropertyChanged(nameof(DepotStartTime));
            }
        }

        public string SiteStartDateText
        {
            get { return this.siteStartDateText; }
            set
            {
                if (string.Equals(this.siteStartDateText, value))
                {
                    return;
                }

                this.siteStartDateText = value;
                OnPropertyChanged(nameof(SiteStartDateText));
            }
        }

        public string SiteStartTime
        {
            get { return this.siteStartTime; }
            set
            {
                if (string.Equals(this.siteStartTime, value))
                {
                    return;
                }

                this.siteStartTime = value;
                OnPropertyChanged(nameof(SiteStartTime));
            }
        }

        public string WorkType
        {
            get { return workType; }
            set
            {
                if (string.Equals(this.workType, value))
                {
                    return;
                }

                this.workType = value;
                OnPropertyChanged(nameof(this.WorkType));
            }
        }

        /// <summary>
        /// Initialise sets this to true. While it is set, CanShowAddDocket also needs ShiftStarted,
        /// and ShowPreventDocketInfo appears in place of the add button until the start is reached.
        /// </summary>
        public bool PreventDocketBeforeShiftStart
        {
            get { return preventDocketBeforeShiftStart; }
            set
            {
                if (this.preventDocketBeforeShiftStart == value)
                {
                    return;
                }

                this.preventDocketBeforeShiftStart = value;
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.PreventDocketBeforeShiftStart));
            }
        }

        public bool DocketPerEmployee
        {
            get { return this.docketPerEmployee; }
            set
            {
                if (this.docketPerEmployee == value)
                {
                    return;
                }

                this.docketPerEmployee = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.DocketPerEmployee));
            }
        }

        public bool CanCreateDocket
        {
            get { return this.canCreateDocket; }
            set
            {
                if (this.canCreateDocket == value)
                {
                    return;
                }

                this.canCreateDocket = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanCreateDocket));
            }
        }

        public bool CreateOwnDocket
        {
            get { return this.createOwnDocket; }
            set
            {
                if (this.createOwnDocket == value)
                {
                    return;
                }

                this.createOwnDocket = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CreateOwnDocket));
            }
        }

        /// <summary>
        /// The number of shift employees flagged as supervisor, counted during Update. A team
        /// leader gets supervisor-like docket and checklist rights only while this is 0.
        /// </summary>
        public int SupervisorCount
        {
            get { return supervisorCount; }
            set
            {
                if (this.supervisorCount == value)
                {
                    return;
                }

                this.supervisorCount = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.SupervisorCount));
            }
        }

        /// <summary>
        /// A linked shift changes both docket rules. Adding depends only on
        /// ShiftWithTeamDocketEmployees, and a docket made by someone else can never be edited,
        /// whatever the role.
        /// </summary>
        public bool LinkedShift
        {
            get { return this.linkedShift; }
            set
            {
                if (this.linkedShift == value)
                {
                    return;
                }

                this.linkedShift = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.CanEditDocket));
                OnPropertyChanged(nameof(this.ShowViewDocket));
                OnPropertyChanged(nameof(this.LinkedShift));
            }
        }

        public bool ShiftWithTeamDocketEmployees
        {
            get { return this.shiftWithTeamDocketEmployees; }
            set
            {
                if (this.shiftWithTeamDocketEmployees == value)
                {
                    return;
                }

                this.shiftWithTeamDocketEmployees = value;
                OnPropertyChanged(nameof(this.CanAddDocket));
                OnPropertyChanged(nameof(this.CanShowAddDocket));
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.ShowPreventDocketInfo));
                OnPropertyChanged(nameof(this.ShiftWithTeamDocketEmployees));
            }
        }

        /// <summary>
        /// Worked out on each read by GetCanAddDocket; the setters of its inputs raise its change
        /// event.
        /// </summary>
        public bool CanAddDocket
        {
            get
            {
                return GetCanAddDocket();
            }
        }

        /// <summary>
        /// The edit rights from GetCanEditDocket, forced to false in read-only mode; ShowViewDocket
        /// carries the same rights as a view-only button then.
        /// </summary>
        public bool CanEditDocket
        {
            get
            {
                return !ReadOnly ? GetCanEditDocket() : false;
            }
        }

        /// <summary>
        /// Adds two gates to CanAddDocket: the screen is not read-only, and, when docket creation
        /// must wait for the shift start, ShiftStarted is true. Example: with
        /// PreventDocketBeforeShiftStart true and a site start of 08:00 read at 07:30, this gives
        /// false while ShowPreventDocketInfo gives true.
        /// </summary>
        public bool CanShowAddDocket
        {
            get
            {
                return !ReadOnly && CanAddDocket && (!PreventDocketBeforeShiftStart || (PreventDocketBeforeShiftStart && ShiftStarted));
            }
        }

        /// <summary>
        /// The other side of CanEditDocket across ReadOnly: whenever GetCanEditDocket is true,
        /// exactly one of the two is true.
        /// </summary>
        public bool ShowViewDocket
        {
            get
            {
                return ReadOnly && GetCanEditDocket();
            }
        }

        /// <summary>
        /// Shown when the user could add a docket but the shift has not started yet. Unlike
        /// CanShowAddDocket, it does not read ReadOnly.
        /// </summary>
        public bool ShowPreventDocketInfo
        {
            get
            {
                return CanAddDocket && PreventDocketBeforeShiftStart && !ShiftStarted;
            }
        }

        public bool ShowCreateChecklist
        {
            get { return this.showCreateChecklist; }
            set
            {
                if (this.showCreateChecklist == value)
                {
                    return;
                }

                this.showCreateChecklist = value;
                OnPropertyChanged(nameof(ShowCreateChecklist));
            }
        }

        public string PersonalProtectionEquipments
        {
            get { return this.personalProtectionEquipments; }
            set
            {
                if (string.Equals(this.personalProtectionEquipments, value))
                {
                    return;
                }

                this.personalProtectionEquipments = value;
                OnPropertyChanged(nameof(PersonalProtectionEquipments));
            }
        }

        /// <summary>
        /// Master switch for both permit buttons; while it is false neither button shows, whatever
        /// the activation times hold.
        /// </summary>
        public bool EnableShiftPermit
        {
            get { return this.enableShiftPermit; }
            set
            {
                if (this.enableShiftPermit == value)
                {
                    return;
                }

                this.enableShiftPermit = value;
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.EnableShiftPermit));
            }
        }

        public string ShiftPermitName
        {
            get { return shiftPermitName; }
            set
            {
                if (string.Equals(this.shiftPermitName, value))
                {
                    return;
                }

                this.shiftPermitName = value;
                OnPropertyChanged(nameof(this.ShiftPermitName));
            }
        }

        /// <summary>
        /// Together with AppShowPermitActivationIfOptional this decides whether the activate button
        /// may show, and either one set is enough. Only the activation flag reads it.
        /// </summary>
        public bool IsPermitActivationMandatory
        {
            get { return this.isPermitActivationMandatory; }
            set
            {
                if (this.isPermitActivationMandatory == value)
                {
                    return;
                }

                this.isPermitActivationMandatory = value;
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.IsPermitActivationMandatory));
            }
        }

        public bool AppShowPermitActivationIfOptional
        {
            get { return this.appShowPermitActivationIfOptional; }
            set
            {
                if (this.appShowPermitActivationIfOptional == value)
                {
                    return;
                }

                this.appShowPermitActivationIfOptional = value;
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.AppShowPermitActivationIfOptional));
            }
        }

        /// <summary>
        /// Holds the text the server or ActivateShiftPermit supplies. A null or empty value means
        /// the permit is not activated, and that is what separates the activate button from the
        /// deactivate button.
        /// </summary>
        public string PermitActivatedDateTime
        {
            get { return this.permitActivatedDateTime; }
            set
            {
                if (string.Equals(this.permitActivatedDateTime, value))
                {
                    return;
                }

                this.permitActivatedDateTime = value;
                OnPropertyChanged(nameof(this.ShowShiftPermitActivation));
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.PermitActivatedDateTime));
            }
        }

        public string PermitDeactivatedDateTime
        {
            get { return this.permitDeactivatedDateTime; }
            set
            {
                if (string.Equals(this.permitDeactivatedDateTime, value))
                {
                    return;
                }

                this.permitDeactivatedDateTime = value;
                OnPropertyChanged(nameof(this.ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(this.PermitDeactivatedDateTime));
            }
        }

        /// <summary>
        /// The whole &amp;&amp; chain is the condition of the ?: operator, so the result is
        /// !ReadOnly when every part holds and false otherwise. Example: permit enabled, mandatory,
        /// not yet activated and CanShowAddDocket true gives true unless the screen is read-only.
        /// Once PermitActivatedDateTime is set, this turns false.
        /// </summary>
        public bool ShowShiftPermitActivation
        {
            get
            {
                return EnableShiftPermit && (IsPermitActivationMandatory || AppShowPermitActivationIfOptional) && string.IsNullOrEmpty(PermitActivatedDateTime) && (CanShowAddDocket || CanEditDocket) ? !ReadOnly : false;
            }
        }

        /// <summary>
        /// Shows only between activation and deactivation, meaning an activation time is present
        /// and no deactivation time is, under the same docket-rights and ReadOnly gate as the
        /// activate button.
        /// </summary>
        public bool ShowShiftPermitDeactivation
        {
            get
            {
                return EnableShiftPermit && !string.IsNullOrEmpty(PermitActivatedDateTime) && string.IsNullOrEmpty(PermitDeactivatedDateTime) && (CanShowAddDocket || CanEditDocket) ? !ReadOnly : false;
            }
        }


        public bool ShowSiteContactDetails
        {
            get { return showSiteContactDetails; }
            set
            {
                if (this.showSiteContactDetails == value)
                {
                    return;
                }

                this.showSiteContactDetails = value;
                OnPropertyChanged(nameof(this.ShowSiteContactDetails));
            }
        }

        /// <summary>
        /// Within this class it is set only by SetCanTakeOverLinkedShiftDocket, which runs from
        /// Update and after a successful take-over.
        /// </summary>
        public bool CanTakeOverLinkedShiftDocket
        {
            get { return this.canTakeOverLinkedShiftDocket; }
            set
            {
                if (this.canTakeOverLinkedShiftDocket == value)
                {
                    return;
                }

                this.canTakeOverLinkedShiftDocket = value;
                OnPropertyChanged(nameof(this.ShowTakeOverLinkedShiftDocket));
                OnPropertyChanged(nameof(this.CanTakeOverLinkedShiftDocket));
            }
        }

        /// <summary>
        /// The take-over button needs the take-over right, a screen that is not read-only, and the
        /// Details tab.
        /// </summary>
        public bool ShowTakeOverLinkedShiftDocket
        {
            get
            {
                return !ReadOnly && CanTakeOverLinkedShiftDocket && ShowShiftDetails;
            }
        }

        public bool ShowMissingChecklistReportGuide
        {
            get { return this.showMissingChecklistReportGuide; }
            set
            {
                if (this.showMissingChecklistReportGuide == value)
                {
                    return;
                }

                this.showMissingChecklistReportGuide = value;
                OnPropertyChanged(nameof(this.ShowMissingChecklistReportGuide));
            }
        }

        public string LinkedShiftWarning
        {
            get { return this.linkedShiftWarning; }
            set
            {
                if (string.Equals(this.linkedShiftWarning, value))
                {
                    return;
                }

                this.linkedShiftWarning = value;
                OnPropertyChanged(nameof(this.LinkedShiftWarning));
            }
        }

        public string DocketAlreadyCreatedWarning
        {
            get { return this.docketAlreadyCreatedWarning; }
            set
            {
                if (string.Equals(this.docketAlreadyCreatedWarning, value))
                {
                    return;
                }

                this.docketAlreadyCreatedWarning = value;
                OnPropertyChanged(nameof(this.DocketAlreadyCreatedWarning));
            }
        }

        /// <summary>
        /// Chosen in the create-checklist section. StartNewChecklist reads its template id, and
        /// CleanupTemplateSection sets it back to null each time that section opens.
        /// </summary>
        public ChecklistTemplateItem SelectedChecklistTemplate
        {
            get { return selectedChecklistTemplate; }
            set
            {
                if (Equals(this.selectedChecklistTemplate, value))
                {
                    return;
                }

                this.selectedChecklistTemplate = value;
                OnPropertyChanged(nameof(this.SelectedChecklistTemplate));
            }
        }

        /// <summary>
        /// Refilled from the details response with ReplaceRange, so the same collection instance
        /// stays bound. GetMissingRequiredChecklistTemplates and StartNewChecklist both search it.
        /// </summary>
        public ObservableRangeCollection<ChecklistTemplateItem> ChecklistTemplates
        {
            get { return this.checklistTemplates; }
            set
            {
                if (Equals(this.checklistTemplates, value))
                {
                    return;
                }

                this.checklistTemplates = value;
                OnPropertyChanged(nameof(this.ChecklistTemplates));
            }
        }

        // Commands

        public ICommand ShowShiftDetailsCommand
        {
            // Each command property is assigned once by RegisterCommands during construction; the
            // setters still raise change events if another command is assigned later.
            get { return this.showShiftDetailsCommand; }
            set
            {
                if (Equals(this.showShiftDetailsCommand, value))
                {
                    return;
                }

                this.showShiftDetailsCommand = value;
                OnPropertyChanged(nameof(this.ShowShiftDetailsCommand));
            }
        }

        public ICommand TCDetailsCommand
        {
            get { return this.tcDetailsCommand; }
            set
            {
                if (Equals(this.tcDetailsCommand, value))
                {
                    return;
                }

                this.tcDetailsCommand = value;
                OnPropertyChanged(nameof(this.TCDetailsCommand));
            }
        }

        public ICommand VehicleDetailsCommand
        {
            get { return this.vehicleDetailsCommand; }
            set
            {
                if (Equals(this.vehicleDetailsCommand, value))
                {
                    return;
                }

                this.vehicleDetailsCommand = value;
                OnPropertyChanged(nameof(this.VehicleDetailsCommand));
            }
        }

        public ICommand ArrowboardDetailsCommand
        {
            get { return this.arrowboardDetailsCommand; }
            set
            {
                if (Equals(this.arrowboardDetailsCommand, value))
                {
                    return;
                }

                this.arrowboardDetailsCommand = value;
                OnPropertyChanged(nameof(this.ArrowboardDetailsCommand));
            }
        }

        public ICommand DocumentDetailsCommand
        {
            get { return this.documentDetailsCommand; }
            set
            {
                if (Equals(this.documentDetailsCommand, value))
                {
                    return;
                }

                this.documentDetailsCommand = value;
                OnPropertyChanged(nameof(this.DocumentDetailsCommand));
            }
        }

        public ICommand ChecklistDetailsCommand
        {
            get { return this.checklistDetailsCommand; }
            set
            {
                if (Equals(this.checklistDetailsCommand, value))
                {
                    return;
                }

                this.checklistDetailsCommand = value;
                OnPropertyChanged(nameof(this.ChecklistDetailsCommand));
            }
        }

        public ICommand ViewChecklistReportCommand
        {
            get { return this.viewChecklistReportCommand; }
            set
            {
                if (Equals(this.viewChecklistReportCommand, value))
                {
                    return;
                }

                this.viewChecklistReportCommand = value;
                OnPropertyChanged(nameof(this.ViewChecklistReportCommand));
            }
        }

        public ICommand OpenChecklistReportInAppCommand
        {
            get { return this.openChecklistReportInAppCommand; }
            set
            {
                if (Equals(this.openChecklistReportInAppCommand, value))
                {
                    return;
                }

                this.openChecklistReportInAppCommand = value;
                OnPropertyChanged(nameof(this.OpenChecklistReportInAppCommand));
            }
        }

        public ICommand SaveChecklistReportCommand
        {
            get { return this.saveChecklistReportCommand; }
            set
            {
                if (Equals(this.saveChecklistReportCommand, value))
                {
                    return;
                }

                this.saveChecklistReportCommand = value;
                OnPropertyChanged(nameof(this.SaveChecklistReportCommand));
            }
        }

        public ICommand MakeCallCommand
        {
            get { return this.makeCallCommand; }
            set
            {
                if (Equals(this.makeCallCommand, value))
                {
                    return;
                }

                this.makeCallCommand = value;
                OnPropertyChanged(nameof(this.MakeCallCommand));
            }
        }

        public ICommand AddChecklistCommand
        {
            get { return this.addChecklistCommand; }
            set
            {
                if (Equals(this.addChecklistCommand, value))
                {
                    return;
                }

                this.addChecklistCommand = value;
                OnPropertyChanged(nameof(this.AddChecklistCommand));
            }
        }

        public ICommand StartChecklistCommand
        {
            get { return this.startChecklistCommand; }
            set
            {
                if (Equals(this.startChecklistCommand, value))
                {
                    return;
                }

                this.startChecklistCommand = value;
                OnPropertyChanged(nameof(this.StartChecklistCommand));
            }
        }

        public ICommand LoadMapCommand
        {
            get { return this.loadMapCommand; }
            set
            {
                if (Equals(this.loadMapCommand, value))
                {
                    return;
                }

                this.loadMapCommand = value;
                OnPropertyChanged(nameof(this.LoadMapCommand));
            }
        }

        public ICommand LoadShiftDocumentCommand
        {
            get { return this.loadShiftDocumentCommand; }
            set
            {
                if (Equals(this.loadShiftDocumentCommand, value))
                {
                    return;
                }

                this.loadShiftDocumentCommand = value;
                OnPropertyChanged(nameof(this.LoadShiftDocumentCommand));
            }
        }

        public ICommand OpenShiftDocumentInAppCommand
        {
            get { return this.openShiftDocumentInAppCommand; }
            set
            {
                if (Equals(this.openShiftDocumentInAppCommand, value))
                {
                    return;
                }

                this.openShiftDocumentInAppCommand = value;
                OnPropertyChanged(nameof(this.OpenShiftDocumentInAppCommand));
            }
        }

        public ICommand SaveShiftDocumentCommand
        {
            get { return this.saveShiftDocumentCommand; }
            set
            {
                if (Equals(this.saveShiftDocumentCommand, value))
                {
                    return;
                }

                this.saveShiftDocumentCommand = value;
                OnPropertyChanged(nameof(this.SaveShiftDocumentCommand));
            }
        }

        public ICommand RefreshChecklistCommand
        {
            get { return this.refreshChecklistCommand; }
            set
            {
                if (Equals(this.refreshChecklistCommand, value))
                {
                    return;
                }

                this.refreshChecklistCommand = value;
                OnPropertyChanged(nameof(this.RefreshChecklistCommand));
            }
        }

        /// <summary>
        /// ShiftViewModel is created first so the commands and flags can read it before any load.
        /// Initialise then sets the defaults and builds the commands. The shift ids still have to
        /// come from SetShift before OnLoad.
        /// </summary>
        public ShiftDetailsViewModel()
        {
            this.ShiftViewModel = new ShiftViewModel();
            this.applicationContext = new ApplicationContext();
            Initialise();
        }

        #region Data Methods

        /// <summary>
        /// Being async void, it hands control back to its caller at the first await, and the
        /// details load finishes later.
        /// </summary>
        public override async void OnLoad()
        {
            base.OnLoad();
            await GetShiftDetails();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Only stores the ids; nothing is fetched until OnLoad or GetShiftDetails runs.
        /// </summary>
        public void SetShift(int shiftId, int shiftEmployeeId)
        {
            this.shiftId = shiftId;
            this.shiftEmployeeId = shiftEmployeeId;
        }

        /// <summary>
        /// Sends one details request and passes a successful model to Update; a failed result goes
        /// to HandleAPIError and the screen data stays as it was. The message is cleared before the
        /// Busy check, so a call that stops because another request is running still wipes the
        /// current message.
        /// </summary>
        public async Task GetShiftDetails()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            // Without a connection nothing is sent, Busy is not taken, and only the network
            // message is set.
            if (IsConnected)
            {
                Busy = true;

                var request = new ShiftDetailsRequest();
                request.ShiftId = this.shiftId;
                request.ShiftEmployeeId = this.shiftEmployeeId;
                // Today's date from the device clock, formatted by ToDateString, is sent as the
                // default depot date.
                request.DefaultDepotDate = DateTime.Now.Date.ToDateString();
                // Update never reads documents from this response; ShiftDocuments is filled only
                // by GetDocuments when the Documents tab opens.
                request.LoadShiftDocumentsOnDemand = true;
                var apiResult = await this.applicationContext.shiftController.ShiftDetails(request);

                if (apiResult.IsSuccess)
                {
                    // Update runs while Busy is still set and makes no server calls of its own.
                    Update(apiResult.Model);
                }
                else
                {
                    HandleAPIError(apiResult.ScriptException);
                }

                // Busy is cleared after both outcomes so that later calls are not turned away.
                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// Records permit activation on the server with the device time and, when it can be had,
        /// the device location. It then stores that same time locally, which hides the activate
        /// button and lets the deactivate button show.
        /// </summary>
        public async Task ActivateShiftPermit()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (IsConnected)
            {
                Busy = true;

                var request = new ShiftPermitRequest
                {
                    ShiftId = this.shiftId,
                    ActionDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat)
                };

                // add location data from device, if available
                var currentLocation = await GetCurrentLocation();
                // Without a location, the request goes out with its coordinate and address fields
                // left unset.
                if(currentLocation.LocationAvailable)
                {
                    request.Latitude = currentLocation.Latitude;
                    request.Longitude = currentLocation.Longitude;
                    request.Address = currentLocation.Address;
                }

                var apiResult = await this.applicationContext.shiftController.ActivateShiftPermit(request);

                if (apiResult.IsSuccess)
                {
                    // The local value is the time string that was sent in the request, not a value
                    // returned by the server.
                    PermitActivatedDateTime = request.ActionDateTime;
                }
                else
                {
                    // Here the exception message is shown directly, while DeactivateShiftPermit
                    // passes its failure to HandleAPIError.
                    SetMessage(apiResult.ScriptException.Message, isError: true);
                }
                
                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// Works like ActivateShiftPermit without location data. Success stores the device time as
        /// PermitDeactivatedDateTime, which turns the deactivate button off.
        /// </summary>
        public async Task DeactivateShiftPermit()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (IsConnected)
            {
                Busy = true;

                var request = new ShiftPermitRequest
                {
                    ShiftId = this.shiftId,
                    ActionDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat)
                };

                var apiResult = await this.applicationContext.shiftController.DeactivateShiftPermit(request);

                if (apiResult.IsSuccess)
                {
                    // The string sent as ActionDateTime becomes the stored deactivation time.
                    PermitDeactivatedDateTime = request.ActionDateTime;
                }
                else
                {
                    HandleAPIError(apiResult.ScriptException);
                }

                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// Asks the server to create the shift docket. It returns true only when the call succeeds
        /// without a docket model. With a model, the new id is stored, the docket screen is opened,
        /// and the result stays false. False also covers Busy, a hidden add button, no connection
        /// and a failed call.
        /// </summary>
        public async Task<bool> AddShiftDocket()
        {
            ClearMessage();

            // Re-checks CanShowAddDocket, so a command fired while the add button is hidden does
            // nothing.
            if (Busy || !CanShowAddDocket)
            {
                return false;
            }

            bool returnValue = false;

            if (IsConnected)
            {
                Busy = true;
                var request = new ShiftDocketRequest();
                request.ShiftId = this.shiftId;
                var apiResult = await this.applicationContext.shiftController.CreateShiftAndEmployeeDocket(request);

                if (apiResult.IsSuccess)
                {
                    var shiftDocketModel = apiResult.Model;

                    if (shiftDocketModel != null)
                    {
                        // Setting the id makes HasDocket true, which drops CanAddDocket and lets
                        // the edit flags rise before the docket screen opens.
                        this.ShiftDocketId = shiftDocketModel.ShiftDocketId;
                        EditShiftDocket(shiftDocketModel);
                    }
                    else
                    {
                        // The only branch that yields true: the server succeeded but sent back no
                        // docket model.
                        returnValue = true;
                    }
                }
                else
                {
                    HandleAPIError(apiResult.ScriptException);
                }

                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }

            return returnValue;
        }

        /// <summary>
        /// Picks the message by HasApprovedDocket: an approved docket sends the approval message,
        /// and anything else sends the docket message. Both messages carry an empty string.
        /// </summary>
        public void EditShiftDocket(ShiftDocketModel model)
        {
            if (HasApprovedDocket)
            {
                WeakReferenceMessenger.Default.Send(new LoadDocketApprovalMessage(string.Empty));
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new LoadDocketMessage(string.Empty));
            }
        }        

        /// <summary>
        /// Lists the titles of required checklists that are not done yet. Templates required with
        /// the docket but not for drivers count as missing when no checklist item uses their id.
        /// Driver templates are checked for each present, confirmed driver, and every
        /// template-and-driver pair without a checklist made by that driver adds one entry.
        /// Example: one driver template and drivers A and B where only A has a checklist gives one
        /// entry naming B.
        /// </summary>
        public List<string> GetMissingRequiredChecklistTemplates()
        {
            // required for docket
            IEnumerable<ChecklistTemplateItem> requiredDocketTemplates = ChecklistTemplates.Where(ct => ct.ChecklistTemplate.HasValue() && ct.RequiredWithDocket && !ct.RequiredForDriver);

            // required for driver
            IEnumerable<ChecklistTemplateItem> requiredDriverTemplates = ChecklistTemplates.Where(ct => ct.ChecklistTemplate.HasValue() && ct.RequiredForDriver);

            List<string> missingRequiredChecklistTemplates = new List<string>();

            // Docket entries use the formatted template title; driver entries use the template
            // name followed by the driver's name.
            foreach (var templateItem in requiredDocketTemplates)
            {
                var templateId = templateItem.ChecklistTemplate.Id.Value;
                bool createdForDocket = this.ChecklistItems.Any(c => c.ChecklistTemplateId == templateId);

                if (!createdForDocket)
                {
                    missingRequiredChecklistTemplates.Add(templateItem.FormattedChecklistTemplateTitle);
                }
            }

            // Drivers come from Vehicles. A driver counts only when set, confirmed and not marked
            // as a no-show; with no such driver, driver templates add nothing.
            if (requiredDriverTemplates.Any())
            {
                // get all driver employees
                List<LinkedItem> driverEmployees = Vehicles
                    .Where(v => v.DriverEmployee.HasValue() && v.DriverEmployeeConfirmed && !v.DriverEmployeeNoShow)
                    .Select(v => v.DriverEmployee).ToList();

                if(driverEmployees.Any())
                {
                    foreach (var templateItem in requiredDriverTemplates)
                    {
                        var templateId = templateItem.ChecklistTemplate.Id.Value;
                        
                        // A match needs both the template id and CreatedByEmployeeId equal to the
                        // driver's id, so a checklist someone else made for that template does not
                        // count for this driver.
                        foreach(var driverEmployee in driverEmployees)
                        {
                            var driverEmployeeId = driverEmployee.Id.Value;
                            bool createdForDriver = this.ChecklistItems.Any(c => c.ChecklistTemplateId == templateId && c.CreatedByEmployeeId == driverEmployeeId);
                    
                            if (!createdForDriver)
                            {
                                var templateName = $"{templateItem.ChecklistTemplate.Name} (Driver: {driverEmployee.Name})";
                                missingRequiredChecklistTemplates.Add(templateName);
                            }
                        }
                    }
                }
            }

            return missingRequiredChecklistTemplates;
        }

        /// <summary>
        /// Turns every panel flag off and then turns on the one for the named tab, so an unknown
        /// name leaves all panels hidden. The Documents and Checklists tabs also reload their data
        /// from the server each time they open.
        /// </summary>
        public async Task ActivateTab(string tab)
        {
            // Clearing ShowShiftDetails first re-announces the docket flags, which all stay false
            // until the Details tab is chosen again.
            this.ShowShiftDetails = false;
            this.ShowTC = false;
            this.ShowVehicles = false;
            this.ShowArrowBoards = false;
            this.ShowDocuments = false;
            this.ShowChecklists = false;

            switch (tab)
            {
                case "Details":
                    this.ShowShiftDetails = true;
                    break;

                case "TC":
                    this.ShowTC = true;
                    break;

                case "Vehicles":
                    this.ShowVehicles = true;
                    break;

                case "ArrowBoards":
                    this.ShowArrowBoards = true;
                    break;

                case "Documents":
                    this.ShowDocuments = true;
                    // If another call holds Busy, GetDocuments returns at once and the panel keeps
                    // whatever list it already had.
                    await GetDocuments();                    
                    break;

                case "Checklists":
                    this.ShowChecklists = true;
                    await GetChecklists();
                    break;
            }
        }

        /// <summary>
        /// Deletes a checklist only when it is in ChecklistItems, and removes it from the list only
        /// after the server succeeds. An id that is not in the list sends nothing and shows no
        /// message.
        /// </summary>
        public async Task DeleteChecklist(int checkListId)
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }


            if (IsConnected)
            {
                // The local item is found first so the entry to remove is known before the server
                // call. SingleOrDefault throws if two items share the id.
                var checklistItem = this.ChecklistItems.SingleOrDefault(c => c.ChecklistId == checkListId);
                if (checklistItem != null)
                {
                    Busy = true;
                    var request = new LinkedItem { Id = checkListId };
                    var apiResult = await this.applicationContext.checklistController.DeleteChecklist(request);

                    if (apiResult.IsSuccess)
                    {
                        this.ChecklistItems.Remove(checklistItem);
                    }
                    else
                    {
                        HandleAPIError(apiResult.ScriptException);
                    }

                    Busy = false;
                }
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// A supervisor always qualifies; a team leader qualifies only on a shift without
        /// supervisors. Example: TeamLeader true with SupervisorCount 1 gives false, and with 0
        /// gives true.
        /// </summary>
        public bool GetCanEditShiftChecklistAsSupervisorOrTeamleader()
        {
            return this.Supervisor || (this.TeamLeader && this.SupervisorCount == 0);
        }

        /// <summary>
        /// Asks the server to hand the existing docket to this user. A successful call can still
        /// refuse, and then its ErrorMessage is shown. When the docket is taken over,
        /// DocketCreatedByMe becomes true and the take-over right is worked out again, which turns
        /// it off.
        /// </summary>
        public async Task TakeOverLinkedShiftDocket()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (CanTakeOverLinkedShiftDocket)
            {
                if (IsConnected)
                {
                    Busy = true;

                    // Sends the current docket id tagged with the ShiftDocket entity name.
                    var request = new LinkedItem
                    {
                        Id = this.ShiftDocketId,
                        Entity = Entities.ShiftDocket.ToString()
                    };

                    var apiResult = await this.applicationContext.shiftController.TakeOverLinkedShiftDocket(request);
                    if (apiResult.IsSuccess)
                    {
                        var response = apiResult.Model;

                        if (response.TakenOver)
                        {
                            // Setting this re-announces the edit, view and permit flags; the
                            // already-created warning text built in Update stays as it was.
                            this.DocketCreatedByMe = true;
                            SetCanTakeOverLinkedShiftDocket();
                        }
                        else
                        {
                            SetMessage(response.ErrorMessage, isError: true);
                        }
                    }
                    else
                    {
                        HandleAPIError(apiResult.ScriptException);
                    }

                    Busy = false;
                }
                else
                {
                    SetMessage("Network connection required.", isError: true);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets starting values before any load: the Details tab shown, no roles, docket creation
        /// waiting for the shift start, and empty collections. The observable collections are
        /// created here and later refilled with ReplaceRange, so views keep the same instances.
        /// RegisterCommands runs last.
        /// </summary>
        private void Initialise()
        {
            this.ShowShiftDetails = true;
            this.Supervisor = false;
            this.TeamLeader = false;
            this.HasApprovedDocket = false;
            this.PreventDocketBeforeShiftStart = true;
            this.DocketPerEmployee = false;
            this.CanCreateDocket = false;
            this.CreateOwnDocket = false;
            this.SupervisorCount = 0;
            this.DocketCreatedByMe = false;
            this.LinkedShift = false;
            this.ShiftWithTeamDocketEmployees = false;
            this.IsPermitActivationMandatory = false;
            this.AppShowPermitActivationIfOptional = false;
            docketSystemLabel = AppSetupProvider.GetDisplayLabel("Docket", "Docket");
            // The warning is built once from the label, so a later label change does not reach it.
            this.LinkedShiftWarning = $"This is a Linked Shift. Normally the Team Leader will add the {docketSystemLabel.ToLower()} for this shift. If you add the {docketSystemLabel.ToLower()}, then the Team Leader will not be able to edit it.";
            this.ChecklistTemplates = new ObservableRangeCollection<ChecklistTemplateItem>();
            this.TrafficControllerGroups = new ObservableRangeCollection<GroupViewModel<string, ShiftEmployeeViewModel>>();
            this.Vehicles = new ObservableRangeCollection<ShiftVehicleViewModel>();
            this.ArrowBoards = new ObservableRangeCollection<ShiftArrowBoardViewModel>();
            this.ShiftDocumentsSource = new List<ShiftDocumentItemModel>();
            this.ShiftDocuments = new ObservableRangeCollection<ShiftDocumentItemModel>();
            this.ShiftDocumentSearchText = string.Empty;
            this.ChecklistItems = new ObservableRangeCollection<ChecklistItemViewModel>();
            RegisterCommands();
        }

        /// <summary>
        /// Copies a details response onto the screen. Docket and permit settings are set first,
        /// then the user's role flags and ShiftStarted, then the employee rows, whose grouping also
        /// sets SupervisorCount. Vehicles and arrow boards are swapped in, then checklists and the
        /// take-over state, whose warning text reads the values already set.
        /// </summary>
        private void Update(ShiftDetailsModel model)
        {
            var shiftViewModel = new ShiftViewModel();
            shiftViewModel.Update(model.ShiftModel);
            this.ShiftViewModel = shiftViewModel;

            // Each of these setters raises change events only when the value differs, so a reload
            // with identical data stays quiet for those properties.
            this.ShiftDocketId = model.ShiftDocketId;
            this.HasApprovedDocket = model.HasApprovedDocket;
            this.PreventDocketBeforeShiftStart = model.PreventDocketBeforeShiftStart;
            this.RestrictDocketEditToCreatedBy = model.RestrictDocketEditToCreatedBy;
            this.IsPermitActivationMandatory = model.IsPermitActivationMandatory;
            this.AppShowPermitActivationIfOptional = model.AppShowPermitActivationIfOptional;
            this.LinkedShift = model.LinkedShift;
            this.ShiftWithTeamDocketEmployees = model.ShiftWithTeamDocketEmployees;
            this.DocketPerEmployee = model.DocketPerEmployee;
            this.CanCreateDocket = model.CanCreateDocket;
            this.CreateOwnDocket = model.CreateOwnDocket;
            this.SiteStartDateTime = model.SiteStartDateTime;

            // ReplaceRange keeps the same collection instance, so bindings to ChecklistTemplates
            // stay attached across reloads.
            this.ChecklistTemplates.ReplaceRange(model.ChecklistTemplateItems);
            this.EnableShiftPermit = model.EnableShiftPermit;
            this.ShiftPermitName = model.ShiftPermitName;
            this.ShowSiteContactDetails = model.ShowSiteContactDetails;
            this.PermitActivatedDateTime = model.ShiftModel.PermitActivatedDateTime;
            this.PermitDeactivatedDateTime = model.ShiftModel.PermitDeactivatedDateTime;

            this.Supervisor = model.SupervisorShiftEmployee;
            this.TeamLeader = model.TeamLeaderShiftEmployee;
            this.DocketCreatedByMe = model.DocketCreatedByMe;
            this.DocketCreatedByEmployeeName = model.DocketCreatedByEmployeeName;
            this.DocketCreatedByLinkedSupervisor = model.DocketCreatedByLinkedSupervisor;            
            // Runs after SiteStartDateTime is set, so the start check uses the new time; the
            // setter re-announces the add and prevent flags only if the value changed.
            this.ShiftStarted = GetShiftStarted();

            var shiftEmployeeViewModels = new List<ShiftEmployeeViewModel>();

            foreach (var shiftEmployee in model.ShiftEmployees)
            {
                var shiftEmployeeViewModel = new ShiftEmployeeViewModel();
                shiftEmployeeViewModel.Update(shiftEmployee);
                shiftEmployeeViewModels.Add(shiftEmployeeViewModel);

                // Only the row whose ShiftEmployeeID equals the id from SetShift fills the
                // personal fields; if no row matches, those fields keep their earlier values.
                if (shiftEmployee.ShiftEmployeeID == this.shiftEmployeeId)
                {
                    var shiftDateString = this.ShiftViewModel.ShiftDate.ToDateString();
                    this.SMSComments = shiftEmployee.SMSComments;
                    // A site start date is shown only when it differs from the shift date written
                    // in the same ToDateString form. Example: a site start date equal to the shift
                    // date gives empty text, and one a day later gives that date.
                    this.SiteStartDateText = !string.IsNullOrEmpty(shiftEmployee.SiteStartDate) && shiftEmployee.SiteStartDate != shiftDateString ? shiftEmployee.SiteStartDate : string.Empty;
                    this.SiteStartTime = shiftEmployee.StartSiteTimeText;
                    // Employees who meet at the site get no depot date or time. For everyone else
                    // the depot date follows the same rule of showing only when it differs from
                    // the shift date.
                    this.DepotStartDateText = shiftEmployee.MeetAtSite ? string.Empty : (!string.IsNullOrEmpty(shiftEmployee.DepotStartDate) && shiftEmployee.DepotStartDate != shiftDateString ? shiftEmployee.DepotStartDate : string.Empty);
                    this.DepotStartTime = shiftEmployee.MeetAtSite ? string.Empty : shiftEmployee.StartDepotTimeText;
                    this.WorkType = shiftEmployee.WorkType;
                    this.PersonalProtectionEquipments = shiftEmployee.PersonalProtectionEquipments;
                }
            }

            var trafficControllerGroups = new List<GroupViewModel<string, ShiftEmployeeViewModel>>();
            // An employee flagged as both supervisor and team leader appears in both groups, and
            // controllers are those with neither flag. Each group is sorted by employee name.
            var supervisors = shiftEmployeeViewModels.Where(se => se.Supervisor).OrderBy(se => se.EmployeeName);
            var teamLeaders = shiftEmployeeViewModels.Where(se => se.TeamLeader).OrderBy(se => se.EmployeeName);
            var controllers = shiftEmployeeViewModels.Where(se => !se.Supervisor && !se.TeamLeader).OrderBy(se => se.EmployeeName);

            // SupervisorCount drives the team-leader rules above, so it has to be set before
            // anything reads CanAddDocket or CanEditDocket for the new data, to 0 as well when a
            // reload has no supervisors.
            SupervisorCount = supervisors.Count();
            if (supervisors.Any())
            {
                trafficControllerGroups.Add(new GroupViewModel<string, ShiftEmployeeViewModel>(AppSetupProvider.GetShiftRoleDisplayName("Supervisor", true), supervisors));
            }

            if (teamLeaders.Any())
            {
                trafficControllerGroups.Add(new GroupViewModel<string, ShiftEmployeeViewModel>(AppSetupProvider.GetShiftRoleDisplayName("TeamLeader", true), teamLeaders));
            }

            if (controllers.Any())
            {
                trafficControllerGroups.Add(new GroupViewModel<string, ShiftEmployeeViewModel>(AppSetupProvider.GetShiftRoleDisplayName("Controller", true), controllers));
            }

            // ReplaceRange swaps all groups into the existing collection in one step.
            TrafficControllerGroups.ReplaceRange(trafficControllerGroups);

            var vehiclesList = new List<ShiftVehicleViewModel>();

            foreach (var shiftVehicle in model.ShiftVehicles)
            {
                var shiftVehicleViewModel = new ShiftVehicleViewModel();
                shiftVehicleViewModel.Update(shiftVehicle);
                vehiclesList.Add(shiftVehicleViewModel);
            }

            this.Vehicles.ReplaceRange(vehiclesList);

            var arrowBoardsList = new List<ShiftArrowBoardViewModel>();

            foreach (var shiftArrowBoard in model.ShiftArrowBoards)
            {
                var shiftArrowBoardViewModel = new ShiftArrowBoardViewModel();
                shiftArrowBoardViewModel.Update(shiftArrowBoard);
                arrowBoardsList.Add(shiftArrowBoardViewModel);
            }

            this.ArrowBoards.ReplaceRange(arrowBoardsList);

            // UpdateChecklists reads Supervisor, TeamLeader, SupervisorCount and ReadOnly, all set
            // by this point, to give each item its edit rights.
            UpdateChecklists(model.CheckListItems);
            // Any open create-checklist section is closed on every reload.
            this.ShowCreateChecklist = false;

            SetCanTakeOverLinkedShiftDocket();
            // ShowTakeOverLinkedShiftDocket reads CanTakeOverLinkedShiftDocket, so that value is
            // worked out on the line above first. The warning is empty whenever the take-over
            // button is hidden.
            this.DocketAlreadyCreatedWarning = ShowTakeOverLinkedShiftDocket ? $"A {docketSystemLabel.ToLower()} for this shift has already been created by {this.DocketCreatedByEmployeeName}. If required you can take over editing this {docketSystemLabel.ToLower()}, however you cannot then hand it back to {this.DocketCreatedByEmployeeName}." : string.Empty;
        }

        /// <summary>
        /// Resets the search text and stores the list in two places: as-is in ShiftDocumentsSource,
        /// and item by item in ShiftDocuments.
        /// </summary>
        private void UpdateShiftDocuments(List<ShiftDocumentItemModel> shiftDocuments)
        {
            this.ShiftDocumentSearchText = string.Empty;
            this.ShiftDocumentsSource = shiftDocuments;
            this.ShiftDocuments.ReplaceRange(shiftDocuments);
        }

        /// <summary>
        /// Builds one view model per checklist and passes each the team leader or supervisor edit
        /// rule and the current ReadOnly. It then replaces the list in one step and sets the
        /// missing-report guide from the new items.
        /// </summary>
        private void UpdateChecklists(List<ChecklistItemModel> models)
        {
            var checklistViewModels = new List<ChecklistItemViewModel>();

            foreach (var model in models)
            {
                var viewModel = new ChecklistItemViewModel();
                // The edit rule is worked out again for each item, always from the same inputs.
                viewModel.Update(model, GetCanEditShiftChecklistAsSupervisorOrTeamleader(), ReadOnly);
                checklistViewModels.Add(viewModel);
            }

            this.ChecklistItems.ReplaceRange(checklistViewModels);
            this.ShowMissingChecklistReportGuide = this.ChecklistItems.Any(c => c.CanLoadMissingChecklistReport);
        }

        /// <summary>
        /// True once the site start time is reached on the device clock; a missing site start time
        /// counts as not started. Example: a start of 08:00 read at 08:00 gives true, and read at
        /// 07:59 gives false.
        /// </summary>
        private bool GetShiftStarted()
        {
            return this.SiteStartDateTime.HasValue ? this.SiteStartDateTime.Value <= DateTime.Now : false;
        }

        /// <summary>
        /// Creates a checklist from SelectedChecklistTemplate and announces it with
        /// OnChecklistCreatedMessage; ChecklistItems is not reloaded here. With no template
        /// selected, or one without a value, an alert is shown and nothing is sent.
        /// </summary>
        private async Task StartNewChecklist()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (IsConnected)
            {
                if (this.SelectedChecklistTemplate != null && this.SelectedChecklistTemplate.ChecklistTemplate.HasValue())
                {
                    Busy = true;

                    var checklistTemplateId = this.SelectedChecklistTemplate.ChecklistTemplate.Id.Value;
                    // The title comes from the matching entry in ChecklistTemplates; if no entry
                    // matches, the request goes out with a null title.
                    var checklistTemplateItem = this.ChecklistTemplates.FirstOrDefault(t => t.ChecklistTemplate.HasValue() && t.ChecklistTemplate.Id == checklistTemplateId);

                    var request = new CreateChecklistRequest
                    {
                        ShiftId = this.shiftId,
                        DepotId = this.ShiftViewModel.DepotId,
                        ChecklistTemplateId = checklistTemplateId,
                        ChecklistTemplateTitle = checklistTemplateItem?.ChecklistTemplate?.Name,
                        StartDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat),
                    };

                    var apiResult = await this.applicationContext.checklistController.CreateShiftCheckList(request);

                    // Busy is cleared before the result is handled, so the message send and the
                    // error below run with Busy off.
                    Busy = false;

                    if (apiResult.IsSuccess)
                    {
                        this.ShowCreateChecklist = false;
                        // The create section closes first, then the new checklist id is passed on
                        // by message.
                        WeakReferenceMessenger.Default.Send(new OnChecklistCreatedMessage(apiResult.Model.ChecklistId.Value));

                    }
                    else
                    {
                        SetMessage(apiResult.ScriptException.Message, isError: true);
                    }
                }
                else
                {
                    await Services.AlertService.Alert("Invalid Template", "Please select checklist template.", "OK");
                }
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// Reloads the shift's checklists and rebuilds ChecklistItems through UpdateChecklists. The
        /// Checklists tab and the refresh command both use it.
        /// </summary>
        private async Task GetChecklists()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (IsConnected)
            {
                Busy = true;

                var request = new LinkedItem
                {
                    Id = this.shiftId,
                };

                // The request carries only the shift id.
                var apiResult = await this.applicationContext.shiftController.ChecklistItems(request);

                if (apiResult.IsSuccess)
                {
                    UpdateChecklists(apiResult.Model);
                }
                else
                {
                    HandleAPIError(apiResult.ScriptException);
                }

                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// Fetches the documents for the loaded shift and passes them to UpdateShiftDocuments,
        /// which also clears the search text; a failure shows the exception message.
        /// </summary>
        private async Task GetDocuments()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (IsConnected)
            {
                Busy = true;

                // Uses the shift held by ShiftViewModel rather than shiftId.
                var request = new ShiftDocumentsRequest
                {
                    Shift = this.ShiftViewModel.Shift
                };

                var apiResult = await this.applicationContext.shiftController.ShiftDocuments(request);

                if (apiResult.IsSuccess)
                {
                    UpdateShiftDocuments(apiResult.Model);
                }
                else
                {
                    SetMessage(apiResult.ScriptException.Message, isError: true);
                }

                Busy = false;
            }
            else
            {
                SetMessage("Network connection required.", isError: true);
            }
        }

        /// <summary>
        /// Nothing can be added once a docket exists or when the screen is off the Details tab. On
        /// a linked shift, the answer is ShiftWithTeamDocketEmployees alone; on any other shift,
        /// one role or docket option is enough.
        /// </summary>
        private bool GetCanAddDocket()
        {
            bool canAddDocket = false;

            if (!this.HasDocket && this.ShowShiftDetails)
            {
                if(LinkedShift)
                {
                    canAddDocket = ShiftWithTeamDocketEmployees;
                }
                else
                {
                    // Example: TeamLeader true, SupervisorCount 2 and every other option false
                    // gives false; the same with SupervisorCount 0 gives true.
                    canAddDocket = this.Supervisor || (this.TeamLeader && this.SupervisorCount == 0) || this.DocketPerEmployee || this.CanCreateDocket || this.CreateOwnDocket;
                }
            }

            return canAddDocket;
        }

        /// <summary>
        /// Needs a docket and the Details tab. When edits are restricted to the creator, only
        /// DocketCreatedByMe counts. Otherwise the creator may always edit. Nobody else may edit on
        /// a linked shift or when a linked supervisor made the docket. In the remaining cases,
        /// supervisors, or team leaders on a shift without supervisors, may edit.
        /// </summary>
        private bool GetCanEditDocket()
        {
            bool canEditDocket = false;

            if (this.HasDocket && this.ShowShiftDetails)
            {
                // With the restriction on, even a supervisor cannot edit a docket someone else
                // made.
                if (this.RestrictDocketEditToCreatedBy)
                {
                    canEditDocket = this.DocketCreatedByMe;
                }
                else
                {
                    if (this.DocketCreatedByMe)
                    {
                        canEditDocket = true;
                    }
                    else
                    {
                        if (this.DocketCreatedByLinkedSupervisor || this.LinkedShift)
                        {
                            canEditDocket = false;
                        }
                        else
                        {
                            // Example: a docket made by another user, no restriction, not linked,
                            // TeamLeader true and SupervisorCount 0 gives true.
                            canEditDocket = this.Supervisor || (this.TeamLeader && this.SupervisorCount == 0);
                        }
                    }
                }
            }

            return canEditDocket;
        }

        /// <summary>
        /// Example: linked shift, Supervisor true, a docket present and made by someone else gives
        /// true. After a take-over, DocketCreatedByMe is true and this gives false.
        /// </summary>
        private void SetCanTakeOverLinkedShiftDocket()
        {
            // linked shift must be supervisor and have docket created that is not created by this supervisor
            if (this.LinkedShift && this.Supervisor && this.HasDocket && !this.DocketCreatedByMe)
            {
                this.CanTakeOverLinkedShiftDocket = true;
            }
            else
            {
                this.CanTakeOverLinkedShiftDocket = false;
            }
        }

        /// <summary>
        /// Returns a local path for a shift document, or an empty string when it cannot get one. A
        /// file with the same name already in the cache directory is returned without a server
        /// call, so the cache is keyed by file name alone. Otherwise the URL must match an entry in
        /// ShiftDocuments, whose record is downloaded and written to that path.
        /// </summary>
        private async Task<string> DownloadShiftDocument(string documentUrl)
        {
            this.Busy = true;

            var documentName = Path.GetFileName(documentUrl);
            string filePath = Path.Combine(FileSystem.CacheDirectory, documentName);

            // Busy is set without being checked first, and it is cleared on each return path.
            if (File.Exists(filePath))
            {
                this.Busy = false;
                return filePath;
            }

            // The URL is looked up in the current ShiftDocuments list, so only documents from the
            // last GetDocuments load can be fetched.
            var shiftDocument = this.ShiftDocuments.FirstOrDefault(d => d.DocumentUrl == documentUrl);

            if (shiftDocument != null)
            {
                string downloadedFilePath = string.Empty;

                var request = new DownloadDocumentRequest
                {
                    DocumentRecord = shiftDocument.Document
                };

                var apiResult = await this.applicationContext.shiftController.DownloadShiftDocument(request);
                if (apiResult.IsSuccess)
                {
                    // A successful call that returns no bytes is reported as a document that does
                    // not exist.
                    if (apiResult.Model != null)
                    {
                        try
                        {
                            File.WriteAllBytes(filePath, apiResult.Model);
                            downloadedFilePath = filePath;
                        }
                        catch (Exception ex)
                        {
                            // A partly written file is not left to be reused as the document.
                            if (File.Exists(filePath)) File.Delete(filePath);
                            SetMessage($"Failed to save file. {ex.Message}", isError: true);
                        }
                    }
                    else
                    {
                        SetMessage("Invalid document. Document does not exist.", isError: true);
                    }
                }
                else
                {
                    HandleAPIError(apiResult.ScriptException);
                }

                this.Busy = false;
                // Empty when the server call failed, no bytes came back, or the write failed.
                return downloadedFilePath;
            }

            // Reached only when the URL matches no listed document.
            SetMessage("Invalid document.", isError: true);
            this.Busy = false;

            return string.Empty;
        }

        /// <summary>
        /// Follows the same cache and write steps as DownloadShiftDocument. The record fetched is
        /// the checklist link passed in, sent through the same shift-controller download call, and
        /// no list lookup is made.
        /// </summary>
        private async Task<string> DownloadChecklistDocument(LinkedItem checklist, string documentUrl)
        {
            this.Busy = true;

            var documentName = Path.GetFileName(documentUrl);
            string filePath = Path.Combine(FileSystem.CacheDirectory, documentName);

            if (File.Exists(filePath))
            {
                this.Busy = false;
                return filePath;
            }

            string downloadedFilePath = string.Empty;

            var request = new DownloadDocumentRequest
            {
                DocumentRecord = checklist
            };

            var apiResult = await this.applicationContext.shiftController.DownloadShiftDocument(request);
            if (apiResult.IsSuccess)
            {
                if (apiResult.Model != null)
                {
                    try
                    {
                        File.WriteAllBytes(filePath, apiResult.Model);
                        downloadedFilePath = filePath;
                    }
                    catch (Exception ex)
                    {
                        // A partly written file is not left to be reused as the document.
                        if (File.Exists(filePath)) File.Delete(filePath);
                        SetMessage($"Failed to save file. {ex.Message}", isError: true);
                    }
                }
                else
                {
                    SetMessage("Invalid document. Document does not exist.", isError: true);
                }
            }
            else
            {
                HandleAPIError(apiResult.ScriptException);
            }

            this.Busy = false;
            return downloadedFilePath;
        }

        /// <summary>
        /// Copies the templates, clears the collection, and refills it with the same items before
        /// dropping the selection, so the create section opens with no template chosen. The copy is
        /// needed because Clear empties the very collection that is being refilled.
        /// </summary>
        private void CleanupTemplateSection()
        {
            var templateItems = this.ChecklistTemplates.ToList();
            this.ChecklistTemplates.Clear();
            this.ChecklistTemplates.ReplaceRange(templateItems);
            this.SelectedChecklistTemplate = null;
        }

        /// <summary>
        /// Called once from Initialise. The six tab commands all pass their string parameter to
        /// ActivateTab, so the tab that opens depends on the parameter from the view, not on which
        /// command ran.
        /// </summary>
        private void RegisterCommands()
        {
            this.ShowShiftDetailsCommand = new Command<string>(async (string tab) =>
            {
                await ActivateTab(tab);
            });

            this.TCDetailsCommand = new Command<string>(async (string tab) =>
            {
                await ActivateTab(tab);
            });

            this.VehicleDetailsCommand = new Command<string>(async (string tab) =>
            {
                await ActivateTab(tab);
            });

            this.ArrowboardDetailsCommand = new Command<string>(async (string tab) =>
            {
                await ActivateTab(tab);
            });

            this.DocumentDetailsCommand = new Command<string>(async (string tab) =>
            {
                await ActivateTab(tab);
            });

            this.ChecklistDetailsCommand = new Command<string>(async (string tab) =>
            {
                await ActivateTab(tab);
            });

            // Reloads the checklists without switching tabs.
            this.RefreshChecklistCommand = new Command(async () =>
            {
                await GetChecklists();
            });

            // Any exception from PhoneDialer.Open turns into the invalid-number message.
            this.MakeCallCommand = new Command<string>((string phoneNumber) =>
            {
                ClearMessage();

                try
                {
                    PhoneDialer.Open(phoneNumber);
                }
                catch
                {
                    SetMessage("Unable to make call. Invalid number.", isError: true);
                }
            });

            // Resets the template picker before the create-checklist section is shown.
            this.AddChecklistCommand = new Command(() =>
            {
                CleanupTemplateSection();
                this.ShowCreateChecklist = true;
            });

            // The parameter is text parsed with bool.TryParse: a true value starts the checklist,
            // false closes the section, and text that does not parse does nothing.
            this.StartChecklistCommand = new Command<string>(async (string start) =>
            {
                if (bool.TryParse(start, out bool shouldStart))
                {
                    if (shouldStart)
                    {
                        await StartNewChecklist();
                    }
                    else
                    {
                        this.ShowCreateChecklist = false;
                    }
                }
            });

            // Runs only when HasMapAddress is set. The coordinates are read with .Value and
            // converted to double, and the map pin is labelled with the shift's location text.
            this.LoadMapCommand = new Command(async () =>
            {
                if (this.ShiftViewModel.HasMapAddress)
                {
                    var location = new Location
                    {
                        Latitude = Convert.ToDouble(this.ShiftViewModel.Latitude.Value),
                        Longitude = Convert.ToDouble(this.ShiftViewModel.Longitude.Value)
                    };

                    var options = new MapLaunchOptions
                    {
                        Name = this.ShiftViewModel.Location
                    };

                    await Map.OpenAsync(location, options);
                }
            });

            // The three shift-document commands share the download step and differ only in what
            // they do with the path: open it, open it in the app, or save it. An empty URL or a
            // failed download stops there.
            this.LoadShiftDocumentCommand = new Command<string>(async (string documentUrl) =>
            {
                ClearMessage();

                if (!string.IsNullOrEmpty(documentUrl))
                {
                    var filePath = await DownloadShiftDocument(documentUrl);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await OpenDocument(filePath);
                    }
                }
            });

            this.OpenShiftDocumentInAppCommand = new Command<string>(async (string documentUrl) =>
            {
                ClearMessage();

                if (!string.IsNullOrEmpty(documentUrl))
                {
                    var filePath = await DownloadShiftDocument(documentUrl);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await OpenDocumentInApp(filePath);
                    }
                }
            });

            this.SaveShiftDocumentCommand = new Command<string>(async (string documentUrl) =>
            {
                ClearMessage();

                if (!string.IsNullOrEmpty(documentUrl))
                {
                    var filePath = await DownloadShiftDocument(documentUrl);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await SaveFile(filePath);
                    }
                }
            });

            // The three checklist-report commands find the item by id, require
            // CanDownloadChecklistReport, and download through DownloadChecklistDocument; they
            // then open the file, open it in the app, or save it. SingleOrDefault throws if two
            // items share the id.
            this.ViewChecklistReportCommand = new Command<int>(async (int checklistId) =>
            {
                ClearMessage();

                var checklistItem = this.ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);

                if (checklistItem != null && checklistItem.CanDownloadChecklistReport)
                {
                    var filePath = await DownloadChecklistDocument(checklistItem.Checklist, checklistItem.ChecklistReportURL);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await OpenDocument(filePath);
                    }
                }
            });

            this.OpenChecklistReportInAppCommand = new Command<int>(async (int checklistId) =>
            {
                ClearMessage();

                var checklistItem = this.ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);

                if (checklistItem != null && checklistItem.CanDownloadChecklistReport)
                {
                    var filePath = await DownloadChecklistDocument(checklistItem.Checklist, checklistItem.ChecklistReportURL);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await OpenDocumentInApp(filePath);
                    }
                }
            });

            this.SaveChecklistReportCommand = new Command<int>(async (int checklistId) =>
            {
                ClearMessage();

                var checklistItem = this.ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);

                if (checklistItem != null && checklistItem.CanDownloadChecklistReport)
                {
                    var filePath = await DownloadChecklistDocument(checklistItem.Checklist, checklistItem.ChecklistReportURL);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await SaveFile(filePath);
                    }
                }
            });
        }
        #endregion
    }
}
