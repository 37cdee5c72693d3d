/*
 * View model for one employee row on a shift docket. It holds the hire name split, work type,
 * no-show flag, start, finish and break date-times and break minutes, and from them derives a
 * duration string, validation flags and messages. Update loads a ShiftDocketEmployeeModel with the
 * updating flag raised, so the property setters do not recalculate until one final
 * CalculateDuration. GetData builds a fresh model back from the current values. The parent
 * ShiftDocketViewModel supplies work types and docket settings, and it receives copy requests from
 * CopyTimesCommand. Date fields left null fall back to default dates read from the model in
 * Update.
 */
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;
using RennoNia.Models.UI;
using DorraNor.ViewModels.Shift.Docket;
using static RennoNia.Models.Constants;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// Most setters raise a change only when the value actually differs. The date and time setters,
    /// BreakStartTime and BreakMinutes also call CalculateDuration, so any edit to them re-derives
    /// the duration and validity.
    /// </summary>
    public class ShiftDocketEmployeeViewModel : ViewModelBase
    {
        private string employeeName;
        private bool hire;
        private bool canEditHireEmployeeName;
        private string hireCompanyName;
        /// <summary>
        /// Dates parsed from the model in Update with the time of day dropped. GetWorkDateTime and
        /// SetBreakStartDate use them whenever the matching date property is null.
        /// </summary>
        private DateTime defaultStartDate;
        private DateTime defaultFinishDate;
        private DateTime defaultBreakDate;
        private DateTime? scheduleStartDateTime;
        private DateTime? startDate;
        private TimeSpan? startTime;
        private int? startOffset;
        private DateTime? finishDate;
        private TimeSpan? finishTime;
        private int? finishOffset;
        private DateTime? breakStartDate;
        private TimeSpan? breakStartTime;
        private int? breakStartOffset;
        private bool breakStartTimeRequired;
        private string duration;
        private string breakMinutes;
        private bool noShow;
        private PhraseItemModel selectedWorkType;
        private int shiftDocketEmployeeId;
        /// <summary>
        /// Passed to ValidateTime and ToZoneTimeModel, so every validation and duration is worked
        /// out for this zone.
        /// </summary>
        private string timeZone;
        /// <summary>
        /// While true, CalculateDuration does nothing beyond clearing the message, so the batches
        /// of assignments in Update and CopyWorkTimes do not trigger a recalculation per property.
        /// </summary>
        private bool updating;
        private bool validWorkTimes;
        private bool canCopyTimes;
        private bool validWorkType;
        private bool validBreakMinutes;
        private bool validBreakStartTime;
        private ICommand copyTimesCommand;
        private ICommand clearWorkTimeCommand;
        private ICommand setBreakMinutesCommand;
        /// <summary>
        /// Source of WorkTypes and of the docket-wide flags read here: BreakStartRequired,
        /// AppAllowWorkTypeEdit, DocketStartNotEarlierThanSchedule and the copy-down switches.
        /// </summary>
        private readonly ShiftDocketViewModel parent;

        public int ShiftEmployeeId { get; set; }

        public string EmployeeName
        {
            get => employeeName;
            set
            {
                if (string.Equals(employeeName, value, StringComparison.Ordinal))
                    return;

                employeeName = value;

                OnPropertyChanged(nameof(EmployeeName));
            }
        }

        public bool Hire
        {
            get => hire;
            set
            {
                if (hire == value)
                    return;

                hire = value;

                OnPropertyChanged(nameof(Hire));
            }
        }

        public bool CanEditHireEmployeeName
        {
            get => canEditHireEmployeeName;
            set
            {
                if (canEditHireEmployeeName == value)
                    return;

                canEditHireEmployeeName = value;

                OnPropertyChanged(nameof(CanEditHireEmployeeName));
            }
        }

        public string HireCompanyName
        {
            get => hireCompanyName;
            set
            {
                if (string.Equals(hireCompanyName, value, StringComparison.Ordinal))
                    return;

                hireCompanyName = value;

                OnPropertyChanged(nameof(HireCompanyName));
            }
        }

        public DateTime? StartDate
        {
            get => startDate;
            set
            {
                if (startDate == value)
                    return;

                startDate = value;

                OnPropertyChanged(nameof(StartDate));
                CalculateDuration();
            }
        }

        public TimeSpan? StartTime
        {
            get => startTime;
            set
            {
                if (startTime == value)
                    return;

                startTime = value;

                OnPropertyChanged(nameof(StartTime));
                CalculateDuration();
            }
        }

        public int? StartOffset
        {
            get => startOffset;
            set
            {
                if (startOffset == value)
                    return;

                startOffset = value;

                OnPropertyChanged(nameof(StartOffset));
            }
        }

        public DateTime? FinishDate
        {
            get => finishDate;
            set
            {
                if (finishDate == value)
                    return;

                finishDate = value;

                OnPropertyChanged(nameof(FinishDate));
                CalculateDuration();
            }
        }

        public TimeSpan? FinishTime
        {
            get => finishTime;
            set
            {
                if (finishTime == value)
                    return;

                finishTime = value;

                OnPropertyChanged(nameof(FinishTime));
                CalculateDuration();
            }
        }

        public int? FinishOffset
        {
            get => finishOffset;
            set
            {
                if (finishOffset == value)
                    return;

                finishOffset = value;

                OnPropertyChanged(nameof(FinishOffset));
            }
        }

        /// <summary>
        /// Unlike the other time fields, this setter does not recalculate. CalculateDuration
        /// assigns this property itself through SetBreakStartDate, so any value typed in is
        /// replaced on the next recalculation.
        /// </summary>
        public DateTime? BreakStartDate
        {
            get => breakStartDate;
            set
            {
                if (breakStartDate == value)
                    return;

                breakStartDate = value;

                OnPropertyChanged(nameof(BreakStartDate));
            }
        }

        public TimeSpan? BreakStartTime
        {
            get => breakStartTime;
            set
            {
                if (breakStartTime == value)
                    return;

                breakStartTime = value;

                OnPropertyChanged(nameof(BreakStartTime));
                CalculateDuration();
            }
        }

        public int? BreakStartOffset
        {
            get => breakStartOffset;
            set
            {
                if (breakStartOffset == value)
                    return;

                breakStartOffset = value;

                OnPropertyChanged(nameof(BreakStartOffset));
            }
        }

        /// <summary>
        /// Kept as text so unparseable input can be held and flagged. The required flag is
        /// refreshed before the duration, so the break-start requirement is current when validation
        /// runs.
        /// </summary>
        public string BreakMinutes
        {
            get => breakMinutes;
            set
            {
                if (string.Equals(breakMinutes, value, StringComparison.Ordinal))
                    return;

                breakMinutes = value;

                OnPropertyChanged(nameof(BreakMinutes));
                SetBreakStartTimeRequired();
                CalculateDuration();
            }
        }

        public bool BreakStartTimeRequired
        {
            get => breakStartTimeRequired;
            set
            {
                if (breakStartTimeRequired == value)
                    return;

                breakStartTimeRequired = value;

                OnPropertyChanged(nameof(BreakStartTimeRequired));
            }
        }

        public string Duration
        {
            get => duration;
            set
            {
                if (string.Equals(duration, value, StringComparison.Ordinal))
                    return;

                duration = value;

                OnPropertyChanged(nameof(Duration));
            }
        }

        public DateTime? ScheduleStartDateTime
        {
            get => scheduleStartDateTime;
            set
            {
                if (scheduleStartDateTime == value)
                    return;

                scheduleStartDateTime = value;

                OnPropertyChanged(nameof(ScheduleStartDateTime));
            }
        }

        public bool NoShow
        {
            get => noShow;
            set
            {
                if (noShow == value)
                    return;

                noShow = value;

                OnPropertyChanged(nameof(NoShow));
            }
        }

        /// <summary>
        /// Raises SelectedWorkTypeText as well, because that property is derived from this one and
        /// has no setter of its own.
        /// </summary>
        public PhraseItemModel SelectedWorkType
        {
            get => selectedWorkType;
            set
            {
                if (Equals(selectedWorkType, value))
                    return;

                selectedWorkType = value;

                OnPropertyChanged(nameof(SelectedWorkTypeText));
                OnPropertyChanged(nameof(SelectedWorkType));
            }
        }

        public string SelectedWorkTypeText => SelectedWorkType?.Text;

        public bool ValidWorkTimes
        {
            get => validWorkTimes;
            set
            {
                if (validWorkTimes == value)
                    return;

                validWorkTimes = value;

                OnPropertyChanged(nameof(ValidWorkTimes));
            }
        }

        public bool CanCopyTimes
        {
            get => canCopyTimes;
            set
            {
                if (canCopyTimes == value)
                    return;

                canCopyTimes = value;

                OnPropertyChanged(nameof(CanCopyTimes));
            }
        }

        public bool ValidWorkType
        {
            get => validWorkType;
            set
            {
                if (validWorkType == value)
                    return;

                validWorkType = value;

                OnPropertyChanged(nameof(ValidWorkType));
            }
        }

        public bool ValidBreakMinutes
        {
            get => validBreakMinutes;
            set
            {
                if (validBreakMinutes == value)
                    return;

                validBreakMinutes = value;

                OnPropertyChanged(nameof(ValidBreakMinutes));
            }
        }

        public bool ValidBreakStartTime
        {
            get => validBreakStartTime;
            set
            {
                if (validBreakStartTime == value)
                    return;

                validBreakStartTime = value;

                OnPropertyChanged(nameof(ValidBreakStartTime));
            }
        }

        /// <summary>
        /// Concurrency token carried through unchanged from Update to GetData.
        /// </summary>
        public byte[] RowVersion { get; set; }

        public ICommand CopyTimesCommand
        {
            get => copyTimesCommand;
            set
            {
                if (Equals(copyTimesCommand, value))
                    return;

                copyTimesCommand = value;

                OnPropertyChanged(nameof(CopyTimesCommand));
            }
        }

        public ICommand ClearWorkTimeCommand
        {
            get => clearWorkTimeCommand;
            set
            {
                if (Equals(clearWorkTimeCommand, value))
                    return;

                clearWorkTimeCommand = value;

                OnPropertyChanged(nameof(ClearWorkTimeCommand));
            }
        }

        public ICommand SetBreakMinutesCommand
        {
            get => setBreakMinutesCommand;
            set
            {
                if (Equals(setBreakMinutesCommand, value))
                    return;

                setBreakMinutesCommand = value;

                OnPropertyChanged(nameof(SetBreakMinutesCommand));
            }
        }

        /// <summary>
        /// The validity flags start as true so a new row shows no errors before Validate runs.
        /// ValidWorkTimes stays false until a successful CalculateDuration.
        /// </summary>
        public ShiftDocketEmployeeViewModel(ShiftDocketViewModel parent)
        {
            this.parent = parent;

            ValidWorkType = true;
            ValidBreakMinutes = true;
            ValidBreakStartTime = true;

            RegisterCommands();
        }

        public void Update(ShiftDocketEmployeeModel model)
        {
            // Suppresses recalculation for every setter below until the flag is cleared near the
            // end.
            updating = true;

            shiftDocketEmployeeId = model.ShiftDocketEmployeeId;
            ShiftEmployeeId = model.ShiftEmployeeId;

            EmployeeName = model.EmployeeName;
            // For hire staff the stored name has the form "Name (Agency)", and it is split here
            // into EmployeeName and HireCompanyName.
            if (model.Hire)
            {
                Hire = model.Hire;
                EmployeeName = GetHireEmployeeName(model.EmployeeName);
                HireCompanyName = GetHireCompanyName(model.EmployeeName);
                CanEditHireEmployeeName = model.CanEditHireEmployeeName;
            }
            timeZone = model.TimeZone;

            // .Value throws InvalidOperationException if a default date string does not parse, so
            // the model must always supply all three defaults.
            defaultStartDate = model.DefaultStartDate.ToDateTime(Constants.DefaultDateTimeFormat).Value.Date;
            defaultFinishDate = model.DefaultFinishDate.ToDateTime(Constants.DefaultDateTimeFormat).Value.Date;
            defaultBreakDate = model.DefaultBreakStartDate.ToDateTime(Constants.DefaultDateTimeFormat).Value.Date;

            ScheduleStartDateTime = model.ScheduleStartDateTime;

            // Yields null when no work type has this id. SingleOrDefault throws if more than one
            // does.
            SelectedWorkType = parent.WorkTypes.SingleOrDefault(wt => wt.Id == model.WorkTypeId);

            StartOffset = model.StartOffset;
            FinishOffset = model.FinishOffset;
            BreakStartOffset = model.BreakStartOffset;

            BreakMinutes = model.BreakMinutes.ToStringValue();

            var start = model.StartDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            var finish = model.FinishDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            var breakStart = model.BreakStartDateTime.ToDateTime(Constants.DefaultDateTimeFormat);

            TimeSpan? startTime = null;
            TimeSpan? finishTime = null;

            if (start.HasValue)
            {
                StartDate = start.Value.Date;
                startTime = start.ToTimeSpan();
            }

            if (finish.HasValue)
            {
                FinishDate = finish.Value.Date;
                finishTime = finish.ToTimeSpan();
            }

            // Equal start and finish at hour 0, minute 0 are treated as times not entered: both
            // are dropped while the dates are kept. Seconds are not checked. For example, a start
            // and finish both at 00:00 leave StartTime and FinishTime null.
            if (startTime.HasValue && finishTime.HasValue && startTime.Value == finishTime.Value)
            {
                if (startTime.Value.Hours == 0)
                {
                    if (startTime.Value.Minutes == 0)
                    {
                        startTime = null;
                        finishTime = null;
                    }
                }
            }

            // A time is assigned only when one exists, so a row whose times were dropped above
            // keeps its previous values.
            if (startTime.HasValue)
                StartTime = startTime;

            if (finishTime.HasValue)
                FinishTime = finishTime;

            if (breakStart.HasValue)
            {
                BreakStartDate = breakStart.Value.Date;
                BreakStartTime = breakStart.ToTimeSpan();
            }

            NoShow = model.NoShow;
            RowVersion = model.RowVersion;

            // The flag must be cleared first, because CalculateDuration skips all its work while
            // updating is true.
            updating = false;

            CalculateDuration();
        }

        /// <summary>
        /// Builds a new model from the current state. When NoShow is set, work type, break minutes
        /// and times are left at the model's defaults.
        /// </summary>
        public ShiftDocketEmployeeModel GetData()
        {
            var model = new ShiftDocketEmployeeModel();

            model.ShiftDocketEmployeeId = shiftDocketEmployeeId;
            model.Hire = Hire;
            model.CanEditHireEmployeeName = CanEditHireEmployeeName;
            model.EmployeeName = EmployeeName;

            model.TimeZone = timeZone;

            model.NoShow = NoShow;

            if (!NoShow)
            {
                if (SelectedWorkType != null)
                    model.WorkTypeId = SelectedWorkType.Id;

                // Text that is not an integer leaves BreakMinutes at its default instead of
                // failing.
                if (!string.IsNullOrEmpty(BreakMinutes))
                {
                    if (int.TryParse(BreakMinutes, out int mins))
                        model.BreakMinutes = mins;
                }

                // Each time is combined with its own date, or the default date when none was
                // chosen, and then formatted with DefaultDateTimeFormat.
                if (StartTime != null)
                    model.StartDateTime = GetWorkDateTime(StartDate, defaultStartDate, StartTime.Value).ToDateString(Constants.DefaultDateTimeFormat);

                if (FinishTime != null)
                    model.FinishDateTime = GetWorkDateTime(FinishDate, defaultFinishDate, FinishTime.Value).ToDateString(Constants.DefaultDateTimeFormat);

                if (BreakStartTime != null)
                    model.BreakStartDateTime = GetWorkDateTime(BreakStartDate, defaultBreakDate, BreakStartTime.Value).ToDateString(Constants.DefaultDateTimeFormat);
            }

            model.RowVersion = RowVersion;

            return model;
        }

        /// <summary>
        /// Work type is checked first and ends validation early. Work times are checked only when
        /// the caller requires them and the employee is not a no-show.
        /// </summary>
        public bool Validate(bool workTimesRequired)
        {
            // The work type is optional for a no-show or when the app disallows editing the work
            // type.
            ValidWorkType = NoShow || !parent.AppAllowWorkTypeEdit || SelectedWorkType != null;
            if (!ValidWorkType)
                return false;

            if (workTimesRequired && !NoShow)
            {
                // On a failed parse, TryParse leaves breakMinutes at 0, so the break-start rule
                // below does not apply.
                if (int.TryParse(BreakMinutes, out var breakMinutes))
                    ValidBreakMinutes = true;
                else
                    ValidBreakMinutes = false;

                if (parent.BreakStartRequired == true && breakMinutes > 0)
                    ValidBreakStartTime = BreakStartTime.HasValue;
                else
                    ValidBreakStartTime = true;

                // ValidWorkTimes is not recomputed here. It holds the outcome of the last
                // CalculateDuration.
                if (ValidBreakMinutes == true && ValidBreakStartTime == true && ValidWorkTimes == true)
                    return true;
                else
                    return false;
            }

            // When times are not checked, these flags are forced true so that errors from an
            // earlier validation clear.
            ValidBreakMinutes = true;
            ValidWorkTimes = true;

            return true;
        }

        /// <summary>
        /// Start and finish are always copied. Break start and break minutes are copied only when
        /// the parent's copy-down switches allow it, followed by one recalculation at the end. The
        /// BreakMinutes setter still refreshes BreakStartTimeRequired, because that step is not
        /// guarded by updating.
        /// </summary>
        public void CopyWorkTimes(ShiftDocketEmployeeViewModel employee)
        {
            updating = true;

            StartDate = employee.StartDate;
            StartTime = employee.StartTime;
            FinishDate = employee.FinishDate;
            FinishTime = employee.FinishTime;

            if (parent.BreakStartCopyDown)
            {
                BreakStartDate = employee.BreakStartDate;
                BreakStartTime = employee.BreakStartTime;
            }

            if (parent.BreakMinsCopyDown)
                BreakMinutes = employee.BreakMinutes;
            
            updating = false;

            CalculateDuration();
        }

        /// <summary>
        /// The copy command hands this row to the parent. The clear command takes a property name
        /// as its parameter. The break-minutes command goes through the setter, so preset values
        /// recalculate like typed ones.
        /// </summary>
        private void RegisterCommands()
        {
            CopyTimesCommand =
                new Command(() =>
                {
                    parent.CopyWorkTimes(this);
                });

            ClearWorkTimeCommand =
                new Command<string>((field) =>
                {
                    ClearWorkTime(field);
                });

            SetBreakMinutesCommand =
                new Command<string>((breakMinutes) =>
                {
                    BreakMinutes = breakMinutes;
                });
        }

        /// <summary>
        /// Derives the break date rather than letting it be chosen, and leaves it null unless
        /// start, finish and break times are all set. On a same-day shift it is the start date. On
        /// an overnight shift it is the start date if the break time on that date falls inside the
        /// shift, and otherwise the finish date. For example, for 22:00 to 06:00 the next day, a
        /// 02:00 break on the start date lies outside the shift, so it moves to the finish date,
        /// while 23:30 stays on the start date.
        /// </summary>
        private void SetBreakStartDate()
        {
            DateTime? date = null;

            // Break start date and time are default to start work date.
            if (StartTime != null)
            {
                if (FinishTime != null)
                {
                    if (BreakStartTime != null)
                    {
                        var workStartDate = StartDate ?? defaultStartDate;
                        var workFinishDate = FinishDate ?? defaultFinishDate;

                        if (workStartDate == workFinishDate)
                            date = workStartDate;
                        else
                        {
                            var workStartTime = GetWorkDateTime(workStartDate, workStartDate, StartTime.Value);
                            var workFinishTime = GetWorkDateTime(workFinishDate, workFinishDate, FinishTime.Value);
                            var breakStartDateTime = GetWorkDateTime(workStartDate, workStartDate, BreakStartTime.Value);

                            if (breakStartDateTime.IsInBetween(workStartTime, workFinishTime))
                                date = workStartDate;
                            else
                                date = workFinishDate;
                        }
                    }
                }
            }

            BreakStartDate = date;
        }

        /// <summary>
        /// Determines if the work and break times are setup to be able to calculate the duration.
        /// </summary>
        private bool CanCalculateDuration()
        {
            // If this is updating, no use in running it over and over.
            if (updating)
                return false;

            // Ensure start and finish time are set.
            if (StartTime != null && FinishTime != null)
            {
                // If the break mins can't be parsed then break mins have not been entered correctly.
                if (!string.IsNullOrEmpty(BreakMinutes) && int.TryParse(BreakMinutes, out var mins) == false)
                    return false;

                // An empty BreakMinutes still counts as calculable and is treated as zero minutes.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Order matters: the break date is derived first, because ValidateWorkTimes checks the
        /// break against it.
        /// </summary>
        private void CalculateDuration()
        {
            // The message is cleared even while updating, so a bulk load also removes any stale
            // error.
            ClearMessage();

            if (!updating)
            {
                SetBreakStartDate();

                // The short-circuit ensures ValidateWorkTimes runs only when both times are
                // non-null, since it reads StartTime.Value and FinishTime.Value.
                if (CanCalculateDuration() && ValidateWorkTimes())
                {
                    var mins = 0;
                    int.TryParse(BreakMinutes, out mins);
                    var start = GetWorkDateTime(StartDate, defaultStartDate, StartTime.Value);
                    var finish = GetWorkDateTime(FinishDate, defaultFinishDate, FinishTime.Value);

                    // Both ends are converted with the row's time zone before ToDuration is given
                    // the break minutes. An invalid result clears Duration and marks the times
                    // invalid.
                    var startDateTime = start.ToZoneTimeModel(timeZone);
                    var finishDateTime = finish.ToZoneTimeModel(timeZone);

                    var durations = startDateTime.ToDuration(finishDateTime, mins);
                    if (durations.IsValid)
                        Duration = $"{durations.Hours} Hours {durations.Mins} Minutes";
                    else
                    {
                        Duration = string.Empty;
                        SetMessage("Invalid Times.", true);
                    }

                    ValidWorkTimes = durations.IsValid;
                }
                else
                {
                    Duration = string.Empty;
                    ValidWorkTimes = false;

                    // ValidateWorkTimes may already have set a specific error. That text is kept,
                    // and the generic one is used only when no message exists.
                    if (string.IsNullOrEmpty(Message))
                        SetMessage("Invalid Times.", true);
                    else
                        SetMessage(Message, true);
                }
            }
        }

        /// <summary>
        /// Precondition: StartTime and FinishTime are non-null. Returns false with a message set on
        /// the first rule that fails.
        /// </summary>
        private bool ValidateWorkTimes()
        {
            var startDateTime = GetWorkDateTime(StartDate, defaultStartDate, StartTime.Value);
            var finishDateTime = GetWorkDateTime(FinishDate, defaultFinishDate, FinishTime.Value);
            DateTime? breakStart = null;

            var startValidation = startDateTime.ValidateTime(timeZone);
            var finishValidation = finishDateTime.ValidateTime(timeZone);
            var breakStartValid = true;
            TimeValidationModel breakStartValidation = null;

            if (BreakStartDate != null && BreakStartTime != null)
            {
                // The break uses its own date with no default fallback, so it is checked only once
                // SetBreakStartDate has produced a date.
                breakStart = GetWorkDateTime(BreakStartDate, BreakStartDate.Value, BreakStartTime.Value);

                breakStartValidation = breakStart.ValidateTime(timeZone);
                breakStartValid = breakStartValidation.IsValid;
            }

            if (startValidation.IsValid && finishValidation.IsValid && breakStartValid)
            {
                // For example, with a scheduled start of 07:00, a start of 06:45 is rejected when
                // this docket setting is on.
                if(parent.DocketStartNotEarlierThanSchedule)
                {
                    if (ScheduleStartDateTime != null)
                    {
                        if (startDateTime < ScheduleStartDateTime.Value)
                        {
                            SetMessage("Invalid start time. Must be on or after scheduled start time.", true);
                            return false;
                        }
                    }
                }

                if (breakStart != null)
                {
                    var breakMins = 0;
                    int.TryParse(BreakMinutes, out breakMins);

                    // Both the break start and its end must fall within the work span. For
                    // example, with work from 08:00 to 16:00, a 30-minute break at 15:45 ends at
                    // 16:15 and fails.
                    var breakFinish = breakStart.Value.AddMinutes(breakMins);

                    if (!breakStart.Value.IsInBetween(startDateTime, finishDateTime) ||
                        !breakFinish.IsInBetween(startDateTime, finishDateTime))
                    {
                        SetMessage("Invalid break start time.", true);
                        return false;
                    }
                }

                return true;
            }
            else
            {
                // The errors of every failing part are joined, so all of them show at once.
                var message = string.Empty;

                if (!startValidation.IsValid)
                    message = message.AddNewLine(startValidation.Error);

                if (!finishValidation.IsValid)
                    message = message.AddNewLine(finishValidation.Error);

                if (!breakStartValid && breakStartValidation != null)
                    message = message.AddNewLine(breakStartValidation.Error);

                SetMessage(message, true);

                return false;
            }
        }

        /// <summary>
        /// Any time of day on the chosen date is discarded before the time is added. A time of 24
        /// hours or more would therefore roll into a later day.
        /// </summary>
        private DateTime GetWorkDateTime(DateTime? date, DateTime defaultDate, TimeSpan time)
        {
            var value = (date ?? defaultDate).Date;
            value = value.Add(time);

            return value;
        }

        /// <summary>
        /// Field names not listed here are ignored. Each setter that does recalculate does so on
        /// clear.
        /// </summary>
        private void ClearWorkTime(string field)
        {
            if (field == nameof(StartTime))
                StartTime = null;
            else if (field == nameof(StartDate))
                StartDate = null;
            else if (field == nameof(FinishTime))
                FinishTime = null;
            else if (field == nameof(FinishDate))
                FinishDate = null;
            else if (field == nameof(BreakStartTime))
                BreakStartTime = null;
            else if (field == nameof(BreakStartDate))
                BreakStartDate = null;
        }

        /// <summary>
        /// Everything before the last " (" is the name. For example, "Name (Agency)" gives "Name",
        /// and a name with no bracket is returned whole.
        /// </summary>
        private string GetHireEmployeeName(string employeeName)
        {
            var returnValue = string.Empty;
            if (!string.IsNullOrEmpty(employeeName))
            {
                var index = employeeName.LastIndexOf(" (");
                if (index >= 0)
                    returnValue = employeeName.Substring(0, index);
                else
                    returnValue = employeeName;
            }

            return returnValue;
        }

        /// <summary>
        /// Takes the text between the last " (" and the final character, assuming that character is
        /// ")". For "Name (Agency)": the index is 4, start is 6 and length is 12 - 6 = 6, which
        /// gives "Agency". "Name ()" yields an empty string.
        /// </summary>
        private string GetHireCompanyName(string employeeName)
        {
            var returnValue = string.Empty;
            if (!string.IsNullOrEmpty(employeeName))
            {
                var index = employeeName.LastIndexOf(" (");
                if (index >= 0)
                {
                    var start = index + 2;
                    var length = (employeeName.Length - 1) - start;

                    if (length > 0)
                        returnValue = employeeName.Substring(start, length);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// The break start time is required only when the parent demands it and the break minutes
        /// parse to more than zero. For example, "30" makes it required, while "0" or "abc" do not.
        /// ValidBreakMinutes is only ever set true here, never false.
        /// </summary>
        private void SetBreakStartTimeRequired()
        {
            var breakStartRequired = parent.BreakStartRequired;

            var breakMinsIsSet = int.TryParse(BreakMinutes, out var breakMins);

            BreakStartTimeRequired = breakStartRequired == true && (breakMinsIsSet == true && breakMins > 0);

            if (breakMinsIsSet)
                ValidBreakMinutes = true;
        }
    }
}
