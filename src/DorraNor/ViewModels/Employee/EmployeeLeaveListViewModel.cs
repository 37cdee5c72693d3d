/*
 * Shows the leave list for the employee whose id SettingProvider.EmployeeID holds, and deletes
 * entries from it. OnLoad builds an Employee LinkedItem from that setting and replaces Leaves with
 * what the server returns. DeleteLeaveRequest finds an entry by EmployeeUnavailableId, asks the
 * server to delete it and removes it locally only after success, so a failed delete leaves the
 * list unchanged. Both methods check and set the same Busy flag, so a delete is ignored while a
 * load runs and vice versa.
 */
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Employee;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using DorraNorCore.Providers;
using System.Runtime.CompilerServices;

namespace DorraNor.ViewModels.Employee
{
    public class EmployeeLeaveListViewModel : ViewModelBase
    {
        private readonly ApplicationContext applicationContext;
        private ObservableRangeCollection<EmployeeLeaveItem> leaves;

        /// <summary>
        /// Created once in Initialize. Later loads refill it in place with ReplaceRange and deletes
        /// remove from it, so the same instance is kept throughout.
        /// </summary>
        public ObservableRangeCollection<EmployeeLeaveItem> Leaves
        {
            get => this.leaves;
            set => this.SetProperty(ref this.leaves, value);
        }

        public EmployeeLeaveListViewModel()
        {
            this.applicationContext = new ApplicationContext();

            this.Initialize();
        }

        /// <summary>
        /// OnLoad is async void, so Leaves stays empty until the fetch returns.
        /// </summary>
        public override async void OnLoad()
        {
            base.OnLoad();

            await this.LoadLeaves();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Delete leave request
        /// </summary>
        /// <param name="employeeUnavailableId"></param>
        /// <returns></returns>
        public async Task DeleteLeaveRequest(int employeeUnavailableId)
        {
            // clear any message
            this.ClearMessage();

            // check inprogress
            if (this.Busy) return;

            // check network connectivity
            if (this.IsConnected)
            {
                // An id with no match does nothing and sets no message. SingleOrDefault throws if
                // two entries share the id.
                EmployeeLeaveItem leaveRequest = this.Leaves.SingleOrDefault(l => l.EmployeeUnavailableId == employeeUnavailableId);

                if (leaveRequest != null)
                {
                    this.Busy = true;

                    var result = await this.applicationContext.employeeController.DeleteEmployeeLeave(leaveRequest.EmployeeUnavailableItem);

                    // let us check success
                    if (result.IsSuccess)
                        this.Leaves.Remove(leaveRequest);
                    else
                        this.HandleAPIError(result.ScriptException);

                    this.Busy = false;
                }
            }
            else
                this.SetMessage(Constants.NoNetworkMessage, true);
        }

        /// <summary>
        /// instantiate members.
        /// </summary>
        private void Initialize()
        {
            this.Leaves = new ObservableRangeCollection<EmployeeLeaveItem>();
        }

        /// <summary>
        /// Load Employee leaves
        /// </summary>
        /// <returns></returns>
        private async Task LoadLeaves()
        {
            // clear any message
            this.ClearMessage();

            // check inprogress
            if (this.Busy) return;

            // check network connectivity
            if (this.IsConnected)
            {
                // An empty setting gives the Invalid Employee message without touching Busy. A
                // non-numeric value makes Convert.ToInt32 throw FormatException.
                var employeeID = SettingProvider.EmployeeID;

                if (!string.IsNullOrEmpty(employeeID))
                {
                    this.Busy = true;

                    // employee model
                    LinkedItem employee = new LinkedItem
                    {
                        Entity = Entities.Employee.ToString(),
                        Id = Convert.ToInt32(employeeID),
                    };

                    // Leaves is replaced only on success. After a failure it keeps what it held
                    // before, and Loaded is still set.
                    var result = await this.applicationContext.employeeController.EmployeeLeaveItems(employee);

                    // let us check success
                    if (result.IsSuccess)
                        this.Leaves.ReplaceRange(result.Model);
                    else
                        this.HandleAPIError(result.ScriptException);

                    // set loaded, so multiple tries can be avoided
                    this.Loaded = true;
                    this.Busy = false;
                }
                else
                    this.SetMessage("Invalid Employee.", true);


            }
            else
                this.SetMessage(Constants.NoNetworkMessage, true);
        }
    }
}
