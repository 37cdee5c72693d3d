/*
 * Lists work times for one past shift date and lets the user step that date a day at a time.
 * Setting ShiftDate to a new non-null value starts GetEmployeeWorkTimes, which sends the date as
 * text and replaces EmployeeWorkTimes with the result. The next and previous commands only change
 * ShiftDate and let its setter start the fetch. Busy stops fetches from overlapping, and a
 * finished fetch runs again when the date has moved in the meantime.
 */
using MvvmHelpers;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Employee;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using System.Runtime.CompilerServices;

namespace DorraNor.ViewModels.Employee
{
    public class EmployeeWorkTimeViewModel : ViewModelBase
    {
        #region private members
        private readonly ApplicationContext applicationContext;

        /// <summary>
        /// Null until a date is chosen. The fetch accepts only dates strictly before today.
        /// </summary>
        private DateTime? shiftDate;
        private ObservableRangeCollection<EmployeeWorkTimeItem> employeeWorkTimes;

        private ICommand nextShiftDateCommand;

        private ICommand previousShiftDateCommand;
        #endregion

        #region public properties
        public ObservableRangeCollection<EmployeeWorkTimeItem> EmployeeWorkTimes
        {
            get => this.employeeWorkTimes;
            set => this.SetProperty(ref this.employeeWorkTimes, value);
        }

        public DateTime? ShiftDate
        {
            get => this.shiftDate;
            set
            {
                // Setting the same date again returns here, so no duplicate fetch starts.
                if (DateTime.Equals(this.shiftDate, value)) return;

                this.SetProperty(ref this.shiftDate, value);

                // Setting null updates the property but fetches nothing. GetEmployeeWorkTimes is
                // async void, so the setter returns before the fetch ends.
                if (value != null) this.GetEmployeeWorkTimes();
            }
        }

        public ICommand NextShiftDateCommand
        {
            get => this.nextShiftDateCommand;
            set => this.SetProperty(ref this.nextShiftDateCommand, value);
        }

        public ICommand PreviousShiftDateCommand
        {
            get => this.previousShiftDateCommand;
            set => this.SetProperty(ref this.previousShiftDateCommand, value);
        }
        #endregion

        public EmployeeWorkTimeViewModel()
        {
            this.applicationContext = new ApplicationContext();

            this.Initialise();
        }

        public override void OnLoad()
        {
            base.OnLoad();

            // With ShiftDate still null, this shows the invalid-date message instead of fetching,
            // because the date check fails.
            this.GetEmployeeWorkTimes();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }


        private void Initialise()
        {
            this.EmployeeWorkTimes = new ObservableRangeCollection<EmployeeWorkTimeItem>();

            this.RegisterCommands();

            // The field is already null, so the setter's equality check returns early and no fetch
            // runs during construction.
            this.ShiftDate = null;
        }

        private async void GetEmployeeWorkTimes()
        {
            // clear any message
            this.ClearMessage();

            // check inprogress
            if (this.Busy) return;

            // check network connectivity
            if (this.IsConnected)
            {
                // Example: on day 20, day 19 is fetched, but day 20 itself gets the invalid-date
                // message, because the test requires a date strictly before DateTime.Now.Date.
                if (this.ShiftDate != null && this.ShiftDate < DateTime.Now.Date)
                {
                    this.Busy = true;

                    EmployeeWorkTimeRequest workTimeRequest = new EmployeeWorkTimeRequest { WorkDate = this.ShiftDate.ToDateString() };

                    var result = await this.applicationContext.employeeController.EmployeeWorkTimes(workTimeRequest);

                    // let us check success
                    if (result.IsSuccess)
                    {
                        this.EmployeeWorkTimes.ReplaceRange(result.Model.EmployeeWorkTimeItems);
                    }
                    else
                        this.HandleAPIError(result.ScriptException);

                    // Busy must be cleared before the check below, or the repeated call would
                    // return at its own Busy guard. Each repeat is another server request.
                    this.Busy = false;

                    // A day chosen while this fetch ran is fetched now, so the times match the date.
                    if (workTimeRequest.WorkDate != this.ShiftDate.ToDateString())
                        this.GetEmployeeWorkTimes();
                }
                else
                    this.SetMessage("Invalid date. Please select a valid date in past.", true);
            }
            else
                this.SetMessage("Network connection required.", true);
        }

        private void RegisterCommands()
        {
            this.NextShiftDateCommand = new Command(() =>
            {
                // Example: on day 20, moving from 18 to 19 works, but from 19 the next day, 20, is
                // not before today, so the command does nothing.
                if (this.ShiftDate != null && (this.ShiftDate.Value.AddDays(1) < DateTime.Now.Date))
                    this.ShiftDate = this.ShiftDate.Value.AddDays(1);
            });

            this.PreviousShiftDateCommand = new Command(() =>
            {
                // Has no lower bound. Each step back sets ShiftDate, which starts a new fetch
                // through the setter.
                if (this.ShiftDate != null)
                    this.ShiftDate = this.ShiftDate.Value.AddDays(-1);
            });
        }
    }
}
