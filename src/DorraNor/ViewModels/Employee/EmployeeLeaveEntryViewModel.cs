/*
 * Edits one employee leave entry. The constructor builds a required-field validator for each of
 * seven fields: reason, unavailable shift, start and finish dates, start and finish shifts, and
 * comments. OnLoad fetches the entry model for EmployeeUnavailableItem, and Update copies its
 * lookup lists and stored values into those fields. Choosing an unavailable shift type runs
 * UnavailableShiftTypeChanged, which locks or unlocks the start and finish shift choices and may
 * preset them. SaveEmployeeLeave validates, builds an EmployeeLeaveRequest through GetData and
 * posts it. The load and the save both return early while Busy is set, so they never overlap.
 */
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Enums;
using RennoNia.Models.Core;
using RennoNia.Models.Employee;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using DorraNor.Validations;
using DorraNorCore.Providers;
using System.Runtime.CompilerServices;

namespace DorraNor.ViewModels.Employee
{
    public class EmployeeLeaveEntryViewModel : ViewModelBase
    {
        private readonly ApplicationContext applicationContext;
        /// <summary>
        /// Identifies the leave entry being edited. It is passed to the load call, and GetData
        /// copies its Id into the request only when HasValue() is true.
        /// </summary>
        private LinkedItem employeeUnavailableItem;
        private Validatable<PhraseItemModel> unavailableReason;
        private Validatable<PhraseItemModel> unavailableShiftType;
        private Validatable<DateTime?> startDate;
        private Validatable<PhraseItemModel> startShiftType;
        private Validatable<DateTime?> finishDate;
        private Validatable<PhraseItemModel> finishShiftType;
        private Validatable<string> comments;
        private bool enableShiftType;
        /// <summary>
        /// Filled by Update. UnavailableShiftTypeChanged searches ShiftTypes for the day and night
        /// items.
        /// </summary>
        private ObservableRangeCollection<PhraseItemModel> unavailableReasons;
        private ObservableRangeCollection<PhraseItemModel> shiftTypes;
        private ObservableRangeCollection<PhraseItemModel> unavailableShiftTypes;

        public LinkedItem EmployeeUnavailableItem
        {
            get => this.employeeUnavailableItem;
            set => this.SetProperty(ref this.employeeUnavailableItem, value);
        }

        public Validatable<PhraseItemModel> UnavailableReason
        {
            get => this.unavailableReason;
            set => this.SetProperty(ref this.unavailableReason, value);
        }

        public Validatable<PhraseItemModel> UnavailableShiftType
        {
            get => this.unavailableShiftType;
            set => this.SetProperty(ref this.unavailableShiftType, value);
        }

        public Validatable<DateTime?> StartDate
        {
            get => this.startDate;
            set => this.SetProperty(ref this.startDate, value);
        }

        public Validatable<PhraseItemModel> StartShiftType
        {
            get => this.startShiftType;
            set => this.SetProperty(ref this.startShiftType, value);
        }

        public Validatable<DateTime?> FinishDate
        {
            get => this.finishDate;
            set => this.SetProperty(ref this.finishDate, value);
        }

        public Validatable<PhraseItemModel> FinishShiftType
        {
            get => this.finishShiftType;
            set => this.SetProperty(ref this.finishShiftType, value);
        }

        public Validatable<string> Comments
        {
            get => this.comments;
            set => this.SetProperty(ref this.comments, value);
        }

        public bool EnableShiftType
        {
            get => this.enableShiftType;
            set => this.SetProperty(ref this.enableShiftType, value);
        }

        /// <summary>
        /// Has no change notification. While it is true, the UnavailableShiftType value-changed
        /// callback skips UnavailableShiftTypeChanged, so values loaded by Update are not
        /// overwritten.
        /// </summary>
        public bool Updating { get; set; }

        public ObservableRangeCollection<PhraseItemModel> UnavailableReasons
        {
            get => this.unavailableReasons;
            set => this.SetProperty(ref this.unavailableReasons, value);
        }

        public ObservableRangeCollection<PhraseItemModel> ShiftTypes
        {
            get => this.shiftTypes;
            set => this.SetProperty(ref this.shiftTypes, value);
        }

        public ObservableRangeCollection<PhraseItemModel> UnavailableShiftTypes
        {
            get => this.unavailableShiftTypes;
            set => this.SetProperty(ref this.unavailableShiftTypes, value);
        }

        public EmployeeLeaveEntryViewModel()
        {
            // Each view model creates its own ApplicationContext and reaches the server through
            // its employeeController.
            this.applicationContext = new ApplicationContext();

            this.Initialize();
        }

        /// <summary>
        /// OnLoad is async void, so the caller cannot await it. The fields keep their empty initial
        /// values until the fetch returns and Update runs.
        /// </summary>
        public override async void OnLoad()
        {
            base.OnLoad();

            await this.LoadEmployeeLeaveEntryModel();
        }

        /// <summary>
        /// Runs the base rules first, so the date-order check below only runs once both dates have
        /// passed their required rule.
        /// </summary>
        public override bool Validate()
        {
            bool isValid = base.Validate();

            // checking for finish date greater than start date as it could not evaluted for nullable in RangeValidationRule
            if (isValid)
            {
                DateTime? finishDate = this.FinishDate.Value, startDate = this.StartDate.Value;

                // Example: start on day 12 and finish on day 11 fails with this message. Equal
                // dates pass, because only a strictly earlier finish is rejected.
                if (finishDate != null && startDate != null && finishDate < startDate)
                {
                    isValid = false;
                    this.SetMessage("Finish Date must be greater than or equal to Start Date.", true);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Save employee leave
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SaveEmployeeLeave()
        {
            // clear any message
            this.ClearMessage();

            // check inprogress
            if (this.Busy) return false;

            // Returns true only when the server reports success. A busy view model, failed
            // validation, no network or an API error all give false. No network sets the
            // no-network message, and an API error goes to HandleAPIError.
            bool saved = false;

            if (this.IsConnected)
            {
                // validate
                if (this.Validate())
                {
                    // Busy is set only after validation, so a failing check never leaves the view
                    // model marked busy.
                    this.Busy = true;

                    // get request body
                    EmployeeLeaveRequest leaveRequest = this.GetData();

                    // GetData dereferences every selected item and both dates, which works only
                    // because Validate has just confirmed each required field.
                    var result = await this.applicationContext.employeeController.SaveEmployeeLeave(leaveRequest);

                    // let us check success
                    if (result.IsSuccess)
                        saved = true;
                    else
                        this.HandleAPIError(result.ScriptException);

                    this.Busy = false;
                }
            }
            else
                this.SetMessage(Constants.NoNetworkMessage, true);

            return saved;
        }

        /// <summary>
        /// initializing controls
        /// </summary>
        private void Initialize()
        {
            this.EnableShiftType = true;
            // Every field gets exactly one RequiredValidationRule, so each of the seven, Comments
            // included, must be filled before a save.
            this.UnavailableReason = new Validatable<PhraseItemModel>
            {
                ValidationRules = { new RequiredValidationRule<PhraseItemModel>{DataType=DataTypes.DropDownList, Error = "A Reason is required."},
                                   }
            };
            // This is the only field with an OnValueChanged callback, so changing the unavailable
            // shift type is the one choice that reshapes other fields.
            this.UnavailableShiftType = new Validatable<PhraseItemModel>
            {
                ValidationRules = { new RequiredValidationRule<PhraseItemModel>{DataType=DataTypes.DropDownList, Error = "Unavailable Shifts are required."}, },
                OnValueChanged = () => { if (!Updating) this.UnavailableShiftTypeChanged(); }
            };
            this.StartDate = new Validatable<DateTime?>()
            {
                Value = null,
                ValidationRules =
                {
                    new RequiredValidationRule<DateTime?>{ DataType = DataTypes.Date, Error = "A Start Date is required."},
                },
            };
            this.StartShiftType = new Validatable<PhraseItemModel>
            {
                ValidationRules = { new RequiredValidationRule<PhraseItemModel>{DataType=DataTypes.DropDownList, Error = "A Start Shift is required."}, },
            };
            this.FinishDate = new Validatable<DateTime?>()
            {
                ValidationRules =
                {
                    new RequiredValidationRule<DateTime?>{ DataType = DataTypes.Date,  Error = "A Finish Date is required."},
                },
            };
            this.FinishShiftType = new Validatable<PhraseItemModel>
            {
                ValidationRules = { new RequiredValidationRule<PhraseItemModel>{ DataType=DataTypes.DropDownList, Error = "A Finish Shift is required."}, },
            };
            this.Comments = new Validatable<string>
            {
                ValidationRules = { new RequiredValidationRule<string>{DataType=DataTypes.Text, Error = "Comments required."}, }
            };

            // Registers the seven fields in the base class's Validatables list, in the order
            // shown.
            this.Validatables.Add(this.UnavailableReason);
            this.Validatables.Add(this.UnavailableShiftType);
            this.Validatables.Add(this.StartDate);
            this.Validatables.Add(this.StartShiftType);
            this.Validatables.Add(this.FinishDate);
            this.Validatables.Add(this.FinishShiftType);
            this.Validatables.Add(this.Comments);
        }

        /// <summary>
        /// update controls
        /// </summary>
        /// <param name="model"></param>
        private void Update(EmployeeLeaveEntryModel model)
        {
            //-> setting updating to true so does not process unwanted behaviour
            this.Updating = true;

            // create new collections
            this.UnavailableReasons = new ObservableRangeCollection<PhraseItemModel>();
            // Fresh collections are assigned through notifying setters, so a reload does not
            // append to the previous lists.
            this.UnavailableShiftTypes = new ObservableRangeCollection<PhraseItemModel>();
            this.ShiftTypes = new ObservableRangeCollection<PhraseItemModel>();

            //-> adding includes blank as first row
            this.UnavailableReasons.ReplaceRange(model.UnavailableReasons.ToCaptionedList(string.Empty));
            this.ShiftTypes.ReplaceRange(model.ShiftTypes.ToCaptionedList(string.Empty));
            this.UnavailableShiftTypes.ReplaceRange(model.UnavailableShiftTypes.ToCaptionedList(string.Empty));

            //-> now updating dates pickers and drop down list values

            this.UnavailableReason.Value = model.UnavailableReasons.SingleOrDefault(i => i.Id == model.UnavailableReasonId);
            // Updating is true here, so a stored day-only or night-only type keeps the saved start
            // and finish shifts instead of resetting them. EnableShiftType is then set directly,
            // and it is true only when no type is stored or the type is DayAndNightShift.
            this.UnavailableShiftType.Value = model.UnavailableShiftTypes.SingleOrDefault(i => i.Id == model.UnavailableShiftTypeId);
            this.StartDate.Value = model.StartDate;
            // Selections are looked up in the model lists, not in the captioned copies. A null or
            // unknown id leaves the field null, and SingleOrDefault throws if two items share an
            // id.
            this.StartShiftType.Value = model.ShiftTypes.SingleOrDefault(i => i.Id == model.StartShiftTypeId);
            this.FinishDate.Value = model.FinishDate;
            this.FinishShiftType.Value = model.ShiftTypes.SingleOrDefault(i => i.Id == model.FinishShiftTypeId);
            this.Comments.Value = model.Comments;

            // day and night shift unavaialble - so enable shift types from database for source.
            this.EnableShiftType = model.UnavailableShiftTypeId == null || model.UnavailableShiftTypeId.Value == RennoNia.Models.Enums.UnavailableShiftType.DayAndNightShift.GetHashCode();

            // now add events / watch changes
            this.Updating = false;

        }

        /// <summary>
        /// Load Employee Leave Entry from model
        /// </summary>
        /// <returns></returns>
        private async Task LoadEmployeeLeaveEntryModel()
        {
            // clear any message
            this.ClearMessage();

            // check inprogress
            if (this.Busy) return;

            // check network connectivity
            if (this.IsConnected)
            {
                // While Busy is set, SaveEmployeeLeave and a second load return early. If the
                // fetch fails, the fields keep whatever they already held.
                this.Busy = true;

                var result = await this.applicationContext.employeeController.EmployeeLeaveEntryModel(this.EmployeeUnavailableItem);

                // let us check success
                if (result.IsSuccess)
                    this.Update(result.Model);
                else
                    this.HandleAPIError(result.ScriptException);

                this.Busy = false;
            }
            else
                this.SetMessage(Constants.NoNetworkMessage, true);
        }

        /// <summary>
        /// get employee leave request from controls
        /// </summary>
        /// <returns></returns>
        private EmployeeLeaveRequest GetData()
        {
            EmployeeLeaveRequest request = new EmployeeLeaveRequest();
            if (EmployeeUnavailableItem.HasValue()) request.EmployeeUnavailableId = EmployeeUnavailableItem.Id;
            var employeeID = SettingProvider.EmployeeID;
            // An empty EmployeeID setting leaves EmployeeId at the request's default. A
            // non-numeric setting makes Convert.ToInt32 throw FormatException.
            if (!string.IsNullOrEmpty(employeeID)) request.EmployeeId = Convert.ToInt32(employeeID);
            // Convert.ToInt16 and Convert.ToByte throw OverflowException for ids outside their
            // ranges. For example, a shift type id of 256 fails the byte conversion.
            request.UnavailableReasonId = Convert.ToInt16(UnavailableReason.Value.Id);
            request.UnavailableShiftTypeId = Convert.ToByte(UnavailableShiftType.Value.Id);
            // Value.Value assumes the date is set, which the required rule ensures before
            // SaveEmployeeLeave calls this. ToDateString gives the text form the request carries.
            request.LeaveStartDate = StartDate.Value.Value.ToDateString();
            request.StartShiftTypeId = Convert.ToByte(StartShiftType.Value.Id);
            request.LeaveFinishDate = FinishDate.Value.Value.ToDateString();
            request.FinishShiftTypeId = Convert.ToByte(FinishShiftType.Value.Id);
            request.Comments = Comments.Value;
            return request;
        }

        /// <summary>
        /// unavailable shift type changed
        /// </summary>
        private void UnavailableShiftTypeChanged()
        {
            // when unavailable shift value is changed
            int? id = this.UnavailableShiftType.Value?.Id;

            // enable shift types
            if (id == RennoNia.Models.Enums.UnavailableShiftType.DayAndNightShift.GetHashCode())
                this.EnableShiftType = true;
            // disable shift types and pre load day shift
            else if (id == RennoNia.Models.Enums.UnavailableShiftType.DayShift.GetHashCode())
            {
                // Example: choosing the day-only type locks the shift choices and sets both start
                // and finish to the Day item. Choosing DayAndNightShift afterwards unlocks them
                // but leaves both on Day, because that branch sets no values.
                this.EnableShiftType = false;
                // If ShiftTypes holds no Day item, SingleOrDefault returns null and both shift
                // fields are cleared. Two matching items would make it throw.
                var day = this.ShiftTypes.SingleOrDefault(st => st.Id == ShiftType.Day.GetHashCode());
                this.StartShiftType.Value = day;
                this.FinishShiftType.Value = day;
            }
            // disable shift types and pre load night shift
            else if (id == RennoNia.Models.Enums.UnavailableShiftType.NightShift.GetHashCode())
            {
                // Works like the day branch but uses the Night item. A cleared choice (null id),
                // or any id not handled above, falls to the final else and unlocks the shift
                // choices.
                this.EnableShiftType = false;
                var night = this.ShiftTypes.SingleOrDefault(st => st.Id == ShiftType.Night.GetHashCode());
                this.StartShiftType.Value = night;
                this.FinishShiftType.Value = night;
            }
            // enable shift types
            else
                this.EnableShiftType = true;
        }
    }
}
